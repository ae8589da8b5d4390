using Jalrinix.Todo.Items.Dtos;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectDetailDto : EntityDto<Guid>
{
    public Guid ProjectId { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string OrderCode { get; set; }

    public Guid? OrganizationUnitId { get; set; }

    public string OrganizationUnitDisplay { get; set; }

    public Guid? GroupId { get; set; }

    public MaintenanceProjectDetailState State { get; set; }

    /// <summary>
    /// Handler is only an id; no name field sits beside it here.
    /// </summary>
    public Guid? Handler { get; set; }

    public DateTime? CompleteTime { get; set; }

    public List<ProjectDetailSparePartDto> SpareParts { get; set; } = new();

    public List<TodoItemDto> Todos { get; set; } = new();
}

/// <summary>
/// Has no Id, so a spare part within a detail is told apart only by Name, as RemoveSparePartDto
/// shows.
/// </summary>
public class ProjectDetailSparePartDto
{
    public string Name { get; set; }

    public int Count { get; set; }
}

public class CreateMaintenanceProjectDetailDto
{
    public Guid ProjectId { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? OrganizationUnitId { get; set; }

    public Guid? GroupId { get; set; }
}

/// <summary>
/// Each wrapped item carries its own ProjectId, so the types let one batch mix rows from several
/// projects.
/// </summary>
public class CreateBatchMaintenanceProjectDetailDto
{
    public List<CreateMaintenanceProjectDetailDto> Items { get; set; } = new();
}

public class UpdateMaintenanceProjectDetailDto
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? OrganizationUnitId { get; set; }

    public Guid? GroupId { get; set; }
}

/// <summary>
/// ProjectId is non-nullable, so a listing always targets one project; GroupId and Filter narrow it
/// further.
/// </summary>
public class MaintenanceProjectDetailsInput : PagedAndSortedResultRequestDto
{
    public Guid ProjectId { get; set; }

    public Guid? GroupId { get; set; }

    public string Filter { get; set; }
}

public class GetMaintenanceProjectDetailsByOrganizationUnitInput
{
    public Guid ProjectId { get; set; }

    public Guid OrganizationUnitId { get; set; }
}

/// <summary>
/// Items carry no id, so an existing spare part can only be matched by its Name.
/// </summary>
public class AddSparePartInput
{
    public Guid Id { get; set; }

    public List<ProjectDetailSparePartDto> Items { get; set; } = new();
}

public class RemoveSparePartDto
{
    public Guid Id { get; set; }

    public string Name { get; set; }
}

public class AddTodoItemsInput
{
    public Guid Id { get; set; }

    public List<Guid> TodoItemIds { get; set; } = new();
}

public class RemoveTodoItemDto
{
    public Guid Id { get; set; }

    public Guid TodoItemId { get; set; }
}

/// <summary>
/// Each item pairs a detail Id with an OrderCode and a non-nullable OrganizationUnitId, while
/// ProjectId applies to the whole request.
/// </summary>
public class CreateOrderInput
{
    public Guid ProjectId { get; set; }

    public List<CreateOrderItemDto> Items { get; set; } = new();
}

public class CreateOrderItemDto
{
    public Guid Id { get; set; }

    public string OrderCode { get; set; }

    public Guid OrganizationUnitId { get; set; }
}

public class UpdateMaintenanceProjectDetailOrganizationUnitsInput
{
    public Guid ProjectId { get; set; }

    public List<MaintenanceProjectDetailOrganizationUnitDto> Items { get; set; } = new();
}

public class MaintenanceProjectDetailOrganizationUnitDto
{
    public Guid Id { get; set; }

    public Guid OrganizationUnitId { get; set; }
}

/// <summary>
/// The detail being handled is named inside Result by ProjectDetailId, not at this level.
/// </summary>
public class HandMaintenanceProjectDetailDto
{
    public Guid ProjectId { get; set; }

    public CreateMaintenanceProjectDetailResultDto Result { get; set; }
}

public class CreateMaintenanceProjectDetailResultDto
{
    public Guid ProjectDetailId { get; set; }

    public string Remark { get; set; }

    public List<MaintenanceProjectDetailResultAttachmentDto> Attachments { get; set; } = new();
}

/// <summary>
/// Repeats the create result's fields and adds the Id from EntityDto&lt;Guid&gt;.
/// </summary>
public class MaintenanceProjectDetailResultDto : EntityDto<Guid>
{
    public Guid ProjectDetailId { get; set; }

    public string Remark { get; set; }

    public List<MaintenanceProjectDetailResultAttachmentDto> Attachments { get; set; } = new();
}

public class MaintenanceProjectDetailResultAttachmentDto
{
    public string FileToken { get; set; }

    public string FileName { get; set; }

    public string FileType { get; set; }

    public long FileSize { get; set; }
}
