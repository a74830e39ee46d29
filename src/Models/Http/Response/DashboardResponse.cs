/*
 * Dashboard reply whose resultado holds six integer counts: working, presential, remote working,
 * justified absence, unjustified absence and future absences. Any count the reply does not set
 * stays at 0.
 */
namespace ZalteDor.Models.Http.Response
{
    public class DashboardResponse
    {
        public string sesion { get; set; }

        public int op { get; set; }

        public DashboardResult resultado { get; set; }

        public DashboardResponse()
        {
        }
    }

    public class DashboardResult
    {
        public int Working { get; set; }

        public int Presential { get; set; }
        
        public int RemoteWorking { get; set; }
        
        public int JustifiedAbsence { get; set; }
        
        public int NoJustifiedAbsence { get; set; }
        
        public int FutureAbsences { get; set; }
        
        public DashboardResult()
        {
        }
    }
}
