using Jalrinix.AbpExtensions;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Items.Dtos;

public class TodoItemDto : EntityDto<Guid>
{
    public Guid SourceId { get; set; }

    public TodoItemSourceDto Source { get; set; }

    public string SourceData { get; set; }

    public string Code { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string DeviceCode { get; set; }

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string CallbackUrl { get; set; }

    public Guid? DutyOfficer { get; set; }

    public UserInfo DutyOfficerUserInfo { get; set; }

    public Guid? DutyOrganizationUnit { get; set; }

    public string DutyOrganizationUnitDisplay { get; set; }

    public int Priority { get; set; }

    public TodoItemState State { get; set; }

    public string Remark { get; set; }

    public string Imei { get; set; }

    public string ProcessCode { get; set; }

    public string OrderId { get; set; }

    public string OrderCode { get; set; }

    public string Measures { get; set; }

    public OutputTypes? OutputType { get; set; }

    /// <summary>
    /// Attachments and IdTags have no initializer, unlike the list properties on the create input,
    /// so they stay null until something assigns them.
    /// </summary>
    public List<TodoItemAttachmentDto> Attachments { get; set; }

    public List<TodoItemIdTagDto> IdTags { get; set; }

    public DateTime CreationTime { get; set; }

    public Guid? CreatorId { get; set; }
}

public class TodoItemAttachmentDto
{
    public string FileToken { get; set; }

    public long FileSize { get; set; }

    public string FileName { get; set; }

    public string FileType { get; set; }
}

public class TodoItemIdTagDto
{
    public Guid TodoItemId { get; set; }

    public Guid TagId { get; set; }
}

public class TodoItemEto
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string Title { get; set; }

    public TodoItemState State { get; set; }
}
