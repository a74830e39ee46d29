/*
 * Holds a document's name and bytes, and picks its MIME category from the name's extension once,
 * in the constructor.
 */
using ZalteDor.Helpers.Enums;

namespace ZalteDor.Models;

public class DocumentModel
{
    public string Name { get; set; }
    public byte[] Data { get; set; }

    public MimeTypes MimeType { get; set; }

    public DocumentModel(string name, byte[] data)
    {
        Name = name;
        Data = data;

        // Matching is case-insensitive, so "Scan.JPG" becomes Img; a name with no extension gives
        // an empty string and falls to Doc.
        MimeType = Path.GetExtension(Name).ToLower() switch
        {
            ".pdf" => MimeTypes.Pdf,
            ".png" or ".jpg" or ".jpeg" => MimeTypes.Img,
            _ => MimeTypes.Doc
        };
    }
}
