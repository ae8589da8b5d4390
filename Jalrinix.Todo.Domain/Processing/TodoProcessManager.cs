using Jalrinix.Todo.Items;
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.Processing;

public class TodoProcessManager : DomainService, ITodoProcessManager
{
    private readonly ITodoProcessRepository _todoProcessRepository;

    public TodoProcessManager(ITodoProcessRepository todoProcessRepository)
    {
        _todoProcessRepository = todoProcessRepository;
    }

    public async Task<TodoProcess> CreateAsync(string title, string description, Guid? dutyOrganizationUnit, Guid? dutyOfficer,
        DateTime? pBeginTime, DateTime? pEndTime)
    {
        var count = await _todoProcessRepository.GetCountByCreationTimeAsync(Clock.Now);
        // The code is the yyyyMMdd date followed by count+1 padded to three digits. With 4
        // processes counted, the suffix is 005; past 999 it grows to four digits.
        var code = Clock.Now.ToString("yyyyMMdd") + (count + 1).ToString().PadLeft(3, '0');

        return new TodoProcess(GuidGenerator.Create(), code, title, description, dutyOrganizationUnit, dutyOfficer,
            pBeginTime, pEndTime);
    }

    public async Task UpdateProcessStateAsync(Guid processId)
    {
        var process = await _todoProcessRepository.GetAsync(processId);
        if (process.Items.All(x => x.TodoItem.State == TodoItemState.End))
        {
            process.SetState(TodoProcessState.End);
            process.SetEndTime(Clock.Now);
            await _todoProcessRepository.UpdateAsync(process);
        }
    }
}
