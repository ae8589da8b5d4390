/*
 * Pages through and counts the groups of one project. Both methods filter on the same ProjectId,
 * so a page from GetListAsync and the total from GetCountAsync describe the same rows.
 */
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Projects;

public class EfCoreMaintenanceProjectGroupRepository : EfCoreRepository<TodoDbContext, MaintenanceProjectGroup, Guid>,
    IMaintenanceProjectGroupRepository
{
    public EfCoreMaintenanceProjectGroupRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<List<MaintenanceProjectGroup>> GetListAsync(Guid projectId, int skipCount, int maxResultCount)
    {
        return await (await GetQueryableAsync())
            .Where(x => x.ProjectId == projectId)
            .OrderBy(x => x.CreationTime)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    public async Task<long> GetCountAsync(Guid projectId)
    {
        return await (await GetQueryableAsync()).LongCountAsync(x => x.ProjectId == projectId);
    }
}
