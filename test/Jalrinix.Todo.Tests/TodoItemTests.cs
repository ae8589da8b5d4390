using System.Net;
using System.Text.Json;

namespace Jalrinix.Todo.Tests;

[Collection(nameof(TodoApi))]
public class TodoItemTests(TodoApi api)
{
    const string P = "Todo.TodoItems,Todo.TodoItems.Update,Todo.TodoItems.Delete,Todo.TodoItemSources,Todo.TodoItemSources.Create,Todo.TodoItemSources.Update,Todo.TodoItemSources.Delete,Todo.TodoItemTags.Create,Todo.TodoItemTags.Update,Todo.TodoItemTags.Delete";
    static readonly Guid U = TodoApi.Wang;
    const HttpStatusCode Forbidden = HttpStatusCode.Forbidden;

    Task<JsonElement> Call(string route, object body, Guid? user = null, string imei = null) => api.CallAsync(route, body, user ?? U, P, imei);
    Task<string> Fail(string route, object body) => api.FailAsync(Forbidden, route, body, U, P);
    /// <summary>
    /// GetString reads only JSON strings, so numeric fields are read with GetInt32 instead.
    /// </summary>
    static string S(JsonElement e, string name) => e.GetProperty(name).GetString();
    static Guid Id(JsonElement e) => e.GetProperty("id").GetGuid();
    Task<JsonElement> Source() => Call("todoItemSource/create", new { input = new { name = TodoApi.Unique("src") } });
    Task<JsonElement> Get(Guid id) => Call("todoItem/get", new { id });

    /// <summary>
    /// Creates a source, then an item with that source's token and a unique title; the unit stays
    /// null when none is given.
    /// </summary>
    async Task<JsonElement> Item(Guid? user = null, string imei = null, string unit = null) => await Call("todoItem/create",
        new { input = new { sourceToken = S(await Source(), "token"), title = TodoApi.Unique("item"), dutyOrganizationUnit = unit } }, user, imei);

    async Task<int> State(Guid id) => (await Get(id)).GetProperty("state").GetInt32();

    [Fact]
    public async Task Item_create_get_update_order_and_delete()
    {
        var source = await Source();
        var tag = await Call("todoItemTag/create", new { input = new { name = TodoApi.Unique("tag") } });
        // Sent without a user, so unsigned, and with an IMEI header.
        var item = await api.CallAsync("todoItem/create", new { input = new
        {
            sourceToken = S(source, "token"), title = "pump",
            tagNames = new[] { S(tag, "name"), TodoApi.Unique("tag") },
            attachments = new[] { new { fileToken = "f1", fileSize = 9, fileName = "a.jpg", fileType = "image" } }
        } }, imei: "860000000000001");
        var id = Id(item);

        // The item code is twelve digits.
        Assert.Matches(@"^\d{12}$", S(item, "code"));
        // The IMEI comes from the request header.
        Assert.Equal("860000000000001", S(item, "imei"));
        Assert.Equal(S(source, "name"), S(item.GetProperty("source"), "name"));
        Assert.Equal("a.jpg", S(item.GetProperty("attachments")[0], "fileName"));
        // One tag name already exists and one is new; both end up linked, and the existing tag
        // keeps its id.
        Assert.Equal(2, item.GetProperty("idTags").GetArrayLength());
        Assert.Contains(item.GetProperty("idTags").EnumerateArray(), x => x.GetProperty("tagId").GetGuid() == Id(tag));

        var got = await Get(id);
        Assert.Equal(("pump", 1, 2), (S(got, "title"), got.GetProperty("attachments").GetArrayLength(), got.GetProperty("idTags").GetArrayLength()));

        // update answers with the updated item.
        var updated = await Call("todoItem/update", new { id, input = new { title = "pump 2", description = "leak", priority = 3 } });
        Assert.Equal(("pump 2", 3), (S(updated, "title"), updated.GetProperty("priority").GetInt32()));
        Assert.Equal("leak", S(await Get(id), "description"));

        await Call("todoItem/delete", new { id });
        // Getting a deleted item answers 403 here, not the 404 that sources and tags give.
        await Fail("todoItem/get", new { id });
    }

