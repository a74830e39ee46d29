/*
 * Tells a plan covering one day from one spanning several days.
 */
namespace ZalteDor.Helpers.Enums;

public enum PlanDayDuration
{
    OneDay,
    MoreDay
}
