using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.Items;

public class EfCoreTodoItemTagRepository : EfCoreRepository<TodoDbContext, TodoItemTag, Guid>, ITodoItemTagRepository
{
    public EfCoreTodoItemTagRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<TodoItemTag> GetByNameAsync(string name)
    {
        return await (await GetQueryableAsync()).FirstOrDefaultAsync(x => x.Name == name);
    }

    public async Task<List<TodoItemTag>> GetListAsync(string sorting, int skipCount, int maxResultCount)
    {
        // A blank sorting string falls back to newest first. There is no filter, so paging runs
        // over all tags.
        return await (await GetQueryableAsync())
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }
}
