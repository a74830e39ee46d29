/*
 * Picks employee or manager scope for IPlanificationService plan queries.
 */
namespace ZalteDor.Helpers.Enums;

public enum PlanUserType
{
    Employee,
    Manager
}
