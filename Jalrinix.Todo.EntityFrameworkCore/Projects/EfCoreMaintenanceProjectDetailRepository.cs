using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Projects;

public class EfCoreMaintenanceProjectDetailRepository : EfCoreRepository<TodoDbContext, MaintenanceProjectDetail, Guid>,
    IMaintenanceProjectDetailRepository
{
    public EfCoreMaintenanceProjectDetailRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<MaintenanceProjectDetail>> WithDetailsAsync()
    {
        return (await GetQueryableAsync())
            .Include(x => x.SpareParts)
            .Include(x => x.Todos).ThenInclude(x => x.TodoItem);
    }

    public async Task<List<MaintenanceProjectDetail>> GetListByProjectAsync(Guid projectId)
    {
        // Returns every detail of the project with children loaded, unpaged and in no specified
        // order.
        return await (await WithDetailsAsync()).Where(x => x.ProjectId == projectId).ToListAsync();
    }

    public async Task<long> GetCountAsync(Guid projectId, Guid? groupId, string filter)
    {
        return await (await GetFilteredQueryAsync(projectId, groupId, filter)).LongCountAsync();
    }

    public async Task<List<MaintenanceProjectDetail>> GetListAsync(Guid projectId, Guid? groupId, string filter, int skipCount,
        int maxResultCount, string sorting)
    {
        // A blank sorting string falls back to "CreationTime desc", and paging runs after all
        // conditions.
        return await (await GetFilteredQueryAsync(projectId, groupId, filter))
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    public async Task<List<MaintenanceProjectDetail>> GetListByOrganizationUnitAsync(Guid projectId, Guid organizationUnitId)
    {
        // Details whose OrganizationUnitId is null never match, because they are compared with a
        // non-null id.
        return await (await WithDetailsAsync())
            .Where(x => x.ProjectId == projectId && x.OrganizationUnitId == organizationUnitId)
            .ToListAsync();
    }

    private async Task<IQueryable<MaintenanceProjectDetail>> GetFilteredQueryAsync(Guid projectId, Guid? groupId, string filter)
    {
        // The text filter is a substring match over Title, Description and OrderCode, skipped for
        // null or empty text. A supplied groupId keeps only that group's details, so ungrouped
        // details drop out.
        return (await WithDetailsAsync())
            .Where(x => x.ProjectId == projectId)
            .WhereIf(groupId.HasValue, x => x.GroupId == groupId.Value)
            .WhereIf(!filter.IsNullOrEmpty(), x => x.Title.Contains(filter) || x.Description.Contains(filter)
                || x.OrderCode.Contains(filter));
    }
}
