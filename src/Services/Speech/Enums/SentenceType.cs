/*
 * Lists spoken command kinds named as Action_Subject pairs. Undefinied comes first, so it is the
 * default value 0.
 */
namespace ZalteDor.Services.Speech.Enums;

public enum SentenceType
{
    Undefinied,
    Navigate_ClockIn,
    Navigate_Clocks,
    Navigate_Calendar,
    Navigate_VirtualCard,
    Navigate_QrCode,
    Navigate_Planifications,
    Navigate_Documents,
    Navigate_Password,
    Navigate_DigitalSign,
    Navigate_MyTeam,
    Navigate_Workers,
    Show_ClockIns,
    Show_ClockIns_Morning,
    Show_ClockIns_Afternoon,
    Show_ClockIns_Night,
    Show_Anomalies,
    Show_SpecificDay,
    Show_SpecificMonth,
    Show_Week,
    Show_NextWeek,
    Show_PreviousWeek,
    Show_Specific_Worker,
    Show_List_Specifics_Workers,
    Create_ClockIn,
    Create_FastClockIn,
    Create_SpecificClockIn,
    Create_Planification,
    Create_Password,
    Create_DigitalSign,
    Edit_Biometrics,
    Active_Biometric,
    Active_ClockIn,
    Deactive_Biometric,
    Deactive_ClockIn,
    Disconect_Session,
    /// <summary>
    /// These aliases share values with earlier members, so Active_QuickClockIn equals
    /// Active_ClockIn, and one switch cannot list both as case labels.
    /// </summary>
    Active_QuickClockIn = Active_ClockIn,
    Deactive_QuickClockIn = Deactive_ClockIn,
    Create_NormalClockIn = Create_ClockIn,
    Show_Specific_Workers = Show_Specific_Worker,
    Show_List_Workers = Show_List_Specifics_Workers
}
