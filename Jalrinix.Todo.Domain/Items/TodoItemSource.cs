using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Items;

public class TodoItemSource : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public string Name { get; set; }

    public string Token { get; protected set; }

    public string? SourceUrl { get; set; }

    public bool Enabled { get; protected set; }

    protected TodoItemSource()
    {
    }

    /// <summary>
    /// New sources start enabled, and Token can be set only here.
    /// </summary>
    public TodoItemSource(Guid id, string name, string token, string sourceUrl, Guid? tenantId) : base(id)
    {
        Name = name;
        Token = token;
        SourceUrl = sourceUrl;
        TenantId = tenantId;
        Enabled = true;
    }

    public void SetState(bool enabled)
    {
        Enabled = enabled;
    }
}
