/*
 * Entity Framework Core repository for project templates. Counting and paged listing share one
 * filter by text and category.
 */
using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.ProjectTemplates;

public class EfCoreProjectTemplateRepository : EfCoreRepository<TodoDbContext, ProjectTemplate, Guid>, IProjectTemplateRepository
{
    public EfCoreProjectTemplateRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<long> GetCountAsync(string filter, Guid? categoryId)
    {
        // Applies the same filter as GetListAsync without paging, giving the total behind a page
        // request.
        return await (await GetFilteredQueryAsync(filter, categoryId)).LongCountAsync();
    }

    public async Task<List<ProjectTemplate>> GetListAsync(string filter, Guid? categoryId, int skipCount, int maxResultCount,
        string sorting)
    {
        // A blank sorting string falls back to newest first by creation time.
        return await (await GetFilteredQueryAsync(filter, categoryId))
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    private async Task<IQueryable<ProjectTemplate>> GetFilteredQueryAsync(string filter, Guid? categoryId)
    {
        // The text filter matches Title or Description by substring and is skipped for null or
        // empty text. When categoryId is supplied, only templates in that category remain.
        return (await GetQueryableAsync())
            .WhereIf(!filter.IsNullOrEmpty(), x => x.Title.Contains(filter) || x.Description.Contains(filter))
            .WhereIf(categoryId.HasValue, x => x.CategoryId == categoryId.Value);
    }
}
