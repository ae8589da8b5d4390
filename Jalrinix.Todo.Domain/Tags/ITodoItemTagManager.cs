using Jalrinix.Todo.Items;

namespace Jalrinix.Todo.Tags;

public interface ITodoItemTagManager
{
    /// <summary>
    /// Finds or creates the tag with this name. Returns null when that tag is disabled.
    /// </summary>
    Task<TodoItemTag> GetOrAddAsync(string name);
}
