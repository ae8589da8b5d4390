/*
 * On startup, creates the database schema before seeding, so the seeders find their tables.
 */
using Jalrinix.Todo.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Modularity;

namespace Jalrinix.Todo;

[DependsOn(
    typeof(TodoApplicationModule),
    typeof(TodoEntityFrameworkCoreModule)
)]
public class TodoHttpApiHostModule : AbpModule
{
    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        using (var scope = context.ServiceProvider.CreateScope())
        {
            // EnsureCreatedAsync builds the schema only when the database is new. An existing
            // database is left unchanged, even if the model has changed.
            await scope.ServiceProvider.GetRequiredService<TodoDbContext>().Database.EnsureCreatedAsync();
        }
        await context.ServiceProvider.GetRequiredService<DataSeeder>().SeedAsync(new DataSeedContext());
    }
}
