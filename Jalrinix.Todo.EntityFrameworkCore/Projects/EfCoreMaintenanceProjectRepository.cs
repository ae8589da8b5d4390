/*
 * Queries maintenance projects for filtered, paged lists and counts. GetCountAsync and
 * GetListAsync both start from GetFilteredQueryAsync, so a total and its page always use the same
 * filters. GetCountByCreationTimeAsync counts the projects created on one calendar day.
 */
using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Projects;

public class EfCoreMaintenanceProjectRepository : EfCoreRepository<TodoDbContext, MaintenanceProject, Guid>, IMaintenanceProjectRepository
{
    public EfCoreMaintenanceProjectRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<int> GetCountByCreationTimeAsync(DateTime date)
    {
        // The day is half-open: it runs from 00:00 of the given date up to, but not including,
        // 00:00 of the next day. A project created exactly at midnight therefore counts only for
        // the new day.
        var dayBegin = date.Date;
        var dayEnd = dayBegin.AddDays(1);
        return await (await GetQueryableAsync()).CountAsync(x => x.CreationTime >= dayBegin && x.CreationTime < dayEnd);
    }

    public async Task<long> GetCountAsync(string filter, Guid? planId, DateTime? beginDate, DateTime? completeDate,
        DateTime? planBeginDate, DateTime? planCompleteDate)
    {
        return await (await GetFilteredQueryAsync(filter, planId, beginDate, completeDate, planBeginDate, planCompleteDate))
            .LongCountAsync();
    }

    public async Task<List<MaintenanceProject>> GetListAsync(string filter, Guid? planId, DateTime? beginDate, DateTime? completeDate,
        DateTime? planBeginDate, DateTime? planCompleteDate, int skipCount, int maxResultCount, string sorting)
    {
        return await (await GetFilteredQueryAsync(filter, planId, beginDate, completeDate, planBeginDate, planCompleteDate))
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    private async Task<IQueryable<MaintenanceProject>> GetFilteredQueryAsync(string filter, Guid? planId, DateTime? beginDate,
        DateTime? completeDate, DateTime? planBeginDate, DateTime? planCompleteDate)
    {
        return (await WithDetailsAsync())
            .WhereIf(!filter.IsNullOrEmpty(), x => x.Title.Contains(filter) || x.Code.Contains(filter))
            .WhereIf(planId.HasValue, x => x.PlanId == planId.Value)
            .WhereIf(beginDate.HasValue, x => x.BeginDate >= beginDate.Value)
            .WhereIf(completeDate.HasValue, x => x.CompleteDate <= completeDate.Value)
            .WhereIf(planBeginDate.HasValue, x => x.PlanBeginDate >= planBeginDate.Value)
            .WhereIf(planCompleteDate.HasValue, x => x.PlanCompleteDate <= planCompleteDate.Value);
    }
}
