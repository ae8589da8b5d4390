/*
 * Child entity of a project detail that records a named spare part and its count. The internal
 * constructor and SetCount keep creation and count changes inside the domain assembly, where
 * MaintenanceProjectDetail.AddOrUpdateSparePart uses them.
 */
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Projects;

public class ProjectDetailSparePart : Entity
{
    public Guid ProjectDetailId { get; protected set; }

    public string Name { get; protected set; }

    public int Count { get; protected set; }

    protected ProjectDetailSparePart()
    {
    }

    internal ProjectDetailSparePart(Guid projectDetailId, string name, int count)
    {
        ProjectDetailId = projectDetailId;
        Name = name;
        Count = count;
    }

    internal void SetCount(int count)
    {
        Count = count;
    }
}
