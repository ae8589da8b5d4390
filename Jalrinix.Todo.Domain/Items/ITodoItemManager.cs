namespace Jalrinix.Todo.Items;

public interface ITodoItemManager
{
    /// <summary>
    /// Fails for an unknown or disabled source, and the returned item is not saved.
    /// </summary>
    Task<TodoItem> CreateAsync(string sourceToken, string title, string description, string deviceCode, DateTime? pBeginTime,
        DateTime? pEndTime, string callbackUrl, Guid? dutyOfficer, Guid? dutyOrganizationUnit);
}
