/*
 * Number helpers: minutes to an HH:MM label, an input id to its packed color, a packed int to a
 * MAUI Color, and degrees to radians.
 */
namespace ZalteDor.Helpers.Extensions
{
    public static class NumberExtensions
    {
        /// <summary>
        /// Hours are not wrapped at 24: 135 gives "02:15" and 1500 gives "25:00".
        /// </summary>
        public static string ToMinutesToHHMM(this int totalMinutes)
        {
            string hours = totalMinutes / 60 < 10
                ? $"0{totalMinutes / 60}"
                : $"{totalMinutes / 60}";

            string minutes = totalMinutes % 60 < 10
                ? $"0{totalMinutes % 60}"
                : $"{totalMinutes % 60}";

            return hours + ":" + minutes;
        }

        public static int ToIdColor(this int value)
        {
            var input = Settings.InputsList.Find(x => x.id == value.ToString());
            // A missing id gives 0x32CD32, the packed RGB of LimeGreen used as the fallback
            // elsewhere.
            if (input is null) return 0x32cd32;
            else return input.color;
        }
        public static Color ToIntColor(this int value)
        {
            try
            {
                // Alpha is dropped, so packed values with a zero top byte still give an opaque
                // color.
                var colorCode = System.Drawing.Color.FromArgb(value);
                return Microsoft.Maui.Graphics.Color.FromRgb(colorCode.R, colorCode.G, colorCode.B);
            }
            catch
            {
                return Colors.LimeGreen;
            }
        }

        public static double ToRadiant(this double degrees)
        {
            return (degrees * Math.PI) / 180;
        }


    }
}
