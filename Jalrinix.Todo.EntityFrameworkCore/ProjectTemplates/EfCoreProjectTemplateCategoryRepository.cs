/*
 * Entity Framework Core repository for project template categories. It has a filtered, paged list
 * whose default order is the Sort field, and an unfiltered list of every category.
 */
using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.ProjectTemplates;

public class EfCoreProjectTemplateCategoryRepository : EfCoreRepository<TodoDbContext, ProjectTemplateCategory, Guid>,
    IProjectTemplateCategoryRepository
{
    public EfCoreProjectTemplateCategoryRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<long> GetCountAsync(string filter)
    {
        return await (await GetFilteredQueryAsync(filter)).LongCountAsync();
    }

    public async Task<List<ProjectTemplateCategory>> GetListAsync(string filter, int skipCount, int maxResultCount, string sorting)
    {
        // When sorting is blank the list is ordered by Sort ascending, not by creation time as in
        // the other repositories shown here.
        return await (await GetFilteredQueryAsync(filter))
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "Sort" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    public async Task<List<ProjectTemplateCategory>> GetListAllAsync()
    {
        // Returns all categories ascending by Sort without paging; categories with equal Sort
        // values have no defined relative order.
        return await (await GetQueryableAsync()).OrderBy(x => x.Sort).ToListAsync();
    }

    private async Task<IQueryable<ProjectTemplateCategory>> GetFilteredQueryAsync(string filter)
    {
        // A non-empty filter keeps categories whose Name or Description contains it; null or empty
        // text keeps all.
        return (await GetQueryableAsync())
            .WhereIf(!filter.IsNullOrEmpty(), x => x.Name.Contains(filter) || x.Description.Contains(filter));
    }
}
