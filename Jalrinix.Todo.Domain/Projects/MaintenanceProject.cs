/*
 * Aggregate root for a tenant-scoped maintenance project tied to one plan and one device. The
 * constructor fixes plan, device, designer, level and tenant. Code, title, organization unit and
 * planned dates change later through the setter methods.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProject : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public Guid PlanId { get; protected set; }

    public Guid DeviceId { get; protected set; }

    public string? Code { get; protected set; }

    public string? Title { get; protected set; }

    public DateTime PlanBeginDate { get; protected set; }

    public DateTime PlanCompleteDate { get; protected set; }

    public DateTime? BeginDate { get; protected set; }

    public DateTime? CompleteDate { get; protected set; }

    public Guid Designer { get; protected set; }

    public int Level { get; protected set; }

    /// <summary>
    /// Stays Guid.Empty until SetOrganizationUnitId is called, for example by
    /// MaintenanceProjectManager.SetHandInfoByPlanAsync.
    /// </summary>
    public Guid OrganizationUnitId { get; protected set; }

    public MaintenanceProjectState State { get; protected set; }

    /// <summary>
    /// Parameterless constructor for ORM materialization; it assigns nothing.
    /// </summary>
    protected MaintenanceProject()
    {
    }

    public MaintenanceProject(Guid id, Guid planId, Guid deviceId, string title, DateTime planBeginDate, DateTime planCompleteDate,
        Guid designer, int level, Guid? tenantId) : base(id)
    {
        PlanId = planId;
        DeviceId = deviceId;
        Title = title;
        PlanBeginDate = planBeginDate;
        PlanCompleteDate = planCompleteDate;
        Designer = designer;
        Level = level;
        TenantId = tenantId;
        // A new project starts in the None state, and no method of this class assigns State
        // afterwards.
        State = MaintenanceProjectState.None;
    }

    public void SetCode(string code)
    {
        Code = code;
    }

    public void SetTitle(string title)
    {
        Title = title;
    }

    public void SetOrganizationUnitId(Guid organizationUnitId)
    {
        OrganizationUnitId = organizationUnitId;
    }

    /// <summary>
    /// Both planned dates are replaced together and stored as given; their order is not checked.
    /// </summary>
    public void SetPlanDate(DateTime planBeginDate, DateTime planCompleteDate)
    {
        PlanBeginDate = planBeginDate;
        PlanCompleteDate = planCompleteDate;
    }
}
