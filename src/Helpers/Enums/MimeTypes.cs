/*
 * Groups file kinds into PDF, document and image categories.
 */
namespace ZalteDor.Helpers.Enums;

public enum MimeTypes
{
    Pdf,
    Doc,
    Img
}
