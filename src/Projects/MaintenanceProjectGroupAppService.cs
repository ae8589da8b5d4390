/*
 * Create, read, update, delete and paged listing for maintenance project groups. Each method goes
 * through the injected repository and turns entities into DTOs with MapDto.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace Jalrinix.Todo.Projects;
/// <summary>
/// Requires only an authenticated user, with no named policy.
/// </summary>
[Authorize]
public class MaintenanceProjectGroupAppService : TodoAppService, IMaintenanceProjectGroupAppService
{
    protected IMaintenanceProjectGroupRepository Repository { get; }

    public MaintenanceProjectGroupAppService(IMaintenanceProjectGroupRepository maintenanceProjectGroupRepository)
    {
        Repository = maintenanceProjectGroupRepository;
    }

    public async Task<MaintenanceProjectGroupDto> CreateAsync(CreateMaintenanceProjectGroupDto input)
    {
        // The id comes from GuidGenerator and the tenant from the current tenant; Description is
        // set after the constructor.
        var group =
            new MaintenanceProjectGroup(GuidGenerator.Create(), input.ProjectId, input.Name, input.ParentId, CurrentTenant.Id)
            {
                Description = input.Description,
            };
        group = await Repository.InsertAsync(group);

        return MapDto(group);
    }

    private MaintenanceProjectGroupDto MapDto(MaintenanceProjectGroup group)
    {
        return ObjectMapper.Map<MaintenanceProjectGroup, MaintenanceProjectGroupDto>(group);
    }

    public async Task DeleteAsync(Guid id)
    {
        await Repository.DeleteAsync(id);
    }

    public async Task<MaintenanceProjectGroupDto> GetAsync(Guid id)
    {
        var group = await Repository.GetAsync(id);
        return MapDto(group);
    }

    public async Task<PagedResultDto<MaintenanceProjectGroupDto>> GetListAsync(GetMaintenanceProjectGroupsInput input)
    {
        // The list and the count are both filtered by ProjectId; only the list takes skip and max,
        // and no sorting is passed.
        var groups = await Repository.GetListAsync(input.ProjectId, input.SkipCount, input.MaxResultCount);
        var totalCount = await Repository.GetCountAsync(input.ProjectId);
        return new PagedResultDto<MaintenanceProjectGroupDto>(totalCount,
            groups.Select(x => MapDto(x)).ToList());
    }

    public async Task<MaintenanceProjectGroupDto> UpdateAsync(Guid id, UpdateMaintenanceProjectGroupDto input)
    {
        var group = await Repository.GetAsync(id);
        // Description is overwritten as given, while the name goes through SetName.
        group.Description = input.Description;
        group.SetName(input.Name);
        await Repository.UpdateAsync(group);
        return MapDto(group);
    }
}
