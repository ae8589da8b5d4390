/*
 * Plan repository with count and paged list queries that share a text filter and a creation-time
 * range. The max bound comes before the min in both signatures.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Plans;

public interface IMaintenancePlanRepository : IRepository<MaintenancePlan, Guid>
{
    Task<long> GetCountAsync(string filter, DateTime? creationTimeMax, DateTime? creationTimeMin);

    Task<List<MaintenancePlan>> GetListAsync(string filter, DateTime? creationTimeMax, DateTime? creationTimeMin,
        int skipCount, int maxResultCount, string sorting);
}
