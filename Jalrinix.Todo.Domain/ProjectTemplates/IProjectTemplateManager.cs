/*
 * Contract for building templates and for checking that a title is free apart from one template
 * id.
 */
namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateManager
{
    ProjectTemplate Create(string title, string description);

    Task<bool> CheckTitleAsync(string title, Guid id);
}
