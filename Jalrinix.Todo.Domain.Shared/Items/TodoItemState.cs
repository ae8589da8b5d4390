namespace Jalrinix.Todo.Items;

public enum TodoItemState
{
    Default = 0,
    Completed = 1,
    Received = 2,
    Responsed = 3,
    End = 4
}
