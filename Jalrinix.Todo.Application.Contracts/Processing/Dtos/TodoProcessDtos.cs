using Jalrinix.AbpExtensions;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Processing.Dtos;

public class TodoProcessDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? DutyOrganizationUnit { get; set; }

    public Guid? DutyOfficer { get; set; }

    public UserInfo DutyOfficerUserInfo { get; set; }

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    public int Level { get; set; }

    public TodoProcessState State { get; set; }

    public DateTime CreationTime { get; set; }

    public Guid? CreatorId { get; set; }
}

public class CreateTodoProcessDto
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? DutyOrganizationUnit { get; set; }

    public Guid? DutyOfficer { get; set; }

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public int Level { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<Guid> Items { get; set; } = new();
}

/// <summary>
/// Has no DutyOrganizationUnit, so an update through this input cannot set it, though it can change
/// DutyOfficer.
/// </summary>
public class UpdateTodoProcessDto
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? DutyOfficer { get; set; }

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public int Level { get; set; }
}

/// <summary>
/// Each filter is nullable or a reference type, so any of them can be left unset. Paging and
/// sorting come from the ABP base class.
/// </summary>
public class GetTodoProcessRequest : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public DateTime? PBeginTime { get; set; }

    public DateTime? PEndTime { get; set; }

    public DateTime? BeginTime { get; set; }

    public DateTime? EndTime { get; set; }

    public Guid? DutyOrganizationUnit { get; set; }

    public Guid? DutyOfficer { get; set; }

    public TodoProcessState? State { get; set; }

    public string DeviceCode { get; set; }
}

public class AddItemsDto
{
    public Guid Id { get; set; }

    public List<Guid> Items { get; set; } = new();
}

public class RemoveItemsDto
{
    public Guid Id { get; set; }

    public List<Guid> Items { get; set; } = new();
}

public class BeginTodoDto
{
    public Guid TodoProcessId { get; set; }
}

public class EndTodoDto
{
    public Guid TodoItemId { get; set; }

    public string Remark { get; set; }
}
