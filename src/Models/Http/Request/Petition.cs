/*
 * Request payload for a planning petition: id, tipo, dia and a list of ScheduleItem entries in
 * dias.
 */
using ZalteDor.Models.Http.Response;
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Request
{
    public class Petition
    {
        public string id { get; set; }
        public string tipo { get; set; }
        public string dia { get; set; }
        public List<ScheduleItem> dias { get; set; }

        public Petition() { }
    }

}
