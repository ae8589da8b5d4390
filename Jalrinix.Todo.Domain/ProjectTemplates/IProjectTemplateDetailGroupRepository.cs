/*
 * Group repository scoped by template: the count, the sorted page and the full list all take the
 * template id.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateDetailGroupRepository : IRepository<ProjectTemplateDetailGroup, Guid>
{
    Task<long> GetCountAsync(Guid templateId);

    Task<List<ProjectTemplateDetailGroup>> GetListAsync(Guid templateId, int skipCount, int maxResultCount, string sorting);

    Task<List<ProjectTemplateDetailGroup>> GetListAllAsync(Guid templateId);
}
