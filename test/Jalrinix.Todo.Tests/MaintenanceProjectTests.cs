using System.Net;
using System.Text.Json;
using static Jalrinix.Todo.Tests.TodoApi;

namespace Jalrinix.Todo.Tests;

[Collection(nameof(TodoApi))]
public class MaintenanceProjectTests(TodoApi api)
{
    /// <summary>
    /// Route prefixes for the project, project detail and project group services; the method name
    /// is appended to them, as in Pj + "create".
    /// </summary>
    private const string Pj = "maintenanceProject/", Pd = "maintenanceProjectDetail/", Pg = "maintenanceProjectGroup/";

    private static readonly string All = string.Join(",", new[] { "Plan", "Project", "ProjectDetails", "Template" }
        .SelectMany(x => new[] { "", ".Create", ".Update", ".Delete" }.Select(y => "Todo.Maintenance." + x + y)));

    private static string Id(JsonElement e) => S(e, "id");

    /// <summary>
    /// Reads a property as text through JsonElement.ToString: strings come back bare, numbers as
    /// raw text (a count of 3 gives "3") and JSON null as an empty string. That is why missing
    /// parent or group ids are compared with "".
    /// </summary>
    private static string S(JsonElement e, string name) => e.GetProperty(name).ToString();

    private static JsonElement[] Items(JsonElement e, string name = "items") => e.GetProperty(name).EnumerateArray().ToArray();

    /// <summary>
    /// Single makes the lookup an assertion too: it throws when no row, or more than one row,
    /// carries the value.
    /// </summary>
    private static JsonElement Named(JsonElement[] rows, string value, string name = "name") => rows.Single(x => S(x, name) == value);

    /// <summary>
    /// Every call here is signed in, as Wang when no user is given, and always with the full
    /// permission list.
    /// </summary>
    private Task<JsonElement> Call(string route, object body, Guid? user = null) => api.CallAsync(route, body, user ?? Wang, All);

    /// <summary>
    /// Wraps the payload as { input }, the shape create and list methods take; update calls go
    /// through Call because they send id beside input.
    /// </summary>
    private Task<JsonElement> Go(string route, object input, Guid? user = null) => Call(route, new { input }, user);

    /// <summary>
    /// Expects 403 and returns the error message. With the default full permission list, a refusal
    /// must come from a business rule; passing a narrower list tests the permission checks instead.
    /// </summary>
    private Task<string> Fail(string route, object input, string permissions = null) =>
        api.FailAsync(HttpStatusCode.Forbidden, route, new { input }, Wang, permissions ?? All);

    /// <summary>
    /// Creates a plan under Root with one detail for Device and returns the plan id.
    /// </summary>
    private async Task<string> NewPlan() => Id(await Go("maintenancePlan/createWithDetails",
        new { plan = new { title = Unique("plan"), organizationUnitId = Root }, details = new[] { new { deviceId = Device, organizationUnitId = Root } } }));

    /// <summary>
    /// Project payload on the given plan: a fresh title, the Workshop unit, and fixed begin and
    /// complete dates one day apart.
    /// </summary>
    private static object Input(string planId) => new
    {
        planId, deviceId = Device, title = Unique("p"), organizationUnitId = Workshop,
        planBeginDate = new DateTime(2030, 1, 1), planCompleteDate = new DateTime(2030, 1, 2)
    };

    /// <summary>
    /// Each call creates its own plan, so projects made here never share a plan.
    /// </summary>
    private async Task<string> NewProject() => Id(await Go(Pj + "create", Input(await NewPlan())));

    private async Task<string> NewTemplate() => Id(await Go("projectTemplate/create", new { title = Unique("tpl") }));

    private async Task<string> NewDetail(string projectId, string title) => Id(await Go(Pd + "create", new { projectId, title }));

    /// <summary>
    /// Work order body for one detail; it also carries Root as the unit, which the order tests
    /// later expect to find on the detail.
    /// </summary>
    private static object Order(string projectId, string id, string orderCode) => new { projectId, items = new[] { new { id, orderCode, organizationUnitId = Root } } };

    private Task<JsonElement> Detail(string id) => Call(Pd + "get", new { id });

