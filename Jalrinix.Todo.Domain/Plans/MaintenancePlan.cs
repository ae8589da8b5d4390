/*
 * Aggregate for a maintenance plan owned by an organization unit, holding one detail row per
 * device. Details are keyed by DeviceId. AddDetail creates a row only when the device is absent
 * and then always overwrites its fields. UpdateDetail and SetDetailOrderInfo do nothing for
 * unknown devices, and RemoveDetail drops every row for that device. New plans start in Create
 * with an empty detail list.
 */
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Plans;

public class MaintenancePlan : CreationAuditedAggregateRoot<Guid>
{
    public string Title { get; protected set; }

    public Guid OrganizationUnitId { get; protected set; }

    public MaintenancePlanState State { get; protected set; }

    public List<MaintenancePlanDetail> Details { get; protected set; }

    protected MaintenancePlan()
    {
    }

    public MaintenancePlan(Guid id, string title, Guid organizationUnitId) : base(id)
    {
        Title = title;
        OrganizationUnitId = organizationUnitId;
        State = MaintenancePlanState.Create;
        Details = new List<MaintenancePlanDetail>();
    }

    public void SetState(MaintenancePlanState state)
    {
        State = state;
    }

    /// <summary>
    /// Works as an upsert: calling it twice for the same device leaves one row holding the values
    /// from the second call.
    /// </summary>
    public void AddDetail(Guid deviceId, string deviceName, string deviceCode, string deviceCategory, string devicePosition,
        string deviceUseOrganizationUnit, string sequence, Guid organizationUnitId, Guid? dutyUserId, string remark)
    {
        if (!Details.Any(x => x.DeviceId == deviceId))
        {
            Details.Add(new MaintenancePlanDetail(Id, deviceId));
        }
        UpdateDetail(deviceId, deviceName, deviceCode, deviceCategory, devicePosition, deviceUseOrganizationUnit, sequence,
            organizationUnitId, dutyUserId, remark);
    }

    public void UpdateDetail(Guid deviceId, string deviceName, string deviceCode, string deviceCategory, string devicePosition,
        string deviceUseOrganizationUnit, string sequence, Guid organizationUnitId, Guid? dutyUserId, string remark)
    {
        // The null-conditional call turns an unknown deviceId into a silent no-op instead of an
        // error.
        Details.FirstOrDefault(x => x.DeviceId == deviceId)?.Update(deviceName, deviceCode, deviceCategory, devicePosition,
            deviceUseOrganizationUnit, sequence, organizationUnitId, dutyUserId, remark);
    }

    public void RemoveDetail(Guid deviceId)
    {
        // Removing a device that has no row does nothing, because RemoveAll matches no entries.
        Details.RemoveAll(x => x.DeviceId == deviceId);
    }

    public void SetDetailOrderInfo(Guid deviceId, DateTime planStartTime, DateTime planCompleteTime, Guid execOrganizationUnitId,
        string orderTitle)
    {
        Details.FirstOrDefault(x => x.DeviceId == deviceId)?.SetOrderInfo(planStartTime, planCompleteTime, execOrganizationUnitId,
            orderTitle);
    }
}
