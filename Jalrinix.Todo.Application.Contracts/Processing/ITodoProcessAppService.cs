using Jalrinix.Todo.Processing.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Processing;

public interface ITodoProcessAppService : IApplicationService
{
    Task AddItemsAsync(AddItemsDto input);

    Task BeginAsync(BeginTodoDto input);

    Task<TodoProcessDto> CreateAsync(CreateTodoProcessDto input);

    Task DeleteAsync(Guid id);

    Task EndTodoAsync(EndTodoDto input);

    Task<TodoProcessDto> GetAsync(Guid id);

    Task<PagedResultDto<TodoProcessDto>> GetListAsync(GetTodoProcessRequest input);

    Task RemoveItemsAsync(RemoveItemsDto input);

    Task<TodoProcessDto> UpdateAsync(Guid id, UpdateTodoProcessDto input);
}
