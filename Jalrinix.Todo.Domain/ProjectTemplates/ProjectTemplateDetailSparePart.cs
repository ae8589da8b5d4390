/*
 * Spare part row of a template detail holding a name and a count. Its constructor and SetCount are
 * internal, so outside this assembly it changes only through ProjectTemplateDetail.
 */
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateDetailSparePart : Entity
{
    public Guid TemplateDetailId { get; protected set; }

    public string Name { get; protected set; }

    public int Count { get; protected set; }

    protected ProjectTemplateDetailSparePart()
    {
    }

    internal ProjectTemplateDetailSparePart(Guid templateDetailId, string name, int count)
    {
        TemplateDetailId = templateDetailId;
        Name = name;
        Count = count;
    }

    internal void SetCount(int count)
    {
        Count = count;
    }
}
