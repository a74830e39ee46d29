/*
 * Names the actions the speech view can be opened for through IBasePage.OpenSpeechView.
 */
namespace ZalteDor.Services.Speech.Enums;

public enum SpeechAction
{
    Show_Anomalies,
    Show_Clocks,
    Show_Clocks_Morning,
    Show_Clocks_Afternoon,
    Show_Clocks_Night,
    Show_SpecificDay,
    Show_Planification_Actions,
    Show_SpecificClockIn,
    Show_WorkersList,
    Show_QuestionaryUser
}
