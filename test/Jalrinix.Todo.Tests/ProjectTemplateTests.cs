using System.Net;
using System.Text.Json;
using static Jalrinix.Todo.Tests.TodoApi;

namespace Jalrinix.Todo.Tests;

[Collection(nameof(TodoApi))]
public class ProjectTemplateTests(TodoApi api)
{
    /// <summary>
    /// The template permission on its own and with .Create, .Update and .Delete, joined with
    /// commas.
    /// </summary>
    private const string T = "Todo.Maintenance.Template", All = T + "," + T + ".Create," + T + ".Update," + T + ".Delete";
    private const string Tp = "projectTemplate", Cat = "projectTemplateCategory", Det = "projectTemplateDetail", Grp = "projectTemplateDetailGroup";

    /// <summary>
    /// JsonElement.ToString gives numbers as raw text and JSON null as "", so a sort of 3 reads "3"
    /// and a cleared parent reads "".
    /// </summary>
    private static string S(JsonElement e, string name) => e.GetProperty(name).ToString();

    private static JsonElement[] Items(JsonElement e, string name = "items") => e.GetProperty(name).EnumerateArray().ToArray();

    private Task<JsonElement> Call(string service, string method, object body) => api.CallAsync(service + "/" + method, body, Wang, All);

    private Task<JsonElement> Get(string service, string id) => Call(service, "get", new { id });

    /// <summary>
    /// Expects 403. The body is sent as given, so callers wrap it in input themselves.
    /// </summary>
    private Task<string> Fail(string service, string method, object body, string permissions = All) =>
        api.FailAsync(HttpStatusCode.Forbidden, service + "/" + method, body, Wang, permissions);

    /// <summary>
    /// create takes the payload under input and answers with the new entity, whose id is returned.
    /// </summary>
    private async Task<string> Create(string service, object input) => S(await Call(service, "create", new { input }), "id");

    private Task<string> NewTemplate(string title = null) => Create(Tp, new { title = title ?? Unique("tpl") });

    /// <summary>
    /// A deleted entity must answer 404 on get.
    /// </summary>
    private async Task AssertDeleted(string service, string id)
    {
        await Call(service, "delete", new { id });
        await api.FailAsync(HttpStatusCode.NotFound, service + "/get", new { id }, Wang, All);
    }

    [Fact]
    public async Task Category_create_get_list_all_update_and_delete()
    {
        var name = Unique("cat");
        var id = await Create(Cat, new { name, description = "d", sort = 3 });
        var got = await Get(Cat, id);
        Assert.Equal((name, "d", "3"), (S(got, "name"), S(got, "description"), S(got, "sort")));
        // Filtering by the unique name leaves exactly this category.
        Assert.Equal(id, S(Assert.Single(Items(await Call(Cat, "getList", new { input = new { filter = name } }))), "id"));
        // getListAll returns every category, so the new one is only looked for among them.
        Assert.Contains(Items(await Call(Cat, "getListAll", new { })), x => S(x, "id") == id);

        await Call(Cat, "update", new { id, input = new { name, description = "d2", sort = 4 } });
        got = await Get(Cat, id);
        Assert.Equal(("d2", "4"), (S(got, "description"), S(got, "sort")));
        await AssertDeleted(Cat, id);
    }

    [Fact]
    public async Task Template_create_get_list_update_and_delete()
    {
        var (category, title, title2) = (await Create(Cat, new { name = Unique("cat") }), Unique("tpl"), Unique("tpl"));
        var id = await Create(Tp, new { title, description = "d", categoryId = category });
        var got = await Get(Tp, id);
        Assert.Equal((title, "d", category), (S(got, "title"), S(got, "description"), S(got, "categoryId")));
        // A new category holds only this template, so Single holds.
        Assert.Equal(id, S(Assert.Single(Items(await Call(Tp, "getList", new { input = new { categoryId = category } }))), "id"));

        await Call(Tp, "update", new { id, input = new { title = title2, description = "d2" } });
        got = await Get(Tp, id);
        // categoryId is not sent on update and still reads as the original category.
        Assert.Equal((title2, "d2", category), (S(got, "title"), S(got, "description"), S(got, "categoryId")));
        await AssertDeleted(Tp, id);
    }

