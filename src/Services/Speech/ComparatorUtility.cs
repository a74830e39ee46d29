using System.Text;

namespace ZalteDor.Services.Speech;

/// <summary>
/// Compares a spoken word with a keyword ignoring case, accents and punctuation ("Día," equals "dia").
/// </summary>
public static class ComparatorUtility
{
    public static bool CompareStrings(string first, string second) =>
        first != null && second != null && Simplify(first) == Simplify(second);

    static string Simplify(string text) =>
        new(text.Normalize(NormalizationForm.FormD).Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
}
