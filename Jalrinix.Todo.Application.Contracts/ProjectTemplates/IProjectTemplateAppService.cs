/*
 * Declares the project template service: create, get, paged list, update by id and delete, using
 * the shapes from ProjectTemplateDtos.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateAppService : IApplicationService
{
    Task<ProjectTemplateDto> CreateAsync(CreateProjectTemplateDto input);

    Task DeleteAsync(Guid id);

    Task<ProjectTemplateDto> GetAsync(Guid id);

    Task<PagedResultDto<ProjectTemplateDto>> GetListAsync(GetProjectTemplatesInput input);

    Task<ProjectTemplateDto> UpdateAsync(Guid id, UpdateProjectTemplateDto input);
}
