using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Items;

public class TodoItemIdTag : Entity
{
    public Guid TodoItemId { get; protected set; }

    public Guid TagId { get; protected set; }

    protected TodoItemIdTag()
    {
    }

    public TodoItemIdTag(Guid todoItemId, Guid tagId)
    {
        TodoItemId = todoItemId;
        TagId = tagId;
    }
}
