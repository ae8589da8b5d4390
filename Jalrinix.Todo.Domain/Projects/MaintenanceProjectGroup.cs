/*
 * Tenant-scoped group of details within one project. ParentId allows groups to nest under another
 * group. Only Description has a public setter; name and parent change through the methods below.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectGroup : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public Guid ProjectId { get; protected set; }

    public string? Name { get; protected set; }

    public Guid? ParentId { get; protected set; }

    public string? Description { get; set; }

    protected MaintenanceProjectGroup()
    {
    }

    public MaintenanceProjectGroup(Guid id, Guid projectId, string name, Guid? parentId, Guid? tenantId) : base(id)
    {
        ProjectId = projectId;
        Name = name;
        ParentId = parentId;
        TenantId = tenantId;
    }

    public void SetName(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Accepts null, which leaves the group with no parent.
    /// </summary>
    public void SetParentId(Guid? parentId)
    {
        ParentId = parentId;
    }
}
