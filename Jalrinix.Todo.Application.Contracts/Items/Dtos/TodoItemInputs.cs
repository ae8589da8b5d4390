using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Items.Dtos;

public class CreateTodoItemDto
{
    public string SourceToken { get; set; }

    public string SourceData { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string DeviceCode { get; set; }

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public string CallbackUrl { get; set; }

    public Guid? DutyOfficer { get; set; }

    public Guid? DutyOrganizationUnit { get; set; }

    public int Priority { get; set; }

    public string Measures { get; set; }

    public OutputTypes? OutputType { get; set; }

    public List<TodoItemAttachmentDto> Attachments { get; set; } = new();

    public List<string> TagNames { get; set; } = new();
}

public class UpdateTodoItemDto
{
    public string title { get; set; }

    public string description { get; set; }

    public string SourceData { get; set; }

    public Guid? DutyOfficer { get; set; }

    public Guid? DutyOrganizationUnit { get; set; }

    public int Priority { get; set; }

    public string Measures { get; set; }

    public OutputTypes? OutputType { get; set; }

    public List<TodoItemAttachmentDto> Attachments { get; set; } = new();

    public List<string> TagNames { get; set; } = new();
}

public class GetTodoListInput : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public Guid? SourceId { get; set; }

    public string SourceData { get; set; }

    /// <summary>
    /// State takes one value, while StateList, empty by default, can hold several.
    /// </summary>
    public TodoItemState? State { get; set; }

    public List<TodoItemState> StateList { get; set; } = new();

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    public bool OnlyMySelf { get; set; }

    public Guid? DutyOfficer { get; set; }

    public List<Guid> DutyOrganizationUnitIds { get; set; } = new();

    public bool? IncludeChildOrgs { get; set; }

    public string DeviceCode { get; set; }

    public OutputTypes? OutputType { get; set; }
}

/// <summary>
/// Adds only DownloadToken to the list filters, so an export accepts every filter that GetListAsync
/// accepts.
/// </summary>
public class TodoItemExcelDownloadDto : GetTodoListInput
{
    public string DownloadToken { get; set; }
}

/// <summary>
/// Has no user field; only Filter, DeviceCode and the inherited paging and sorting values are sent.
/// </summary>
public class GetTodoItemsByUserDto : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public string DeviceCode { get; set; }
}

public class CancelCompletedDto
{
    public Guid Id { get; set; }
}

public class CompleteTodoDto
{
    public Guid Id { get; set; }

    public string Remark { get; set; }

    public string OrderId { get; set; }

    public string OrderCode { get; set; }
}

public class CreateTodoOrderInput
{
    public Guid TodoItemId { get; set; }

    public string OrderId { get; set; }

    public string OrderCode { get; set; }
}
