/*
 * Domain service for plans that checks title uniqueness and builds new plans with generated ids,
 * without saving them.
 */
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.Plans;

public class MaintenancePlanManager : DomainService, IMaintenancePlanManager
{
    private readonly IMaintenancePlanRepository _maintenancePlanRepository;

    public MaintenancePlanManager(IMaintenancePlanRepository maintenancePlanRepository)
    {
        _maintenancePlanRepository = maintenancePlanRepository;
    }

    public async Task<bool> CheckTitleAsync(string title)
    {
        // Returns true when no plan has this exact title yet. No id is excluded, so a plan checked
        // against its own title reports it as taken.
        return await _maintenancePlanRepository.FirstOrDefaultAsync(x => x.Title == title) == null;
    }

    public MaintenancePlan Create(string title, Guid organizationUnitId)
    {
        return new MaintenancePlan(GuidGenerator.Create(), title, organizationUnitId);
    }
}
