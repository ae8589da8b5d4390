/*
 * Domain service that reports whether a detail title is free within one template.
 */
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateDetailManager : DomainService, IProjectTemplateDetailManager
{
    private readonly IProjectTemplateDetailRepository _projectTemplateDetailRepository;

    public ProjectTemplateDetailManager(IProjectTemplateDetailRepository projectTemplateDetailRepository)
    {
        _projectTemplateDetailRepository = projectTemplateDetailRepository;
    }

    public async Task<bool> CheckTitleAsync(Guid templateId, string title)
    {
        // Titles need to be unique only per template, and the check excludes no existing detail.
        return await _projectTemplateDetailRepository.FirstOrDefaultAsync(x => x.TemplateId == templateId && x.Title == title) == null;
    }
}
