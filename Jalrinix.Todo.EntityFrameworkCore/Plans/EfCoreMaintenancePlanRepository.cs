/*
 * Entity Framework Core repository for maintenance plans. Count and list share one filter query
 * that always loads each plan's Details, so a total and its page apply the same conditions.
 */
using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Plans;

public class EfCoreMaintenancePlanRepository : EfCoreRepository<TodoDbContext, MaintenancePlan, Guid>, IMaintenancePlanRepository
{
    public EfCoreMaintenancePlanRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<MaintenancePlan>> WithDetailsAsync()
    {
        // Makes ABP's detail-loading reads, and every query in this class, bring back each plan's
        // Details.
        return (await GetQueryableAsync()).Include(x => x.Details);
    }

    public async Task<long> GetCountAsync(string filter, DateTime? creationTimeMax, DateTime? creationTimeMin)
    {
        return await (await GetFilteredQueryAsync(filter, creationTimeMax, creationTimeMin)).LongCountAsync();
    }

    public async Task<List<MaintenancePlan>> GetListAsync(string filter, DateTime? creationTimeMax, DateTime? creationTimeMin,
        int skipCount, int maxResultCount, string sorting)
    {
        // A blank sorting string falls back to "CreationTime desc"; paging is applied after
        // filtering and ordering.
        return await (await GetFilteredQueryAsync(filter, creationTimeMax, creationTimeMin))
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    private async Task<IQueryable<MaintenancePlan>> GetFilteredQueryAsync(string filter, DateTime? creationTimeMax,
        DateTime? creationTimeMin)
    {
        // The title filter is a substring match, skipped for null or empty text. Both
        // creation-time bounds are inclusive: a minimum of 08:00 and a maximum of 17:00 keep plans
        // created from 08:00 through 17:00, including those exact instants. Giving only one bound
        // leaves the other side open.
        return (await WithDetailsAsync())
            .WhereIf(!filter.IsNullOrEmpty(), x => x.Title.Contains(filter))
            .WhereIf(creationTimeMax.HasValue, x => x.CreationTime <= creationTimeMax.Value)
            .WhereIf(creationTimeMin.HasValue, x => x.CreationTime >= creationTimeMin.Value);
    }
}
