/*
 * Shift catalogue reply. Each Shift has an id, which DayModel matches against CalendarShift.ef, a
 * texto, an integer color and an integer festiva.
 */
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class ShiftResponse
    {
        public List<Shift> jornadas { get; set; }

        public ShiftResponse()
        {
        }
    }

    public class Shift
    {
        public string id { get; set; }

        public string texto { get; set; }

        public int color { get; set; }

        public int festiva { get; set; }

        public Shift()
        {
        }
    }
}
