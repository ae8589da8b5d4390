/*
 * Defines the shapes for groups inside a project template. Each group carries its TemplateId and
 * an optional ParentId, so groups can nest. The update input can change Name, ParentId and
 * Description but has no TemplateId. The list input requires a TemplateId on top of ABP's paging
 * and sorting.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.ProjectTemplates.Dtos;

public class ProjectTemplateDetailGroupDto : EntityDto<Guid>
{
    public Guid TemplateId { get; set; }

    public string Name { get; set; }

    public Guid? ParentId { get; set; }

    public string Description { get; set; }
}

public class CreateProjectTemplateDetailGroupDto
{
    public Guid TemplateId { get; set; }

    public string Name { get; set; }

    public Guid? ParentId { get; set; }

    public string Description { get; set; }
}

public class UpdateProjectTemplateDetailGroupDto
{
    public string Name { get; set; }

    public Guid? ParentId { get; set; }

    public string Description { get; set; }
}

public class GetProjectTemplateDetailGroupsInput : PagedAndSortedResultRequestDto
{
    public Guid TemplateId { get; set; }
}
