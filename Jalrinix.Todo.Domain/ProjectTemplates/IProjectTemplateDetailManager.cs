/*
 * Contract for checking that a detail title is unused within one template.
 */
namespace Jalrinix.Todo.ProjectTemplates;

public interface IProjectTemplateDetailManager
{
    Task<bool> CheckTitleAsync(Guid templateId, string title);
}
