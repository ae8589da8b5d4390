/*
 * Application service for maintenance projects. Projects can be created from a maintenance plan's
 * device entry, from a project template, or from a caller-supplied list of details. It can also
 * list, read, retitle and delete projects. All three creation paths share CreateProjectInner,
 * which reloads the plan, takes dates and the executing organization unit from the plan detail,
 * and assigns a code from GetNextCodeAsync. The template path copies template groups and details,
 * matching them by name. The details path builds a group tree of up to four levels from name
 * strings. Every returned project goes through MapDto, which resolves display names with blocking
 * lookups.
 */
using DataPipeline.Application.Contracts.OrgaizationUnits;
using DataPipeline.Application.Contracts.Users;
using Jalrinix.Todo.Items;
using Jalrinix.Todo.Items.Dtos;
using Jalrinix.Todo.Projects;
using Jalrinix.Todo.ProjectTemplates;
using Jalrinix.Todo.Plans;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Threading;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Jalrinix.Todo.Projects;

/// <summary>
/// Every method needs this permission. Create, update and delete methods also need their own more
/// specific permission. GetAsync and GetListAsync need only this one.
/// </summary>
[Authorize("Todo.Maintenance.Project")]
public class MaintenanceProjectAppService : TodoAppService, IMaintenanceProjectAppService
{
    private readonly IMaintenancePlanRepository _maintenancePlanRepository;
    private readonly IMaintenanceProjectRepository _maintenanceProjectRepository;
    private readonly IHdOrganizationUnitLookupAppService _organizationUnitLookupAppService;
    private readonly IHdUserAppService _userAppService;
    private readonly IMaintenanceProjectDetailRepository _maintenanceProjectDetailRepository;
    private readonly IMaintenanceProjectGroupRepository _maintenanceProjectGroupRepository;
    private readonly IProjectTemplateRepository _projectTemplateRepository;
    private readonly IProjectTemplateDetailRepository _projectTemplateDetailRepository;
    private readonly IProjectTemplateDetailGroupRepository _projectTemplateDetailGroupRepository;

    public MaintenanceProjectAppService(
        IMaintenanceProjectRepository maintenanceProjectRepository
        , IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService
        , IHdUserAppService hdUserAppService
        , IMaintenanceProjectDetailRepository maintenanceProjectDetailRepository
        , IMaintenanceProjectGroupRepository maintenanceProjectGroupRepository
        , IProjectTemplateRepository projectTemplateRepository
        , IProjectTemplateDetailRepository projectTemplateDetailRepository
        , IProjectTemplateDetailGroupRepository projectTemplateDetailGroupRepository
        , IMaintenancePlanRepository maintenancePlanRepository)
    {
        _maintenanceProjectRepository = maintenanceProjectRepository;
        _organizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
        _userAppService = hdUserAppService;
        _maintenanceProjectDetailRepository = maintenanceProjectDetailRepository;
        _maintenanceProjectGroupRepository = maintenanceProjectGroupRepository;
        _projectTemplateRepository = projectTemplateRepository;
        _projectTemplateDetailRepository = projectTemplateDetailRepository;
        _projectTemplateDetailGroupRepository = projectTemplateDetailGroupRepository;
        _maintenancePlanRepository = maintenancePlanRepository;
    }

    /// <summary>
    /// The code is today's date as yyyyMMdd followed by a three-digit sequence. For example, with 4
    /// projects counted by the repository for the current creation time, the suffix is 005. PadLeft
    /// never truncates, so a count of 999 gives a four-digit suffix of 1000.
    /// </summary>
    private async Task<string> GetNextCodeAsync()
    {
        var count = await _maintenanceProjectRepository.GetCountByCreationTimeAsync(Clock.Now);

        var made = (Clock.Now.ToString("yyyy-MM-dd")).Replace("-", "");

        return made + (count + 1).ToString().PadLeft(3, '0');
    }

