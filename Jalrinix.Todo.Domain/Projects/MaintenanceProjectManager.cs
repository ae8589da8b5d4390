/*
 * Domain service that copies a plan's executing organization unit and planned time window onto
 * every project created for a given plan and device.
 */
using Volo.Abp.Domain.Services;
using Volo.Abp.Linq;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectManager : DomainService, IMaintenanceProjectManager
{
    private readonly IMaintenanceProjectRepository _maintenanceProjectRepository;
    private readonly IAsyncQueryableExecuter _asyncQueryableExecuter;

    public MaintenanceProjectManager(IMaintenanceProjectRepository maintenanceProjectRepository,
        IAsyncQueryableExecuter asyncQueryableExecuter)
    {
        _maintenanceProjectRepository = maintenanceProjectRepository;
        _asyncQueryableExecuter = asyncQueryableExecuter;
    }

    public async Task SetHandInfoByPlanAsync(Guid planId, Guid deviceId, Guid execOrganizationUnitId, DateTime planStartTime,
        DateTime planCompleteTime)
    {
        // Matches on both PlanId and DeviceId, so projects of the same plan for other devices are
        // left untouched. IAsyncQueryableExecuter runs the query asynchronously without the domain
        // layer calling EF Core extension methods.
        var query = (await _maintenanceProjectRepository.GetQueryableAsync())
            .Where(x => x.PlanId == planId && x.DeviceId == deviceId);
        foreach (var project in await _asyncQueryableExecuter.ToListAsync(query))
        {
            project.SetOrganizationUnitId(execOrganizationUnitId);
            project.SetPlanDate(planStartTime, planCompleteTime);
            // Each changed project is saved through its own UpdateAsync call. When no project
            // matches, the loop does nothing and no error is raised.
            await _maintenanceProjectRepository.UpdateAsync(project);
        }
    }
}
