using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Processing;

public interface ITodoProcessRepository : IRepository<TodoProcess, Guid>
{
    Task<int> GetCountAsync(string filter = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? dutyOrganizationUnit = null, Guid? dutyOfficer = null,
        TodoProcessState? state = null, string deviceCode = null);

    Task<List<TodoProcess>> GetListAsync(string filter = null, DateTime? pBeginTime = null, DateTime? pEndTime = null,
        DateTime? beginTime = null, DateTime? endTime = null, Guid? dutyOrganizationUnit = null, Guid? dutyOfficer = null,
        TodoProcessState? state = null, string deviceCode = null, string sorting = null, int skipCount = 0,
        int maxResultCount = int.MaxValue);

    /// <summary>
    /// The manager passes Clock.Now here, and the result plus one becomes the sequence part of the
    /// next process code.
    /// </summary>
    Task<int> GetCountByCreationTimeAsync(DateTime date);
}
