/*
 * Defines the shapes for maintenance projects. A project refers to a plan and a device by
 * non-nullable ids. Its output pairs ids with display names for the designer and organization
 * unit, and gives the handler by name only. There are two template-based inputs. One takes only
 * TemplateId and the project fields. The other also lists detail rows whose groups are given by
 * name, in up to four levels, rather than by GroupId.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectDto : EntityDto<Guid>
{
    public Guid PlanId { get; set; }

    public Guid DeviceId { get; set; }

    public string Code { get; set; }

    public string Title { get; set; }

    public DateTime PlanBeginDate { get; set; }

    public DateTime PlanCompleteDate { get; set; }

    public DateTime? BeginDate { get; set; }

    public DateTime? CompleteDate { get; set; }

    /// <summary>
    /// Designer is a non-nullable Guid. HandlerName has no id field beside it in this output.
    /// </summary>
    public Guid Designer { get; set; }

    public string DesignerName { get; set; }

    public string HandlerName { get; set; }

    public int Level { get; set; }

    public Guid OrganizationUnitId { get; set; }

    public string OrganizationUnitDisplay { get; set; }

    public MaintenanceProjectState State { get; set; }
}

public class MaintenanceProjectWidthDetailDto
{
    public MaintenanceProjectDto Project { get; set; }

    public List<MaintenanceProjectDetailDto> Details { get; set; } = new();
}

/// <summary>
/// Code, Designer, State and the actual begin and complete dates are not part of this input.
/// </summary>
public class CreateMaintenanceProjectDto
{
    public Guid PlanId { get; set; }

    public Guid DeviceId { get; set; }

    public string Title { get; set; }

    public DateTime PlanBeginDate { get; set; }

    public DateTime PlanCompleteDate { get; set; }

    public int Level { get; set; }

    public Guid OrganizationUnitId { get; set; }
}

/// <summary>
/// Only Title and OrganizationUnitId can be changed through this input; plan, device, dates and
/// Level are not present.
/// </summary>
public class UpdateMaintenanceProjectDto
{
    public string Title { get; set; }

    public Guid OrganizationUnitId { get; set; }
}

public class GetMaintenanceProjectsInput : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public Guid? PlanId { get; set; }

    public DateTime? BeginDate { get; set; }

    public DateTime? CompleteDate { get; set; }

    public DateTime? PlanBeginDate { get; set; }

    public DateTime? PlanCompleteDate { get; set; }
}

public class CreateMaintenanceProjectFromTemplateDto
{
    public Guid TemplateId { get; set; }

    public CreateMaintenanceProjectDto Project { get; set; }
}

public class CreateMaintenanceProjectWithDetailsDto
{
    public Guid TemplateId { get; set; }

    public CreateMaintenanceProjectDto Project { get; set; }

    public List<CreateMaintenanceProjectDetailWithGroupsDto> Details { get; set; } = new();
}

public class CreateMaintenanceProjectDetailWithGroupsDto
{
    public string Title { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Groups are named by text at up to four levels, unlike the GroupId used on
    /// CreateMaintenanceProjectDetailDto. Each level is a separate string that may be left unset.
    /// </summary>
    public string GroupLevel1 { get; set; }

    public string GroupLevel2 { get; set; }

    public string GroupLevel3 { get; set; }

    public string GroupLevel4 { get; set; }

    public Guid? OrganizationUnitId { get; set; }

    public List<ProjectDetailSparePartDto> SpareParts { get; set; } = new();

    public List<Guid> TodoItemIds { get; set; } = new();
}
