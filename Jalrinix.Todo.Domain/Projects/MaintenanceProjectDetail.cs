using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectDetail : CreationAuditedAggregateRoot<Guid>
{
    public Guid ProjectId { get; protected set; }

    public string? Title { get; protected set; }

    public string? Description { get; protected set; }

    public string? OrderCode { get; protected set; }

    public Guid? OrganizationUnitId { get; protected set; }

    public Guid? GroupId { get; protected set; }

    public MaintenanceProjectDetailState State { get; protected set; }

    public Guid? Handler { get; protected set; }

    public DateTime? CompleteTime { get; protected set; }

    public List<ProjectDetailSparePart> SpareParts { get; protected set; }

    public List<MaintenanceProjectDetailTodo> Todos { get; protected set; }

    protected MaintenanceProjectDetail()
    {
    }

    public MaintenanceProjectDetail(Guid id, Guid projectId, string title, string description) : base(id)
    {
        ProjectId = projectId;
        Title = title;
        Description = description;
        // A new detail starts in state None with no handler, no completion time and empty child
        // lists.
        State = MaintenanceProjectDetailState.None;
        SpareParts = new List<ProjectDetailSparePart>();
        Todos = new List<MaintenanceProjectDetailTodo>();
    }

    public void SetTitle(string title)
    {
        Title = title;
    }

    public void SetDescription(string description)
    {
        Description = description;
    }

    public void SetOrderCode(string orderCode)
    {
        OrderCode = orderCode;
    }

    public void SetOrganizationUnitId(Guid? organizationUnitId)
    {
        OrganizationUnitId = organizationUnitId;
    }

    public void SetGroupId(Guid? groupId)
    {
        GroupId = groupId;
    }

    public void SetState(MaintenanceProjectDetailState state)
    {
        State = state;
    }

    /// <summary>
    /// Stores only the handler id; State and CompleteTime are set separately through their own
    /// methods.
    /// </summary>
    public void SetHander(Guid handler)
    {
        Handler = handler;
    }

    public void SetCompleteTime(DateTime completeTime)
    {
        CompleteTime = completeTime;
    }

    /// <summary>
    /// Spare parts are keyed by exact, case-sensitive name. An existing entry has its count
    /// replaced, not added to: calling with ("bolt", 5) after ("bolt", 3) leaves one entry with
    /// Count 5. The count is stored without any range check, so zero or negative values are kept.
    /// </summary>
    public void AddOrUpdateSparePart(string name, int count)
    {
        var sparePart = SpareParts.FirstOrDefault(x => x.Name == name);
        if (sparePart == null)
        {
            SpareParts.Add(new ProjectDetailSparePart(Id, name, count));
        }
        else
        {
            sparePart.SetCount(count);
        }
    }

    public void RemoveSparePart(string name)
    {
        // Removes every entry with that name; an unknown name leaves the list unchanged.
        SpareParts.RemoveAll(x => x.Name == name);
    }

    public void AddTodo(Guid todoItemId)
    {
        if (!Todos.Any(x => x.TodoItemId == todoItemId))
        {
            Todos.Add(new MaintenanceProjectDetailTodo(Id, todoItemId));
        }
    }

    public void RemoveTodo(Guid todoItemId)
    {
        // Removing an id that is not linked leaves the list unchanged.
        Todos.RemoveAll(x => x.TodoItemId == todoItemId);
    }
}
