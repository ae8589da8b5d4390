/*
 * Declares the template detail group service. GetListAllAsync takes only a template id and returns
 * an unpaged ListResultDto. GetListAsync takes the paged input, which also requires a TemplateId.
 * The other members are create, get, update by id and delete.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateDetailGroupAppService : IApplicationService
{
    Task<ProjectTemplateDetailGroupDto> CreateAsync(CreateProjectTemplateDetailGroupDto input);

    Task DeleteAsync(Guid id);

    Task<ProjectTemplateDetailGroupDto> GetAsync(Guid id);

    Task<ListResultDto<ProjectTemplateDetailGroupDto>> GetListAllAsync(Guid templateId);

    Task<PagedResultDto<ProjectTemplateDetailGroupDto>> GetListAsync(GetProjectTemplateDetailGroupsInput input);

    Task<ProjectTemplateDetailGroupDto> UpdateAsync(Guid id, UpdateProjectTemplateDetailGroupDto input);
}
