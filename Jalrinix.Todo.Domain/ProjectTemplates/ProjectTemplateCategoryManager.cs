/*
 * Domain service that checks whether a category name is unused.
 */
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateCategoryManager : DomainService, IProjectTemplateCategoryManager
{
    private readonly IProjectTemplateCategoryRepository _projectTemplateCategoryRepository;

    public ProjectTemplateCategoryManager(IProjectTemplateCategoryRepository projectTemplateCategoryRepository)
    {
        _projectTemplateCategoryRepository = projectTemplateCategoryRepository;
    }

    public async Task<bool> CheckNameAsync(string name, Guid? id = null)
    {
        // With id null, the Id != id term matches every row, so all categories are checked. With
        // an id, that category is skipped, so keeping its own name passes.
        return await _projectTemplateCategoryRepository.FirstOrDefaultAsync(x => x.Name == name && x.Id != id) == null;
    }
}
