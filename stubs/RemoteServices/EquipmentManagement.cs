// Stands in for the maker's Jalrinix.EquipmentManagement service (devices),
// reading the devices of the host's configuration section "RemoteServices:Devices".
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Jalrinix.EquipmentManagement
{
    public class EquipmentManagementApplicationContractsModule : AbpModule
    {
    }
}

namespace Jalrinix.EquipmentManagement.Devices.Dtos
{
    public class DeviceDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public string Sequence { get; set; }
    }
}

namespace Jalrinix.EquipmentManagement.Devices
{
    public interface IDeviceAppService
    {
        Task<DeviceDto> GetAsync(Guid id);
    }

    public class DeviceAppService(IConfiguration configuration) : IDeviceAppService, ITransientDependency
    {
        public Task<DeviceDto> GetAsync(Guid id)
        {
            var devices = configuration.GetSection("RemoteServices:Devices").Get<List<DeviceDto>>() ?? new();
            return Task.FromResult(devices.FirstOrDefault(x => x.Id == id));
        }
    }
}
