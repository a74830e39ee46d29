/*
 * Result of adding a planification. The only constructor requires the result flag; id and message
 * are assigned afterwards.
 */
namespace ZalteDor.Models.Http.Response
{
    public class AddPlanificationResponse
    {
        public AddPlanificationResponse(bool result)
        {
            this.result = result;
        }

        public bool result { get; set; }

        public string id { get; set; }

        public string message { get; set; }
    }
}
