/*
 * Child row of a maintenance plan for one device. It holds the device's facts as text, the
 * responsible unit and user, order scheduling data and a progress state. The constructor, Update
 * and SetOrderInfo are internal, so code outside this assembly creates and edits rows through
 * MaintenancePlan; only SetDuty is public. New rows start in 未开始, with every descriptive field
 * null until the plan fills them.
 */
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Plans;

public class MaintenancePlanDetail : Entity
{
    public Guid PlanId { get; protected set; }

    public Guid DeviceId { get; protected set; }

    /// <summary>
    /// The device fields are stored as strings and each Update replaces them all at once rather
    /// than merging.
    /// </summary>
    public string? DeviceName { get; protected set; }

    public string? DeviceCode { get; protected set; }

    public string? DeviceCategory { get; protected set; }

    public string? DevicePosition { get; protected set; }

    public string? DeviceUseOrganizationUnit { get; protected set; }

    public string? Sequence { get; protected set; }

    public Guid OrganizationUnitId { get; protected set; }

    public Guid? DutyUserId { get; protected set; }

    public Guid? ExecOrganizationUnitId { get; protected set; }

    public DateTime? PlanStartTime { get; protected set; }

    public DateTime? PlanCompleteTime { get; protected set; }

    public string? OrderTitle { get; protected set; }

    public string? Remark { get; protected set; }

    public MaintenancePlanDetailState State { get; protected set; }

    protected MaintenancePlanDetail()
    {
    }

    internal MaintenancePlanDetail(Guid planId, Guid deviceId)
    {
        PlanId = planId;
        DeviceId = deviceId;
        State = MaintenancePlanDetailState.未开始;
    }

    /// <summary>
    /// Overwrites all nine fields, so passing null for one of them clears it.
    /// </summary>
    internal void Update(string deviceName, string deviceCode, string deviceCategory, string devicePosition,
        string deviceUseOrganizationUnit, string sequence, Guid organizationUnitId, Guid? dutyUserId, string remark)
    {
        DeviceName = deviceName;
        DeviceCode = deviceCode;
        DeviceCategory = deviceCategory;
        DevicePosition = devicePosition;
        DeviceUseOrganizationUnit = deviceUseOrganizationUnit;
        Sequence = sequence;
        OrganizationUnitId = organizationUnitId;
        DutyUserId = dutyUserId;
        Remark = remark;
    }

    /// <summary>
    /// Sets the schedule and the executing unit together; State is left unchanged.
    /// </summary>
    internal void SetOrderInfo(DateTime planStartTime, DateTime planCompleteTime, Guid execOrganizationUnitId, string orderTitle)
    {
        PlanStartTime = planStartTime;
        PlanCompleteTime = planCompleteTime;
        ExecOrganizationUnitId = execOrganizationUnitId;
        OrderTitle = orderTitle;
    }

    public void SetDuty(Guid userId)
    {
        DutyUserId = userId;
    }
}
