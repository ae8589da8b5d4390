/*
 * Defines the shapes for template details and their spare parts. A spare part is only a Name and a
 * Count, with no Id, so DeleteSparePartDto picks one by Name within the detail given by Id. The
 * update input has no TemplateId, so it cannot move a detail to another template.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.ProjectTemplates.Dtos;

public class ProjectTemplateDetailDto : EntityDto<Guid>
{
    public Guid TemplateId { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? GroupId { get; set; }

    public List<ProjectTemplateDetailSparePartDto> SpareParts { get; set; } = new();
}

public class ProjectTemplateDetailSparePartDto
{
    public string Name { get; set; }

    public int Count { get; set; }
}

public class CreateProjectTemplateDetailDto
{
    public Guid TemplateId { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? GroupId { get; set; }

    public List<ProjectTemplateDetailSparePartDto> SpareParts { get; set; } = new();
}

public class UpdateProjectTemplateDetailDto
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? GroupId { get; set; }

    public List<ProjectTemplateDetailSparePartDto> SpareParts { get; set; } = new();
}

public class DeleteSparePartDto
{
    public Guid Id { get; set; }

    public string Name { get; set; }
}

/// <summary>
/// TemplateId is non-nullable, so every listing is scoped to one template; GroupId and Filter are
/// optional.
/// </summary>
public class GetProjectTemplateDetailsInput : PagedAndSortedResultRequestDto
{
    public Guid TemplateId { get; set; }

    public string Filter { get; set; }

    public Guid? GroupId { get; set; }
}
