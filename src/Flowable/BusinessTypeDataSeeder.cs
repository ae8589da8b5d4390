using DataPipeline.Tenants;
using Hd.AbpFlowable.BusinessTypes;
using Hd.AbpFlowable.BusinessTypes.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Jalrinix.Todo.Flowable
{
    public class BusinessTypeDataSeeder : IBusinessTypeDataSeeder, ITransientDependency
    {
        private readonly IBusinessTypeAppService _businessTypeAppService;

        private readonly IHdTenantAppService _hdTenantAppService;

        public BusinessTypeDataSeeder(
            IBusinessTypeAppService businessTypeAppService,
            IHdTenantAppService hdTenantAppService)
        {
            _businessTypeAppService = businessTypeAppService;
            _hdTenantAppService = hdTenantAppService;
        }

        public async Task SeedAsync(System.Guid? tenantId = null)
        {
            var tenantDtos = await _hdTenantAppService.GetListAllAsync();
            var businessTypeInputs = new List<BusinessTypeInput>();
            // Each tenant's Value becomes the input's TenantId, so three tenants give three inputs
            // that differ only in TenantId; with no tenants the batch call still runs with an
            // empty list.
            foreach (var item in tenantDtos.Items)
            {
                businessTypeInputs.Add(new BusinessTypeInput()
                {
                    TenantId = item.Value,
                    Name = "遗留事项",
                    Value = "todo.legacy.matters"
                });
            }
            await _businessTypeAppService.BatchCreateBusinessTypeAsync(businessTypeInputs);
        }
    }
}
