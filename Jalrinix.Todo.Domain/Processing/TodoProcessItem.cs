using Jalrinix.Todo.Items;
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Processing;

public class TodoProcessItem : Entity
{
    public Guid TodoProcessId { get; protected set; }

    public Guid TodoItemId { get; protected set; }

    /// <summary>
    /// UpdateProcessStateAsync reads State through this property, so it must be loaded there or
    /// that check throws.
    /// </summary>
    public TodoItem TodoItem { get; protected set; }

    protected TodoProcessItem()
    {
    }

    public TodoProcessItem(Guid todoProcessId, Guid todoItemId)
    {
        TodoProcessId = todoProcessId;
        TodoItemId = todoItemId;
    }
}
