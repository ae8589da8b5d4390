using System.Net;
using System.Text.Json;

namespace Jalrinix.Todo.Tests;

[Collection(nameof(TodoApi))]
public class TodoProcessTests(TodoApi api)
{
    /// <summary>
    /// P is a comma-separated grant list sent with every Call. The last test passes narrower lists
    /// to show that each route checks its own grant.
    /// </summary>
    const string P = "Todo.TodoProcess,Todo.TodoProcess.Create,Todo.TodoProcess.Update,Todo.TodoProcess.BeginItems,Todo.TodoProcess.EndItem,Todo.TodoProcess.Delete,Todo.TodoItems,Todo.TodoItemSources.Create";
    static readonly Guid Wang = TodoApi.Wang, Zhao = TodoApi.Zhao;

    /// <summary>
    /// Because Call always sends the full set P, a refusal in the other tests comes from a process
    /// rule, not from a missing grant.
    /// </summary>
    Task<JsonElement> Call(string route, object body, Guid? user = null) => api.CallAsync(route, body, user ?? Wang, P);
    static Guid Id(JsonElement e) => e.GetProperty("id").GetGuid();
    static int State(JsonElement e) => e.GetProperty("state").GetInt32();
    static bool Has(JsonElement e, string name) => e.GetProperty(name).ValueKind != JsonValueKind.Null;
    Task<JsonElement> Item(Guid id) => Call("todoItem/get", new { id });
    Task<JsonElement> Get(Guid id) => Call("todoProcess/get", new { id });

    /// <summary>
    /// Items creates a new source and uses its token to create two items under it, returning their
    /// ids in creation order.
    /// </summary>
    async Task<Guid[]> Items()
    {
        var token = (await Call("todoItemSource/create", new { input = new { name = TodoApi.Unique("src") } })).GetProperty("token").GetString();
        async Task<Guid> One() => Id(await Call("todoItem/create", new { input = new { sourceToken = token, title = TodoApi.Unique("item") } }));
        return [await One(), await One()];
    }

    /// <summary>
    /// When unit is left null, dutyOrganizationUnit is sent as null, so the order has no duty unit.
    /// </summary>
    Task<JsonElement> Order(Guid[] items, string unit = null) =>
        Call("todoProcess/create", new { input = new { title = TodoApi.Unique("order"), dutyOrganizationUnit = unit, items } });

    [Fact]
    public async Task Order_create_add_remove_begin_update_get_list_delete()
    {
        var items = await Items();
        var order = await Order(items);
        var id = Id(order);
        var code = order.GetProperty("code").GetString();
        // A new order starts at state 0, and each of its items takes the order's code as
        // processCode.
        Assert.Equal(0, State(order));
        foreach (var item in items)
        {
            Assert.Equal(code, (await Item(item)).GetProperty("processCode").GetString());
        }

        await Call("todoProcess/removeItems", new { input = new { id, items = new[] { items[1] } } });
        Assert.Equal(code, (await Item(items[0])).GetProperty("processCode").GetString());
        // Removing an item clears its processCode to an empty string, not null.
        Assert.Equal("", (await Item(items[1])).GetProperty("processCode").GetString());

        await Call("todoProcess/begin", new { input = new { todoProcessId = id } });
        // Begin moves only the items still in the order: items[0] goes to 3 while the removed
        // items[1] stays at 0.
        Assert.Equal((3, 0), (State(await Item(items[0])), State(await Item(items[1]))));
        var got = await Get(id);
        Assert.Equal((1, true), (State(got), Has(got, "beginTime")));
        // An item can still be added after the order has begun.
        await Call("todoProcess/addItems", new { input = new { id, items = new[] { items[1] } } });
        Assert.Equal(code, (await Item(items[1])).GetProperty("processCode").GetString());

        var title = TodoApi.Unique("order");
        var updated = await Call("todoProcess/update", new { id, input = new { title, level = 2 } });
        Assert.Equal((title, 2), (updated.GetProperty("title").GetString(), updated.GetProperty("level").GetInt32()));
        Assert.Equal(title, (await Get(id)).GetProperty("title").GetString());

        var list = await Call("todoProcess/getList", new { input = new { filter = title } });
        Assert.Equal(id, Id(Assert.Single(list.GetProperty("items").EnumerateArray())));

        await Call("todoProcess/delete", new { id });
        // After delete, get answers 404 rather than returning a deleted record.
        await api.FailAsync(HttpStatusCode.NotFound, "todoProcess/get", new { id }, Wang, P);
    }

    [Fact]
    public async Task Only_duty_unit_members_end_items_and_the_order_ends_with_its_last_item()
    {
        var items = await Items();
        var id = Id(await Order(items, TodoApi.Workshop));

        // For a Workshop-duty order, Wang's end call is refused with 403 and the item stays at
        // state 0.
        await api.FailAsync(HttpStatusCode.Forbidden, "todoProcess/endTodo", new { input = new { todoItemId = items[0] } }, Wang, P);
        Assert.Equal(0, State(await Item(items[0])));

        await Call("todoProcess/endTodo", new { input = new { todoItemId = items[0], remark = "fixed" } }, Zhao);
        var item = await Item(items[0]);
        Assert.Equal((4, "fixed", true), (State(item), item.GetProperty("remark").GetString(), Has(item, "endTime")));
        var got = await Get(id);
        // With one of two items ended, the order keeps state 0 and has no endTime.
        Assert.Equal((0, false), (State(got), Has(got, "endTime")));

        await Call("todoProcess/endTodo", new { input = new { todoItemId = items[1] } }, Zhao);
        got = await Get(id);
        // Ending the last item closes the order at state 2 with endTime set, even though begin was
        // never called.
        Assert.Equal((2, true), (State(got), Has(got, "endTime")));
    }

    [Fact]
    public async Task Without_a_duty_unit_only_the_duty_officer_ends_items()
    {
        var items = await Items();
        await Call("todoProcess/create", new { input = new { title = TodoApi.Unique("order"), dutyOfficer = Zhao, items } });

        await api.FailAsync(HttpStatusCode.Forbidden, "todoProcess/endTodo", new { input = new { todoItemId = items[0] } }, Wang, P);
        Assert.Equal(0, State(await Item(items[0])));
        await Call("todoProcess/endTodo", new { input = new { todoItemId = items[0] } }, Zhao);
        Assert.Equal(4, State(await Item(items[0])));
    }

    [Fact]
    public async Task Create_without_items_and_calls_without_permission_are_refused()
    {
        // An empty item list is refused with 403 even with full grants.
        await api.FailAsync(HttpStatusCode.Forbidden, "todoProcess/create", new { input = new { title = "t", items = Array.Empty<Guid>() } }, Wang, P);
        await api.FailAsync(HttpStatusCode.Forbidden, "todoProcess/create", new { input = new { title = "t", items = new[] { Guid.NewGuid() } } }, Wang, "Todo.TodoProcess");
        await api.FailAsync(HttpStatusCode.Forbidden, "todoProcess/get", new { id = Guid.NewGuid() }, Wang, "Todo.TodoProcess.Create");
        // No user or grant list is passed here, so the fixture's defaults apply and the call is
        // expected to fail with 401.
        await api.FailAsync(HttpStatusCode.Unauthorized, "todoProcess/getList", new { input = new { } });
    }
}
