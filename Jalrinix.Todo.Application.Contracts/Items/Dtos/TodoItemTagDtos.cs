/*
 * Defines the shapes for tags. Create takes only Name, update adds Enabled, and the list input
 * adds nothing to ABP's inherited paging and sorting fields.
 */
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Items.Dtos;

public class TodoItemTagDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public bool Enabled { get; set; }
}

public class CreateTodoItemTagDto
{
    public string Name { get; set; }
}

public class UpdateTodoItemTagDto
{
    public string Name { get; set; }

    public bool Enabled { get; set; }
}

public class GetTodoItemTagListInput : PagedAndSortedResultRequestDto
{
}
