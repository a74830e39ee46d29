/*
 * Login reply read by UserModel.FillUserModel, which uses nombre, id_user, card, changePassword,
 * every funciones string and the options dictionary. Values in options are typed object, and
 * FillUserModel parses them again from their string form.
 */
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class LoginResponse
    {
        public string nombre { get; set; }

        public string card { get; set; }

        public string id_user { get; set; }

        public IList<string> logo { get; set; }

        public int origen { get; set; }

        public string version { get; set; }

        public List<string> funciones { get; set; }

        public int op { get; set; }

        public string sesion { get; set; }

        public object resultado { get; set; }

        public object msg { get; set; }

        public bool changePassword { get; set; }

        public object device_id { get; set; }

        public Dictionary<string, object> options { get; set; }

        public LoginResponse()
        {
        }
    }
}
