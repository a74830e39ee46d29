/*
 * Turns a packed ARGB integer into an opaque MAUI color for binding, and returns lime green
 * whenever the conversion fails.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalteDor.Helpers.Converters;

public class IntToColor : IValueConverter
{
    #region IValueConverter implementation

    /// <summary>
    /// Alpha is dropped: 0x80FF0000 gives R=255, G=0, B=0 and so fully opaque red.
    /// </summary>
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
    )
    {
        // Unboxing needs a boxed int, so null or any other numeric type throws here and reaches
        // the catch.
        try
        {
            // Convert Argb int to System.Drawing.Color
            System.Drawing.Color dnColor = System.Drawing.Color.FromArgb((int)value);

            // Convert System.Drawing.Color to Maui.Graphics.Color

            return Microsoft.Maui.Graphics.Color.FromRgb(dnColor.R, dnColor.G, dnColor.B);
        }
        catch
        {
            // Simply return default color
            return Colors.LimeGreen;
        }
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
    )
    {
        throw new NotImplementedException();
    }

    #endregion
}
