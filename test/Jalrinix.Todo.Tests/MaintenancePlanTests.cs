using System.Net;
using System.Text.Json;
using static Jalrinix.Todo.Tests.TodoApi;

namespace Jalrinix.Todo.Tests;

[Collection(nameof(TodoApi))]
public class MaintenancePlanTests(TodoApi api)
{
    /// <summary>
    /// All grants the base permission and its Create, Update, Delete and SetOrderInfo children; a
    /// call expected to be refused passes P, so only the base permission is granted.
    /// </summary>
    private const string P = "Todo.Maintenance.Plan", All = P + "," + P + ".Create," + P + ".Update," + P + ".Delete," + P + ".SetOrderInfo";

    /// <summary>
    /// Returns the property's text form, so a number comes back as "0" and an id as its Guid text,
    /// and several values can be compared as one tuple of strings.
    /// </summary>
    private static string S(JsonElement e, string name) => e.GetProperty(name).ToString();

    private Task<JsonElement> Go(string method, object input, Guid? user = null) =>
        api.CallAsync("maintenancePlan/" + method, new { input }, user ?? Wang, All);

    private async Task<JsonElement[]> Details(string id) =>
        (await api.CallAsync("maintenancePlan/getForEdit", new { id }, Wang, P)).GetProperty("details").EnumerateArray().ToArray();

    /// <summary>
    /// Two rows: one for the fixture's Device and one with a freshly generated device id, yet the
    /// tests expect a single detail back, the Device one.
    /// </summary>
    private static object[] Rows() => [new { deviceId = Device, organizationUnitId = Root }, new { deviceId = Guid.NewGuid(), organizationUnitId = Root }];

    private async Task<string> NewPlan(string title = null) =>
        S(await Go("createWithDetails", new { plan = new { title = title ?? Unique("plan"), organizationUnitId = Root }, details = Rows() }), "id");

    [Fact]
    public async Task Plan_create_add_update_remove_details_get_list_and_delete()
    {
        var title = Unique("plan");
        var plan = await Go("create", new { title, organizationUnitId = Root });
        var id = S(plan, "id");
        // State 0 is a new plan's state; the display name comes from the Root organization unit.
        Assert.Equal((title, "0", "总部"), (S(plan, "title"), S(plan, "state"), S(plan, "organizationUnitDisplay")));

        await Go("addDetails", new { planId = id, details = Rows() });
        var detail = Assert.Single(await Details(id));
        Assert.Equal(("二号泵", "PUMP-002"), (S(detail, "deviceName"), S(detail, "deviceCode")));

        // The detail row is addressed by planId and deviceId together.
        await Go("updateDetail", new { planId = id, deviceId = Device, organizationUnitId = Team, dutyUserId = Zhao, remark = "r" });
        detail = Assert.Single(await Details(id));
        Assert.Equal((Team, "一班组", "赵六"), (S(detail, "organizationUnitId"), S(detail, "organizationUnitDisplay"), S(detail, "dutyUserName")));
        Assert.Equal(id, S(Assert.Single((await Go("getList", new { filter = title })).GetProperty("items").EnumerateArray()), "id"));

        await Go("removeDetail", new { planId = id, deviceId = Device });
        Assert.Empty(await Details(id));

        // Delete takes the id directly, not wrapped under "input", so it cannot go through Go.
        await api.CallAsync("maintenancePlan/delete", new { id }, Wang, All);
        await api.FailAsync(HttpStatusCode.NotFound, "maintenancePlan/getForEdit", new { id }, Wang, P);
    }

    [Fact]
    public async Task Plan_create_with_details_set_duty_users_and_list_my_plan_details()
    {
        var id = await NewPlan();
        Assert.Equal(Device, S(Assert.Single(await Details(id)), "deviceId"));

        // With only the base permission, both the single and the batch duty-user setters are
        // refused, and the next assertion shows the duty user is still empty.
        await api.FailAsync(HttpStatusCode.Forbidden, "maintenancePlan/setPlanDetailDutyUser", new { input = new { planId = id, deviceId = Device, userId = Zhao } }, Wang, P);
        await api.FailAsync(HttpStatusCode.Forbidden, "maintenancePlan/setPlanDetailDutyUserPatch", new { input = new { items = new[] { new { planId = id, deviceId = Device, userId = Zhao } } } }, Wang, P);
        Assert.Equal("", S(Assert.Single(await Details(id)), "dutyUserName"));
        await Go("setPlanDetailDutyUser", new { planId = id, deviceId = Device, userId = Zhao });
        Assert.Equal("赵六", S(Assert.Single(await Details(id)), "dutyUserName"));
        Assert.Equal((true, false), (await Mine(id, Zhao), await Mine(id, Wang)));

        await Go("setPlanDetailDutyUserPatch", new { items = new[] { new { planId = id, deviceId = Device, userId = Wang } } });
        Assert.Equal((false, true), (await Mine(id, Zhao), await Mine(id, Wang)));
    }

