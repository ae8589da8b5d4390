using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Processing;

public class EfCoreTodoProcessRepository : EfCoreRepository<TodoDbContext, TodoProcess, Guid>, ITodoProcessRepository
{
    public EfCoreTodoProcessRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<TodoProcess>> WithDetailsAsync()
    {
        return (await GetQueryableAsync()).Include(x => x.Items).ThenInclude(x => x.TodoItem);
    }

    /// <summary>
    /// Each null or empty argument drops its condition, so calling with no arguments counts all
    /// processes.
    /// </summary>
    public async Task<int> GetCountAsync(string filter = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? dutyOrganizationUnit = null, Guid? dutyOfficer = null,
        TodoProcessState? state = null, string deviceCode = null)
    {
        var query = await GetFilteredQueryAsync(filter, pBeginTime, pEndTime, beginTime, endTime, dutyOrganizationUnit,
            dutyOfficer, state, deviceCode);
        return await query.CountAsync();
    }

    public async Task<List<TodoProcess>> GetListAsync(string filter = null, DateTime? pBeginTime = null,
        DateTime? pEndTime = null, DateTime? beginTime = null, DateTime? endTime = null, Guid? dutyOrganizationUnit = null,
        Guid? dutyOfficer = null, TodoProcessState? state = null, string deviceCode = null, string sorting = null,
        int skipCount = 0, int maxResultCount = int.MaxValue)
    {
        var query = await GetFilteredQueryAsync(filter, pBeginTime, pEndTime, beginTime, endTime, dutyOrganizationUnit,
            dutyOfficer, state, deviceCode);
        // A blank sorting string falls back to newest first, and the default maxResultCount of
        // int.MaxValue returns every matching row.
        return await query
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    public async Task<int> GetCountByCreationTimeAsync(DateTime date)
    {
        // The time part of the argument is dropped. A value at 15:30 gives a range from midnight
        // of that day up to, but not including, the next midnight. Each process therefore falls
        // into exactly one day.
        var dayBegin = date.Date;
        var dayEnd = dayBegin.AddDays(1);
        return await (await GetQueryableAsync()).CountAsync(x => x.CreationTime >= dayBegin && x.CreationTime < dayEnd);
    }

    private async Task<IQueryable<TodoProcess>> GetFilteredQueryAsync(string filter, DateTime? pBeginTime,
        DateTime? pEndTime, DateTime? beginTime, DateTime? endTime, Guid? dutyOrganizationUnit, Guid? dutyOfficer,
        TodoProcessState? state, string deviceCode)
    {
        return (await GetQueryableAsync())
            .WhereIf(!filter.IsNullOrWhiteSpace(), x =>
                x.Code.Contains(filter) || x.Title.Contains(filter) || x.Description.Contains(filter))
            .WhereIf(pBeginTime.HasValue, x => x.PBeginTime >= pBeginTime)
            .WhereIf(pEndTime.HasValue, x => x.PEndTime <= pEndTime)
            .WhereIf(beginTime.HasValue, x => x.BeginTime >= beginTime)
            .WhereIf(endTime.HasValue, x => x.EndTime <= endTime)
            .WhereIf(dutyOrganizationUnit.HasValue, x => x.DutyOrganizationUnit == dutyOrganizationUnit)
            .WhereIf(dutyOfficer.HasValue, x => x.DutyOfficer == dutyOfficer)
            .WhereIf(state.HasValue, x => x.State == state)
            .WhereIf(!deviceCode.IsNullOrEmpty(), x => x.Items.Any(i => i.TodoItem.DeviceCode.Contains(deviceCode)));
    }
}
