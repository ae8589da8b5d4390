using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.Items;

public interface ITodoItemSourceRepository : IRepository<TodoItemSource, Guid>
{
    Task<TodoItemSource> FindByNameAsync(string name);
}
