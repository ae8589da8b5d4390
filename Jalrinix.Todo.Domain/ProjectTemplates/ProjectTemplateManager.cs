/*
 * Domain service that builds templates with generated ids, without saving them, and checks title
 * uniqueness.
 */
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateManager : DomainService, IProjectTemplateManager
{
    private readonly IProjectTemplateRepository _projectTemplateRepository;

    public ProjectTemplateManager(IProjectTemplateRepository projectTemplateRepository)
    {
        _projectTemplateRepository = projectTemplateRepository;
    }

    public ProjectTemplate Create(string title, string description)
    {
        return new ProjectTemplate(GuidGenerator.Create(), title, description);
    }

    public async Task<bool> CheckTitleAsync(string title, Guid id)
    {
        // The given id is excluded, so an update may keep its own title. For a new template, pass
        // an id that no existing row carries.
        return await _projectTemplateRepository.FirstOrDefaultAsync(x => x.Title == title && x.Id != id) == null;
    }
}
