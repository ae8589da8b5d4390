/*
 * Data shapes for a group inside a maintenance project. There is a read shape keyed by Guid, a
 * create shape that carries the project and an optional parent, an update shape limited to name
 * and description, and a paged, sorted list query filtered by project.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectGroupDto : EntityDto<Guid>
{
    public Guid ProjectId { get; set; }

    public string Name { get; set; }

    public Guid? ParentId { get; set; }

    public string Description { get; set; }
}

public class CreateMaintenanceProjectGroupDto
{
    public Guid ProjectId { get; set; }

    public string Name { get; set; }

    public Guid? ParentId { get; set; }

    public string Description { get; set; }
}

public class UpdateMaintenanceProjectGroupDto
{
    public string Name { get; set; }

    public string Description { get; set; }
}

public class GetMaintenanceProjectGroupsInput : PagedAndSortedResultRequestDto
{
    public Guid ProjectId { get; set; }
}
