/*
 * Aggregate for one detail entry of a template, with an optional group and a list of spare parts
 * keyed by name. AddOrUpdateSparePart inserts a part when the name is new and otherwise replaces
 * its count. RemoveSparePart drops every part with that name. New details start with no group and
 * an empty part list.
 */
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.ProjectTemplates;

public class ProjectTemplateDetail : CreationAuditedAggregateRoot<Guid>
{
    public Guid TemplateId { get; protected set; }

    public string? Title { get; protected set; }

    public string? Description { get; set; }

    public Guid? GroupId { get; protected set; }

    public List<ProjectTemplateDetailSparePart> SpareParts { get; protected set; }

    protected ProjectTemplateDetail()
    {
    }

    public ProjectTemplateDetail(Guid id, Guid templateId, string title, string description) : base(id)
    {
        TemplateId = templateId;
        Title = title;
        Description = description;
        SpareParts = new List<ProjectTemplateDetailSparePart>();
    }

    public void SetTitle(string title)
    {
        Title = title;
    }

    public void SetGroupId(Guid? groupId)
    {
        GroupId = groupId;
    }

    public void AddOrUpdateSparePart(string name, int count)
    {
        // Names are compared exactly and case-sensitively in memory, so "Bolt" and "bolt" become
        // two separate parts.
        var sparePart = SpareParts.FirstOrDefault(x => x.Name == name);
        if (sparePart == null)
        {
            SpareParts.Add(new ProjectTemplateDetailSparePart(Id, name, count));
        }
        else
        {
            sparePart.SetCount(count);
        }
    }

    public void RemoveSparePart(string name)
    {
        SpareParts.RemoveAll(x => x.Name == name);
    }
}
