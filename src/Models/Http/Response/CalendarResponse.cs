/*
 * Calendar reply holding a list of CalendarShift entries. Each entry has a fecha string, an ef
 * value, a list of anomaly strings and a list of Clocking movements; DayModel turns one entry into
 * a displayable day.
 */
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class CalendarResponse
    {
        public string session { get; set; }

        public int op { get; set; }

        public int origen { get; set; }

        public List<CalendarShift> jornadas { get; set; }

        public CalendarResponse()
        {
        }
    }

    public class CalendarShift
    {
        public string fecha { get; set; }

        public string ef { get; set; }

        public List<string> anomalias { get; set; }

        public List<Clocking> movimientos { get; set; }

        public CalendarShift()
        {
        }
    }
}
