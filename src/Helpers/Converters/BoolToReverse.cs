/*
 * Value converters for XAML bindings: one negates a bool, and the rest map a bool, or an int that
 * packs a color, to a MAUI Color. Each works one way only, because every ConvertBack throws
 * NotImplementedException. The bool converters unbox the value directly, so a null or non-bool
 * value throws. Only the int color converter catches failures.
 */
using System.Drawing;
using System.Globalization;

namespace ZalteDor.Helpers.Converters
{
    public class BoolToReverve : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing cast: a null value throws NullReferenceException and a non-bool value
            // throws InvalidCastException; there is no fallback.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ShiftColor_Transparen50 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The int is read as packed ARGB, and only R, G and B are kept next. For 0x32CD32
                // that gives R=0x32, G=0xCD, B=0x32, whatever the top byte holds.
                var colorCode = System.Drawing.Color.FromArgb((int)value);
                var color = Microsoft.Maui.Graphics.Color.FromRgb(colorCode.R, colorCode.G, colorCode.B).ToHex().Replace("#", "");

                // The leading 50 is the alpha byte in the #AARRGGBB form, so the result is a
                // partly transparent tint of the same RGB.
                return Microsoft.Maui.Graphics.Color.FromArgb("#50" + color);
            }
            catch
            {
                // Any failure, such as a null or non-int value, yields LimeGreen, the same
                // fallback the color extension methods use.
                return Colors.LimeGreen;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsDayOfTheMonthTextColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value) return Microsoft.Maui.Graphics.Color.FromArgb("#3F3F3F");
            else return Microsoft.Maui.Graphics.Color.FromArgb("#83828A");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsDayOfTheMonthBackgroundColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value) return Colors.White;
            else return Microsoft.Maui.Graphics.Color.FromArgb("#EFEFEF");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsDaySelectedColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same #AARRGGBB form: alpha 50 over the given RGB when selected, and plain white
            // otherwise.
            if ((bool)value) return Microsoft.Maui.Graphics.Color.FromArgb("#50127AEB");
            else return Colors.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
