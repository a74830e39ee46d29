/*
 * Lists what a spoken command refers to, with Undefinied as the default 0 and one member for each
 * month.
 */
namespace ZalteDor.Services.Speech.Enums;

public enum Subject
{
    Undefinied,
    ClockIn,
    Clocks,
    Calendar,
    VirtualCard,
    QrCode,
    Planifications,
    Documents,
    Password,
    DigitalSign,
    Workers,
    MyTeam,
    Day,
    Week,
    Anomalies,
    Biometric,
    Month1,
    Month2,
    Month3,
    Month4,
    Month5,
    Month6,
    Month7,
    Month8,
    Month9,
    Month10,
    Month11,
    Month12,
    /// <summary>
    /// January and December are aliases of Month1 and Month12, so they compare equal.
    /// </summary>
    January = Month1,
    December = Month12
}
