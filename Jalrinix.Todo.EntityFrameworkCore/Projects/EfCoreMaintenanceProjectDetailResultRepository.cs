/*
 * Reads maintenance project detail results with their attachments: WithDetailsAsync adds the
 * Include, and GetListAsync builds on it to return the results of one project detail, newest
 * first.
 */
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Projects;

public class EfCoreMaintenanceProjectDetailResultRepository : EfCoreRepository<TodoDbContext, MaintenanceProjectDetailResult, Guid>,
    IMaintenanceProjectDetailResultRepository
{
    public EfCoreMaintenanceProjectDetailResultRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<MaintenanceProjectDetailResult>> WithDetailsAsync()
    {
        // Without this Include, each returned result's Attachments collection stays unloaded,
        // because EF Core loads related rows only when asked.
        return (await GetQueryableAsync()).Include(x => x.Attachments);
    }

    public async Task<List<MaintenanceProjectDetailResult>> GetListAsync(Guid projectDetailId)
    {
        return await (await WithDetailsAsync())
            .Where(x => x.ProjectDetailId == projectDetailId)
            .OrderByDescending(x => x.CreationTime)
            .ToListAsync();
    }
}
