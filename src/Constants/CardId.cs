namespace ZalteDor.Constants;

/// <summary>
/// Home card ids; the digits of the Preferences "OrderFrames" string are these values.
/// </summary>
public enum CardId
{
    CLOCK = 0,
    TEAM = 1,
    CLOCKS = 2,
    CALENDAR = 3,
    VIRTUAL_CARD = 4,
    PLANIFICATIONS = 5,
    DOCUMENTS = 6
}
