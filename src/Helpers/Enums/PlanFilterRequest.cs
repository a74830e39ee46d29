/*
 * Bit flags for plan request states that callers can combine with bitwise OR.
 */
namespace ZalteDor.Helpers.Enums;

[Flags]
public enum PlanFilterRequest
{
    Accepted = 1,
    Rejected = 2,
    Requested = 4,
    All = 8,
    /// <summary>
    /// Pending is another name for Requested and has the same value, 4.
    /// </summary>
    Pending = Requested,
    /// <summary>
    /// Managed is 1 | 2 | 4 = 7, while All is its own bit, 8, not this union.
    /// </summary>
    Managed = Accepted | Rejected | Requested
}
