using Jalrinix.AbpFlowable.Dtos;
using Jalrinix.Todo.Items.Dtos;
using Jalrinix.Todo.Share.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;

namespace Jalrinix.Todo.Items;

public interface ITodoItemAppService : IApplicationService
{
    Task CancelCompletedAsync(CancelCompletedDto input);

    Task CompleteItemAsync(CompleteTodoDto input);

    Task<TodoItemDto> CreateAsync(CreateTodoItemDto input);

    Task CreateOrderAsync(CreateTodoOrderInput input);

    Task DeleteAsync(Guid id);

    Task<TodoItemDto> GetAsync(Guid id);

    Task<PagedResultDto<TodoItemDto>> GetByUserAsync(GetTodoItemsByUserDto input);

    Task<PagedResultDto<TodoItemDto>> GetListAsync(GetTodoListInput input);

    /// <summary>
    /// Takes the same filter as GetListAsync but returns only the count.
    /// </summary>
    Task<int> GetListCountAsync(GetTodoListInput input);

    Task<TodoItemDto> UpdateAsync(Guid id, UpdateTodoItemDto input);

    /// <summary>
    /// The payload type comes from Jalrinix.AbpFlowable, not from this module's DTOs.
    /// </summary>
    Task WorkflowCallbackAsync(ProcessCallbackRequestDto input);

    Task<DownloadTokenResultDto> GetDownloadTokenAsync();

    Task<IRemoteStreamContent> GetListAsExcelFileAsync(TodoItemExcelDownloadDto input);
}