    [Authorize("Todo.Maintenance.Project.Create")]
    public async Task<MaintenanceProjectDto> CreateAsync(CreateMaintenanceProjectDto input)
    {
        // This existence check runs before CreateProjectInner loads the plan again. It lets the
        // state change below work on the plan loaded here.
        var plan = await _maintenancePlanRepository.FindAsync(input.PlanId);
        if (plan == null)
        {
            throw new UserFriendlyException(L["MaintenancePlanNotExist", input.PlanId.ToString()], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
        }

        var project = await CreateProjectInner(input);

        project = await _maintenanceProjectRepository.InsertAsync(project);

        // Only a plan still in the Create state moves to Generate. A plan already in any other
        // state is left unchanged, so later projects for the same plan do not touch it.
        if (plan.State == MaintenancePlanState.Create)
        {
            plan.SetState(MaintenancePlanState.Generate);
            await _maintenancePlanRepository.UpdateAsync(plan);
        }
        return MapDto(project);
    }
    private async Task<MaintenanceProject> CreateProjectInner(CreateMaintenanceProjectDto input)
    {
        // The plan is loaded again here, so this method may be called without a prior existence
        // check, as the template paths do. A missing plan or a device absent from the plan details
        // fails with a friendly message.
        var plan =await _maintenancePlanRepository.FindAsync(input.PlanId); 
        if (plan == null)
        {
            throw new UserFriendlyException(L["MaintenancePlanNotExist", input.PlanId.ToString()], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
        }
        await _maintenancePlanRepository.EnsureCollectionLoadedAsync(plan, x => x.Details);
        var planDetail = plan.Details.FirstOrDefault(x => x.DeviceId == input.DeviceId);
        if (planDetail == null)
        {
            throw new UserFriendlyException("检修计划中没有该设备", logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
        }
        // Dates on the plan detail override the input dates, and they are written back into the
        // caller's DTO. Input dates survive only where the plan detail leaves a time empty.
        if (planDetail.PlanStartTime.HasValue)
        {
            input.PlanBeginDate = planDetail.PlanStartTime.Value;
        }
        if (planDetail.PlanCompleteTime.HasValue)
        {
            input.PlanCompleteDate = planDetail.PlanCompleteTime.Value;
        }

        var project = new MaintenanceProject(
            GuidGenerator.Create(),
            input.PlanId,
            input.DeviceId,
            input.Title,
            input.PlanBeginDate,
            input.PlanCompleteDate,
            CurrentUser.GetId(),
            input.Level,
            CurrentTenant.Id);

        var code = await GetNextCodeAsync();

        project.SetCode(code);
        // The input organization unit is set first. It stays only when the plan detail has no
        // executing organization unit.
        project.SetOrganizationUnitId(input.OrganizationUnitId);
        //默认使用计划上的执行组织
        if (planDetail.ExecOrganizationUnitId.HasValue)
        {
            project.SetOrganizationUnitId(planDetail.ExecOrganizationUnitId.Value);
        }
        return project;
    }

    [Authorize("Todo.Maintenance.Project.Delete")]
    public async Task DeleteAsync(Guid id)
    {
        // This method takes only the project id. It makes no call here on the project's groups or
        // details.
        await _maintenanceProjectRepository.DeleteAsync(id);
    }

    public async Task<MaintenanceProjectDto> GetAsync(Guid id)
    {
        var entity = await _maintenanceProjectRepository.GetAsync(id);
        return MapDto(entity);
    }

    public async Task<PagedResultDto<MaintenanceProjectDto>> GetListAsync(GetMaintenanceProjectsInput input)
    {
        // The count uses the same filters as the list but no paging or sorting. The total
        // therefore covers all matches while the items cover one page.
        var totalCount = await _maintenanceProjectRepository.GetCountAsync(
            input.Filter,
            input.PlanId,
            beginDate: input.BeginDate,
            completeDate: input.CompleteDate,
            planBeginDate: input.PlanBeginDate,
            planCompleteDate: input.PlanCompleteDate);

        var entities = await _maintenanceProjectRepository.GetListAsync(
            input.Filter,
            input.PlanId,
            beginDate: input.BeginDate,
            completeDate: input.CompleteDate,
            planBeginDate: input.PlanBeginDate,
            planCompleteDate: input.PlanCompleteDate,
            skipCount: input.SkipCount,
            maxResultCount: input.MaxResultCount,
            sorting: input.Sorting
            );

        // Each item is mapped with MapDto, so one page triggers one organization-unit lookup and
        // one user lookup per project.
        return new PagedResultDto<MaintenanceProjectDto>(totalCount, entities.Select(x => MapDto(x)).ToList());
    }

    [Authorize("Todo.Maintenance.Project.Update")]
    public async Task<MaintenanceProjectDto> UpdateAsync(Guid id, UpdateMaintenanceProjectDto input)
    {
        // No repository update call follows. The title and organization unit changes persist only
        // if the surrounding unit of work saves the loaded entity.
        var entity = await _maintenanceProjectRepository.GetAsync(id);
        entity.SetTitle(input.Title);
        entity.SetOrganizationUnitId(input.OrganizationUnitId);
        return MapDto(entity);
    }

    private MaintenanceProjectDto MapDto(MaintenanceProject project)
    {
        // The two names are filled in after mapping. If the organization unit or designer cannot
        // be found, the related property is null.
        var dto = ObjectMapper.Map<MaintenanceProject, MaintenanceProjectDto>(project);

        dto.OrganizationUnitDisplay = GetOrganizationUnitDisplay(dto.OrganizationUnitId);
        dto.DesignerName = GetUserName(dto.Designer);

        return dto;
    }

    private MaintenanceProjectDetailDto MapDetailDto(MaintenanceProjectDetail detail)
    {
        var dto = ObjectMapper.Map<MaintenanceProjectDetail, MaintenanceProjectDetailDto>(detail);

        dto.Todos = detail.Todos.Select(x => ObjectMapper.Map<TodoItem, TodoItemDto>(x.TodoItem)).ToList();

        // A detail without an organization unit keeps whatever display value the mapper produced,
        // and no lookup is made.
        if (dto.OrganizationUnitId.HasValue)
        {
            dto.OrganizationUnitDisplay = GetOrganizationUnitDisplay(dto.OrganizationUnitId.Value);
        }

        return dto;
    }

    private string GetOrganizationUnitDisplay(Guid organizationUnitId)
    {
        // The lookup blocks on the async call and fetches the whole organization unit list on
        // every call. It then picks the unit by id, giving null when none matches.
        return AsyncHelper.RunSync(() =>
        {
            return _organizationUnitLookupAppService.GetListAllAsync();

        }).Items.FirstOrDefault(x => x.Id == organizationUnitId)?.DisplayName;
    }

    private string GetUserName(Guid userId)
    {
        // A designer id with no user gives no name.
        return AsyncHelper.RunSync(() =>
        {
            return _userAppService.FindByIdAsync(userId);
        })?.GetFullName();
    }

    /// <summary>
    /// As a unit of work, the project, group and detail inserts in this method commit together. An
    /// exception anywhere rolls all of them back. Unlike CreateAsync, this path does not change the
    /// plan state.
    /// </summary>
    [Authorize("Todo.Maintenance.Project.Create")]
    [UnitOfWork]
    public async Task CreateFromTemplateAsync(CreateMaintenanceProjectFromTemplateDto input)
    {
        var template1 = await _projectTemplateRepository.FindAsync(input.TemplateId);
        if (template1 == null)
        {
            throw new UserFriendlyException(L["TemplateNotExist"], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
        }

        var project = await CreateProjectInner(input.Project);

        project = await _maintenanceProjectRepository.InsertAsync(project);

        var groups = await _projectTemplateDetailGroupRepository.GetListAllAsync(input.TemplateId);

        var projectGroups = new List<MaintenanceProjectGroup>();

        // First pass: one project group per template group, all created without a parent, so each
        // has an id before any parent link is set.
        foreach (var item in groups)
        {
            var item1 = new MaintenanceProjectGroup(GuidGenerator.Create(),
             project.Id, item.Name, null, CurrentTenant.Id);

            item1.Description = item.Description;
            projectGroups.Add(item1);
        }

        // Second pass: template groups are tied to project groups by name. A template parent is
        // resolved to the project group with the parent's name, so a template B under A gives
        // project B with ParentId set to project A's id. Each group is inserted in template order.
        foreach (var item in groups)
        {
            var pg = projectGroups.FirstOrDefault(x => x.Name == item.Name);
            if (pg == null)
            {
                continue;
            }

            if (item.ParentId.HasValue)
            {
                var parent = groups.FirstOrDefault(x => x.Id == item.ParentId.Value);
                if (parent != null)
                {
                    var fu = projectGroups.FirstOrDefault(x => x.Name == parent.Name);

                    if (fu != null)
                    {
                        pg.SetParentId(fu.Id);
                    }
                }
            }

            await _maintenanceProjectGroupRepository.InsertAsync(pg);
        }


        // Template details are copied in order. Each new detail gets the project id, title and
        // description, plus spare parts by name and count.
        var details = await _projectTemplateDetailRepository.GetListAllAsync(input.TemplateId);

        foreach (var detail in details)
        {
            var projectDetail = new MaintenanceProjectDetail(GuidGenerator.Create(), project.Id, detail.Title, detail.Description);
            if (detail.GroupId.HasValue)
            {
                // The group is found in two steps: the template group id gives a template group
                // name, and that name gives a project group. A detail whose template group is
                // missing stays ungrouped.
                var group = groups.FirstOrDefault(x => x.Id == detail.GroupId.Value);
                var projectGroup = projectGroups.FirstOrDefault(x => x.Name == group?.Name);
                if (projectGroup != null)
                {
                    projectDetail.SetGroupId(projectGroup.Id);
                }
            }

            foreach (var item in detail.SpareParts)
            {
                projectDetail.AddOrUpdateSparePart(item.Name, item.Count);
            }

            await _maintenanceProjectDetailRepository.InsertAsync(projectDetail);
        }
    }

    [Authorize("Todo.Maintenance.Project.Create")]
    [UnitOfWork]
    public async Task<MaintenanceProjectWidthDetailDto> CreateWithDetailsAsync(CreateMaintenanceProjectWithDetailsDto input)
    {
        // The template is checked only for existence. The project groups and details here come
        // from input.Details, not from the template.
        var template1 = await _projectTemplateRepository.FindAsync(input.TemplateId);
        if (template1 == null)
        {
            throw new UserFriendlyException(L["TemplateNotExist"], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
        }
        var project = await CreateProjectInner(input.Project);

        project = await _maintenanceProjectRepository.InsertAsync(project);

        // These lists collect groups and details in memory. Everything is inserted after the loop,
        // with groups first and details second.
        var groups = new List<MaintenanceProjectGroup>();

        var details = new List<MaintenanceProjectDetail>();

        foreach (var item in input.Details)
        {
            // The groups list is shared across all input rows. Rows naming the same path, such as
            // Pump then Seal, reuse the same group objects instead of creating duplicates.
            var groupId = CreateGroups(groups, project.Id, item.GroupLevel1, item.GroupLevel2, item.GroupLevel3, item.GroupLevel4);

            var detail = new MaintenanceProjectDetail(GuidGenerator.Create(), project.Id, item.Title, item.Description);
            // A row without its own organization unit inherits the project's unit. That unit may
            // already have come from the plan detail in CreateProjectInner.
            detail.SetOrganizationUnitId(item.OrganizationUnitId ?? project.OrganizationUnitId);

            if (groupId.HasValue)
            {
                detail.SetGroupId(groupId.Value);
            }
            if (item.SpareParts != null)
            {
                foreach (var sparePart in item.SpareParts)
                {
                    detail.AddOrUpdateSparePart(sparePart.Name, sparePart.Count);
                }
            }
            if (item.TodoItemIds != null)
            {
                foreach (var itemId in item.TodoItemIds)
                {
                    detail.AddTodo(itemId);
                }
            }
            details.Add(detail);
        }

        foreach (var group in groups)
        {
            await _maintenanceProjectGroupRepository.InsertAsync(group);
        }

        foreach (var detail in details)
        {
            await _maintenanceProjectDetailRepository.InsertAsync(detail);
        }

        return new MaintenanceProjectWidthDetailDto()
        {
            Project = MapDto(project),
            Details = details.Select(x => MapDetailDto(x)).ToList()
        };
    }

    /// <summary>
    /// 创建项目分组
    /// </summary>
    private Guid? CreateGroups(List<MaintenanceProjectGroup> groups, Guid projectId, string level1, string level2, string level3 = null, string level4 = null)
    {
        // This method returns the id of the deepest level reached, or null when level1 is empty.
        // Levels stop at the first empty name. For example, ("Pump", "", "Seal") creates only Pump
        // and returns its id, while ("Pump", "Seal") places Seal under Pump and returns Seal's id.
        Guid? groupId = null;
        if (!level1.IsNullOrEmpty())
        {
            var group1 = CreateGroup(groups, projectId, level1);
            groupId = group1.Id;
            if (!level2.IsNullOrEmpty())
            {
                var group2 = CreateGroup(groups, projectId, level2, group1.Id);
                groupId = group2.Id;
                if (!level3.IsNullOrEmpty())
                {
                    var group3 = CreateGroup(groups, projectId, level3, group2.Id);
                    groupId = group3.Id;
                    if (!level4.IsNullOrEmpty())
                    {
                        var group4 = CreateGroup(groups, projectId, level4, group3.Id);
                        groupId = group4.Id;
                    }
                }
            }

        }
        return groupId;
    }

    private MaintenanceProjectGroup CreateGroup(List<MaintenanceProjectGroup> groups, Guid projectId, string level1, Guid? parentId = null)
    {
        // Lookup is by name under the same parent, so a name reused under another parent gets a
        // group of its own.
        var group = groups.FirstOrDefault(x => x.Name == level1 && x.ParentId == parentId);
        // A new group is added to the shared list right away, so later rows find it by name and
        // parent.
        if (group == null)
        {
            group = new MaintenanceProjectGroup(GuidGenerator.Create(), projectId, level1, parentId, CurrentTenant.Id);
            groups.Add(group);
        }
        return group;
    }
}
