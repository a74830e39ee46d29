/*
 * Maps a value's text to an icon resource name for binding: image extensions first, then PDF,
 * otherwise a generic document icon.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalteDor.Helpers.Converters;

public class DocumentTypeToImagIconConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
    )
    {
        string name = value.ToString();

        // Matching is case-sensitive and anywhere in the name, so "PHOTO.JPG" yields doc_icon and
        // "a.png.pdf" yields img_icon.
        if (name.Contains(".jpeg") || name.Contains(".jpg") || name.Contains(".png"))
        {
            return "img_icon";
        }
        if (name.Contains(".pdf"))
        {
            return "pdf_icon";
        }

        return "doc_icon";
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
}
