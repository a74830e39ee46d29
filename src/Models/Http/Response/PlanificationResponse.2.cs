using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    /// <summary>
    /// The request list comes back in the request property.
    /// </summary>
    public class PlanificationResponse
    {
        public string sesion { get; set; }

        public int op { get; set; }

        public List<Planification> request { get; set; }

        public int origen { get; set; }

        public PlanificationResponse()
        {
        }
    }
}