    private async Task<JsonElement[]> Groups(string projectId) => Items(await Go(Pg + "getList", new { projectId }));

    private async Task<JsonElement[]> Details(string projectId) => Items(await Go(Pd + "getList", new { projectId }));

    [Fact]
    public async Task Project_create_from_plan_get_list_update_and_delete()
    {
        var plan = await NewPlan();
        var id = Id(await Go(Pj + "create", Input(plan)));
        var got = await Call(Pj + "get", new { id });
        // The project is expected to report the caller's designer name and the display name of
        // Workshop, looked up from the unit id sent in Input.
        Assert.Equal(("王五", Workshop, "一车间"), (S(got, "designerName"), S(got, "organizationUnitId"), S(got, "organizationUnitDisplay")));
        // A fresh plan holds only this project, so Single holds.
        Assert.Equal(id, Id(Assert.Single(Items(await Go(Pj + "getList", new { planId = plan })))));

        // Update sends id beside input, so it goes through Call rather than Go.
        await Call(Pj + "update", new { id, input = new { title = "t2", organizationUnitId = Team } });
        got = await Call(Pj + "get", new { id });
        Assert.Equal(("t2", Team), (S(got, "title"), S(got, "organizationUnitId")));

        await Call(Pj + "delete", new { id });
        // Get on a deleted project answers 404.
        await api.FailAsync(HttpStatusCode.NotFound, Pj + "get", new { id }, Wang, All);

        // Created by a newly generated user id. The earlier project is deleted, so the list holds
        // only this one, and its designer name comes back empty.
        await Go(Pj + "create", Input(plan), Guid.NewGuid());
        Assert.Equal("", S(Assert.Single(Items(await Go(Pj + "getList", new { planId = plan }))), "designerName"));
    }

    [Fact]
    public async Task Project_code_counts_the_days_projects_and_the_first_one_generates_the_plan()
    {
        var plan = await NewPlan();
        // Creating the first project on a plan is expected to move the plan to state 1.
        var first = S(await Go(Pj + "create", Input(plan)), "code");
        Assert.Equal("1", S(await Call("maintenancePlan/getForEdit", new { id = plan }), "state"));
        var second = S(await Go(Pj + "create", Input(plan)), "code");

        // Codes are the local date as yyyyMMdd followed by a three-digit count.
        Assert.Matches($"^{DateTime.Now:yyyyMMdd}\\d{{3}}$", first);
        // The next project on the same day gets the next count, so a code ending in 007 is
        // followed by one ending in 008; parsing as long lets the whole code be compared as a
        // number.
        Assert.Equal(long.Parse(first) + 1, long.Parse(second));
    }

    [Fact]
    public async Task Create_from_template_copies_groups_parents_details_and_spare_parts()
    {
        var plan = await NewPlan();
        var t = await NewTemplate();
        var parent = Id(await Go("projectTemplateDetailGroup/create", new { templateId = t, name = "G1" }));
        // G2 is a child of G1 within the template.
        var child = Id(await Go("projectTemplateDetailGroup/create", new { templateId = t, name = "G2", parentId = parent }));
        await Go("projectTemplateDetail/create", new { templateId = t, title = "D1", groupId = child, spareParts = new[] { new { name = "oil", count = 3 } } });

        // The answer is not used; the new project is found through the plan's list.
        await Go(Pj + "createFromTemplate", new { templateId = t, project = Input(plan) });

        var id = Id(Assert.Single(Items(await Go(Pj + "getList", new { planId = plan }))));
        var groups = await Groups(id);
        var (g1, g2) = (Named(groups, "G1"), Named(groups, "G2"));
        // Both groups are copied. G1 stays top level (its null parent reads as ""), and G2's
        // parent is the id of the copied G1, not of the template group.
        Assert.Equal((2, "", Id(g1)), (groups.Length, S(g1, "parentId"), S(g2, "parentId")));

        var detail = Assert.Single(await Details(id));
        var part = Assert.Single(Items(detail, "spareParts"));
        // The copied detail points at the copied G2 and keeps its spare part, whose count reads
        // back as "3".
        Assert.Equal((Id(g2), "oil", "3"), (S(detail, "groupId"), S(part, "name"), S(part, "count")));
    }

