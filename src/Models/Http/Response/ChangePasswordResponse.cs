/*
 * Reply to a password change, with an ok flag, a msg string, and the sesion, op and origen fields.
 */
namespace ZalteDor.Models.Http.Response
{
    public class ChangePasswordResponse
    {
        public string sesion { get; set; }

        public int op { get; set; }

        public bool ok { get; set; }

        public string msg { get; set; }

        public int origen { get; set; }

        public ChangePasswordResponse()
        {
        }
    }
}
