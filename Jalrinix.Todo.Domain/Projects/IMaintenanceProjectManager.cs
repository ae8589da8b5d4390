/*
 * Declares the operation that copies a plan's handling data onto matching projects.
 */
namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectManager
{
    Task SetHandInfoByPlanAsync(Guid planId, Guid deviceId, Guid execOrganizationUnitId, DateTime planStartTime,
        DateTime planCompleteTime);
}
