using Jalrinix.Todo.Items;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectDetailTodo : Entity
{
    public Guid ProjectDetailId { get; protected set; }

    public Guid TodoItemId { get; protected set; }

    public TodoItem TodoItem { get; protected set; }

    protected MaintenanceProjectDetailTodo()
    {
    }

    /// <summary>
    /// Internal, so links are created by MaintenanceProjectDetail.AddTodo, which passes its own Id.
    /// </summary>
    internal MaintenanceProjectDetailTodo(Guid projectDetailId, Guid todoItemId)
    {
        ProjectDetailId = projectDetailId;
        TodoItemId = todoItemId;
    }
}
