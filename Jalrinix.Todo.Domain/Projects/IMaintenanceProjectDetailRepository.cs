/*
 * Declares the queries for project detail rows. The main list is filtered by project, an optional
 * group and free text, with paging and sorting. There are also lookups by project alone or by
 * project and organization unit.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectDetailRepository : IRepository<MaintenanceProjectDetail, Guid>
{
    Task<List<MaintenanceProjectDetail>> GetListByProjectAsync(Guid projectId);

    /// <summary>
    /// Takes the same filter arguments as GetListAsync but no paging or sorting.
    /// </summary>
    Task<long> GetCountAsync(Guid projectId, Guid? groupId, string filter);

    Task<List<MaintenanceProjectDetail>> GetListAsync(Guid projectId, Guid? groupId, string filter, int skipCount,
        int maxResultCount, string sorting);

    Task<List<MaintenanceProjectDetail>> GetListByOrganizationUnitAsync(Guid projectId, Guid organizationUnitId);
}
