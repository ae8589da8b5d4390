using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.Todo.Items;

public class TodoItem : CreationAuditedAggregateRoot<Guid>
{
    public Guid SourceId { get; protected set; }

    public TodoItemSource Source { get; protected set; }

    /// <summary>
    /// SourceData, Remark, Measures and OutputType have public setters, so callers change them
    /// directly rather than through Set methods.
    /// </summary>
    public string? SourceData { get; set; }

    public string? Code { get; protected set; }

    public string? Title { get; protected set; }

    public string? Description { get; protected set; }

    public string? DeviceCode { get; protected set; }

    /// <summary>
    /// The planned window is given at creation. BeginTime and EndTime start null and are set only
    /// through SetBeginTime and SetEndTime.
    /// </summary>
    public DateTime? PBeginTime { get; protected set; }

    public DateTime? PEndTime { get; protected set; }

    public DateTime? BeginTime { get; protected set; }

    public DateTime? EndTime { get; protected set; }

    public string? CallbackUrl { get; protected set; }

    public Guid? DutyOfficer { get; protected set; }

    public Guid? DutyOrganizationUnit { get; protected set; }

    public int Priority { get; protected set; }

    public TodoItemState State { get; protected set; }

    public string? Remark { get; set; }

    public string? Imei { get; protected set; }

    public string? ProcessCode { get; protected set; }

    public string? OrderId { get; protected set; }

    public string? OrderCode { get; protected set; }

    public string? Measures { get; set; }

    public OutputTypes? OutputType { get; set; }

    public List<TodoItemAttachment> Attachments { get; protected set; }

    public List<TodoItemIdTag> IdTags { get; protected set; }

    /// <summary>
    /// Parameterless constructor for the persistence layer; it leaves Attachments and IdTags null.
    /// </summary>
    protected TodoItem()
    {
    }

    public TodoItem(Guid id, Guid sourceId, string title, string description, string deviceCode, DateTime? pBeginTime,
        DateTime? pEndTime, string callbackUrl, Guid? dutyOfficer, Guid? dutyOrganizationUnit) : base(id)
    {
        SourceId = sourceId;
        Title = title;
        Description = description;
        DeviceCode = deviceCode;
        PBeginTime = pBeginTime;
        PEndTime = pEndTime;
        CallbackUrl = callbackUrl;
        DutyOfficer = dutyOfficer;
        DutyOrganizationUnit = dutyOrganizationUnit;
        // New items always begin in Default. Code, Imei, ProcessCode and the order fields stay
        // null, and Priority stays 0, until their Set methods run.
        State = TodoItemState.Default;
        // The lists are created here so that AddAttachment and AddTag can call Any on them without
        // a null check.
        Attachments = new List<TodoItemAttachment>();
        IdTags = new List<TodoItemIdTag>();
    }

    public void SetState(TodoItemState state)
    {
        State = state;
    }

    public void SetBeginTime(DateTime beginTime)
    {
        BeginTime = beginTime;
    }

    public void SetEndTime(DateTime endTime)
    {
        EndTime = endTime;
    }

    /// <summary>
    /// Replaces the order id and order code together as a pair.
    /// </summary>
    public void SetOrderCode(string orderId, string orderCode)
    {
        OrderId = orderId;
        OrderCode = orderCode;
    }

    public void SetPriority(int priority)
    {
        Priority = priority;
    }

    public void SetCode(string code)
    {
        Code = code;
    }

    public void SetImei(string imei)
    {
        Imei = imei;
    }

    public void SetTitle(string title)
    {
        Title = title;
    }

    public void SetDescription(string description)
    {
        Description = description;
    }

    public void SetDutyOrganizationUnit(Guid dutyOrganizationUnit)
    {
        DutyOrganizationUnit = dutyOrganizationUnit;
    }

    public void SetDutyOfficer(Guid dutyOfficer)
    {
        DutyOfficer = dutyOfficer;
    }

    public void SetProcessCode(string processCode)
    {
        ProcessCode = processCode;
    }

    public void AddAttachment(string fileToken, long fileSize, string fileName, string fileType)
    {
        // The duplicate check looks only at the token, so a second call with the same token but a
        // different name or size is ignored.
        if (!Attachments.Any(x => x.FileToken == fileToken))
        {
            // The link takes this item's Id, which the constructor has already set.
            Attachments.Add(new TodoItemAttachment(Id, fileToken, fileSize, fileName, fileType));
        }
    }

    public void AddTag(Guid tagId)
    {
        // Adding a tag that is already linked does nothing, so this method never adds a second
        // link for the same tag id.
        if (!IdTags.Any(x => x.TagId == tagId))
        {
            IdTags.Add(new TodoItemIdTag(Id, tagId));
        }
    }
}
