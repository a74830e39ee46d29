/*
 * Request body with a user id sent as a string and whether the call is made as manager.
 */
namespace ZalteDor.Models.Http.Request
{
    public class IdUserRequest
    {
        public string id_user { get; set; }
        public bool asManager { get; set; }

        public IdUserRequest(string id_user, bool asManager)
        {
            this.id_user = id_user;
            this.asManager = asManager;
        }
    }
}
