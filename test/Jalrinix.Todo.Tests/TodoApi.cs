using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Hd.AbpFlowable.BusinessTypes;
using Hd.AbpFlowable.BusinessTypes.Dtos;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalrinix.Todo.Tests;

/// <summary>The host as it starts, on a new SQLite file, with the remote stand-ins fed from testsettings.json.</summary>
public class TodoApi : WebApplicationFactory<Program>
{
    /// <summary>
    /// Organization unit ids the tests send. Team is found under Root when child units are
    /// included, and Workshop is expected to display as 一车间.
    /// </summary>
    public const string Root = "7e570000-0000-0000-0000-000000000001";
    public const string Workshop = "7e570000-0000-0000-0000-000000000002";
    public const string Team = "7e570000-0000-0000-0000-000000000003";
    public const string Device = "7e570000-0000-0000-0000-0000000000d1";
    public const string Tenant = "7e570000-0000-0000-0000-0000000000c1";
    /// <summary>
    /// User ids; Zhao differs from Wang so that rules tied to the creator can be tested.
    /// </summary>
    public static readonly Guid Wang = Guid.Parse("7e570000-0000-0000-0000-0000000000a1");
    public static readonly Guid Zhao = Guid.Parse("7e570000-0000-0000-0000-0000000000a2");

    /// <summary>What the startup seeding handed to the flowable service.</summary>
    public List<BusinessTypeInput> SeededBusinessTypes { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // A new file name per factory keeps each factory's data apart.
        var database = Path.Combine(Path.GetTempPath(), $"todo-tests-{Guid.NewGuid():N}.db");
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={database}");
        // Added after the app's own sources, so its keys override theirs.
        builder.ConfigureAppConfiguration(x => x.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "testsettings.json")));
        // Registered after the app's services, so this recorder is the instance resolved for the
        // interface.
        builder.ConfigureTestServices(x => x.AddSingleton<IBusinessTypeAppService>(new RecordingBusinessTypes(SeededBusinessTypes)));
    }

    /// <summary>
    /// Appends the first eight hex digits of a new GUID, enough to keep names apart in the shared
    /// database.
    /// </summary>
    public static string Unique(string name) => name + Guid.NewGuid().ToString("N")[..8];

    /// <summary>POSTs the parameters to /api/app/{route}, signed in as user with the permissions.</summary>
    public async Task<HttpResponseMessage> SendAsync(string route, object parameters, Guid? user = null, string permissions = null, string imei = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, "/api/app/" + route) { Content = JsonContent.Create(parameters) };
        // Without a user no identity headers are sent, which the tests use for unsigned calls;
        // with a user but no permissions, the permission header is sent empty.
        if (user != null)
        {
            request.Headers.Add("X-User-Id", user.ToString());
            request.Headers.Add("X-Permissions", permissions ?? "");
        }
        if (imei != null)
        {
            request.Headers.Add("Imei", imei);
        }
        // A new client is created for each request.
        return await CreateClient().SendAsync(request);
    }

    /// <summary>Like SendAsync, but the call must succeed; its JSON answer, if any.</summary>
    public async Task<JsonElement> CallAsync(string route, object parameters, Guid? user = null, string permissions = null, string imei = null)
    {
        var response = await SendAsync(route, parameters, user, permissions, imei);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{route}: {(int)response.StatusCode} {text}");
        // An empty body yields a default JsonElement, whose properties cannot be read.
        return text.Length == 0 ? default : JsonDocument.Parse(text).RootElement;
    }

    /// <summary>The call must fail with that status; its error message.</summary>
    public async Task<string> FailAsync(HttpStatusCode status, string route, object parameters, Guid? user = null, string permissions = null)
    {
        var response = await SendAsync(route, parameters, user, permissions);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(status == response.StatusCode, $"{route}: {(int)response.StatusCode} {text}");
        // The body must be JSON carrying error.message, or parsing fails.
        return JsonDocument.Parse(text).RootElement.GetProperty("error").GetProperty("message").GetString();
    }

    /// <summary>
    /// Stores each batch it receives in the factory's list instead of passing it on.
    /// </summary>
    private class RecordingBusinessTypes(List<BusinessTypeInput> created) : IBusinessTypeAppService
    {
        public Task BatchCreateBusinessTypeAsync(List<BusinessTypeInput> inputs)
        {
            created.AddRange(inputs);
            return Task.CompletedTask;
        }
    }
}

[CollectionDefinition(nameof(TodoApi))]
public class TodoApiCollection : ICollectionFixture<TodoApi>
{
}
