using Jalrinix.Todo.Items.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Items;

public interface ITodoItemSourceAppService : IApplicationService
{
    Task<TodoItemSourceDto> CreateAsync(CreateTodoItemSourceDto input);

    Task DeleteAsync(Guid id);

    Task<TodoItemSourceDto> GetAsync(Guid id);

    /// <summary>
    /// Name is the only lookup offered besides id. GetListAsync takes a plain paging input, so the
    /// list has no filter.
    /// </summary>
    Task<TodoItemSourceDto> GetByNameAsync(string name);

    Task<PagedResultDto<TodoItemSourceDto>> GetListAsync(PagedAndSortedResultRequestDto input);

    Task<TodoItemSourceDto> UpdateAsync(Guid id, UpdateTodoItemSourceDto input);
}
