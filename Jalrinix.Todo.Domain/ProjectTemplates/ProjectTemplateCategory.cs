/*
 * Tenant-aware category for project templates with a name, a description, an integer Sort and an
 * optional ParentId. All four have public setters, and ParentId starts null because the
 * constructor does not take it.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateCategory : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public int Sort { get; set; }

    public Guid? ParentId { get; set; }

    protected ProjectTemplateCategory()
    {
    }

    public ProjectTemplateCategory(Guid id, string name, string description, int sort, Guid? tenantId) : base(id)
    {
        Name = name;
        Description = description;
        Sort = sort;
        TenantId = tenantId;
    }
}
