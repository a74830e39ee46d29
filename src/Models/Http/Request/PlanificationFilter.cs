/*
 * Boolean filters for listing planifications by accepted, rejected and requested status, plus
 * whether the caller is a manager.
 */
namespace ZalteDor.Models.Http.Request
{
    public class PlanificationFilter
    {
        public bool accepted { get; set; }
        public bool rejected { get; set; }
        public bool requested { get; set; }
        public bool isManager { get; set; }

        public PlanificationFilter() { }
    }
}
