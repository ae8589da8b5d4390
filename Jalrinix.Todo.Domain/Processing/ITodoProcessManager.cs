namespace Jalrinix.Todo.Processing;

public interface ITodoProcessManager
{
    Task<TodoProcess> CreateAsync(string title, string description, Guid? dutyOrganizationUnit, Guid? dutyOfficer,
        DateTime? pBeginTime, DateTime? pEndTime);

    /// <summary>
    /// Ends the process only when all of its items have ended.
    /// </summary>
    Task UpdateProcessStateAsync(Guid processId);
}
