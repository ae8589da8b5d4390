/*
 * Repository for tags that adds a lookup by name and a sorted, paged list with no filter.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Items;

public interface ITodoItemTagRepository : IRepository<TodoItemTag, Guid>
{
    Task<TodoItemTag> GetByNameAsync(string name);

    Task<List<TodoItemTag>> GetListAsync(string sorting, int skipCount, int maxResultCount);
}
