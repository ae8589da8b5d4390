// Stands in for the maker's Jalrinix.WorkOrder service (work orders),
// checking codes against the host's configuration section "RemoteServices:WorkOrderCodes".
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Jalrinix.WorkOrder
{
    public class WorkOrderApplicationContractsModule : AbpModule
    {
    }
}

namespace Jalrinix.WorkOrder.Orders
{
    public interface IOrderAppService
    {
        Task<bool> CheckOrderCodeAsync(string code);
    }

    public class OrderAppService(IConfiguration configuration) : IOrderAppService, ITransientDependency
    {
        public Task<bool> CheckOrderCodeAsync(string code)
        {
            var codes = configuration.GetSection("RemoteServices:WorkOrderCodes").Get<List<string>>() ?? new();
            return Task.FromResult(codes.Contains(code));
        }
    }
}
