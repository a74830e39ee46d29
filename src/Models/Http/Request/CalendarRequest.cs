/*
 * Carries a calendar query made of two date strings, an inputs flag and a user id. The
 * three-argument constructor sets everything except id_user, which stays 0 until it is assigned.
 */
namespace ZalteDor.Models.Http.Request
{
    public class CalendarRequest
    {
        public string inicio { get; set; }

        public string fin { get; set; }

        public bool inputs { get; set; }

        public int id_user { get; set; }

        public CalendarRequest()
        {

        }

        public CalendarRequest(string inicio, string fin, bool inputs)
        {
            this.inicio = inicio;
            this.fin = fin;
            this.inputs = inputs;
        }
    }
}
