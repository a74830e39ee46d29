/*
 * Tells a plan of one hour from one spanning several hours.
 */
namespace ZalteDor.Helpers.Enums;

public enum PlanHourType
{
    OneHour,
    MoreHours
}
