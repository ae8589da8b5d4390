/*
 * Declares the template detail service. DeleteSparePartAsync takes the template id as a separate
 * argument, with the detail id and the spare part's Name in its body, because spare parts carry no
 * id.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateDetailAppService : IApplicationService
{
    Task<ProjectTemplateDetailDto> CreateAsync(CreateProjectTemplateDetailDto input);

    Task DeleteAsync(Guid id);

    Task<ProjectTemplateDetailDto> GetAsync(Guid id);

    Task<PagedResultDto<ProjectTemplateDetailDto>> GetListAsync(GetProjectTemplateDetailsInput input);

    Task<ProjectTemplateDetailDto> UpdateAsync(Guid id, UpdateProjectTemplateDetailDto input);

    Task DeleteSparePartAsync(Guid templateId, DeleteSparePartDto input);
}
