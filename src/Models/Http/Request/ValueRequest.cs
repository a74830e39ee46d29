/*
 * Request for one day's values, with the date sent as yyyyMMdd text and um taken from the marks
 * argument.
 */
using System;

namespace ZalteDor.Models.Http.Request
{
    public class ValueRequest
    {
        public ValueRequest(DateTime date, bool marks)
        {
            this.fecha = $"{date:yyyyMMdd}";
            this.um = marks;
        }

        public string fecha { get; set; }
        public bool um { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays 0 unless assigned.
        /// </summary>
        public int id_user { get; set; }
    }
}
