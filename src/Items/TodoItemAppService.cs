using DataPipeline.Application.Contracts.OrgaizationUnits;
using Jalrinix.AbpExtensions;
using Jalrinix.AbpExtensions.Users.Mapping;
using Jalrinix.AbpFlowable.Dtos;
using Jalrinix.Todo.Authorization;
using Jalrinix.Todo.Items.Dtos;
using Jalrinix.Todo.Permissions;
using Jalrinix.Todo.Share.Dtos;
using Jalrinix.Todo.Tags;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.Caching;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.IO;
using Volo.Abp.Threading;

namespace Jalrinix.Todo.Items;

public class TodoItemAppService :
    TodoAppService,
    ITodoItemAppService
{
    private readonly ITodoItemRepository _todoItemRepository;
    private readonly ITodoItemManager _todoItemManager;
    private readonly IUserMapper _userMapper;
    private readonly IHdOrganizationUnitLookupAppService _organizationUnitLookupAppService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ITodoItemTagRepository _todoItemTagRepository;
    private readonly ITodoItemCodeGenerator _todoItemCodeGenerator;
    private readonly ITodoItemTagManager _todoItemTagManager;
    /// <summary>
    /// Holds one entry per issued Excel download token, keyed by the token string itself, so the
    /// export can check that a presented token was issued and has not yet expired.
    /// </summary>
    private readonly IDistributedCache<TodoItemExcelDownloadTokenCacheItem, string> _excelDownloadTokenCache;
    /// <summary>
    /// Used only by the Excel export, which writes its temporary workbook to a "tmp" folder under
    /// ContentRootPath.
    /// </summary>
    public IHostEnvironment HostEnvironment { get; private set; }
    public TodoItemAppService(
        IHostEnvironment hostEnvironment,
        ITodoItemRepository todoItemRepository,
        ITodoItemManager todoItemManager,
        IUserMapper userMapper,
        IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService,
        IHttpContextAccessor httpContextAccessor
        , ITodoItemTagRepository todoItemTagRepository,
        ITodoItemTagManager todoItemTagManager,
        ITodoItemCodeGenerator todoItemCodeGenerator,
        IDistributedCache<TodoItemExcelDownloadTokenCacheItem, string> excelDownloadTokenCache
        )
    {
        HostEnvironment = hostEnvironment;
        _todoItemRepository = todoItemRepository;
        _todoItemManager = todoItemManager;
        _userMapper = userMapper;
        _organizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
        _httpContextAccessor = httpContextAccessor;
        _todoItemTagRepository = todoItemTagRepository;
        _todoItemTagManager = todoItemTagManager;
        _todoItemCodeGenerator = todoItemCodeGenerator;
        _excelDownloadTokenCache = excelDownloadTokenCache;
    }

    [Authorize]
    public async Task CancelCompletedAsync(CancelCompletedDto input)
    {
        // Existence is checked before authorization, so an unknown id yields the localized "not
        // exists" message rather than an authorization failure.
        var todoItem = await _todoItemRepository.FindAsync(input.Id);
        if (todoItem == null)
        {
            throw new UserFriendlyException(L["TodoItemNotExists"]);
        }
        // The authorization resource carries only the item id, so the handler for CancelCompleted
        // has to resolve everything else from that id.
        await AuthorizationService.CheckAsync(new TodoAuthorizationResource { Id = input.Id }, TodoItemOperations.CancelCompleted);
        // Returns the item to the Default state; the end time set by CompleteItemAsync is not
        // cleared here.
        todoItem.SetState(TodoItemState.Default);
        await _todoItemRepository.UpdateAsync(todoItem);
    }

    [Authorize]
    public async Task CompleteItemAsync(CompleteTodoDto input)
    {
        var todoItem = await _todoItemRepository.FindAsync(input.Id);
        if (todoItem == null)
        {
            throw new UserFriendlyException(L["TodoItemNotExists"]);
        }

        await AuthorizationService.CheckAsync(new TodoAuthorizationResource { Id = input.Id }, TodoItemOperations.Complete);

        // The end time comes from the ABP Clock, so it follows the clock's configured kind rather
        // than raw DateTime.Now.
        todoItem.SetEndTime(Clock.Now);
        todoItem.SetState(TodoItemState.Completed);
        todoItem.Remark = input.Remark;
        // The order link is written only when both the id and the code are present; if either is
        // missing, any existing order link on the item stays unchanged.
        if (!input.OrderId.IsNullOrEmpty() && !input.OrderCode.IsNullOrEmpty())
        {
            todoItem.SetOrderCode(input.OrderId!, input.OrderCode!);
        }
        await _todoItemRepository.UpdateAsync(todoItem);
    }

    /// <summary>
    /// Anonymous callers may create items; the caller's source is identified by the SourceToken
    /// that is passed into the manager.
    /// </summary>
    [AllowAnonymous]
    public async Task<TodoItemDto> CreateAsync(CreateTodoItemDto input)
    {
        // The manager builds the entity from the core fields; the priority, code, attachments,
        // tags, app code, measures and output type are then applied before the single insert.
        var todoItem = await _todoItemManager.CreateAsync(
            input.SourceToken,
            input.Title,
            input.Description,
            input.DeviceCode,
            input.PBeginTime,
            input.PEndTime,
            input.CallbackUrl,
            input.DutyOfficer,
            input.DutyOrganizationUnit);

        todoItem.SourceData = input.SourceData;
        todoItem.SetPriority(input.Priority);

        // A fresh code is generated for every create; UpdateAsync never touches the code.
        var code = await _todoItemCodeGenerator.CreateTodoItemCodeAsync();
        todoItem.SetCode(code);

        if (input.Attachments != null)
        {
            foreach (var attachment in input.Attachments)
            {
                todoItem.AddAttachment(attachment.FileToken, attachment.FileSize, attachment.FileName, attachment.FileType);
            }
        }

        if (!input.TagNames.IsNullOrEmpty())
        {
            foreach (var tagName in input.TagNames)
            {
                // A tag name that does not exist yet is meant to be added by GetOrAddAsync; a null
                // result aborts the whole create with a "tag does not exist" message, so no item
                // is inserted.
                var tag = await this._todoItemTagManager.GetOrAddAsync(tagName);
                if (tag == null)
                {
                    throw new UserFriendlyException($"标签{tagName}不存在");
                }
                todoItem.AddTag(tag.Id);
            }
        }
        // The app code read from the current request is stored on the item only when non-empty;
        // GetByUserAsync and GetListAsync later filter on the same value.
        var imei = this._httpContextAccessor.HttpContext.GetAppCode();
        if (!imei.IsNullOrEmpty())
        {
            todoItem.SetImei(imei!);
        }

        // 设置措施
        todoItem.Measures = input.Measures;
        // 设置输出方式
        todoItem.OutputType = input.OutputType;

        // autoSave is true, so the insert is flushed immediately and the mapped DTO reflects the
        // saved entity.
        todoItem = await _todoItemRepository.InsertAsync(todoItem, true);

        return Map(todoItem);
    }

    [Authorize]
    public async Task CreateOrderAsync(CreateTodoOrderInput input)
    {
        // An unknown id is ignored silently here, unlike CompleteItemAsync, which throws.
        var item = await this._todoItemRepository.FindAsync(input.TodoItemId);
        if (item != null)
        {
            // Linking an order is checked against the Complete operation and moves the item to the
            // Received state.
            await AuthorizationService.CheckAsync(new TodoAuthorizationResource { Id = input.TodoItemId }, TodoItemOperations.Complete);
            item.SetOrderCode(input.OrderId, input.OrderCode);
            item.SetState(TodoItemState.Received);
            await this._todoItemRepository.UpdateAsync(item);
        }
    }

    [Authorize("Todo.TodoItems.Delete")]
    public async Task DeleteAsync(Guid id)
    {
        await _todoItemRepository.DeleteAsync(id);
    }

    [Authorize("Todo.TodoItems")]
    public async Task<TodoItemDto> GetAsync(Guid id)
    {
        // Loads the item with its details so that Map can fill nested data.
        var item = await _todoItemRepository.GetWithDetailAsync(id);

        if (item == null)
        {
            throw new UserFriendlyException("实体不存在！");
        }

        return Map(item);
    }

    public async Task<PagedResultDto<TodoItemDto>> GetByUserAsync(GetTodoItemsByUserDto input)
    {
        // The result is scoped to the current user and the request's app code, with no per-user
        // switch as in GetListAsync.
        var creator = this.CurrentUser.Id;
        var imei = this._httpContextAccessor.HttpContext.GetAppCode();

        // Count and page use the same filters so the total matches the items being paged.
        var count = await this._todoItemRepository.GetCountAsync(
            filter: input.Filter,
            creator: creator,
            userCode: imei,
            deviceCode: input.DeviceCode);

        var list = await this._todoItemRepository.GetListAsync(
            filter: input.Filter,
            creator: creator,
            userCode: imei,
            deviceCode: input.DeviceCode,
            sorting: input.Sorting,
            skipCount: input.SkipCount,
            maxResultCount: input.MaxResultCount);

        return new PagedResultDto<TodoItemDto>(
            count,
            list.Select(Map).ToList());
    }

    [Authorize]
    public async Task<PagedResultDto<TodoItemDto>> GetListAsync(GetTodoListInput input)
    {
        // When OnlyMySelf is false, creator is null, and both the creator filter and the app code
        // filter are dropped in the repository calls below.
        var creator = input.OnlyMySelf ? this.CurrentUser.Id : null;
        var imei = this._httpContextAccessor.HttpContext.GetAppCode();

        // Merges the single State into StateList and deduplicates: StateList [Completed] with
        // State Default gives [Completed, Default], and with State Completed it stays [Completed].
        var states = new List<TodoItemState>(input.StateList);
        if (input.State != null)
        {
            states.Add(input.State.Value);
        }
        states = states.Distinct().ToList();

        List<Guid> dutyOrganizationUnitIds = new List<Guid>(input.DutyOrganizationUnitIds);
        // With IncludeChildOrgs, the units the lookup service returns for each distinct requested
        // parent are appended; a parent listed twice is queried once, and the final Distinct
        // removes overlaps between parents and children.
        if (input.IncludeChildOrgs.GetValueOrDefault())
        {
            foreach (var organizationUnitId in input.DutyOrganizationUnitIds.Distinct())
            {
                //先查询所有
                var childOrganizationUnits = await _organizationUnitLookupAppService.GetListAllAsync(parentId: organizationUnitId);
                dutyOrganizationUnitIds.AddRange(childOrganizationUnits.Items.Select(x => x.Id).ToList());
            }
        }
        dutyOrganizationUnitIds = dutyOrganizationUnitIds.Distinct().ToList();

        // The count uses exactly the same filter arguments as the page query below, so
        // PagedResultDto reports the total over all pages.
        var count = await this._todoItemRepository.GetCountAsync(
            filter: input.Filter,
            sourceId: input.SourceId,
            sourceData: input.SourceData,
            states: states,
            pBeginTime: input.PBeginTime,
            pEndTime: input.PEndTime,
            beginTime: input.BeginTime,
            endTime: input.EndTime,
            creator: creator == null ? null : creator.Value,
            userCode: creator == null ? null : imei,
            dutyOfficer: input.DutyOfficer,
            dutyOrganizationUnitIds: dutyOrganizationUnitIds,
            deviceCode: input.DeviceCode,
            outputType: input.OutputType);

        // The paging and sorting come from the input, so SkipCount and MaxResultCount limit which
        // items are mapped.
        var list = await this._todoItemRepository.GetListAsync(
            filter: input.Filter,
            sourceId: input.SourceId,
            sourceData: input.SourceData,
            states: states,
            pBeginTime: input.PBeginTime,
            pEndTime: input.PEndTime,
            beginTime: input.BeginTime,
            endTime: input.EndTime,
            creator: creator == null ? null : creator.Value,
            userCode: creator == null ? null : imei,
            dutyOfficer: input.DutyOfficer,
            dutyOrganizationUnitIds: dutyOrganizationUnitIds,
            deviceCode: input.DeviceCode,
            outputType: input.OutputType,
            skipCount: input.SkipCount,
            maxResultCount: input.MaxResultCount,
            sorting: input.Sorting);

        return new PagedResultDto<TodoItemDto>(
            count,
            list.Select(Map).ToList());
    }

    [Authorize]
    public async Task<int> GetListCountAsync(GetTodoListInput input)
    {
        // Builds the state and organization filters the same way GetListAsync does; the two must
        // be changed together or counts and lists will disagree.
        var creator = input.OnlyMySelf ? this.CurrentUser.Id : null;
        var imei = this._httpContextAccessor.HttpContext.GetAppCode();

        var states = new List<TodoItemState>(input.StateList);
        if (input.State != null)
        {
            states.Add(input.State.Value);
        }
        states = states.Distinct().ToList();

        List<Guid> dutyOrganizationUnitIds = new List<Guid>(input.DutyOrganizationUnitIds);
        if (input.IncludeChildOrgs.GetValueOrDefault())
        {
            foreach (var organizationUnitId in input.DutyOrganizationUnitIds.Distinct())
            {
                //先查询所有
                var childOrganizationUnits = await _organizationUnitLookupAppService.GetListAllAsync(parentId: organizationUnitId);
                dutyOrganizationUnitIds.AddRange(childOrganizationUnits.Items.Select(x => x.Id).ToList());
            }
        }
        dutyOrganizationUnitIds = dutyOrganizationUnitIds.Distinct().ToList();

        return await this._todoItemRepository.GetCountAsync(
            filter: input.Filter,
            sourceId: input.SourceId,
            sourceData: input.SourceData,
            states: states,
            pBeginTime: input.PBeginTime,
            pEndTime: input.PEndTime,
            beginTime: input.BeginTime,
            endTime: input.EndTime,
            creator: creator == null ? null : creator.Value,
            userCode: creator == null ? null : imei,
            dutyOfficer: input.DutyOfficer,
            dutyOrganizationUnitIds: dutyOrganizationUnitIds,
            deviceCode: input.DeviceCode,
            outputType: input.OutputType);
    }

    [Authorize("Todo.TodoItems.Update")]
    public async Task<TodoItemDto> UpdateAsync(Guid id, UpdateTodoItemDto input)
    {
        // ABP's GetAsync throws when the id is unknown, so no null check follows.
        var todoItem = await this._todoItemRepository.GetAsync(id);

        // Tags and Source are loaded before changes so that AddTag sees the existing tags and Map
        // sees the source.
        await _todoItemRepository.EnsureCollectionLoadedAsync(todoItem, x => x.IdTags);
        await _todoItemRepository.EnsurePropertyLoadedAsync(todoItem, x => x.Source);

        todoItem.SetTitle(input.title);
        todoItem.SetDescription(input.description);
        todoItem.SetPriority(input.Priority);

        // 设置措施
        todoItem.Measures = input.Measures;
        // 设置输出方式
        todoItem.OutputType = input.OutputType;

        // Listed attachments are passed to AddAttachment; none are removed here.
        if (input.Attachments != null)
        {
            foreach (var attachment in input.Attachments)
            {
                todoItem.AddAttachment(attachment.FileToken, attachment.FileSize, attachment.FileName, attachment.FileType);
            }
        }
        // A null duty organization unit or duty officer leaves the current value unchanged,
        // whereas SourceData, Measures and OutputType are always overwritten, even with null.
        if (input.DutyOrganizationUnit.HasValue)
        {
            todoItem.SetDutyOrganizationUnit(input.DutyOrganizationUnit.Value);
        }

        if (input.DutyOfficer.HasValue)
        {
            todoItem.SetDutyOfficer(input.DutyOfficer.Value);
        }

        todoItem.SourceData = input.SourceData;

        // Tags are only added here; tags that are missing from TagNames are not removed from the
        // item.
        if (!input.TagNames.IsNullOrEmpty())
        {
            foreach (var tagName in input.TagNames)
            {
                var tag = await this._todoItemTagManager.GetOrAddAsync(tagName);
                if (tag == null)
                {
                    throw new UserFriendlyException($"标签{tagName}不存在");
                }
                todoItem.AddTag(tag.Id);
            }
        }

        await _todoItemRepository.UpdateAsync(todoItem);

        return Map(todoItem);
    }

    /// <summary>
    /// Runs synchronously because it is used as a Select delegate; the async lookups are blocked on
    /// with AsyncHelper.RunSync.
    /// </summary>
    private TodoItemDto Map(TodoItem item)
    {
        var dto = base.ObjectMapper.Map<TodoItem, TodoItemDto>(item);
        if (dto.DutyOrganizationUnit.HasValue)
        {
            // Fetches the full organization unit list on each call and matches it by id; if no
            // unit matches, the display name stays null.
            var organizationUnits = AsyncHelper.RunSync(() => _organizationUnitLookupAppService.GetListAllAsync());
            dto.DutyOrganizationUnitDisplay = organizationUnits.Items.FirstOrDefault(x => x.Id == dto.DutyOrganizationUnit.Value)?.DisplayName;
        }
        if (dto.DutyOfficer.HasValue)
        {
            // Attaches the duty officer's user info as returned by the user mapper for that id.
            var dutyOfficer = AsyncHelper.RunSync(() => this._userMapper.MapByIdAsync(dto.DutyOfficer.Value));
            dto.DutyOfficerUserInfo = dutyOfficer;
        }
        return dto;
    }

    [Authorize]
    public async Task WorkflowCallbackAsync(ProcessCallbackRequestDto input)
    {
        // A missing or non-GUID BusinessId is logged and ignored without an error being returned
        // to the workflow.
        if (input.BusinessId == null || !Guid.TryParse(input.BusinessId, out var id))
        {
            Logger.LogInformation("待办流程回调错误:BusinessId为空!");
            return;
        }
        int status;
        // The order of the checks decides the status: an empty name or one containing 通过 without
        // 不通过/未通过 gives 0; "审核不通过" fails the first test and matches the second, giving 1; a name
        // with none of the keywords gives 99.
        if (input.EndEventName.IsNullOrEmpty() || (input.EndEventName!.Contains("通过") && !input.EndEventName.Contains("不通过") && !input.EndEventName.Contains("未通过")))
        {
            Logger.LogInformation($"待办流程通过：{input.EndEventName}！");
            status = 0;//默认通过
        }
        else if (input.EndEventName.Contains("驳回") || input.EndEventName.Contains("拒绝") || input.EndEventName.Contains("不通过") || input.EndEventName.Contains("未通过"))
        {
            Logger.LogInformation($"待办流程不通过：{input.EndEventName}！");
            status = 1;//不通过
        }
        else
        {
            Logger.LogInformation($"待办流程回调错误:未知的回调状态,{input.EndEventName}！");
            status = 99;
        }
        // Only business types with the legacy matters prefix and status 0 complete the item;
        // statuses 1 and 99 only produce a log entry.
        if (input.BusinessType.StartsWith("todo.legacy.matters") && status == 0)
        {
            // 只有通过才入库
            var dto = new CompleteTodoDto
            {
                Id = id,
                OrderId = input.ProcessInstanceId,
                OrderCode = input.ProcessInstanceCode,
                Remark = input.ExtraProperties.FirstOrDefault(x => x.Key == "Remark").Value?.ToString()!,
            };
            // Goes through CompleteItemAsync, so the existence and Complete authorization checks
            // apply to the caller of this callback as well.
            await CompleteItemAsync(dto);
        }
    }

    [Authorize]
    public async Task<DownloadTokenResultDto> GetDownloadTokenAsync()
    {
        // The "N" format gives 32 hex digits with no hyphens, which is also the cache key.
        var token = Guid.NewGuid().ToString("N");

        // The entry expires 30 seconds after it is issued, so the export call must follow within
        // that window.
        await _excelDownloadTokenCache.SetAsync(
            token,
            new TodoItemExcelDownloadTokenCacheItem { Token = token },
            new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30)
            });

        return new DownloadTokenResultDto
        {
            Token = token
        };
    }

    public async Task<IRemoteStreamContent> GetListAsExcelFileAsync(TodoItemExcelDownloadDto input)
    {
        // The export has no Authorize attribute; access depends on the token having been issued by
        // GetDownloadTokenAsync and still being in the cache.
        var downloadToken = await _excelDownloadTokenCache.GetAsync(input.DownloadToken);
        if (downloadToken == null || input.DownloadToken != downloadToken.Token)
        {
            throw new AbpAuthorizationException("Invalid download token: " + input.DownloadToken);
        }

        // Reuses GetListAsync with the same filters, so its Authorize check and the input's paging
        // apply, and only that page is exported.
        var list = (await GetListAsync(input)).Items.ToList();

        // An empty result throws a "no content" message instead of producing a workbook with only
        // a header row.
        if (!list.Any())
        {
            throw new UserFriendlyException("没有任何内容！");
        }

        // The workbook is saved to a uniquely named file under ContentRootPath/tmp, read back into
        // memory and deleted before returning.
        var dir = Path.Combine(HostEnvironment.ContentRootPath, "tmp");
        DirectoryHelper.CreateIfNotExists(dir);

        var fileName = Path.Combine(dir, GuidGenerator.Create().ToString("N"));

        using (var package = new ExcelPackage())
        {
            var sheetName = "待办事项列表";
            var worksheet = package.Workbook.Worksheets.Add(sheetName);
            package.Workbook.Worksheets.MoveToStart(sheetName);

            // Row 1 holds the ten column headers in bold; the data columns below follow the same
            // order.
            worksheet.Cells[1, 1].Value = "编号";
            worksheet.Cells[1, 2].Value = "标题";
            worksheet.Cells[1, 3].Value = "描述";
            worksheet.Cells[1, 4].Value = "来源";
            worksheet.Cells[1, 5].Value = "输出措施";
            worksheet.Cells[1, 6].Value = "设备编号";
            worksheet.Cells[1, 7].Value = "计划时间";
            worksheet.Cells[1, 8].Value = "输出方式";
            worksheet.Cells[1, 9].Value = "输出跟踪";
            worksheet.Cells[1, 10].Value = "执行反馈";

            worksheet.Cells[1, 1].Style.Font.Bold = true;
            worksheet.Cells[1, 2].Style.Font.Bold = true;
            worksheet.Cells[1, 3].Style.Font.Bold = true;
            worksheet.Cells[1, 4].Style.Font.Bold = true;
            worksheet.Cells[1, 5].Style.Font.Bold = true;
            worksheet.Cells[1, 6].Style.Font.Bold = true;
            worksheet.Cells[1, 7].Style.Font.Bold = true;
            worksheet.Cells[1, 8].Style.Font.Bold = true;
            worksheet.Cells[1, 9].Style.Font.Bold = true;
            worksheet.Cells[1, 10].Style.Font.Bold = true;

            // Item i goes to row i + 2 because rows are 1-based and row 1 is the header: the first
            // item, i = 0, lands in row 2.
            for (var i = 0; i < list.Count; i++)
            {
                var location = list[i];
                worksheet.Cells[i + 1 + 1, 1].Value = location.Code;
                worksheet.Cells[i + 1 + 1, 2].Value = location.Title;
                worksheet.Cells[i + 1 + 1, 3].Value = location.Description;
                worksheet.Cells[i + 1 + 1, 4].Value = location.Source?.Name;
                worksheet.Cells[i + 1 + 1, 5].Value = location.Measures;
                worksheet.Cells[i + 1 + 1, 6].Value = location.DeviceCode;
                // The plan period is written as "begin ~ end" with date-only formatting; a missing
                // begin or end time leaves that side empty.
                worksheet.Cells[i + 1 + 1, 7].Value = $"{location.PBeginTime?.ToString("yyyy-MM-dd")} ~ {location.PEndTime?.ToString("yyyy-MM-dd")}";
                worksheet.Cells[i + 1 + 1, 7].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                // The output type is written as its OutputTypes enum name, or "N/A" when unset.
                worksheet.Cells[i + 1 + 1, 8].Value = location.OutputType.HasValue ? Enum.GetName(typeof(OutputTypes), location.OutputType.Value) : "N/A";
                worksheet.Cells[i + 1 + 1, 8].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                // The tracking column is always left empty; the feedback column holds the item's
                // Remark.
                worksheet.Cells[i + 1 + 1, 9].Value = "";
                worksheet.Cells[i + 1 + 1, 9].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                worksheet.Cells[i + 1 + 1, 10].Value = location.Remark;
                worksheet.Cells[i + 1 + 1, 10].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
            }

            package.SaveAs(new FileInfo(fileName));
        }

        // The bytes are read fully before the file is deleted, so the returned stream does not
        // depend on the temporary file.
        var bytes = await File.ReadAllBytesAsync(fileName);

        FileHelper.DeleteIfExists(fileName);

        // The download name carries the current Clock date, and the content type is the standard
        // one for .xlsx.
        return new RemoteStreamContent(
            new MemoryStream(bytes),
            $"待办事项列表-{Clock.Now.ToString("yyyy-MM-dd")}.xlsx",
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
    }
}