    /// <summary>
    /// Lists the given user's own details, with up to 1000 rows so the plan is not paged out, and
    /// matches both planId and the nested plan's id, which also checks that the nested plan is
    /// filled in.
    /// </summary>
    private async Task<bool> Mine(string plan, Guid user) => (await Go("getPlanDetails", new { onlyMySelf = true, maxResultCount = 1000 }, user))
        .GetProperty("items").EnumerateArray().Any(x => S(x, "planId") == plan && S(x.GetProperty("plan"), "id") == plan);

    [Fact]
    public async Task Set_order_info_one_and_batch_moves_the_plans_projects()
    {
        var id = await NewPlan();
        // The project belongs to the same plan and device, so AssertOrder can check that order
        // info set on the detail is copied onto it.
        var project = S(await api.CallAsync("maintenanceProject/create", new { input = new { planId = id, deviceId = Device, organizationUnitId = Root } },
            Wang, "Todo.Maintenance.Project,Todo.Maintenance.Project.Create"), "id");

        await Go("setPlanDetailOrderInfo", Order(id, Team, 3));
        await AssertOrder(id, project, Team, 3);
        await Go("setPlanDetailOrderInfoBatch", new { items = new[] { Order(id, Workshop, 5) } });
        await AssertOrder(id, project, Workshop, 5);

        await api.FailAsync(HttpStatusCode.Forbidden, "maintenancePlan/setPlanDetailOrderInfo", new { input = Order(id, Root, 7) }, Wang, P);
    }

    /// <summary>
    /// Builds an order-info input in which day is the day of the month of both the start and the
    /// completion date, and the title is "o" plus the day, e.g. 3 gives "o3".
    /// </summary>
    private static object Order(string planId, string unit, int day) => new
    {
        planId, deviceId = Device, execOrganizationUnitId = unit, orderTitle = "o" + day,
        planStartTime = new DateTime(2030, 2, day), planCompleteTime = new DateTime(2030, 3, day)
    };

    /// <summary>
    /// Checks the detail's executing unit, title and start date, then that the project took the
    /// same unit and the same start and completion dates.
    /// </summary>
    private async Task AssertOrder(string plan, string project, string unit, int day)
    {
        var detail = Assert.Single(await Details(plan));
        Assert.Equal((unit, "o" + day, new DateTime(2030, 2, day)), (S(detail, "execOrganizationUnitId"), S(detail, "orderTitle"), detail.GetProperty("planStartTime").GetDateTime()));
        var got = await api.CallAsync("maintenanceProject/get", new { id = project }, Wang, "Todo.Maintenance.Project");
        Assert.Equal((unit, new DateTime(2030, 2, day), new DateTime(2030, 3, day)),
            (S(got, "organizationUnitId"), got.GetProperty("planBeginDate").GetDateTime(), got.GetProperty("planCompleteDate").GetDateTime()));
    }

    [Fact]
    public async Task Plan_create_refuses_a_duplicate_title_and_a_missing_permission()
    {
        var title = Unique("plan");
        await NewPlan(title);
        // A duplicate title is refused with 403 even with every permission granted, and the error
        // text names the title.
        Assert.Contains(title, await api.FailAsync(HttpStatusCode.Forbidden, "maintenancePlan/create", new { input = new { title, organizationUnitId = Root } }, Wang, All));
        await api.FailAsync(HttpStatusCode.Forbidden, "maintenancePlan/create", new { input = new { title = Unique("plan"), organizationUnitId = Root } }, Wang, P);
        await api.FailAsync(HttpStatusCode.Forbidden, "maintenancePlan/createWithDetails", new { input = new { plan = new { title = Unique("plan"), organizationUnitId = Root }, details = Rows() } }, Wang, P);
    }
}
