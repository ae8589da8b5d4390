/*
 * Defines the shapes for project templates. Output and input share Title, Description and an
 * optional CategoryId, and UpdateProjectTemplateDto adds nothing to create. The list input filters
 * by text and CategoryId on top of ABP paging.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.ProjectTemplates.Dtos;

public class ProjectTemplateDto : EntityDto<Guid>
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? CategoryId { get; set; }
}

public class CreateProjectTemplateDto
{
    public string Title { get; set; }

    public string Description { get; set; }

    public Guid? CategoryId { get; set; }
}

public class UpdateProjectTemplateDto : CreateProjectTemplateDto
{
}

public class GetProjectTemplatesInput : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }

    public Guid? CategoryId { get; set; }
}
