/*
 * Contract for checking that a group name is unused within one template.
 */
namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateDetailGroupManager
{
    Task<bool> CheckNameAsync(Guid templateId, string name);
}
