using ZalteDor.Resources.Texts.Errors;
using ZalteDor.Services.Speech.Dictionaries;

namespace ZalteDor.Services.Speech.Extensions;

public static class SpeechExtensions
{
    /// <summary>"marzo" gives 3; a word that is no month gives 0.</summary>
    public static int ToSpanishMonthNumber(this string word) =>
        Dictionary_ES.Months.FindIndex(month => ComparatorUtility.CompareStrings(month, word)) + 1;

    /// <summary>"5" and "cinco" give 5; a word that is no day number gives 0.</summary>
    public static int ToSpanishNumber(this string word)
    {
        int index = Dictionary_ES.Numbers.FindIndex(number => ComparatorUtility.CompareStrings(number, word));
        return index < 0 ? 0 : index % 31 + 1;
    }

    /// <summary>Four digits between 1900 and 2100, nothing else ("2025," is not a year).</summary>
    public static bool IsYear(this string word) =>
        word.Length == 4 && word.All(char.IsAsciiDigit) && int.Parse(word) is >= 1900 and <= 2100;

    /// <summary>The moment in the phone's own time zone, the one the company's days are counted in.</summary>
    public static DateTime ConvertDateTimeNowBrasil(this DateTime date) => date.ToLocalTime();

    public static Task DisplayErrorAlert(this Exception exception) =>
        Shell.Current.CurrentPage.DisplayAlert(ErrorText.GenericError, exception.Message, "OK");
}
