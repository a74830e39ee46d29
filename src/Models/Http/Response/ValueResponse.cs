/*
 * Daily detail reply with a fecha, an ef value, an integer estado, movements, id and valor pairs,
 * anomaly strings and one Clocking in um. A Clocking stores tipo, hora, sentido and geo as
 * strings, plus a ClockingInput with incidencia and status. CalendarShift.movimientos uses the
 * same Clocking type.
 */
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class ValueResponse
    {
        public int origen { get; set; }

        public string fecha { get; set; }

        public string ef { get; set; }

        public int estado { get; set; }

        public List<Clocking> movimientos { get; set; }

        public List<Value> valores { get; set; }

        public Clocking um { get; set; }

        public List<string> anomalias { get; set; }

        public ValueResponse()
        {
        }
    }

    public class Value
    {
        public string id { get; set; }

        public string valor { get; set; }

        public Value()
        {
        }
    }

    public class Clocking
    {
        public string tipo { get; set; }

        public string hora { get; set; }

        public string sentido { get; set; }

        public string geo { get; set; }

        public ClockingInput inputs { get; set; }

        public Clocking() { }
    }

    public class ClockingInput
    {
        public string incidencia { get; set; }

        public string status { get; set; }

        public ClockingInput() { }
    }
}
