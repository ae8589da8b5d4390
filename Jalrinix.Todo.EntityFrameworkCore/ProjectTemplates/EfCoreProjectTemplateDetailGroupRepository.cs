/*
 * Entity Framework Core repository for template detail groups; every query is restricted to one
 * template id.
 */
using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.ProjectTemplates;

public class EfCoreProjectTemplateDetailGroupRepository : EfCoreRepository<TodoDbContext, ProjectTemplateDetailGroup, Guid>,
    IProjectTemplateDetailGroupRepository
{
    public EfCoreProjectTemplateDetailGroupRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public async Task<long> GetCountAsync(Guid templateId)
    {
        // Counts all of the template's groups with no other condition, matching the rows
        // GetListAsync pages over.
        return await (await GetQueryableAsync()).LongCountAsync(x => x.TemplateId == templateId);
    }

    public async Task<List<ProjectTemplateDetailGroup>> GetListAsync(Guid templateId, int skipCount, int maxResultCount, string sorting)
    {
        // The template condition is applied before ordering and paging. A blank sorting string
        // falls back to newest first.
        return await (await GetQueryableAsync())
            .Where(x => x.TemplateId == templateId)
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    public async Task<List<ProjectTemplateDetailGroup>> GetListAllAsync(Guid templateId)
    {
        // Returns every group of the template without paging and in no specified order, since no
        // OrderBy is applied.
        return await (await GetQueryableAsync()).Where(x => x.TemplateId == templateId).ToListAsync();
    }
}