    [Fact]
    public async Task Template_detail_with_spare_parts_create_get_list_update_and_delete()
    {
        var t = await NewTemplate();
        var group = await Create(Grp, new { templateId = t, name = "G" });
        var id = await Create(Det, new { templateId = t, title = "D", groupId = group, spareParts = new[] { new { name = "oil", count = 1 } } });
        var got = await Get(Det, id);
        Assert.Equal(("D", group, "oil1"), (S(got, "title"), S(got, "groupId"), Parts(got)));
        Assert.Equal(id, S(Assert.Single(Items(await Call(Det, "getList", new { input = new { templateId = t, groupId = group } }))), "id"));

        await Call(Det, "update", new { id, input = new { title = "D2", description = "d2", spareParts = new[] { new { name = "oil", count = 4 }, new { name = "belt", count = 2 } } } });
        got = await Get(Det, id);
        // Update replaces the spare parts with the set that is sent, and groupId, which is not
        // sent, reads back empty.
        Assert.Equal(("D2", "d2", "", "belt2,oil4"), (S(got, "title"), S(got, "description"), S(got, "groupId"), Parts(got)));

        // Removal names the template, the detail id and the part name; only oil is left
        // afterwards.
        await Call(Det, "deleteSparePart", new { templateId = t, input = new { id, name = "belt" } });
        Assert.Equal("oil4", Parts(await Get(Det, id)));
        await AssertDeleted(Det, id);
    }

    /// <summary>
    /// Spare parts are rendered as name plus count, then sorted and comma-joined so the comparison
    /// ignores order: oil 4 and belt 2 give "belt2,oil4".
    /// </summary>
    private static string Parts(JsonElement detail) => string.Join(",", Items(detail, "spareParts").Select(x => S(x, "name") + S(x, "count")).Order());

    [Fact]
    public async Task Template_detail_group_create_get_list_all_update_and_delete()
    {
        var t = await NewTemplate();
        var parent = await Create(Grp, new { templateId = t, name = "P" });
        var id = await Create(Grp, new { templateId = t, name = "G", description = "d", parentId = parent });
        var got = await Get(Grp, id);
        Assert.Equal(("G", "d", parent), (S(got, "name"), S(got, "description"), S(got, "parentId")));
        // getList answers a page whose totalCount, read as text, counts both P and G; getListAll
        // returns both as items.
        Assert.Equal("2", S(await Call(Grp, "getList", new { input = new { templateId = t } }), "totalCount"));
        Assert.Equal(2, Items(await Call(Grp, "getListAll", new { templateId = t })).Length);

        await Call(Grp, "update", new { id, input = new { name = "G2", description = "d2" } });
        got = await Get(Grp, id);
        // parentId is not sent on update and reads back empty, so G is no longer under P.
        Assert.Equal(("G2", "d2", ""), (S(got, "name"), S(got, "description"), S(got, "parentId")));
        await AssertDeleted(Grp, id);
    }

    [Fact]
    public async Task Template_rules_refuse_duplicates_in_scope_and_a_missing_permission()
    {
        var (c1, c2) = (Unique("cat"), Unique("cat"));
        await Create(Cat, new { name = c1 });
        var c2Id = await Create(Cat, new { name = c2 });
        // A duplicate category name is refused both on create and when renaming another category,
        // and the message contains the name.
        Assert.Contains(c1, await Fail(Cat, "create", new { input = new { name = c1 } }));
        Assert.Contains(c1, await Fail(Cat, "update", new { id = c2Id, input = new { name = c1 } }));

        var title = Unique("tpl");
        var (t1, t2) = (await NewTemplate(title), await NewTemplate());
        // Updating a template to its own title is allowed, while giving another template that
        // title is refused.
        await Call(Tp, "update", new { id = t1, input = new { title } });
        await Fail(Tp, "update", new { id = t2, input = new { title } });

        await Create(Det, new { templateId = t1, title = "D" });
        // D is refused a second time in t1 but accepted in t2, so detail titles are unique within
        // a template.
        await Fail(Det, "create", new { input = new { templateId = t1, title = "D" } });
        var e = await Create(Det, new { templateId = t2, title = "D" });
        await Create(Det, new { templateId = t2, title = "E" });
        // Keeping a detail's own title passes, while taking another detail's title E fails.
        await Call(Det, "update", new { id = e, input = new { title = "D", description = "d" } });
        await Fail(Det, "update", new { id = e, input = new { title = "E" } });
        await Create(Grp, new { templateId = t1, name = "G" });
        // Groups follow the same rule by name within a template.
        await Fail(Grp, "create", new { input = new { templateId = t1, name = "G" } });
        var h = await Create(Grp, new { templateId = t2, name = "G" });
        await Create(Grp, new { templateId = t2, name = "H" });
        await Call(Grp, "update", new { id = h, input = new { name = "G", description = "d" } });
        await Fail(Grp, "update", new { id = h, input = new { name = "H" } });

        // Without the create permission, creating a template is refused.
        await Fail(Tp, "create", new { input = new { title = Unique("tpl") } }, T);
    }
}
