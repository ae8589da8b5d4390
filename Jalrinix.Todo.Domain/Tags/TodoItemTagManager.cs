/*
 * Finds a tag by exact name, or inserts a new one for the current tenant and saves it immediately.
 * The tag is handed back only if it is enabled.
 */
using Jalrinix.Todo.Items;
using Volo.Abp.Domain.Services;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.Todo.Tags;

public class TodoItemTagManager : DomainService, ITodoItemTagManager
{
    private readonly ITodoItemTagRepository _todoItemTagRepository;
    private readonly ICurrentTenant _currentTenant;

    public TodoItemTagManager(ITodoItemTagRepository todoItemTagRepository, ICurrentTenant currentTenant)
    {
        _todoItemTagRepository = todoItemTagRepository;
        _currentTenant = currentTenant;
    }

    public async Task<TodoItemTag> GetOrAddAsync(string name)
    {
        var tag = await _todoItemTagRepository.GetByNameAsync(name);
        if (tag == null)
        {
            // Passing true saves at once, so the new tag is written before this method returns.
            tag = await _todoItemTagRepository.InsertAsync(new TodoItemTag(GuidGenerator.Create(), name, _currentTenant.Id), true);
        }

        // Returns null whenever the tag's Enabled is false, even if the tag was just inserted, so
        // a null result does not mean nothing was stored.
        return tag.Enabled ? tag : null;
    }
}
