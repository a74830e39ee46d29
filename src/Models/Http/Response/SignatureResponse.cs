/*
 * Reply to a signature call; its bool resultado gives the outcome, next to sesion and op.
 */
namespace ZalteDor.Models.Http.Response
{
    public class SignatureResponse
    {
        public string sesion { get; set; }

        public int op { get; set; }

        public bool resultado { get; set; }

        public SignatureResponse()
        {
        }
    }
}
