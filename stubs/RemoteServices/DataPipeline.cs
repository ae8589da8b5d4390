// Stands in for the maker's DataPipeline service (organization units, users, tenants),
// reading them from the host's configuration section "RemoteServices".
using Microsoft.Extensions.Configuration;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;
using DataPipeline.Application.Contracts.Users;

namespace DataPipeline.Application.Contracts
{
    public class DataPipelineApplicationContractsModule : AbpModule
    {
    }
}

namespace DataPipeline.Application.Contracts.OrgaizationUnits
{
    public class HdOrganizationUnitDto
    {
        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        public Guid? ParentId { get; set; }
    }

    public class HdOrganizationUnitWithUsersDto
    {
        public HdOrganizationUnitDto OrganizationUnits { get; set; }

        public List<HdUserDto> Users { get; set; } = new();
    }

    public interface IHdOrganizationUnitLookupAppService
    {
        Task<ListResultDto<HdOrganizationUnitDto>> GetListAllAsync(Guid? parentId = null);

        Task<ListResultDto<HdOrganizationUnitWithUsersDto>> GetAllOrganizationUnitsWithUsersAsync();
    }

    public class HdOrganizationUnitLookupAppService(IConfiguration configuration) : IHdOrganizationUnitLookupAppService, ITransientDependency
    {
        public Task<ListResultDto<HdOrganizationUnitDto>> GetListAllAsync(Guid? parentId = null)
        {
            var units = GetUnits();
            if (parentId.HasValue)
            {
                var below = new List<HdOrganizationUnitDto>();
                var parents = new Queue<Guid>([parentId.Value]);
                while (parents.Count > 0)
                {
                    var parent = parents.Dequeue();
                    foreach (var child in units.Where(x => x.ParentId == parent && !below.Contains(x)))
                    {
                        below.Add(child);
                        parents.Enqueue(child.Id);
                    }
                }
                units = below;
            }
            return Task.FromResult(new ListResultDto<HdOrganizationUnitDto>(units));
        }

        public Task<ListResultDto<HdOrganizationUnitWithUsersDto>> GetAllOrganizationUnitsWithUsersAsync()
        {
            var users = configuration.GetSection("RemoteServices:Users").Get<List<HdUserDto>>() ?? new();
            var rows = GetUnits().Select(unit => new HdOrganizationUnitWithUsersDto
            {
                OrganizationUnits = unit,
                Users = users.Where(x => x.OrganizationUnitIds.Contains(unit.Id)).ToList()
            }).ToList();
            return Task.FromResult(new ListResultDto<HdOrganizationUnitWithUsersDto>(rows));
        }

        private List<HdOrganizationUnitDto> GetUnits()
        {
            return configuration.GetSection("RemoteServices:OrganizationUnits").Get<List<HdOrganizationUnitDto>>() ?? new();
        }
    }
}

namespace DataPipeline.Application.Contracts.Users
{
    public class HdUserDto
    {
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public List<Guid> OrganizationUnitIds { get; set; } = new();

        public string GetFullName()
        {
            var fullName = $"{Surname}{Name}";
            return fullName.IsNullOrWhiteSpace() ? UserName : fullName;
        }
    }

    public interface IHdUserAppService
    {
        Task<HdUserDto> GetAsync(Guid id);

        Task<HdUserDto> FindByIdAsync(Guid id);
    }

    public class HdUserAppService(IConfiguration configuration) : IHdUserAppService, ITransientDependency
    {
        public async Task<HdUserDto> GetAsync(Guid id)
        {
            return await FindByIdAsync(id) ?? throw new EntityNotFoundException(typeof(HdUserDto), id);
        }

        public Task<HdUserDto> FindByIdAsync(Guid id)
        {
            var users = configuration.GetSection("RemoteServices:Users").Get<List<HdUserDto>>() ?? new();
            return Task.FromResult(users.FirstOrDefault(x => x.Id == id));
        }
    }
}

namespace DataPipeline.Tenants
{
    public interface IHdTenantAppService
    {
        Task<ListResultDto<NameValue<Guid>>> GetListAllAsync();
    }

    public class HdTenantAppService(IConfiguration configuration) : IHdTenantAppService, ITransientDependency
    {
        public Task<ListResultDto<NameValue<Guid>>> GetListAllAsync()
        {
            var tenants = configuration.GetSection("RemoteServices:Tenants").Get<List<ConfiguredTenant>>() ?? new();
            var items = tenants.Select(x => new NameValue<Guid>(x.Name, x.Id)).ToList();
            return Task.FromResult(new ListResultDto<NameValue<Guid>>(items));
        }

        private class ConfiguredTenant
        {
            public Guid Id { get; set; }

            public string Name { get; set; }
        }
    }
}
