/*
 * Declares the maintenance project service. Besides CRUD it has two template-based creators.
 * CreateFromTemplateAsync returns nothing. CreateWithDetailsAsync also takes explicit detail rows
 * and returns the project together with its details.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectAppService : IApplicationService
{
    Task<MaintenanceProjectDto> CreateAsync(CreateMaintenanceProjectDto input);

    Task DeleteAsync(Guid id);

    Task<MaintenanceProjectDto> GetAsync(Guid id);

    Task<PagedResultDto<MaintenanceProjectDto>> GetListAsync(GetMaintenanceProjectsInput input);

    Task<MaintenanceProjectDto> UpdateAsync(Guid id, UpdateMaintenanceProjectDto input);

    Task CreateFromTemplateAsync(CreateMaintenanceProjectFromTemplateDto input);

    Task<MaintenanceProjectWidthDetailDto> CreateWithDetailsAsync(CreateMaintenanceProjectWithDetailsDto input);
}
