using Volo.Abp;
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.Items;

public class TodoItemManager : DomainService, ITodoItemManager
{
    private readonly ITodoItemSourceRepository _todoItemSourceRepository;

    public TodoItemManager(ITodoItemSourceRepository todoItemSourceRepository)
    {
        _todoItemSourceRepository = todoItemSourceRepository;
    }

    public async Task<TodoItem> CreateAsync(string sourceToken, string title, string description, string deviceCode,
        DateTime? pBeginTime, DateTime? pEndTime, string callbackUrl, Guid? dutyOfficer, Guid? dutyOrganizationUnit)
    {
        var source = await _todoItemSourceRepository.FirstOrDefaultAsync(x => x.Token == sourceToken);
        // A missing source and a disabled source produce the same user-facing exception, and no
        // item is built.
        if (source == null || !source.Enabled)
        {
            throw new UserFriendlyException("待办来源不存在或已停用");
        }

        // The item is returned but not saved here, so the caller must insert it.
        return new TodoItem(GuidGenerator.Create(), source.Id, title, description, deviceCode, pBeginTime, pEndTime,
            callbackUrl, dutyOfficer, dutyOrganizationUnit);
    }
}
