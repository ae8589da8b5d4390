/*
 * Contract for seeding business types, optionally scoped to a tenant id.
 */
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace Jalrinix.Todo.Flowable
{
    public interface IBusinessTypeDataSeeder : ITransientDependency
    {
        Task SeedAsync(System.Guid? tenantId = null);
    }
}
