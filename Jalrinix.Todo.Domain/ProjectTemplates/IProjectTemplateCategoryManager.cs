/*
 * Contract for checking that a category name is free, optionally ignoring one category by id.
 */
namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateCategoryManager
{
    Task<bool> CheckNameAsync(string name, Guid? id = null);
}