    [Fact]
    public async Task Create_with_details_shares_level_groups_and_uses_the_deepest()
    {
        // Each detail names its groups by level: AB lies under A then B, A lies only under A, and
        // CB lies under C then B.
        var result = await Go(Pj + "createWithDetails", new
        {
            templateId = await NewTemplate(), project = Input(await NewPlan()),
            details = new object[] { new { title = "AB", groupLevel1 = "A", groupLevel2 = "B", spareParts = new[] { new { name = "belt", count = 1 } } }, new { title = "A", groupLevel1 = "A" }, new { title = "CB", groupLevel1 = "C", groupLevel2 = "B" } }
        });
        // This method answers with an object that holds the project under "project".
        var id = Id(result.GetProperty("project"));

        var groups = await Groups(id);
        var (a, c) = (Named(groups, "A"), Named(groups, "C"));
        // Finds the B group whose parent is the given group; Single fails if that B is missing or
        // repeated.
        string B(JsonElement parent) => Id(groups.Single(x => S(x, "name") == "B" && S(x, "parentId") == Id(parent)));
        // Four groups result: A is shared by the first two details, C is new, and B appears once
        // under A and once under C because groups are matched per parent.
        Assert.Equal((4, ""), (groups.Length, S(a, "parentId")));

        var details = await Details(id);
        var ab = Named(details, "AB", "title");
        // Each detail joins its deepest named group: AB the B under A, A the group A itself, and
        // CB the B under C. AB also keeps its belt spare part.
        Assert.Equal((B(a), Id(a), B(c), "belt"),
            (S(ab, "groupId"), S(Named(details, "A", "title"), "groupId"), S(Named(details, "CB", "title"), "groupId"), S(Items(ab, "spareParts")[0], "name")));
    }

    [Fact]
    public async Task Project_detail_create_batch_spare_parts_todos_update_delete()
    {
        var project = await NewProject();
        var id = await NewDetail(project, "D1");
        // createBatch takes several details in one items array, each naming its own project.
        await Go(Pd + "createBatch", new { items = new[] { new { projectId = project, title = "D2" }, new { projectId = project, title = "D3" } } });
        // Titles are sorted before comparing, so the order the list returns does not matter.
        Assert.Equal(["D1", "D2", "D3"], (await Details(project)).Select(x => S(x, "title")).Order());

        await Go(Pd + "addOrUpdateSparePart", new { id, items = new[] { new { name = "oil", count = 1 }, new { name = "belt", count = 2 } } });
        // Sending a name that already exists replaces its count, so oil ends at 5 rather than 6.
        await Go(Pd + "addOrUpdateSparePart", new { id, items = new[] { new { name = "oil", count = 5 } } });
        // Spare parts are removed by name, leaving only oil.
        await Go(Pd + "removeSparePart", new { id, name = "belt" });
        var part = Assert.Single(Items(await Detail(id), "spareParts"));
        Assert.Equal(("oil", "5"), (S(part, "name"), S(part, "count")));

        var token = S(await api.CallAsync("todoItemSource/create", new { input = new { name = Unique("src") } }, Wang, "Todo.TodoItemSources.Create"), "token");
        // Sent without a user, so no sign-in headers go out, and the create still succeeds.
        var todo = Id(await api.CallAsync("todoItem/create", new { input = new { sourceToken = token, title = "leak" } }));
        await Go(Pd + "addTodoItems", new { id, todoItemIds = new[] { todo, Guid.NewGuid().ToString() } });
        Assert.Equal(todo, Id(Assert.Single(Items(await Detail(id), "todos"))));
        await Go(Pd + "removeTodoItem", new { id, todoItemId = todo });
        Assert.Empty(Items(await Detail(id), "todos"));

        await Call(Pd + "update", new { id, input = new { title = "D1b", description = "y" } });
        var got = await Detail(id);
        Assert.Equal(("D1b", "y"), (S(got, "title"), S(got, "description")));

        await Call(Pd + "delete", new { id });
        // Get on a deleted detail answers 404.
        await api.FailAsync(HttpStatusCode.NotFound, Pd + "get", new { id }, Wang, All);
    }

