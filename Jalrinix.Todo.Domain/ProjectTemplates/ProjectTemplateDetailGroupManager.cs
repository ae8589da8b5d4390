/*
 * Domain service that reports whether a group name is unused within one template.
 */
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateDetailGroupManager : DomainService, IProjectTemplateDetailGroupManager
{
    private readonly IProjectTemplateDetailGroupRepository _projectTemplateDetailGroupRepository;

    public ProjectTemplateDetailGroupManager(IProjectTemplateDetailGroupRepository projectTemplateDetailGroupRepository)
    {
        _projectTemplateDetailGroupRepository = projectTemplateDetailGroupRepository;
    }

    public async Task<bool> CheckNameAsync(Guid templateId, string name)
    {
        // No id is excluded, so a group checked against its own current name reports it as taken;
        // the same name under another template passes.
        return await _projectTemplateDetailGroupRepository.FirstOrDefaultAsync(x => x.TemplateId == templateId && x.Name == name) == null;
    }
}
