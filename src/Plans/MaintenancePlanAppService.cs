using DataPipeline.Application.Contracts.OrgaizationUnits;
using DataPipeline.Application.Contracts.Users;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.Todo.Projects;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Threading;
using Volo.Abp.Uow;
using Volo.Abp.Users;
namespace Jalrinix.Todo.Plans;

[Authorize("Todo.Maintenance.Plan")]
public class MaintenancePlanAppService:TodoAppService, IMaintenancePlanAppService
{
    private readonly IMaintenancePlanRepository _maintenancePlanRepository;
    private readonly IHdOrganizationUnitLookupAppService _organizationUnitLookupAppService;
    private readonly IHdUserAppService _userAppService;
    private readonly IDeviceAppService _deviceAppService;
    private readonly IRepository<MaintenancePlanDetail> _planDetailRepository;
    private readonly IMaintenanceProjectManager _maintenanceProjectManager;
    protected IMaintenancePlanManager MaintenancePlanManager { get; }

    protected IAsyncQueryableExecuter AsyncQueryableExecuter { get; set; }

    public MaintenancePlanAppService(
        IMaintenancePlanManager maintenancePlanManager,
        IMaintenancePlanRepository maintenancePlanRepository,
        IRepository<MaintenancePlanDetail> maintenancePlanDetails,
        IAsyncQueryableExecuter asyncQueryableExecuter,
        IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService,
        IHdUserAppService hdUserAppService,
        IDeviceAppService deviceAppService,
        IMaintenanceProjectManager maintenanceProjectManager)
    {
        AsyncQueryableExecuter = asyncQueryableExecuter;
        MaintenancePlanManager = maintenancePlanManager;
        _maintenancePlanRepository = maintenancePlanRepository;
        _planDetailRepository = maintenancePlanDetails;
        _organizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
        _userAppService = hdUserAppService;
        _deviceAppService = deviceAppService;
        _maintenanceProjectManager = maintenanceProjectManager;
    }

