/*
 * String parsing helpers for numbers, "HH:mm" times, yyyyMMdd dates and "lat,lng" coordinates.
 * They also look up ids in Settings.InputsList and ShiftsList for names and colors. Most return a
 * fallback on bad input (0, TimeSpan.Zero, default, empty text or LimeGreen). ToLocation also
 * shows the error message.
 */
using ZalteDor.Pages.Views.Base;
using System.Globalization;

namespace ZalteDor.Helpers.Extensions
{
    public static class StringExtensions
    {
        public static int ToInt(this string value)
        {
            // A failed parse and a real "0" look the same to callers.
            if (int.TryParse(value, out int result))  return result;
            else return 0;
        }

        public static TimeSpan ToTimeSpanFromHHMM(this string value)
        {
            string[] parts = value.Split(':');

            // Needs exactly two numeric parts: "08:30" gives 8 h 30 min, and "8:30:00" gives
            // TimeSpan.Zero. A null value throws in Split.
            if (parts.Length == 2 && int.TryParse(parts[0], out int hours) && int.TryParse(parts[1], out int minutes)) return new TimeSpan(hours, minutes, 0);

            return TimeSpan.Zero;
        }

        public static int ToMinutes(this string value)
        {
            string[] parts = value.Split(':');

            // "01:15" gives 75. Minutes are not range-checked, so "1:75" gives 135.
            if (parts.Length == 2 && int.TryParse(parts[0], out int hours) && int.TryParse(parts[1], out int minutes)) return (hours * 60) + minutes;

            return 0;
        }

        public static Color ToInputColor(this string value)
        {
            try
            {
                // For an unknown id, Find returns null, reading its color throws, and the catch
                // returns LimeGreen.
                var input = Settings.InputsList.Find(x => x.id == value.ToString());

                var colorCode = System.Drawing.Color.FromArgb(input.color);
                return Microsoft.Maui.Graphics.Color.FromRgb(colorCode.R, colorCode.G, colorCode.B);
            }
            catch
            {
                return Colors.LimeGreen;
            }
        }

        public static Color ToShiftColor(this string value)
        {
            try
            {
                var shift = Settings.ShiftsList.Find(x => x.id == value.ToString());
                var colorCode = System.Drawing.Color.FromArgb(shift.color);
                return Microsoft.Maui.Graphics.Color.FromRgb(colorCode.R, colorCode.G, colorCode.B);
            }
            catch
            {
                return Colors.LimeGreen;
            }
        }

        public static string ToInputName(this string value)
        {
            try
            {
                // For an unknown id, Find returns null and reading texto throws, so the result is
                // an empty name.
                return Settings.InputsList.Find(x => x.id == value).texto;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string ToShiftName(this string value)
        {
            try
            {
                return Settings.ShiftsList.Find(x => x.id == value).texto;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static DateTime ToDate(this string value)
        {
            // Only the exact eight-digit year-month-day form parses, using the current culture;
            // anything else gives default.
            if (DateTime.TryParseExact(value, "yyyyMMdd", null, DateTimeStyles.None, out DateTime parsedDate)) return parsedDate;
            return default;
        }

        public static DateTime ToDateTime(this string value)
        {
            if (DateTime.TryParseExact(value, "yyyyMMddHHmmss", null, DateTimeStyles.None, out DateTime parsedDate)) return parsedDate;
            return default;
        }

        public static Microsoft.Maui.Devices.Sensors.Location ToLocation(this string value)
        {
            try
            {
                var coordinates = value.Split(',');
                // Fewer than two parts gives null. A parse failure shows the message and returns
                // (0, 0), which GetCoordinates turns back into "".
                if (coordinates.Length < 2) return null;

                var latitude = double.Parse(coordinates[0], System.Globalization.CultureInfo.InvariantCulture);
                var longitude = double.Parse(coordinates[1], System.Globalization.CultureInfo.InvariantCulture);
                return new Microsoft.Maui.Devices.Sensors.Location(latitude, longitude);
            }
            catch (Exception ex)
            {
                BaseContentPage.ShowMessage(ex.Message);
                return new Microsoft.Maui.Devices.Sensors.Location(0, 0);
            }
        }
    }
}
