using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Jalrinix.Todo.EntityFrameworkCore;

[DependsOn(
    typeof(TodoDomainModule),
    typeof(AbpEntityFrameworkCoreModule)
)]
public class TodoEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddDbContext<TodoDbContext>((serviceProvider, options) =>
            options.UseSqlite(serviceProvider.GetRequiredService<IConfiguration>().GetConnectionString("Default")));

        // These entities have composite keys, so they get the IRepository<T> without a key type,
        // registered by hand as transient.
        context.Services.AddTransient<IRepository<Processing.TodoProcessItem>, EfCoreRepository<TodoDbContext, Processing.TodoProcessItem>>();

        context.Services.AddTransient<IRepository<Plans.MaintenancePlanDetail>, EfCoreRepository<TodoDbContext, Plans.MaintenancePlanDetail>>();
    }
}
