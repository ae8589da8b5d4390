/*
 * Tenant-aware group of details inside one template, with a name, an optional ParentId and a
 * description. Name, ParentId and Description are publicly settable, while TemplateId and TenantId
 * are fixed at construction.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateDetailGroup : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public Guid TemplateId { get; protected set; }

    public string? Name { get; set; }

    public Guid? ParentId { get; set; }

    public string? Description { get; set; }

    protected ProjectTemplateDetailGroup()
    {
    }

    public ProjectTemplateDetailGroup(Guid id, Guid templateId, string name, Guid? parentId, Guid? tenantId) : base(id)
    {
        TemplateId = templateId;
        Name = name;
        ParentId = parentId;
        TenantId = tenantId;
    }
}
