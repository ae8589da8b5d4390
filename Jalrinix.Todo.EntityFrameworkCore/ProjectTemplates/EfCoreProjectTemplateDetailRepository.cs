/*
 * Entity Framework Core repository for template details. Every query loads each detail's spare
 * parts and is restricted to one template. Count and page share one filter query with optional
 * text and group conditions.
 */
using System.Linq.Dynamic.Core;
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Jalrinix.Todo.ProjectTemplates;

public class EfCoreProjectTemplateDetailRepository : EfCoreRepository<TodoDbContext, ProjectTemplateDetail, Guid>,
    IProjectTemplateDetailRepository
{
    public EfCoreProjectTemplateDetailRepository(IDbContextProvider<TodoDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public override async Task<IQueryable<ProjectTemplateDetail>> WithDetailsAsync()
    {
        // Makes every read in this class, and ABP's detail-loading reads, include each detail's
        // SpareParts.
        return (await GetQueryableAsync()).Include(x => x.SpareParts);
    }

    public async Task<long> GetCountAsync(Guid templateId, string filter, Guid? groupId)
    {
        return await (await GetFilteredQueryAsync(templateId, filter, groupId)).LongCountAsync();
    }

    public async Task<List<ProjectTemplateDetail>> GetListAsync(Guid templateId, string filter, Guid? groupId, int skipCount,
        int maxResultCount, string sorting)
    {
        // A blank sorting string falls back to "CreationTime desc"; paging runs after the
        // template, text and group conditions.
        return await (await GetFilteredQueryAsync(templateId, filter, groupId))
            .OrderBy(sorting.IsNullOrWhiteSpace() ? "CreationTime desc" : sorting)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync();
    }

    public async Task<List<ProjectTemplateDetail>> GetListAllAsync(Guid templateId)
    {
        // Returns every detail of the template with spare parts: no text or group filter, no
        // paging, and no defined order.
        return await (await WithDetailsAsync()).Where(x => x.TemplateId == templateId).ToListAsync();
    }

    private async Task<IQueryable<ProjectTemplateDetail>> GetFilteredQueryAsync(Guid templateId, string filter, Guid? groupId)
    {
        // templateId is always applied. A non-empty filter matches Title or Description by
        // substring. A supplied groupId keeps only that group's details, so details with no group
        // drop out whenever a group is given.
        return (await WithDetailsAsync())
            .Where(x => x.TemplateId == templateId)
            .WhereIf(!filter.IsNullOrEmpty(), x => x.Title.Contains(filter) || x.Description.Contains(filter))
            .WhereIf(groupId.HasValue, x => x.GroupId == groupId.Value);
    }
}
