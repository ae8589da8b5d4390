namespace Jalrinix.Todo.Items;

public interface ITodoItemCodeGenerator
{
    /// <summary>
    /// Takes no input, so the uniqueness of codes rests on the implementation.
    /// </summary>
    Task<string> CreateTodoItemCodeAsync();
}