    [Fact]
    public async Task List_and_count_filter_by_source_state_and_unit_with_child_units()
    {
        var item = await Item(unit: TodoApi.Team);
        // Filters by the item's source, a state and Root as duty unit; children says whether units
        // under Root count.
        object Q(bool? children, int state = 0) => new { input = new
        {
            sourceId = item.GetProperty("sourceId").GetGuid(), state, dutyOrganizationUnitIds = new[] { TodoApi.Root }, includeChildOrgs = children
        } };

        // The item sits in Team, so only including child units finds it.
        var list = await Call("todoItem/getList", Q(true));
        Assert.Equal(Id(item), Id(Assert.Single(list.GetProperty("items").EnumerateArray())));
        Assert.Equal(1, list.GetProperty("totalCount").GetInt32());
        // getListCount answers with a bare number.
        Assert.Equal(1, (await Call("todoItem/getListCount", Q(true))).GetInt32());
        Assert.Equal(0, (await Call("todoItem/getList", Q(false))).GetProperty("totalCount").GetInt32());
        // A null children flag behaves like false.
        Assert.Equal(0, (await Call("todoItem/getListCount", Q(null))).GetInt32());
        // The new item is in state 0, so filtering for state 1 finds nothing.
        Assert.Equal(0, (await Call("todoItem/getListCount", Q(true, 1))).GetInt32());
    }

