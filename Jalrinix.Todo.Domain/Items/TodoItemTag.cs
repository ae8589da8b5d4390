using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Items;

public class TodoItemTag : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public string Name { get; set; }

    public bool Enabled { get; protected set; }

    protected TodoItemTag()
    {
    }

    public TodoItemTag(Guid id, string name, Guid? tenantId) : base(id)
    {
        Name = name;
        TenantId = tenantId;
        Enabled = true;
    }

    /// <summary>
    /// Only flips Enabled; tags already attached to items keep their links.
    /// </summary>
    public void SetState(bool enabled)
    {
        Enabled = enabled;
    }
}
