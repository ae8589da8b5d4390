/*
 * Declares project queries: a count of projects created on a given day, and a filtered, paged
 * list. The list has a count method that takes the same filters without paging or sorting.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectRepository : IRepository<MaintenanceProject, Guid>
{
    Task<int> GetCountByCreationTimeAsync(DateTime date);

    Task<long> GetCountAsync(string filter, Guid? planId, DateTime? beginDate, DateTime? completeDate, DateTime? planBeginDate,
        DateTime? planCompleteDate);

    Task<List<MaintenanceProject>> GetListAsync(string filter, Guid? planId, DateTime? beginDate, DateTime? completeDate,
        DateTime? planBeginDate, DateTime? planCompleteDate, int skipCount, int maxResultCount, string sorting);
}
