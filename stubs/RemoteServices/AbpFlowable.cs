// Stands in for the maker's AbpFlowable workflow service: the callback DTO it posts, and
// business types kept in memory for the host's lifetime and logged as they are created.
using Hd.AbpFlowable.BusinessTypes.Dtos;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Jalrinix.AbpFlowable
{
    public class AbpFlowableApplicationModule : AbpModule
    {
    }
}

namespace Jalrinix.AbpFlowable.Dtos
{
    public class ProcessCallbackRequestDto
    {
        public string BusinessId { get; set; }

        public string BusinessType { get; set; }

        public string EndEventName { get; set; }

        public string ProcessInstanceId { get; set; }

        public string ProcessInstanceCode { get; set; }

        public Dictionary<string, object> ExtraProperties { get; set; } = new();
    }
}

namespace Hd.AbpFlowable.BusinessTypes.Dtos
{
    public class BusinessTypeInput
    {
        public Guid? TenantId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}

namespace Hd.AbpFlowable.BusinessTypes
{
    public interface IBusinessTypeAppService
    {
        Task BatchCreateBusinessTypeAsync(List<BusinessTypeInput> inputs);
    }

    public class BusinessTypeAppService(ILogger<BusinessTypeAppService> logger) : IBusinessTypeAppService, ISingletonDependency
    {
        private readonly List<BusinessTypeInput> _businessTypes = new();

        public Task BatchCreateBusinessTypeAsync(List<BusinessTypeInput> inputs)
        {
            lock (_businessTypes)
            {
                foreach (var input in inputs)
                {
                    _businessTypes.Add(input);
                    logger.LogInformation("Business type created: {Name} ({Value}), tenant {TenantId}", input.Name, input.Value, input.TenantId);
                }
            }
            return Task.CompletedTask;
        }
    }
}
