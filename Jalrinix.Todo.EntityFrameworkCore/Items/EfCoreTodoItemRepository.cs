using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Items;

public class EfCoreTodoItemRepository : EfCoreRepository<TodoDbContext, TodoItem, Guid>, ITodoItemRepository
{
    public EfCoreTodoItemRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Overrides the base detail query so ABP's detail-loading reads return items together with
    /// Source, Attachments and IdTags.
    /// </summary>
    public override async Task<IQueryable<TodoItem>> WithDetailsAsync()
    {
        return (await GetQueryableAsync())
            .Include(x => x.Source)
            .Include(x => x.Attachments)
            .Include(x => x.IdTags);
    }

    public async Task<TodoItem> GetWithDetailAsync(Guid id)
    {
        // Returns null when no item has the id instead of throwing.
        return await (await WithDetailsAsync()).FirstOrDefaultAsync(x => x.Id == id);
    }

    /// <summary>
    /// All parameters are optional, and a null or empty argument adds no condition, so calling with
    /// none counts all items.
    /// </summary>
    public async Task<int> GetCountAsync(string filter = null, Guid? sourceId = null, string sourceData = null,
        List<TodoItemState> states = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? creator = null, string userCode = null,
        Guid? dutyOfficer = null, List<Guid> dutyOrganizationUnitIds = null, string deviceCode = null,
        OutputTypes? outputType = null)
    {
        var query = await GetFilteredQueryAsync(filter, sourceId, sourceData, states, pBeginTime, pEndTime, beginTime,
            endTime, creator, userCode, dutyOfficer, dutyOrganizationUnitIds, deviceCode, outputType);
        return await query.CountAsync();
    }

    public async Task<List<TodoItem>> GetListAsync(string filter = null, Guid? sourceId = null, string sourceData = null,
        List<TodoItemState> states = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? creator = null, string userCode = null,
        Guid? dutyOfficer = null, List<Guid> dutyOrganizationUnitIds = null, string deviceCode = null,
        OutputTypes? outputType = null, string sorting = null, int skipCount = 0, int maxResultCount = int.MaxValue)
    {
        var query = await GetFilteredQueryAsync(filter, sourceId, sourceData, states, pBeginTime, pEndTime, beginTime,
            endTime, creator, userCode, dutyOfficer, dutyOrganizationUnitIds, deviceCode, outputType);
        // With the defaults, skipCount 0 and maxResultCount int.MaxValue, PageBy returns every
        // filtered row. A sort string such as "Title asc" replaces the default "CreationTime
        // desc"; it must name real properties because it is parsed at run time.
        return await query
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    private async Task<IQueryable<TodoItem>> GetFilteredQueryAsync(string filter, Guid? sourceId, string sourceData,
        List<TodoItemState> states, DateTime? pBeginTime, DateTime? pEndTime, DateTime? beginTime, DateTime? endTime,
        Guid? creator, string userCode, Guid? dutyOfficer, List<Guid> dutyOrganizationUnitIds, string deviceCode,
        OutputTypes? outputType)
    {
        // Each WhereIf adds its condition only when its argument is supplied, and all applied
        // conditions combine with AND. The free-text filter is an OR substring search over eight
        // text fields and is skipped for whitespace-only text. sourceData, userCode and deviceCode
        // are skipped only when null or empty. Time bounds are inclusive and one-sided: pBeginTime
        // alone keeps items whose PBeginTime is at or after it. userCode is matched exactly
        // against Imei, while deviceCode is a substring match. An empty states or unit list adds
        // no condition. A non-empty unit list excludes items with no DutyOrganizationUnit.
        return (await WithDetailsAsync())
            .WhereIf(!filter.IsNullOrWhiteSpace(), x =>
                x.Code.Contains(filter) || x.Title.Contains(filter) || x.Description.Contains(filter) ||
                x.DeviceCode.Contains(filter) || x.Measures.Contains(filter) || x.Remark.Contains(filter) ||
                x.ProcessCode.Contains(filter) || x.OrderCode.Contains(filter))
            .WhereIf(sourceId.HasValue, x => x.SourceId == sourceId)
            .WhereIf(!sourceData.IsNullOrEmpty(), x => x.SourceData == sourceData)
            .WhereIf(states != null && states.Count > 0, x => states.Contains(x.State))
            .WhereIf(pBeginTime.HasValue, x => x.PBeginTime >= pBeginTime)
            .WhereIf(pEndTime.HasValue, x => x.PEndTime <= pEndTime)
            .WhereIf(beginTime.HasValue, x => x.BeginTime >= beginTime)
            .WhereIf(endTime.HasValue, x => x.EndTime <= endTime)
            .WhereIf(creator.HasValue, x => x.CreatorId == creator)
            .WhereIf(!userCode.IsNullOrEmpty(), x => x.Imei == userCode)
            .WhereIf(dutyOfficer.HasValue, x => x.DutyOfficer == dutyOfficer)
            .WhereIf(dutyOrganizationUnitIds != null && dutyOrganizationUnitIds.Count > 0,
                x => x.DutyOrganizationUnit.HasValue && dutyOrganizationUnitIds.Contains(x.DutyOrganizationUnit.Value))
            .WhereIf(!deviceCode.IsNullOrEmpty(), x => x.DeviceCode.Contains(deviceCode))
            .WhereIf(outputType.HasValue, x => x.OutputType == outputType);
    }
}
