/*
 * Template repository with count and sorted page queries that share a text filter and an optional
 * category.
 */
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateRepository : IRepository<ProjectTemplate, Guid>
{
    Task<long> GetCountAsync(string filter, Guid? categoryId);

    Task<List<ProjectTemplate>> GetListAsync(string filter, Guid? categoryId, int skipCount, int maxResultCount, string sorting);
}
