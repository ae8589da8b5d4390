/*
 * Defines the shapes for project template categories. ParentId is nullable, so a category may have
 * no parent, and Sort is a plain int. UpdateProjectTemplateCategoryDto adds nothing to the create
 * input, so update accepts exactly the same fields, including ParentId and Sort.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.ProjectTemplates.Dtos;

public class ProjectTemplateCategoryDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string Description { get; set; }

    public int Sort { get; set; }

    public Guid? ParentId { get; set; }
}

public class CreateProjectTemplateCategoryDto
{
    public string Name { get; set; }

    public string Description { get; set; }

    public int Sort { get; set; }

    public Guid? ParentId { get; set; }
}

public class UpdateProjectTemplateCategoryDto : CreateProjectTemplateCategoryDto
{
}

public class GetProjectTemplateCategoriesInput : PagedAndSortedResultRequestDto
{
    public string Filter { get; set; }
}
