/*
 * Aggregate for a project template with a title, a description and an optional category. Title and
 * category change only through their Set methods, while Description is publicly settable. The
 * category starts null.
 */
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplate : CreationAuditedAggregateRoot<Guid>
{
    public string? Title { get; protected set; }

    public string? Description { get; set; }

    public Guid? CategoryId { get; protected set; }

    protected ProjectTemplate()
    {
    }

    public ProjectTemplate(Guid id, string title, string description) : base(id)
    {
        Title = title;
        Description = description;
    }

    public void SetTitle(string title)
    {
        Title = title;
    }

    public void SetCategoryId(Guid? categoryId)
    {
        CategoryId = categoryId;
    }
}
