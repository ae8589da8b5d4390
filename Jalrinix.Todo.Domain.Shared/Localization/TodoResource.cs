namespace Jalrinix.Todo.Localization;

/// <summary>The texts of this module: Localization/Todo/zh-Hans.json.</summary>
public class TodoResource
{
}
