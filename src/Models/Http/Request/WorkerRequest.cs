/*
 * Request for a user's workers. WorkerFilterRequest holds boolean flags for working, presential,
 * remote working, justified and unjustified absence and future absences.
 */
namespace ZalteDor.Models.Http.Request
{
    public class WorkerRequest
    {
        public int id_user { get; set; }
        public WorkerFilterRequest filter { get; set; }

        public WorkerRequest() { }
    }

    public class WorkerFilterRequest
    {
        public bool working { get; set; }
        public bool presential { get; set; }
        public bool remoteWorking { get; set; }

        public bool justifiedAbsence { get; set; }
        public bool noJustifiedAbsence { get; set; }
        public bool futureAbsences { get; set; }

        public WorkerFilterRequest() { }
    }
}
