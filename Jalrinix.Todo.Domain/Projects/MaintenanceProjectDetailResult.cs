/*
 * Tenant-scoped record of a result reported for one project detail. It holds a remark and a list
 * of file attachments that are deduplicated by file token.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectDetailResult : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; protected set; }

    public Guid ProjectDetailId { get; protected set; }

    public string? Remark { get; protected set; }

    public List<MaintenanceProjectDetailResultAttachment> Attachments { get; protected set; }

    /// <summary>
    /// Parameterless constructor for ORM materialization; it does not create the Attachments list.
    /// </summary>
    protected MaintenanceProjectDetailResult()
    {
    }

    public MaintenanceProjectDetailResult(Guid id, Guid projectDetailId, string remark, Guid? tenantId) : base(id)
    {
        ProjectDetailId = projectDetailId;
        Remark = remark;
        TenantId = tenantId;
        Attachments = new List<MaintenanceProjectDetailResultAttachment>();
    }

    /// <summary>
    /// A file token already in the list makes the call a no-op even if name, type or size differ,
    /// so the first attachment with a given token is kept.
    /// </summary>
    public void AddAttachment(string fileToken, string fileName, string fileType, long fileSize)
    {
        if (!Attachments.Any(x => x.FileToken == fileToken))
        {
            Attachments.Add(new MaintenanceProjectDetailResultAttachment(Id, fileToken, fileName, fileType, fileSize));
        }
    }
}
