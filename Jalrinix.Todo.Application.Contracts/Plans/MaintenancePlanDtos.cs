/*
 * Defines the shapes for maintenance plans. A plan holds a list of details, one per device.
 * MaintenancePlanDetailDto has no Id, so the inputs below address a detail by the pair PlanId and
 * DeviceId. Detail output mixes keys with display strings for the device, organization unit and
 * duty user. Start and completion times, executing unit and order title are set through
 * SetPlanDetailOrderInfoDto, not through the create input.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Plans;

public class MaintenancePlanDto : EntityDto<Guid>
{
    public string Title { get; set; }

    public Guid OrganizationUnitId { get; set; }

    public string OrganizationUnitDisplay { get; set; }

    public MaintenancePlanState State { get; set; }

    public List<MaintenancePlanDetailDto> Details { get; set; } = new();
}

public class MaintenancePlanDetailDto
{
    public Guid PlanId { get; set; }

    /// <summary>
    /// Points back to the owning plan. If it is filled while that plan's Details also holds this
    /// object, the two form a reference cycle for serializers.
    /// </summary>
    public MaintenancePlanDto Plan { get; set; }

    public Guid DeviceId { get; set; }

    public string DeviceName { get; set; }

    public string DeviceCode { get; set; }

    public string DeviceCategory { get; set; }

    public string DevicePosition { get; set; }

    public string DeviceUseOrganizationUnit { get; set; }

    /// <summary>
    /// Sequence is a string, so sorting on it orders text: "10" comes before "9".
    /// </summary>
    public string Sequence { get; set; }

    public Guid OrganizationUnitId { get; set; }

    public string OrganizationUnitDisplay { get; set; }

    public Guid? DutyUserId { get; set; }

    public string DutyUserName { get; set; }

    public Guid? ExecOrganizationUnitId { get; set; }

    public DateTime? PlanStartTime { get; set; }

    public DateTime? PlanCompleteTime { get; set; }

    public string OrderTitle { get; set; }

    public string Remark { get; set; }

    public MaintenancePlanDetailState State { get; set; }
}

public class CreateMaintenancePlanDto
{
    public string Title { get; set; }

    public Guid OrganizationUnitId { get; set; }
}

public class CreateMaintenancePlanDetailDto
{
    public Guid DeviceId { get; set; }

    public Guid OrganizationUnitId { get; set; }

    public Guid? DutyUserId { get; set; }

    public string Remark { get; set; }
}

/// <summary>
/// Inherits every create field and adds PlanId; together with the inherited DeviceId, this pair
/// picks the detail to change.
/// </summary>
public class UpdateMaintenancePlanDetailDto : CreateMaintenancePlanDetailDto
{
    public Guid PlanId { get; set; }
}

public class AddDetailsInput
{
    public Guid PlanId { get; set; }

    public List<CreateMaintenancePlanDetailDto> Details { get; set; } = new();
}

public class CreateMaintenancePlanWithDetailsDto
{
    public CreateMaintenancePlanDto Plan { get; set; }

    public List<CreateMaintenancePlanDetailDto> Details { get; set; } = new();
}

public class RemoveMaintenancePlanDetailDto
{
    public Guid PlanId { get; set; }

    public Guid DeviceId { get; set; }
}

public class GetMaintenancePlansInput : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public DateTime? CreationTimeMax { get; set; }

    public DateTime? CreationTimeMin { get; set; }
}

public class GetPlanDetailsInput : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public DateTime? PlanStartTime { get; set; }

    public DateTime? PlanCompleteTime { get; set; }

    public bool OnlyMySelf { get; set; }

    public MaintenancePlanDetailState? State { get; set; }
}

public class SetPlanDetailOrderInfoDto
{
    public Guid PlanId { get; set; }

    public Guid DeviceId { get; set; }

    /// <summary>
    /// Unlike on the detail output, these times and ExecOrganizationUnitId are non-nullable, so
    /// each must be sent as a real value.
    /// </summary>
    public DateTime PlanStartTime { get; set; }

    public DateTime PlanCompleteTime { get; set; }

    public Guid ExecOrganizationUnitId { get; set; }

    public string OrderTitle { get; set; }
}

/// <summary>
/// Wraps a list of single-detail inputs for the batch call; the list starts empty.
/// </summary>
public class SetPlanDetailOrderInfoBatchDto
{
    public List<SetPlanDetailOrderInfoDto> Items { get; set; } = new();
}

public class SetPlanDetailDutyUserDto
{
    public Guid PlanId { get; set; }

    public Guid DeviceId { get; set; }

    public Guid UserId { get; set; }
}

/// <summary>
/// Serves as the matching list wrapper for duty users, taken by SetPlanDetailDutyUserPatchAsync.
/// </summary>
public class SetPlanDetailDutyUserPatchDto
{
    public List<SetPlanDetailDutyUserDto> Items { get; set; } = new();
}
