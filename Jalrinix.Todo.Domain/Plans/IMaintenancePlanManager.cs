/*
 * Contract for checking that a plan title is unused and for building a new plan.
 */
namespace Jalrinix.Todo.Plans;

public interface IMaintenancePlanManager
{
    Task<bool> CheckTitleAsync(string title);

    MaintenancePlan Create(string title, Guid organizationUnitId);
}
