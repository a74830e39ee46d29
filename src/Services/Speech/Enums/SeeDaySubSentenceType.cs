/*
 * Names how a spoken day reference is read: first or last day of the month, tomorrow, yesterday or
 * a specific date.
 */
namespace ZalteDor.Services.Speech.Enums;

public enum SeeDaySubSentenceType
{
    FirstDayOfMonth,
    LastDayOfMonth,
    Tomorrow,
    Yesterday,
    Specific
}
