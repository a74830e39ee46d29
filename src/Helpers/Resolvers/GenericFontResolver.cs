using PdfSharpCore.Fonts;

namespace ZalteDor.Helpers.Resolvers;

/// <summary>
/// Serves the Open Sans faces embedded in the app to PdfSharpCore, whatever family a report asks for.
/// </summary>
public class GenericFontResolver : IFontResolver
{
    public string DefaultFontName => "OpenSans";

    public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        => new(isBold ? "OpenSans-Bold" : "OpenSans-Regular", false, isItalic);

    public byte[] GetFont(string faceName)
    {
        var assembly = typeof(GenericFontResolver).Assembly;
        var name = assembly.GetManifestResourceNames().First(n => n.EndsWith(faceName + ".ttf"));
        using var stream = assembly.GetManifestResourceStream(name);
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
