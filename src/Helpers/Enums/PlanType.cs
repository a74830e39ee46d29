/*
 * Bit flags for plan kinds, where All is its own bit, 16, not the union of the others.
 */
namespace ZalteDor.Helpers.Enums;

[Flags]
public enum PlanType
{
    Days = 1,
    Hours = 2,
    Clocks = 4,
    DayChange = 8,
    All = 16
}
