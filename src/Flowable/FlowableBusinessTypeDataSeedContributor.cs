/*
 * Plugs business-type seeding into the ABP data seed run: inside a unit of work, it switches the
 * current tenant to the seed context's tenant and hands that tenant id to the seeder.
 */
using Hd.AbpFlowable.BusinessTypes.Dtos;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Threading;
using Volo.Abp.Uow;

namespace Jalrinix.Todo.Flowable
{
    public class FlowableBusinessTypeDataSeedContributor : IDataSeedContributor, ITransientDependency
    {
        private readonly IBusinessTypeDataSeeder _businessTypeDataSeeder;

        /// <summary>
        /// The constructor does not set this; SeedAsync calls Change on it, so it must be assigned
        /// first.
        /// </summary>
        public ICurrentTenant currentTenant { get; set; }

        public FlowableBusinessTypeDataSeedContributor(
            IBusinessTypeDataSeeder businessTypeDataSeeder)
        {
            _businessTypeDataSeeder = businessTypeDataSeeder;
        }

        [UnitOfWork]
        public async Task SeedAsync(DataSeedContext context)
        {
            using (currentTenant.Change(context.TenantId))
            {
                await _businessTypeDataSeeder.SeedAsync(context.TenantId);
            }
        }
    }
}
