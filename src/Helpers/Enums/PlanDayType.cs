/*
 * Tells a plan lasting the whole day from one covering part of it.
 */
namespace ZalteDor.Helpers.Enums;

public enum PlanDayType
{
    AllDay,
    NotAllDay
}
