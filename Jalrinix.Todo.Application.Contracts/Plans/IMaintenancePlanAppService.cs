/*
 * Declares the service for maintenance plans and their per-device details. Details have no Id of
 * their own, so every detail-level call (update, remove, order info, duty user) identifies one by
 * PlanId and DeviceId. The Batch and Patch methods take a list of the same inputs that their
 * single-item counterparts take.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Plans;

public interface IMaintenancePlanAppService : IApplicationService
{
    Task AddDetailsAsync(AddDetailsInput input);

    Task<MaintenancePlanDto> CreateAsync(CreateMaintenancePlanDto input);

    Task DeleteAsync(Guid id);

    Task<MaintenancePlanDto> GetForEditAsync(Guid id);

    Task<PagedResultDto<MaintenancePlanDto>> GetListAsync(GetMaintenancePlansInput input);

    Task RemoveDetailAsync(RemoveMaintenancePlanDetailDto input);

    Task UpdateDetailAsync(UpdateMaintenancePlanDetailDto input);

    Task<MaintenancePlanDto> CreateWithDetailsAsync(CreateMaintenancePlanWithDetailsDto input);

    Task<PagedResultDto<MaintenancePlanDetailDto>> GetPlanDetailsAsync(GetPlanDetailsInput input);

    Task SetPlanDetailOrderInfoAsync(SetPlanDetailOrderInfoDto input);

    Task SetPlanDetailOrderInfoBatchAsync(SetPlanDetailOrderInfoBatchDto input);

    Task SetPlanDetailDutyUserAsync(SetPlanDetailDutyUserDto input);

    Task SetPlanDetailDutyUserPatchAsync(SetPlanDetailDutyUserPatchDto input);
}
