/*
 * Request body pairing an accion string with the Petition it applies to.
 */
namespace ZalteDor.Models.Http.Request
{
    public class DeletePlanificationRequest
    {
        public string accion { get; set; }
        public Petition content { get; set; }

        public DeletePlanificationRequest()
        {

        }
    }

}
