using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Items;

public interface ITodoItemRepository : IRepository<TodoItem, Guid>
{
    Task<TodoItem> GetWithDetailAsync(Guid id);

    Task<int> GetCountAsync(string filter = null, Guid? sourceId = null, string sourceData = null,
        List<TodoItemState> states = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? creator = null, string userCode = null,
        Guid? dutyOfficer = null, List<Guid> dutyOrganizationUnitIds = null, string deviceCode = null,
        OutputTypes? outputType = null);

    /// <summary>
    /// Takes the same filters as GetCountAsync plus sorting and paging. The defaults, skipCount 0
    /// and maxResultCount int.MaxValue, ask for every matching row starting from the first.
    /// </summary>
    Task<List<TodoItem>> GetListAsync(string filter = null, Guid? sourceId = null, string sourceData = null,
        List<TodoItemState> states = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? creator = null, string userCode = null,
        Guid? dutyOfficer = null, List<Guid> dutyOrganizationUnitIds = null, string deviceCode = null,
        OutputTypes? outputType = null, string sorting = null, int skipCount = 0, int maxResultCount = int.MaxValue);
}
