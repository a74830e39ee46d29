/*
 * Day and month names for dates. The short day name comes from the app's CalendarText resources;
 * full names come from the culture the operating system was installed with, title-cased.
 */
using ZalteDor.Resources.Texts.Pages;
using SkiaSharp;
using System.Globalization;

namespace ZalteDor.Helpers.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Day0 is Sunday through Day5 Friday; the default arm covers Saturday as Day6.
        /// </summary>
        public static string ToShortDayName(this DateTime value) =>
                value.DayOfWeek switch
                {
                    DayOfWeek.Sunday => CalendarText.Day0,
                    DayOfWeek.Monday => CalendarText.Day1,
                    DayOfWeek.Tuesday => CalendarText.Day2,
                    DayOfWeek.Wednesday => CalendarText.Day3,
                    DayOfWeek.Thursday => CalendarText.Day4,
                    DayOfWeek.Friday => CalendarText.Day5,
                    _ => CalendarText.Day6
                };

        public static string ToDayName(this DateTime value)
        {
            // Uses InstalledUICulture, not the current UI culture, so changing the app language
            // does not change these names. In Spanish, "lunes" becomes "Lunes".
            string dayName = CultureInfo.InstalledUICulture.DateTimeFormat.GetDayName(value.DayOfWeek);
            return CultureInfo.InstalledUICulture.TextInfo.ToTitleCase(dayName);
        }

        public static string ToMonthName(this DateTime value)
        {
            string monthName = CultureInfo.InstalledUICulture.DateTimeFormat.GetMonthName(value.Month);
            return CultureInfo.InstalledUICulture.TextInfo.ToTitleCase(monthName);
        }
    }
}
