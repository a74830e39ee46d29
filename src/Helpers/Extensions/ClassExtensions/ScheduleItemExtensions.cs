/*
 * Reads a ScheduleItem's inicio and fin as clock times, dates and a range label. It maps
 * incidencia to a color or a name through the Settings lookups.
 */
using ZalteDor.Models.Http.Response;
using ZalteDor.Helpers.Extensions;

namespace ZalteDor.Helpers.Extensions.ClassExtensions
{
    public static class ScheduleItemExtensions
    {
        /// <summary>
        /// Parses inicio as "HH:mm" onto today's date. Non-numeric parts become 0 through ToInt, so
        /// "ab:15" gives 00:15. A missing colon or an hour over 23 throws inside, and the method
        /// returns default, DateTime.MinValue.
        /// </summary>
        public static DateTime ToStartHour(this ScheduleItem model)
        {
            try
            {
                string[] timeParts = model.inicio.Split(':');

                int hour = timeParts[0].ToInt();
                int minute = timeParts[1].ToInt();

                return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 0);
            }
            catch
            {
                return default;
            }
        }
        public static DateTime ToEndHour(this ScheduleItem model)
        {
            try
            {
                string[] timeParts = model.fin.Split(':');

                int hour = timeParts[0].ToInt();
                int minute = timeParts[1].ToInt();

                return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 0);
            }
            catch
            {
                return default;
            }
        }
        public static DateTime ToStartDate(this ScheduleItem model)
        {
            // Reads the same field as yyyyMMdd; ToDate returns default unless it matches exactly.
            return model.inicio.ToDate();
        }
        public static DateTime ToEndDate(this ScheduleItem model)
        {
            return model.fin.ToDate();
        }
        public static int ToShiftIntColor(this ScheduleItem model)
        {
            // Incidencia goes to int and back to text, so "07" is looked up as "7"; a miss gives
            // 0x32CD32.
            return model.incidencia.ToInt().ToIdColor();
        }
        public static Microsoft.Maui.Graphics.Color ToIncidenceColor(this ScheduleItem model)
        {
            return model.incidencia.ToInputColor();
        }
        public static string ToIncidenceName(this ScheduleItem model)
        {
            return model.incidencia.ToInputName();
        }
        public static string DisplayHourRange(this ScheduleItem model)
        {
            return model.inicio + " - " + model.fin;
        }
        /// <summary>
        /// Ordinal equality of the raw texts; a null inicio throws.
        /// </summary>
        public static bool IsStartEqualsEnd(this ScheduleItem model) => model.inicio.Equals(model.fin);
    }
}
