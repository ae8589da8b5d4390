/*
 * Category repository with a filtered count, a filtered and sorted page, and an unpaged list of
 * all categories.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateCategoryRepository : IRepository<ProjectTemplateCategory, Guid>
{
    Task<long> GetCountAsync(string filter);

    Task<List<ProjectTemplateCategory>> GetListAsync(string filter, int skipCount, int maxResultCount, string sorting);

    Task<List<ProjectTemplateCategory>> GetListAllAsync();
}
