/*
 * Picks an icon resource name for a DocumentMetadata item in a folder listing: folders first, then
 * images by name, then PDFs split by signed state, otherwise a generic document icon.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using ZalteDor.Models.Http.Response;

namespace ZalteDor.Helpers.Converters;

public class DocumentTypeToImageIcon_FolderNavigation_Converter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
    )
    {
        // A null value or one that is not a DocumentMetadata leaves item null, and the next line
        // then throws.
        DocumentMetadata item = value as DocumentMetadata;

        if (item.IsFolder)
        {
            return "folder_icon";
        }
        string name = item.Name;

        if (name.Contains(".jpeg") || name.Contains(".jpg") || name.Contains(".png"))
        {
            return "img_icon";
        }
        if (name.Contains(".pdf"))
        {
            // Only IsSigned equal to false gives the plain PDF icon; any other value selects the
            // signed one.
            if (item.IsSigned == false)
            {
                return "pdf_icon";
            }
            else
            {
                return "pdfsigned_icon";
            }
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
