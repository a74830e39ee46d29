/*
 * SQLite row for a clock mark kept while offline. The constructor copies hora, inputs.incidencia,
 * geo and sentido from a ClockRequest and sets offline to true.
 */
using SQLite;
using static ZalteDor.Models.Http.Request.ClockRequest;
using Debug = System.Diagnostics.Debug;

namespace ZalteDor.Models.Http.Request
{
    public class ClockRequestOffline
    {

        /// <summary>
        /// SQLite assigns this value on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string hora { get; set; }
        public string incidencia { get; set; }
        public string geo { get; set; }
        public string sentido { get; set; }
        public bool? offline { get; set; }



        public ClockRequestOffline() { }

        public ClockRequestOffline(ClockRequest mark)
        {
            hora = mark.hora;
            incidencia = mark.inputs.incidencia;
            geo = mark.geo;
            sentido = mark.sentido;
            offline = true;
        }



    }
}
