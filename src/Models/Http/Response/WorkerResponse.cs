/*
 * Worker reply whose resultado is an untyped object array, next to session and op.
 */
namespace ZalteDor.Models.Http.Response
{
    public class WorkerResponse
    {
        public string session { get; set; }

        public int op { get; set; }

        public object[] resultado { get; set; }

        public WorkerResponse()
        {
        }
    }

}
