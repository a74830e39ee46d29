/*
 * Hour range attached to an Input. Start and End both default to a zero TimeSpan rather than being
 * left unset.
 */
using System;

namespace ZalteDor.Models.UIModels
{
    public class HourElement
    {
        public Http.Response.Input Input { get; set; }

        public TimeSpan Start { get; set; } = new TimeSpan(0, 0, 0);

        public TimeSpan End { get; set; } = new TimeSpan(0, 0, 0);

        public HourElement()
        {
        }
    }
}
