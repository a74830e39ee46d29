using System;
using Settings = ZalteDor.Helpers.Settings;
namespace ZalteDor.Models.Http.Request
{
    public class PlanificationRequest
    {
        public string id_user { get; set; }
        public string inicio { get; set; }
        public string fin { get; set; }
        public PlanificationFilter filter { get; set; }

        /// <summary>
        /// Always uses the id of the user held in Settings, not one passed in.
        /// </summary>
        public PlanificationRequest(DateTime start, DateTime end, PlanificationFilter filter)
        {
            this.id_user = Settings.User.Id_User;
            // Dates go out as yyyyMMdd with no separators, e.g. 5 March 2024 becomes "20240305".
            this.inicio = $"{start:yyyyMMdd}";
            this.fin = $"{end:yyyyMMdd}";
            this.filter = filter;
        }
    }
}
