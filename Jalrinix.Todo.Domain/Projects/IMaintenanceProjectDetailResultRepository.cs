/*
 * Declares the lookup of every result record attached to one project detail.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectDetailResultRepository : IRepository<MaintenanceProjectDetailResult, Guid>
{
    Task<List<MaintenanceProjectDetailResult>> GetListAsync(Guid projectDetailId);
}
