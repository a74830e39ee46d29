/*
 * Names detail types for day, clock, planification and worker commands.
 */
namespace ZalteDor.Services.Speech.Enums;

public enum SubSentenceType
{
    See_Day_Specific,
    Create_Clock_Specific,
    Create_Planification_Specific,
    Show_SpecificWorkers,
    Show_List_SpecificWorkers
}
