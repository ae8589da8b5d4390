using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Processing;

public class TodoProcess : CreationAuditedAggregateRoot<Guid>
{
    public string Code { get; protected set; }

    public string? Title { get; protected set; }

    /// <summary>
    /// Description has a public setter, while the other fields change only through their Set
    /// methods.
    /// </summary>
    public string? Description { get; set; }

    public Guid? DutyOrganizationUnit { get; protected set; }

    public Guid? DutyOfficer { get; protected set; }

    public DateTime? PBeginTime { get; protected set; }

    public DateTime? PEndTime { get; protected set; }

    public DateTime? BeginTime { get; protected set; }

    public DateTime? EndTime { get; protected set; }

    /// <summary>
    /// Level starts at 0 and is changed only through SetLevel.
    /// </summary>
    public int Level { get; protected set; }

    public TodoProcessState State { get; protected set; }

    public List<TodoProcessItem> Items { get; protected set; }

    protected TodoProcess()
    {
    }

    public TodoProcess(Guid id, string code, string title, string description, Guid? dutyOrganizationUnit, Guid? dutyOfficer,
        DateTime? pBeginTime, DateTime? pEndTime) : base(id)
    {
        Code = code;
        Title = title;
        Description = description;
        DutyOrganizationUnit = dutyOrganizationUnit;
        DutyOfficer = dutyOfficer;
        PBeginTime = pBeginTime;
        PEndTime = pEndTime;
        State = TodoProcessState.Default;
        Items = new List<TodoProcessItem>();
    }

    public void SetTitle(string title)
    {
        Title = title;
    }

    public void SetDutyOfficer(Guid dutyOfficer)
    {
        DutyOfficer = dutyOfficer;
    }

    public void SetPBeginTime(DateTime pBeginTime)
    {
        PBeginTime = pBeginTime;
    }

    public void SetPEndTime(DateTime pEndTime)
    {
        PEndTime = pEndTime;
    }

    public void SetBeginTime(DateTime beginTime)
    {
        BeginTime = beginTime;
    }

    public void SetEndTime(DateTime endTime)
    {
        EndTime = endTime;
    }

    public void SetLevel(int level)
    {
        Level = level;
    }

    public void SetState(TodoProcessState state)
    {
        State = state;
    }

    public void AddItem(Guid todoItemId)
    {
        if (!Items.Any(x => x.TodoItemId == todoItemId))
        {
            Items.Add(new TodoProcessItem(Id, todoItemId));
        }
    }

    public void RemoveItem(Guid todoItemId)
    {
        Items.RemoveAll(x => x.TodoItemId == todoItemId);
    }
}
