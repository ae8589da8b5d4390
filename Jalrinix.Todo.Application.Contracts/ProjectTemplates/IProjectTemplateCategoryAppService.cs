/*
 * Declares the template category service. GetListAsync pages and filters. GetListAllAsync takes no
 * input and returns a ListResultDto, which has items but no total count.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateCategoryAppService : IApplicationService
{
    Task<ProjectTemplateCategoryDto> CreateAsync(CreateProjectTemplateCategoryDto input);

    Task DeleteAsync(Guid id);

    Task<ProjectTemplateCategoryDto> GetAsync(Guid id);

    Task<PagedResultDto<ProjectTemplateCategoryDto>> GetListAsync(GetProjectTemplateCategoriesInput input);

    Task<ListResultDto<ProjectTemplateCategoryDto>> GetListAllAsync();

    Task<ProjectTemplateCategoryDto> UpdateAsync(Guid id, UpdateProjectTemplateCategoryDto input);
}
