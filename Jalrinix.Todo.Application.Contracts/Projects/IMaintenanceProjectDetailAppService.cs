using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectDetailAppService : IApplicationService
{
    /// <summary>
    /// Takes a list of parts for one detail. Removal goes by name through RemoveSparePartAsync.
    /// </summary>
    Task AddOrUpdateSparePartAsync(AddSparePartInput input);

    Task AddTodoItemsAsync(AddTodoItemsInput input);

    Task<MaintenanceProjectDetailDto> CreateAsync(CreateMaintenanceProjectDetailDto input);

    Task CreateBatchAsync(CreateBatchMaintenanceProjectDetailDto input);

    /// <summary>
    /// Takes per-detail OrderCode and OrganizationUnitId under a single ProjectId.
    /// </summary>
    Task CreateOrderAsync(CreateOrderInput input);

    Task DeleteAsync(Guid id);

    Task<MaintenanceProjectDetailDto> GetAsync(Guid id);

    Task<PagedResultDto<MaintenanceProjectDetailDto>> GetListAsync(MaintenanceProjectDetailsInput input);

    Task<ListResultDto<MaintenanceProjectDetailDto>> GetListByOrganizationUnitAsync(GetMaintenanceProjectDetailsByOrganizationUnitInput input);

    Task RemoveSparePartAsync(RemoveSparePartDto input);

    Task RemoveTodoItemAsync(RemoveTodoItemDto input);

    Task UpdateOrganizationUnitAsync(UpdateMaintenanceProjectDetailOrganizationUnitsInput input);

    /// <summary>
    /// Returns the stored result. IMaintenanceProjectDetailResultAppService lists the results per
    /// detail.
    /// </summary>
    Task<MaintenanceProjectDetailResultDto> HandAsync(HandMaintenanceProjectDetailDto input);

    Task<MaintenanceProjectDetailDto> UpdateAsync(Guid id, UpdateMaintenanceProjectDetailDto input);
}