    [Fact]
    public async Task GetByUser_lists_the_callers_items_of_its_imei()
    {
        // A fresh user and IMEI keep items from other tests out of the page.
        var user = Guid.NewGuid();
        var imei = TodoApi.Unique("imei");
        var mine = await Item(user, imei);
        // One item has another IMEI for the same user and one has the same IMEI for another user;
        // neither may be listed.
        await Item(user, imei + "x");
        await Item(Guid.NewGuid(), imei);

        // Signed in with no permissions at all, so getByUser needs only a signed-in caller.
        var page = await api.CallAsync("todoItem/getByUser", new { input = new { } }, user, "", imei);
        Assert.Equal(Id(mine), Id(Assert.Single(page.GetProperty("items").EnumerateArray())));
        Assert.Equal(1, page.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Only_the_creator_completes_cancels_completion_and_records_a_work_order()
    {
        var id = Id(await Item(U));
        // Zhao holds the same permissions but is not the creator, so completing is refused and the
        // state stays 0.
        await api.FailAsync(Forbidden, "todoItem/completeItem", new { input = new { id } }, TodoApi.Zhao, P);
        Assert.Equal(0, await State(id));

        await Call("todoItem/completeItem", new { input = new { id, remark = "done" } });
        var got = await Get(id);
        Assert.Equal((1, "done"), (got.GetProperty("state").GetInt32(), S(got, "remark")));
        // Completing also sets endTime.
        Assert.NotEqual(JsonValueKind.Null, got.GetProperty("endTime").ValueKind);

        // Only the creator can take completion back.
        await api.FailAsync(Forbidden, "todoItem/cancelCompleted", new { input = new { id } }, TodoApi.Zhao, P);
        Assert.Equal(1, await State(id));
        await Call("todoItem/cancelCompleted", new { input = new { id } });
        Assert.Equal(0, await State(id));

        object Order(string code) => new { input = new { todoItemId = id, orderId = "o1", orderCode = code } };
        // Recording a work order is also limited to the creator.
        await api.FailAsync(Forbidden, "todoItem/createOrder", Order("WO-OTHER"), TodoApi.Zhao, P);
        Assert.Equal(0, await State(id));
        await Call("todoItem/createOrder", Order("WO-TEST-1"));
        got = await Get(id);
        // A recorded work order stores its code and moves the item to state 2.
        Assert.Equal(("WO-TEST-1", 2), (S(got, "orderCode"), got.GetProperty("state").GetInt32()));
    }

    [Fact]
    public async Task Workflow_callback_completes_on_approval_and_ignores_rejection()
    {
        var id = Id(await Item(U));
        object Callback(string end) => new { input = new
        {
            businessId = id.ToString(), businessType = "todo.legacy.matters", endEventName = end,
            processInstanceId = "p1", processInstanceCode = "PI-1", extraProperties = new Dictionary<string, string> { ["Remark"] = "ok" }
        } };

        // Neither of the first two end names, rejections according to the test name, changes the
        // state.
        await Call("todoItem/workflowCallback", Callback("审批驳回"));
        await Call("todoItem/workflowCallback", Callback("审批不通过"));
        Assert.Equal(0, await State(id));

        await Call("todoItem/workflowCallback", Callback("审批通过"));
        var got = await Get(id);
        // Approval completes the item, copying Remark and using the process instance code as order
        // code.
        Assert.Equal((1, "ok", "PI-1"), (got.GetProperty("state").GetInt32(), S(got, "remark"), S(got, "orderCode")));
    }

    [Fact]
    public async Task Excel_export_needs_a_download_token()
    {
        var item = await Item();
        // The token comes from a signed-in call, while the export itself is sent unsigned and
        // relies on the token.
        var token = S(await Call("todoItem/getDownloadToken", new { }), "token");
        var response = await api.SendAsync("todoItem/getListAsExcelFile", new { input = new { downloadToken = token, sourceId = item.GetProperty("sourceId").GetGuid() } });

        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}");
        Assert.Contains(".xlsx", response.Content.Headers.ContentDisposition!.ToString());
        var bytes = await response.Content.ReadAsByteArrayAsync();
        // An .xlsx file is a ZIP package, so its bytes start with PK.
        Assert.True(bytes.Length > 2 && bytes[0] == 'P' && bytes[1] == 'K');

        // A bad token is refused with 403.
        await Fail("todoItem/getListAsExcelFile", new { input = new { downloadToken = "bad" } });
    }

    [Fact]
    public async Task Source_create_get_get_or_create_by_name_list_update_delete()
    {
        var name = TodoApi.Unique("src");
        var source = await Call("todoItemSource/create", new { input = new { name, sourceUrl = "http://a" } });
        var id = Id(source);
        // New sources are enabled and carry a token.
        Assert.True(source.GetProperty("enabled").GetBoolean());
        Assert.NotEmpty(S(source, "token"));

        var got = await Call("todoItemSource/get", new { id });
        Assert.Equal((name, "http://a"), (S(got, "name"), S(got, "sourceUrl")));
        Assert.Equal(id, Id(await Call("todoItemSource/getByName", new { name })));
        var other = TodoApi.Unique("src");
        // getByName on an unknown name creates the source, and the second call returns the same
        // one.
        var created = await Call("todoItemSource/getByName", new { name = other });
        Assert.Equal(Id(created), Id(await Call("todoItemSource/getByName", new { name = other })));
        Assert.NotEqual(id, Id(created));

        // A large page, so the new source is listed among those that other tests created.
        var list = await Call("todoItemSource/getList", new { input = new { maxResultCount = 1000 } });
        Assert.Contains(list.GetProperty("items").EnumerateArray(), x => Id(x) == id);

        await Call("todoItemSource/update", new { id, input = new { name = name + "2", enabled = false } });
        got = await Call("todoItemSource/get", new { id });
        // sourceUrl was not sent in the update and keeps its value.
        Assert.Equal((name + "2", false, "http://a"), (S(got, "name"), got.GetProperty("enabled").GetBoolean(), S(got, "sourceUrl")));

        await Call("todoItemSource/delete", new { id });
        await api.FailAsync(HttpStatusCode.NotFound, "todoItemSource/get", new { id }, U, P);
    }

    [Fact]
    public async Task Duplicate_source_name_and_unknown_or_disabled_token_are_refused()
    {
        var source = await Source();
        var name = S(source, "name");
        // Source names are unique, so reusing the name is refused.
        await Fail("todoItemSource/create", new { input = new { name } });
        await Fail("todoItem/create", new { input = new { sourceToken = "unknown", title = "t" } });

        await Call("todoItemSource/update", new { id = Id(source), input = new { name, enabled = false } });
        // Once the source is disabled, its token no longer creates items.
        await Fail("todoItem/create", new { input = new { sourceToken = S(source, "token"), title = "t" } });
    }

    [Fact]
    public async Task Tag_create_get_list_update_delete()
    {
        var name = TodoApi.Unique("tag");
        var id = Id(await Call("todoItemTag/create", new { input = new { name } }));
        var got = await Call("todoItemTag/get", new { id });
        // New tags start enabled.
        Assert.Equal((name, true), (S(got, "name"), got.GetProperty("enabled").GetBoolean()));

        var list = await Call("todoItemTag/getList", new { input = new { maxResultCount = 1000 } });
        Assert.Contains(list.GetProperty("items").EnumerateArray(), x => Id(x) == id);

        await Call("todoItemTag/update", new { id, input = new { name = name + "2", enabled = false } });
        got = await Call("todoItemTag/get", new { id });
        Assert.Equal((name + "2", false), (S(got, "name"), got.GetProperty("enabled").GetBoolean()));

        await Call("todoItemTag/delete", new { id });
        await api.FailAsync(HttpStatusCode.NotFound, "todoItemTag/get", new { id }, U, P);
    }

    [Fact]
    public async Task Duplicate_tag_name_and_disabled_tag_are_refused()
    {
        var name = TodoApi.Unique("tag");
        await Call("todoItemTag/create", new { input = new { name } });
        await Fail("todoItemTag/create", new { input = new { name } });
        var other = Id(await Call("todoItemTag/create", new { input = new { name = TodoApi.Unique("tag") } }));
        // Renaming another tag to a taken name is refused as well.
        await Fail("todoItemTag/update", new { id = other, input = new { name, enabled = true } });

        await Call("todoItemTag/update", new { id = other, input = new { name = name + "x", enabled = false } });
        // A disabled tag named in tagNames makes the item create fail, unlike an unknown name,
        // which is created.
        await Fail("todoItem/create", new { input = new { sourceToken = S(await Source(), "token"), title = "t", tagNames = new[] { name + "x" } } });
    }

    [Fact]
    public async Task Missing_permission_is_403_and_unsigned_call_401()
    {
        // The Update permission alone does not allow get.
        await api.FailAsync(Forbidden, "todoItem/get", new { id = Guid.NewGuid() }, U, "Todo.TodoItems.Update");
        // The base source permission does not allow create.
        await api.FailAsync(Forbidden, "todoItemSource/create", new { input = new { name = TodoApi.Unique("src") } }, U, "Todo.TodoItemSources");
        // Calls sent without a user answer 401.
        await api.FailAsync(HttpStatusCode.Unauthorized, "todoItem/getList", new { input = new { } });
        await api.FailAsync(HttpStatusCode.Unauthorized, "todoItem/getDownloadToken", new { });
        await api.FailAsync(HttpStatusCode.Unauthorized, "todoItemSource/getByName", new { name = TodoApi.Unique("src") });
        // Signed in with only the base source permission, getByName, which can create a source, is
        // refused.
        await api.FailAsync(Forbidden, "todoItemSource/getByName", new { name = TodoApi.Unique("src") }, U, "Todo.TodoItemSources");
        await api.FailAsync(HttpStatusCode.Unauthorized, "todoItemTag/create", new { input = new { name = TodoApi.Unique("tag") } });
        var tag = Id(await Call("todoItemTag/create", new { input = new { name = TodoApi.Unique("tag") } }));
        // The tag create permission alone allows neither update nor delete.
        await api.FailAsync(Forbidden, "todoItemTag/update", new { id = tag, input = new { name = TodoApi.Unique("tag") } }, U, "Todo.TodoItemTags.Create");
        await api.FailAsync(Forbidden, "todoItemTag/delete", new { id = tag }, U, "Todo.TodoItemTags.Create");
    }
}
