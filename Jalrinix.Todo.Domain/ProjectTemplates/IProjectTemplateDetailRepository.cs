/*
 * Detail repository scoped by template. The count and page filter by text and an optional group,
 * and the full list returns every detail of the template.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateDetailRepository : IRepository<ProjectTemplateDetail, Guid>
{
    Task<long> GetCountAsync(Guid templateId, string filter, Guid? groupId);

    Task<List<ProjectTemplateDetail>> GetListAsync(Guid templateId, string filter, Guid? groupId, int skipCount,
        int maxResultCount, string sorting);

    Task<List<ProjectTemplateDetail>> GetListAllAsync(Guid templateId);
}
