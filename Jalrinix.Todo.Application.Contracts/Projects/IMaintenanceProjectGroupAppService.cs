/*
 * Declares the maintenance project group service: create, get, paged list, update by id and
 * delete.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectGroupAppService : IApplicationService
{
    Task<MaintenanceProjectGroupDto> CreateAsync(CreateMaintenanceProjectGroupDto input);

    Task DeleteAsync(Guid id);

    Task<MaintenanceProjectGroupDto> GetAsync(Guid id);

    Task<PagedResultDto<MaintenanceProjectGroupDto>> GetListAsync(GetMaintenanceProjectGroupsInput input);

    Task<MaintenanceProjectGroupDto> UpdateAsync(Guid id, UpdateMaintenanceProjectGroupDto input);
}