    [UnitOfWork]
    [Authorize("Todo.Maintenance.Plan.Update")]
    public async Task AddDetailsAsync(AddDetailsInput input)
    {
        var plan = await _maintenancePlanRepository.GetAsync(input.PlanId);
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan, x => x.Details);
        // Details are loaded before adding so the plan works against its existing rows; the whole
        // add and update run in one unit of work.
        await AddPlanDetailsInner(input, plan);        await _maintenancePlanRepository.UpdateAsync(plan);
    }

    /// <summary>
    /// Title uniqueness is enforced in CreateInner; the plan is inserted without details, and the
    /// repository's returned entity is what gets mapped.
    /// </summary>
    [Authorize("Todo.Maintenance.Plan.Create")]
    public async Task<MaintenancePlanDto> CreateAsync(CreateMaintenancePlanDto input)
    {
        var entity = await CreateInner(input);
        entity = await _maintenancePlanRepository.InsertAsync(entity);
        return MapDto(entity);
    }

    [Authorize("Todo.Maintenance.Plan.Delete")]
    public async Task DeleteAsync(Guid id)
    {
        await _maintenancePlanRepository.DeleteAsync(id);
    }

    /// <summary>
    /// Details are loaded explicitly so the mapped DTO carries the plan's detail rows with their
    /// display fields filled by MapDto.
    /// </summary>
    public async Task<MaintenancePlanDto> GetForEditAsync(Guid id)
    {
        var plan = await _maintenancePlanRepository.GetAsync(id);
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan,x =>x.Details);
        return MapDto(plan);
        
    }

    /// <summary>
    /// Each GetOrganizationUnitDisplay call fetches the full organization unit list, so a plan with
    /// 10 details causes 11 list fetches plus one user lookup per detail that has a duty user.
    /// </summary>
    private MaintenancePlanDto MapDto(MaintenancePlan plan)
    {
        var dto = ObjectMapper.Map<MaintenancePlan, MaintenancePlanDto>(plan);
        dto.OrganizationUnitDisplay = GetOrganizationUnitDisplay(dto.OrganizationUnitId);
        foreach (var item in dto.Details)
        {
            SetPlanDetailDto(item);
        }
        return dto;
    }
    /// <summary>
    /// Fills the given DTO in place and returns it so it can be used inline in a Select; the user
    /// lookup blocks and runs only when DutyUserId is set, otherwise DutyUserName keeps its mapped
    /// value.
    /// </summary>
    private MaintenancePlanDetailDto SetPlanDetailDto(MaintenancePlanDetailDto item)
    {
        item.OrganizationUnitDisplay = GetOrganizationUnitDisplay(item.OrganizationUnitId);
        if (item.DutyUserId.HasValue)
        {
            var user = AsyncHelper.RunSync(() => _userAppService.GetAsync(item.DutyUserId.Value));
            item.DutyUserName = user.GetFullName();
        }      
        return item;
    }
    /// <summary>
    /// Count and page share the same filter and creation time range, so TotalCount covers the whole
    /// filtered set while the items are one page; listed plans are mapped without the explicit
    /// Details load used by the single-plan methods.
    /// </summary>
    public async Task<PagedResultDto<MaintenancePlanDto>> GetListAsync(GetMaintenancePlansInput input)
    {
        var totalCount = await _maintenancePlanRepository
            .GetCountAsync(input.Filter,input.CreationTimeMax,input.CreationTimeMin);

        var list = await _maintenancePlanRepository.GetListAsync(
            input.Filter,input.CreationTimeMax, input.CreationTimeMin, input.SkipCount, input.MaxResultCount, input.Sorting);
        return new PagedResultDto<MaintenancePlanDto>(
                 totalCount,
                 list.Select(x =>
                 {
                     return MapDto(x);
                 }).ToList());
    }
    [UnitOfWork]
    [Authorize("Todo.Maintenance.Plan.Update")]
    public async Task RemoveDetailAsync(RemoveMaintenancePlanDetailDto input)
    {
        var plan=await _maintenancePlanRepository.GetAsync(input.PlanId);
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan, x => x.Details);
        // Matching the detail by device id, and any handling of a device id with no detail, is
        // left to the plan's RemoveDetail.
        plan.RemoveDetail(input.DeviceId);
        await _maintenancePlanRepository.UpdateAsync(plan);
    }
    [UnitOfWork]
    [Authorize("Todo.Maintenance.Plan.Update")]
    public async Task UpdateDetailAsync(UpdateMaintenancePlanDetailDto input)
    {
        var plan = await _maintenancePlanRepository.GetAsync(input.PlanId);
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan, x => x.Details);
        // Name, code and sequence are refreshed from the device; the three string slots between
        // code and sequence are passed as empty strings. If the device lookup returns null, no
        // detail changes but UpdateAsync still runs.
        var device=await _deviceAppService.GetAsync(input.DeviceId);
        if (device != null)
        {
            var location = "";
            plan.UpdateDetail(
                input.DeviceId, device.Name, device.Code, "", location,
                "", device.Sequence, input.OrganizationUnitId,input.DutyUserId,
                input.Remark);
        }
        await _maintenancePlanRepository.UpdateAsync(plan);
    }

    private string? GetOrganizationUnitDisplay(Guid organizationUnitId)
    {
        // Searches the full list in memory by id and returns null when no unit matches.
        var organizationUnits = AsyncHelper.RunSync(() => _organizationUnitLookupAppService.GetListAllAsync());
        var organizationUnit = organizationUnits.Items.FirstOrDefault(x => x.Id == organizationUnitId);
        return organizationUnit?.DisplayName;
    }

    [UnitOfWork]
    [Authorize("Todo.Maintenance.Plan.Create")]
    public async Task<MaintenancePlanDto> CreateWithDetailsAsync(CreateMaintenancePlanWithDetailsDto input)
    {
        // Details are added to the new entity before its single insert, so plan and details are
        // saved together in this unit of work; AddPlanDetailsInner reads only Details from its
        // input, not PlanId.
        var entity = await CreateInner(input.Plan);
        await AddPlanDetailsInner(new AddDetailsInput() { PlanId = entity.Id, Details = input.Details }, entity);
        await _maintenancePlanRepository.InsertAsync(entity);
        return MapDto(entity);
    }
    /// <summary>
    /// Rejects a null title, then a title that CheckTitleAsync reports as taken, with a localized
    /// error; the entity is only built here, so callers must insert it.
    /// </summary>
    async Task<MaintenancePlan> CreateInner(CreateMaintenancePlanDto input)
    {
        Check.NotNull(input.Title, nameof(input.Title));
        if (!await MaintenancePlanManager.CheckTitleAsync(input.Title))
        {
            throw new UserFriendlyException(L["TitleAlreadyExisted", input.Title]);
        }
        var entity = MaintenancePlanManager.Create(input.Title, input.OrganizationUnitId);
        return entity;

    }
    private async Task AddPlanDetailsInner(AddDetailsInput input,MaintenancePlan entity)
    {
        // Devices are fetched one by one in input order; a detail whose device lookup returns null
        // is dropped without an error.
        foreach (var item in input.Details)
        {
            var device = await _deviceAppService.GetAsync(item.DeviceId);
            if (device != null)
            {
                var location = "";

                entity.AddDetail(
                    item.DeviceId, device.Name, device.Code, "", location,
                    "", device.Sequence, item.OrganizationUnitId,
                    item.DutyUserId, item.Remark);
            }
        }
    }
    /// <summary>
    /// Queries detail rows across all plans, then attaches each row's parent plan.
    /// </summary>
    public async Task<PagedResultDto<MaintenancePlanDetailDto>> GetPlanDetailsAsync(GetPlanDetailsInput input)
    {
        
        // The filter text matches as a substring in any of six string columns, each guarded
        // against null or empty; other filters apply only when their input is present.
        // PlanStartTime is a lower bound and PlanCompleteTime an upper bound, so a window from day
        // 1 to day 31 keeps details starting on or after day 1 and completing on or before day 31.
        var query =( await _planDetailRepository.GetQueryableAsync()).WhereIf(!input.Filter.IsNullOrEmpty(), x =>
        (!string.IsNullOrEmpty(x.DeviceCode) && x.DeviceCode.Contains(input.Filter)) ||
        (!string.IsNullOrEmpty(x.DeviceCategory) && x.DeviceCategory.Contains(input.Filter)) ||
        (!string.IsNullOrEmpty(x.DevicePosition) && x.DevicePosition.Contains(input.Filter)) ||
        (!string.IsNullOrEmpty(x.DeviceUseOrganizationUnit) && x.DeviceUseOrganizationUnit.Contains(input.Filter)) ||
        (!string.IsNullOrEmpty(x.DeviceName) && x.DeviceName.Contains(input.Filter)) ||
        (!string.IsNullOrEmpty(x.Sequence) && x.Sequence.Contains(input.Filter)))
            .WhereIf(input.PlanStartTime.HasValue, x => x.PlanStartTime.HasValue && x.PlanStartTime.Value >= input.PlanStartTime.Value)
            .WhereIf(input.PlanCompleteTime.HasValue, x => x.PlanCompleteTime.HasValue && x.PlanCompleteTime.Value <= input.PlanCompleteTime.Value)
            .WhereIf(input.OnlyMySelf, x => x.DutyUserId.HasValue && x.DutyUserId.Value == CurrentUser.GetId())
            .WhereIf(input.State.HasValue, x =>x.State==input.State.Value);

        var count = await AsyncQueryableExecuter.CountAsync(query);

        // Sorting is a dynamic LINQ string that defaults to "PlanStartTime", and paging is applied
        // after counting.
        var list = await AsyncQueryableExecuter.ToListAsync(query.OrderBy(input.Sorting??"PlanStartTime")
            .PageBy(input.SkipCount, input.MaxResultCount));
        var dtos = list.Select(x =>
        {
            var dto = SetPlanDetailDto(ObjectMapper.Map<MaintenancePlanDetail, MaintenancePlanDetailDto>(x));
            return dto;
        }).ToList();
        // Found plans are cached in this list, so a page of 20 details from 2 plans costs 2 plan
        // lookups; a plan that is not found is not cached and is looked up again for each of its
        // details. Parent plans are mapped directly, not through MapDto, so their display fields
        // stay unfilled.
        var plans = new List<MaintenancePlanDto>();
        foreach (var item in dtos)
        {
            var plan = plans.FirstOrDefault(x => x.Id == item.PlanId);
            if (plan == null)
            {
                var entity = await _maintenancePlanRepository.FindAsync(item.PlanId);
                item.Plan = ObjectMapper.Map<MaintenancePlan, MaintenancePlanDto>(entity);
                if (item.Plan != null)
                {
                    plans.Add(item.Plan);
                }
            }
            else
            {
                item.Plan = plan;
            }
        }

        return new PagedResultDto<MaintenancePlanDetailDto>(count, dtos);
    }
    [Authorize("Todo.Maintenance.Plan.SetOrderInfo")]
    public async Task SetPlanDetailOrderInfoAsync(SetPlanDetailOrderInfoDto input)
    {
        // A missing plan makes this a silent no-op, and the project manager is then not called
        // either.
        var plan = await _maintenancePlanRepository.FindAsync(input.PlanId);
        if (plan == null)
        {
            return;
        }
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan, x => x.Details);
        plan.SetDetailOrderInfo(input.DeviceId, input.PlanStartTime, input.PlanCompleteTime, input.ExecOrganizationUnitId, input.OrderTitle);
        await _maintenancePlanRepository.UpdateAsync(plan);
        // Runs after the plan update, pushing the same execution unit and times for this plan and
        // device to the maintenance project side.
        await _maintenanceProjectManager.SetHandInfoByPlanAsync(plan.Id, input.DeviceId, input.ExecOrganizationUnitId, input.PlanStartTime, input.PlanCompleteTime);
    }
    [UnitOfWork]
    [Authorize("Todo.Maintenance.Plan.SetOrderInfo")]
    public async Task SetPlanDetailOrderInfoBatchAsync(SetPlanDetailOrderInfoBatchDto input)
    {
        // Items run in order inside one unit of work; items whose plan is missing are skipped by
        // the single-item method.
        foreach (var item in input.Items)
        {
            await SetPlanDetailOrderInfoAsync(item);
        }
    }   
   

    [Authorize("Todo.Maintenance.Plan.Update")]
    public async Task SetPlanDetailDutyUserAsync(SetPlanDetailDutyUserDto input)
    {
        var plan = await _maintenancePlanRepository.FindAsync(input.PlanId);
        if (plan == null)
        {
            return;
        }
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan, x => x.Details);
        var planDetail = plan.Details.FirstOrDefault(x => x.DeviceId == input.DeviceId);
        if (planDetail != null)
        {
            // Only a detail still in the 未开始 state gets the new duty user; a missing detail or any
            // other state still leads to UpdateAsync with nothing changed.
            if (planDetail.State == MaintenancePlanDetailState.未开始)
            {
                planDetail.SetDuty(input.UserId);
            }
            
        }

        await _maintenancePlanRepository.UpdateAsync(plan);
    }
    [UnitOfWork]
    [Authorize("Todo.Maintenance.Plan.Update")]
    public async Task SetPlanDetailDutyUserPatchAsync(SetPlanDetailDutyUserPatchDto input)
    {
        // A null Items list is a no-op; otherwise items run one at a time in order within this
        // unit of work.
        if (input.Items == null) return;
        foreach (var item in input.Items)
        {
            await SetPlanDetailDutyUserAsync(item);
        }
    }
}
