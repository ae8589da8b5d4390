namespace Jalrinix.Todo.Tests;

[Collection(nameof(TodoApi))]
public class StartupTests(TodoApi api)
{
    [Fact]
    public async Task Startup_seeds_the_legacy_matters_business_type_for_every_tenant()
    {
        // Any request starts the host, which runs the seeding; the route itself does not matter.
        await api.SendAsync("todoItemTag/getList", new { });

        // Exactly one entry, for the configured tenant, even though the host serves every test in
        // the collection.
        var seeded = Assert.Single(api.SeededBusinessTypes);
        Assert.Equal((Guid.Parse(TodoApi.Tenant), "todo.legacy.matters"), (seeded.TenantId!.Value, seeded.Value));
    }
}
