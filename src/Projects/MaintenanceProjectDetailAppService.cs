using Jalrinix.AbpFlowable;
using Jalrinix.Todo;
using Jalrinix.Todo.Items;
using Jalrinix.Todo.Items.Dtos;
using Jalrinix.WorkOrder.Orders;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using DataPipeline.Application.Contracts.OrgaizationUnits;
using DataPipeline.Application.Contracts.Users;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Users;


namespace Jalrinix.Todo.Projects
{   
    /// <summary>
    /// The class-level policy applies to every method, and the method-level attributes add a
    /// Create, Update or Delete permission on top of it, so GetAsync, the list methods and
    /// HandAsync need only this base policy.
    /// </summary>
    [Authorize("Todo.Maintenance.ProjectDetails")]
    public class MaintenanceProjectDetailAppService : TodoAppService , IMaintenanceProjectDetailAppService
    {
        /// <summary>
        /// These repositories and services come in through the constructor; the organization-unit
        /// lookup service both checks unit ids and resolves display names.
        /// </summary>
        private readonly IMaintenanceProjectRepository _maintenanceProjectRepository;
        private readonly IMaintenanceProjectDetailRepository _maintenanceProjectDetailRepository;
        private readonly IHdOrganizationUnitLookupAppService _organizationUnitLookupAppService;
        private readonly IHdUserAppService _userAppService;
        private readonly ITodoItemRepository _todoItemRepository;
        private readonly IOrderAppService _orderAppService;
        private readonly IMaintenanceProjectDetailResultRepository _maintenanceProjectDetailResultRepository;
        private readonly IMaintenanceProjectGroupRepository _maintenanceProjectGroupRepository;
        public MaintenanceProjectDetailAppService(IMaintenanceProjectRepository maintenanceProjectRepository,
            IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService, IHdUserAppService hdUserAppService,
            IMaintenanceProjectDetailRepository maintenanceProjectDetailRepository,
            ITodoItemRepository todoItemRepository, IOrderAppService orderAppService,
            IMaintenanceProjectDetailResultRepository maintenanceProjectDetailResultRepository,
            IMaintenanceProjectGroupRepository maintenanceProjectGroupRepository)
        {
            _maintenanceProjectGroupRepository = maintenanceProjectGroupRepository;
            _maintenanceProjectDetailRepository = maintenanceProjectDetailRepository;
            _maintenanceProjectRepository = maintenanceProjectRepository;
            _organizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
            _userAppService = hdUserAppService;
            _todoItemRepository = todoItemRepository;
            _orderAppService = orderAppService;
            _maintenanceProjectDetailResultRepository = maintenanceProjectDetailResultRepository;
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task AddOrUpdateSparePartAsync(AddSparePartInput input)
        {
            // If the detail is missing, the whole call does nothing and raises no error.
            var detail = await _maintenanceProjectDetailRepository.FindAsync(input.Id);
            if (detail != null)
            {
                // The spare-part collection is loaded before any change so that
                // AddOrUpdateSparePart works against the parts already stored; input items are
                // then applied in input order.
                await _maintenanceProjectDetailRepository.EnsureCollectionLoadedAsync(detail, x => x.SpareParts);
                foreach (var item in input.Items)
                {
                    detail.AddOrUpdateSparePart(item.Name, item.Count);
                }
                await _maintenanceProjectDetailRepository.UpdateAsync(detail);
            }
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task AddTodoItemsAsync(AddTodoItemsInput input)
        {
            var detail = await _maintenanceProjectDetailRepository.FindAsync(input.Id);
            if (detail != null)
            {
                await _maintenanceProjectDetailRepository.EnsureCollectionLoadedAsync(detail, x => x.Todos);
                foreach (var todo in input.TodoItemIds)
                {
                    var item = await _todoItemRepository.FindAsync(todo);
                    if (item != null)
                    {
                        detail.AddTodo(todo);
                    }
                }
                await _maintenanceProjectDetailRepository.UpdateAsync(detail);
            }
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Create")]
        public async Task<MaintenanceProjectDetailDto> CreateAsync(CreateMaintenanceProjectDetailDto input)
        {
            // A detail can be created only while the project is in the None state; any other
            // state, including Processing, is rejected.
            var project = await _maintenanceProjectRepository.FindAsync(input.ProjectId);
            if (project == null)
            {
                throw new UserFriendlyException(L["MaintenanceProjectNotExist", input.ProjectId], code: null, null, logLevel: LogLevel.Warning);
            }
            else if(project.State!=MaintenanceProjectState.None)
            {
                throw new UserFriendlyException(L["MaintenanceProjectHasProcessingAndDonotUpdate"], code: null, null, logLevel: LogLevel.Warning);
            }
            // Titles must be unique within a project by exact string equality: adding "Pump check"
            // where that title already exists in the same project throws, while the same title in
            // another project is accepted.
            var details = await _maintenanceProjectDetailRepository.GetListByProjectAsync(input.ProjectId);
            if (details.Any(x => x.Title == input.Title))
            {
                throw new UserFriendlyException(L["MaintenanceProjectDetailHasExisted", input.Title], code: null, null, logLevel: LogLevel.Warning);
            }
            var entity = new MaintenanceProjectDetail(GuidGenerator.Create(), input.ProjectId, input.Title, input.Description);
            // When the input gives no organization unit, the detail takes the project's unit.
            entity.SetOrganizationUnitId(input.OrganizationUnitId ?? project.OrganizationUnitId);
            // A group id that does not exist is ignored rather than rejected, and the detail is
            // left without a group.
            if (input.GroupId.HasValue)
            {
                if (await _maintenanceProjectGroupRepository.FindAsync(input.GroupId.Value) != null)
                {
                    entity.SetGroupId(input.GroupId.Value);
                }
            }
            entity = await _maintenanceProjectDetailRepository.InsertAsync(entity);
            return MapDto(entity);
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Create")]
        public async Task CreateBatchAsync(CreateBatchMaintenanceProjectDetailDto input)
        {
            // Items are created one at a time through CreateAsync, so each gets the same checks;
            // the first item that throws stops the loop, and later items are never attempted.
            foreach (var item in input.Items)
            {
                await CreateAsync(item);
            }
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task CreateOrderAsync(CreateOrderInput input)
        {
            // Only the project's existence is checked here; its state is not consulted.
            var project = await _maintenanceProjectRepository.FindAsync(input.ProjectId);
            if (project == null)
            {
                throw new UserFriendlyException(L["MaintenanceProjectNotExist", input.ProjectId], code: null, null, logLevel: LogLevel.Warning);
            }
            
            foreach (var item in input.Items)
            {
                // Details that cannot be found are skipped, but an order code that the order
                // service does not confirm aborts the call with an exception.
                var entity = await _maintenanceProjectDetailRepository.FindAsync(item.Id);
                if (entity != null)
                {
                    var state = await _orderAppService.CheckOrderCodeAsync(item.OrderCode);
                    if (!state)
                    {
                        throw new UserFriendlyException(L["OrderCodeNotExist", item.OrderCode], code: null, null, logLevel: LogLevel.Warning);
                    }
                    entity.SetOrderCode(item.OrderCode);
                    // The order code and the item's organization unit are both written before
                    // saving; this unit id is not compared against the organization-unit list.
                    entity.SetOrganizationUnitId(item.OrganizationUnitId);
                    await _maintenanceProjectDetailRepository.UpdateAsync(entity);
                }
            }
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Delete")]
        public async Task DeleteAsync(Guid id)
        {
            await _maintenanceProjectDetailRepository.DeleteAsync(id);
        }

        public async Task<MaintenanceProjectDetailDto> GetAsync(Guid id)
        {
            // Unlike FindAsync, GetAsync fails for an unknown id instead of returning null.
            var entity = await _maintenanceProjectDetailRepository.GetAsync(id);
            return MapDto(entity);
        }

        public async Task<PagedResultDto<MaintenanceProjectDetailDto>> GetListAsync(MaintenanceProjectDetailsInput input)
        {
            // The count uses the same project, group and filter criteria as the page query but
            // ignores paging. With 45 matches, SkipCount 20 and MaxResultCount 10, the result
            // carries a total of 45 and 10 items.
            var total = await _maintenanceProjectDetailRepository
                .GetCountAsync(input.ProjectId, input.GroupId, input.Filter);
            var items = await _maintenanceProjectDetailRepository
                .GetListAsync(input.ProjectId, input.GroupId, input.Filter, input.SkipCount, input.MaxResultCount, input.Sorting);
            return new PagedResultDto<MaintenanceProjectDetailDto>(
                total,
                items.Select(x => MapDto(x)).ToList());
        }

        public async Task<ListResultDto<MaintenanceProjectDetailDto>> GetListByOrganizationUnitAsync(GetMaintenanceProjectDetailsByOrganizationUnitInput input)
        {
            // This returns every detail of the project for one organization unit, with no paging.
            var items = await _maintenanceProjectDetailRepository
                .GetListByOrganizationUnitAsync(input.ProjectId, input.OrganizationUnitId);
            return new ListResultDto<MaintenanceProjectDetailDto>(items.Select(x => MapDto(x)).ToList());
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task RemoveSparePartAsync(RemoveSparePartDto input)
        {
            var detail = await _maintenanceProjectDetailRepository.FindAsync(input.Id);
            if (detail != null)
            {
                // The collection is loaded first so that removal by name applies to the stored
                // parts.
                await _maintenanceProjectDetailRepository.EnsureCollectionLoadedAsync(detail, x => x.SpareParts);
                detail.RemoveSparePart(input.Name);
                await _maintenanceProjectDetailRepository.UpdateAsync(detail);
            }
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task RemoveTodoItemAsync(RemoveTodoItemDto input)
        {
            var detail = await _maintenanceProjectDetailRepository.FindAsync(input.Id);
            if (detail != null)
            {
                await _maintenanceProjectDetailRepository.EnsureCollectionLoadedAsync(detail, x => x.Todos);
                detail.RemoveTodo(input.TodoItemId);
                await _maintenanceProjectDetailRepository.UpdateAsync(detail);
            }
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task UpdateOrganizationUnitAsync(UpdateMaintenanceProjectDetailOrganizationUnitsInput input)
        {
            var project = await _maintenanceProjectRepository.FindAsync(input.ProjectId);
            if (project == null)
            {
                throw new UserFriendlyException(L["MaintenanceProjectNotExist", input.ProjectId], code: null, null, logLevel: LogLevel.Warning);
            }
            else if (project.State == MaintenanceProjectState.Processing)
            {
                throw new UserFriendlyException(L["MaintenanceProjectHasProcessingAndDonotUpdate"], code: null, null, logLevel: LogLevel.Warning);
            }           
            // All organization units are fetched once, and that list is reused to check each
            // item's unit id.
            var organizationUnits = await _organizationUnitLookupAppService.GetListAllAsync();

            foreach (var item in input.Items)
            {
                var entity = await _maintenanceProjectDetailRepository.FindAsync(item.Id);
                // An item whose unit id is not in the fetched list keeps its current unit, but its
                // detail is still saved. An item whose detail id is unknown is skipped entirely.
                if (entity != null && organizationUnits.Items.Any(x => x.Id == item.OrganizationUnitId))
                {
                    entity.SetOrganizationUnitId(item.OrganizationUnitId);
                }
                if (entity != null)
                {
                    await _maintenanceProjectDetailRepository.UpdateAsync(entity);
                }
            }
        }

        private MaintenanceProjectDetailDto MapDto(MaintenanceProjectDetail entity)
        {
            var dto = ObjectMapper.Map<MaintenanceProjectDetail, MaintenanceProjectDetailDto>(entity);
            dto.Todos = entity.Todos.Select(x => ObjectMapper.Map<TodoItem, TodoItemDto>(x.TodoItem)).ToList();
            if (dto.OrganizationUnitId.HasValue)
            {
                // The display name is looked up only when a unit is set; otherwise
                // OrganizationUnitDisplay keeps whatever the mapper produced.
                dto.OrganizationUnitDisplay = GetOrganizationUnitDisplay(dto.OrganizationUnitId.Value);
            }
            return dto;
        }

        private string? GetOrganizationUnitDisplay(Guid organizationUnitId)
        {
            // This blocks on the async lookup and fetches the full unit list on every call, so
            // MapDto over a page fetches it once per detail that has a unit; an id that is not in
            // the list yields null.
            var organizationUnits = Volo.Abp.Threading.AsyncHelper.RunSync(() => _organizationUnitLookupAppService.GetListAllAsync());
            return organizationUnits.Items.FirstOrDefault(x => x.Id == organizationUnitId)?.DisplayName;
        }

        public async Task<MaintenanceProjectDetailResultDto> HandAsync(HandMaintenanceProjectDetailDto input)
        {
            // The project must exist; the detail is then looked up by the result's own
            // ProjectDetailId.
            var project = await _maintenanceProjectRepository.FindAsync(input.ProjectId);
            if (project == null)
            {
                throw new UserFriendlyException(L["MaintenanceProjectNotExist", input.ProjectId], code: null, null, logLevel: LogLevel.Warning);
            }
            var detail = await _maintenanceProjectDetailRepository.FindAsync(input.Result.ProjectDetailId);
            if (detail != null)
            {
                // The result is stored with the current tenant id. Attachments are optional, and
                // each one is added in input order.
                var entity = new MaintenanceProjectDetailResult(GuidGenerator.Create(), input.Result.ProjectDetailId, input.Result.Remark, CurrentTenant.Id);

                if (input.Result.Attachments != null)
                {
                    foreach (var item in input.Result.Attachments)
                    {
                        entity.AddAttachment(item.FileToken,item.FileName,item.FileType,item.FileSize);
                    }
                }
                entity = await _maintenanceProjectDetailResultRepository.InsertAsync(entity);

                // After the result is inserted, the detail records the current user as handler and
                // the clock time as completion time, then moves to Completed; CurrentUser.GetId
                // throws when no user id is available.
                detail.SetHander(CurrentUser.GetId());
                detail.SetCompleteTime(Clock.Now);
                detail.SetState(MaintenanceProjectDetailState.Completed);
                await _maintenanceProjectDetailRepository.UpdateAsync(detail);

                return ObjectMapper.Map<MaintenanceProjectDetailResult, MaintenanceProjectDetailResultDto>(entity);
            }
            // A missing detail returns null rather than throwing, and no result is inserted.
            return null;
        }

        [Authorize("Todo.Maintenance.ProjectDetails.Update")]
        public async Task<MaintenanceProjectDetailDto> UpdateAsync(Guid id, UpdateMaintenanceProjectDetailDto input)
        {
            var entity = await _maintenanceProjectDetailRepository.FindAsync(id);
            if (entity != null)
            {
                // As in CreateAsync, a group id that does not exist is ignored without error.
                if (input.GroupId.HasValue)
                {
                    if (await _maintenanceProjectGroupRepository.FindAsync(input.GroupId.Value) != null)
                    {
                        entity.SetGroupId(input.GroupId.Value);
                    }
                }
                if(input.OrganizationUnitId.HasValue)
                {
                    // Once an order code has been set, any request that supplies an organization
                    // unit is rejected with a fixed, non-localized message, even when the unit
                    // equals the current one.
                    if (!string.IsNullOrEmpty(entity.OrderCode))
                    {
                        throw new UserFriendlyException("发起工单后不允许再调整责任部门", code: null, null, logLevel: LogLevel.Warning);
                    }
                    entity.SetOrganizationUnitId(input.OrganizationUnitId.Value);
                }
                // Title and description are always overwritten from the input, whether or not the
                // group or unit changed.
                entity.SetTitle(input.Title);
                entity.SetDescription(input.Description);
                await _maintenanceProjectDetailRepository.UpdateAsync(entity);

                return ObjectMapper.Map<MaintenanceProjectDetail, MaintenanceProjectDetailDto>(entity);
            }
            return null;
        }
    }
}
