/*
 * Declares paged listing and counting of maintenance project groups, always scoped to one project.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectGroupRepository : IRepository<MaintenanceProjectGroup, Guid>
{
    Task<List<MaintenanceProjectGroup>> GetListAsync(Guid projectId, int skipCount, int maxResultCount);

    Task<long> GetCountAsync(Guid projectId);
}
