/*
 * Holds one clocking to send. The second constructor copies a ClockRequestOffline field by field
 * and wraps its incidencia string in a new ClockInput, so a stored offline clocking can be turned
 * into the same request shape as an online one.
 */
namespace ZalteDor.Models.Http.Request
{
    public class ClockRequest
    {
        public string hora  { get; set; }

        public ClockInput inputs { get; set; }

        public string geo { get; set; }

        public string sentido { get; set; }

        public bool? offline { get; set; }

        public ClockRequest(){ }

        public ClockRequest(ClockRequestOffline offlineClock)
        {
            hora  = offlineClock.hora;
            geo = offlineClock.geo;
            sentido = offlineClock.sentido;
            inputs = new ClockInput(offlineClock.incidencia);
            offline = offlineClock.offline;
        }
    }

    public class ClockInput
    {
        public string incidencia { get; set; }

        public ClockInput(string id)
        {
            incidencia = id;
        }
    }
}
