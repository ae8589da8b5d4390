using Jalrinix.Todo.Items.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Items;

public interface ITodoItemTagAppService : IApplicationService
{
    Task<TodoItemTagDto> CreateAsync(CreateTodoItemTagDto input);

    Task DeleteAsync(Guid id);

    Task<TodoItemTagDto> GetAsync(Guid id);

    Task<PagedResultDto<TodoItemTagDto>> GetListAsync(GetTodoItemTagListInput input);

    Task<TodoItemTagDto> UpdateAsync(Guid id, UpdateTodoItemTagDto input);
}
