/*
 * Outcome of deleting a planification: a result flag and a msg string.
 */
namespace ZalteDor.Models.Http.Response
{
    public class DeletePlanificationResponse
    {
        public bool result { get; set; }

        public string msg { get; set; }

        public DeletePlanificationResponse()
        {
        }
    }
}
