using System;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.AbpExtensions.Users.Mapping;
using Jalrinix.Todo.Authorization;
using Jalrinix.Todo.Items;
using Jalrinix.Todo.Processing.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Threading;
using Volo.Abp.Uow;

namespace Jalrinix.Todo.Processing;

/// <summary>
/// This class-level policy applies to every method, so GetAsync and GetListAsync need only this
/// policy while the others also need their own method policy.
/// </summary>
[Authorize("Todo.TodoProcess")]
public class TodoProcessAppService(
    ITodoProcessManager todoProcessManager,
    ITodoProcessRepository todoProcessRepository,
    ITodoItemRepository todoItemRepository,
    IRepository<TodoProcessItem> todoProcessItems,
    IUserMapper userMapper)
    : TodoAppService, ITodoProcessAppService
{
    private readonly ITodoProcessManager _todoProcessManager = todoProcessManager;
    private readonly ITodoProcessRepository _todoProcessRepository = todoProcessRepository;
    private readonly ITodoItemRepository _todoItemRepository = todoItemRepository;
    private readonly IRepository<TodoProcessItem> _todoProcessItems = todoProcessItems;
    private readonly IUserMapper _userMapper = userMapper;

    [Authorize("Todo.TodoProcess.Update")]
    public async Task AddItemsAsync(AddItemsDto input)
    {
        var process = await _todoProcessRepository.FindAsync(input.Id);
        if (process is null)
        {
            throw new UserFriendlyException(L["TodoProcessNotExists"]);
        }

        foreach (var item in input.Items)
        {
            var todoItem = await _todoItemRepository.FindAsync(item);
            if (todoItem is not null)
            {
                //记录处理单号
                todoItem.SetProcessCode(process.Code);
                //添加处理事项
                process.AddItem(item);
            }
        }

        await _todoProcessRepository.UpdateAsync(process);
    }

    /// <summary>
    /// The per-item updates and the order update below run in one unit of work.
    /// </summary>
    [UnitOfWork]
    [Authorize("Todo.TodoProcess.BeginItems")]
    public async Task BeginAsync(BeginTodoDto input)
    {
        var process = await _todoProcessRepository.FindAsync(input.TodoProcessId);
        if (process is null)
        {
            throw new UserFriendlyException(L["TodoProcessNotExists"]);
        }

        // Each linked item gets a start time from Clock.Now and the Responsed state and is saved
        // one by one before the order itself changes state.
        foreach (var item in process.Items)
        {
            item.TodoItem.SetBeginTime(Clock.Now);
            item.TodoItem.SetState(TodoItemState.Responsed);
            //更新事项状态
            await _todoItemRepository.UpdateAsync(item.TodoItem);
        }

        //更新处理状态
        process.SetBeginTime(Clock.Now);
        process.SetState(TodoProcessState.Responsed);
        await _todoProcessRepository.UpdateAsync(process);
    }

    [Authorize("Todo.TodoProcess.Create")]
    public async Task<TodoProcessDto> CreateAsync(CreateTodoProcessDto input)
    {
        // A null or empty item list is rejected before anything is created.
        if (input.Items is null || input.Items.Any() is false)
        {
            throw new UserFriendlyException(L["MustChooseNeedProcessTodoItems"]);
        }

        // An empty title is taken from the first chosen item; for Items [A, B], the order gets A's
        // title.
        if (input.Title.IsNullOrEmpty())
        {
            // The check above guarantees at least one id, so the cast below never sees null.
            var todoGuid = input.Items?.FirstOrDefault();
            // If that first id matches no task, a friendly message says so.
            var todoItem = await _todoItemRepository.FindAsync((Guid)todoGuid);
            if (todoItem == null)
            {
                throw new UserFriendlyException(L["TodoItemNotExists"]);
            }
            input.Title = todoItem.Title;
        }

        // The manager builds the entity from the input; the level is set separately afterwards.
        var entity = await _todoProcessManager.CreateAsync(input.Title, input.Description, input.DutyOrganizationUnit,
            input.DutyOfficer, input.PBeginTime, input.PEndTime);
        entity.SetLevel(input.Level);

        // autoSave flushes the insert before AddItemsAsync reloads the order by Id and stamps each
        // item with its code.
        entity = await _todoProcessRepository.InsertAsync(entity, autoSave: true);
        await AddItemsAsync(new AddItemsDto { Id = entity.Id, Items = input.Items });

        return Map(entity);
    }

    [Authorize("Todo.TodoProcess.Delete")]
    public async Task DeleteAsync(Guid id)
    {
        await _todoProcessRepository.DeleteAsync(id);
    }

    [UnitOfWork]
    [Authorize("Todo.TodoProcess.EndItem")]
    public async Task EndTodoAsync(EndTodoDto input)
    {
        var todoItem = await _todoItemRepository.FindAsync(input.TodoItemId);
        if (todoItem is not null)
        {
            var processItem = await _todoProcessItems.FirstOrDefaultAsync(x => x.TodoItemId == input.TodoItemId);
            if (processItem is not null)
            {
                // The access check uses the id of the order that owns the item, so only users
                // allowed to handle that order can end its items.
                await AuthorizationService.CheckAsync(new TodoAuthorizationResource
                {
                    Id = processItem.TodoProcessId
                }, TodoProcessOperations.TodoProcessHandle);

                todoItem.Remark = input.Remark;
                todoItem.SetEndTime(Clock.Now);
                todoItem.SetState(TodoItemState.End);
                await _todoItemRepository.UpdateAsync(todoItem);

                //更新处理单状态
                await _todoProcessManager.UpdateProcessStateAsync(processItem.TodoProcessId);
            }
            else
            {
                throw new UserFriendlyException(L["TodoProcessNotExists"]);
            }
        }
        else
        {
            throw new UserFriendlyException(L["TodoItemNotExists"]);
        }
    }

    public async Task<TodoProcessDto> GetAsync(Guid id)
    {
        // Unlike FindAsync, the repository's GetAsync throws when no order has this id.
        var entity = await _todoProcessRepository.GetAsync(id);
        return Map(entity);
    }

    public async Task<PagedResultDto<TodoProcessDto>> GetListAsync(GetTodoProcessRequest input)
    {
        // The count and the page take the same filters, so totalCount matches the filtered set and
        // not just the returned page.
        var totalCount = await _todoProcessRepository.GetCountAsync(input.Filter, input.PBeginTime, input.PEndTime,
            input.BeginTime, input.EndTime, input.DutyOrganizationUnit, input.DutyOfficer,
            input.State, input.DeviceCode);

        var entities = await _todoProcessRepository.GetListAsync(input.Filter, input.PBeginTime, input.PEndTime,
            input.BeginTime, input.EndTime, input.DutyOrganizationUnit, input.DutyOfficer,
            input.State, input.DeviceCode, skipCount: input.SkipCount, maxResultCount: input.MaxResultCount,
            sorting: input.Sorting);

        return new PagedResultDto<TodoProcessDto>(totalCount, entities.Select(x => Map(x)).ToList());
    }

    [Authorize("Todo.TodoProcess.Update")]
    public async Task RemoveItemsAsync(RemoveItemsDto input)
    {
        var process = await _todoProcessRepository.FindAsync(input.Id);
        if (process is null)
        {
            throw new UserFriendlyException(L["TodoProcessNotExists"]);
        }

        // Each found item's process code is cleared to an empty string and its id is dropped from
        // the order; unknown ids are skipped.
        foreach (var item in input.Items)
        {
            var todoItem = await _todoItemRepository.FindAsync(item);
            if (todoItem is not null)
            {
                //清空处理单编号
                todoItem.SetProcessCode(string.Empty);
                //从处理中移除事项
                process.RemoveItem(item);
            }
        }

        await _todoProcessRepository.UpdateAsync(process);
    }

    [Authorize("Todo.TodoProcess.Update")]
    public async Task<TodoProcessDto> UpdateAsync(Guid id, UpdateTodoProcessDto input)
    {
        // Partial update: null or empty strings and null values keep the stored value, so
        // Description cannot be cleared through this call.
        var process = await _todoProcessRepository.GetAsync(id);

        if (input.Title.IsNullOrEmpty() is false)
        {
            process.SetTitle(input.Title);
        }

        if (input.DutyOfficer.HasValue)
        {
            process.SetDutyOfficer(input.DutyOfficer.Value);
        }

        if (input.Description.IsNullOrEmpty() is false)
        {
            process.Description = input.Description;
        }

        if (input.PBeginTime is not null)
        {
            process.SetPBeginTime(input.PBeginTime.Value);
        }

        if (input.PEndTime is not null)
        {
            process.SetPEndTime(input.PEndTime.Value);
        }

        // Level is always overwritten, even when the other fields are left unchanged.
        process.SetLevel(input.Level);

        await _todoProcessRepository.UpdateAsync(process);

        return Map(process);
    }

    /// <summary>
    /// Map is synchronous, so the user lookup is run with AsyncHelper.RunSync; without a duty
    /// officer the user info stays as the object mapper left it.
    /// </summary>
    private TodoProcessDto Map(TodoProcess entity)
    {
        var dto = ObjectMapper.Map<TodoProcess, TodoProcessDto>(entity);

        if (dto.DutyOfficer.HasValue)
        {
            var user = AsyncHelper.RunSync(() => _userMapper.MapByIdAsync(dto.DutyOfficer.Value));
            dto.DutyOfficerUserInfo = user;
        }

        return dto;
    }
}

public static class TodoProcessOperations
{
    /// <summary>
    /// The requirement's Name comes from nameof and is passed to the resource check in
    /// EndTodoAsync.
    /// </summary>
    public static OperationAuthorizationRequirement TodoProcessHandle = new()
    {
        Name = nameof(TodoProcessHandle)
    };
}
