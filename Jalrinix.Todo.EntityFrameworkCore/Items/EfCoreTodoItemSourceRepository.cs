using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Items;

public class EfCoreTodoItemSourceRepository : EfCoreRepository<TodoDbContext, TodoItemSource, Guid>, ITodoItemSourceRepository
{
    public EfCoreTodoItemSourceRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<TodoItemSource> FindByNameAsync(string name)
    {
        // Returns the first source whose Name equals the argument, or null when none does; with
        // duplicate names, which row comes first is left to the database.
        return await (await GetQueryableAsync()).FirstOrDefaultAsync(x => x.Name == name);
    }
}