    [Fact]
    public async Task Project_detail_units_work_order_hand_in_and_results()
    {
        var project = await NewProject();
        var d1 = await NewDetail(project, "D1");
        // Moves the detail to Team, after which the list by unit finds it there.
        await Go(Pd + "updateOrganizationUnit", new { projectId = project, items = new[] { new { id = d1, organizationUnitId = Team } } });
        Assert.Equal(d1, Id(Assert.Single(Items(await Go(Pd + "getListByOrganizationUnit", new { projectId = project, organizationUnitId = Team })))));

        // Creating the order sets the order code and moves the unit to Root, the unit named in the
        // order item.
        await Go(Pd + "createOrder", Order(project, d1, "WO-TEST-1"));
        var got = await Detail(d1);
        Assert.Equal(("WO-TEST-1", Root), (S(got, "orderCode"), S(got, "organizationUnitId")));

        // Handed in as Zhao; the answer is the new result record.
        var result = await Go(Pd + "hand", new { projectId = project, result = new { projectDetailId = d1, remark = "done", attachments = new[] { new { fileToken = "f1" } } } }, Zhao);
        got = await Detail(d1);
        // Handing in moves the detail to state 1 and records the caller as handler.
        Assert.Equal(("1", Zhao.ToString()), (S(got, "state"), S(got, "handler")));

        var listed = Assert.Single(Items(await Call("maintenanceProjectDetailResult/getList", new { projectDetailId = d1 })));
        // The listed result is the one the hand-in returned, with its remark and attachment token.
        Assert.Equal((Id(result), "done", "f1"), (Id(listed), S(listed, "remark"), S(Items(listed, "attachments")[0], "fileToken")));
    }

    [Fact]
    public async Task Project_group_create_get_list_update_and_delete()
    {
        var project = await NewProject();
        var id = Id(await Go(Pg + "create", new { projectId = project, name = "G", description = "d" }));
        var got = await Call(Pg + "get", new { id });
        Assert.Equal(("G", "d"), (S(got, "name"), S(got, "description")));
        Assert.Equal(id, Id(Assert.Single(await Groups(project))));

        await Call(Pg + "update", new { id, input = new { name = "G2", description = "d2" } });
        got = await Call(Pg + "get", new { id });
        Assert.Equal(("G2", "d2"), (S(got, "name"), S(got, "description")));

        await Call(Pg + "delete", new { id });
        // After the delete, the project's group list is empty.
        Assert.Empty(await Groups(project));
    }

    [Fact]
    public async Task Detail_rules_refuse_duplicate_title_unknown_order_late_unit_change_and_missing_permission()
    {
        var project = await NewProject();
        var id = await NewDetail(project, "D");
        // A second detail titled D in the same project is refused, with a message that contains
        // 明细D.
        Assert.Contains("明细D", await Fail(Pd + "create", new { projectId = project, title = "D" }));
        // The same title in another project is accepted, so titles are unique per project.
        await NewDetail(await NewProject(), "D");

        // An unknown order code is refused, and the message names it.
        Assert.Contains("WO-NONE", await Fail(Pd + "createOrder", Order(project, id, "WO-NONE")));
        // Before an order exists the unit may change, and keeping the detail's own title does not
        // count as a duplicate.
        await Call(Pd + "update", new { id, input = new { title = "D", organizationUnitId = Team } });
        await Go(Pd + "createOrder", Order(project, id, "WO-TEST-1"));
        // Once the detail has an order, changing its unit is refused.
        await api.FailAsync(HttpStatusCode.Forbidden, Pd + "update", new { id, input = new { title = "D", organizationUnitId = Team } }, Wang, All);
        // The unit stays Root, the one the order set, not Team.
        Assert.Equal(Root, S(await Detail(id), "organizationUnitId"));

        // The base project permission alone does not allow creating a project, and the base detail
        // permission alone does not allow creating a detail.
        await Fail(Pj + "create", Input(await NewPlan()), "Todo.Maintenance.Project");
        await Fail(Pd + "create", new { projectId = project, title = "E" }, "Todo.Maintenance.ProjectDetails");
    }
}
