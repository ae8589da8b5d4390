// Stand-in for the ABP framework (Volo.Abp.Autofac, Volo.Abp.AspNetCore.Mvc auto API controllers, the
// permission system and the sign-in server): Autofac with property injection, and one route that serves
// every application service. Own code written from this project's callers; not ABP's implementation.
using System.Reflection;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using Autofac;
using Autofac.Core.Resolving.Pipeline;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Content;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;

namespace Microsoft.Extensions.Hosting
{
    public static class AbpAutofacHostBuilderExtensions
    {
        /// <summary>Makes Autofac the container; instances of module-assembly types get their unset
        /// public properties injected after activation.</summary>
        public static IHostBuilder UseAutofac(this IHostBuilder hostBuilder)
        {
            return hostBuilder.UseServiceProviderFactory(new AbpAutofacServiceProviderFactory());
        }
    }

    public class AbpAutofacServiceProviderFactory : IServiceProviderFactory<ContainerBuilder>
    {
        private readonly AutofacServiceProviderFactory _factory = new();

        public ContainerBuilder CreateBuilder(IServiceCollection services)
        {
            var modules = (IModuleContainer)services.Single(x => x.ServiceType == typeof(IModuleContainer)).ImplementationInstance!;
            var moduleAssemblies = modules.Modules.Select(x => x.Assembly).ToHashSet();
            var builder = _factory.CreateBuilder(services);
            builder.ComponentRegistryBuilder.Registered += (_, registered) =>
                registered.ComponentRegistration.PipelineBuilding += (_, pipeline) =>
                    pipeline.Use(PipelinePhase.Activation, MiddlewareInsertionMode.EndOfPhase, (context, next) =>
                    {
                        next(context);
                        if (moduleAssemblies.Contains(context.Instance!.GetType().Assembly))
                        {
                            context.InjectUnsetProperties(context.Instance);
                        }
                    });
            return builder;
        }

        public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder)
        {
            return _factory.CreateServiceProvider(containerBuilder);
        }
    }
}

namespace Microsoft.AspNetCore.Builder
{
    public static class AbpApplicationBuilderExtensions
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };

        /// <summary>Initializes the modules, then serves every application service interface of the module
        /// assemblies at POST /api/app/{service}/{method}: the interface name less I and AppService, the
        /// method name less Async.</summary>
        public static async Task InitializeApplicationAsync(this WebApplication app)
        {
            await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);
            var services = app.Services.GetRequiredService<IModuleContainer>().Modules
                .SelectMany(x => x.Assembly.GetTypes())
                .Where(x => x.IsInterface && x != typeof(IApplicationService) && typeof(IApplicationService).IsAssignableFrom(x))
                .ToDictionary(x => x.Name[1..].RemovePostFix("AppService"), StringComparer.OrdinalIgnoreCase);
            // Every method is served as POST with its arguments in a JSON body, unlike ABP's auto
            // API controllers. Those choose the HTTP verb from the method name's prefix (Get,
            // Create, Update, Delete) and build kebab-case routes.
            app.MapPost("/api/app/{service}/{method}", (HttpContext httpContext, string service, string method) =>
                services.TryGetValue(service, out var serviceType) ? InvokeAsync(httpContext, serviceType, method) : Task.FromResult(Results.NotFound()));
        }

        private static async Task<IResult> InvokeAsync(HttpContext httpContext, Type serviceType, string methodName)
        {
            var interfaceMethod = serviceType.GetMethods().FirstOrDefault(x => x.Name.RemovePostFix("Async").Equals(methodName, StringComparison.OrdinalIgnoreCase));
            if (interfaceMethod == null)
            {
                return Results.NotFound();
            }
            SignIn(httpContext);
            try
            {
                var instance = httpContext.RequestServices.GetRequiredService(serviceType);
                var map = instance.GetType().GetInterfaceMap(serviceType);
                var method = map.TargetMethods[Array.IndexOf(map.InterfaceMethods, interfaceMethod)];
                Authorize(httpContext.User, method);
                var arguments = await BindArgumentsAsync(httpContext, method);
                using var uow = httpContext.RequestServices.GetRequiredService<IUnitOfWorkManager>().Begin();
                var task = (Task)method.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, arguments, null)!;
                await task;
                await uow.CompleteAsync();
                var result = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty(nameof(Task<object>.Result))!.GetValue(task) : null;
                return result switch
                {
                    null => Results.NoContent(),
                    IRemoteStreamContent content => Results.File(content.GetStream(), content.ContentType, content.FileName),
                    _ => Results.Json(result, JsonOptions)
                };
            }
            catch (Exception exception)
            {
                return Error(httpContext, exception);
            }
        }

        /// <summary>Stands in for the sign-in server: X-User-Id signs the caller in, X-Permissions lists the
        /// permissions granted to it.</summary>
        private static void SignIn(HttpContext httpContext)
        {
            if (!Guid.TryParse(httpContext.Request.Headers["X-User-Id"], out var userId))
            {
                return;
            }
            var claims = new List<Claim> { new(ClaimTypes.NameIdentifier, userId.ToString()) };
            claims.AddRange(httpContext.Request.Headers["X-Permissions"].ToString()
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(x => new Claim(AbpPermissionClaimType, x)));
            httpContext.User = new ClaimsPrincipal(new ClaimsIdentity(claims, "X-User-Id"));
        }

        private const string AbpPermissionClaimType = "permission";

        /// <summary>Every [Authorize] of the class and the method must pass; a policy name is a permission.</summary>
        private static void Authorize(ClaimsPrincipal user, MethodInfo method)
        {
            var attributes = method.DeclaringType!.GetCustomAttributes(true).Concat(method.GetCustomAttributes(true)).ToList();
            if (attributes.OfType<IAllowAnonymous>().Any())
            {
                return;
            }
            foreach (var authorize in attributes.OfType<IAuthorizeData>())
            {
                if (user.Identity?.IsAuthenticated != true)
                {
                    throw new AbpAuthorizationException("Authorization failed! Given policy has not granted.");
                }
                // Only Policy is checked here; an attribute's Roles and AuthenticationSchemes are
                // ignored, whereas ASP.NET Core's authorization enforces them. A policy is granted
                // only by a matching claim, not by ABP's permission checker.
                if (authorize.Policy != null && !user.HasClaim(AbpPermissionClaimType, authorize.Policy))
                {
                    throw new AbpAuthorizationException("Authorization failed! Given policy has not granted: " + authorize.Policy);
                }
            }
        }

        /// <summary>One JSON body property per parameter, by parameter name; a missing one takes its default.</summary>
        private static async Task<object?[]> BindArgumentsAsync(HttpContext httpContext, MethodInfo method)
        {
            var text = await new StreamReader(httpContext.Request.Body).ReadToEndAsync();
            var body = new Dictionary<string, JsonElement>(
                string.IsNullOrWhiteSpace(text) ? new() : JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(text)!,
                StringComparer.OrdinalIgnoreCase);
            // Arguments are not validated here. ABP checks data-annotation and IValidatableObject
            // rules on them before the call and answers 400 with the errors.
            return method.GetParameters().Select(parameter =>
            {
                if (body.TryGetValue(parameter.Name!, out var value))
                {
                    return value.Deserialize(parameter.ParameterType, JsonOptions);
                }
                if (parameter.HasDefaultValue)
                {
                    return parameter.DefaultValue;
                }
                return parameter.ParameterType.IsValueType || parameter.ParameterType.GetConstructor(Type.EmptyTypes) != null
                    ? Activator.CreateInstance(parameter.ParameterType)
                    : null;
            }).ToArray();
        }

        /// <summary>Answers an exception as ABP does: status by kind, body {"error":{"message":...}}.</summary>
        private static IResult Error(HttpContext httpContext, Exception exception)
        {
            // Only these kinds are mapped; any other exception, such as a validation or business
            // exception, becomes a 500 here. ABP answers validation errors with 400 and other
            // business exceptions with 403, and adds code and details to the error body.
            var (status, message) = exception switch
            {
                IUserFriendlyException => (StatusCodes.Status403Forbidden, exception.Message),
                AbpAuthorizationException when httpContext.User.Identity?.IsAuthenticated != true => (StatusCodes.Status401Unauthorized, exception.Message),
                AbpAuthorizationException => (StatusCodes.Status403Forbidden, exception.Message),
                EntityNotFoundException => (StatusCodes.Status404NotFound, exception.Message),
                _ => (StatusCodes.Status500InternalServerError, "An internal error occurred during your request!")
            };
            httpContext.RequestServices.GetRequiredService<ILoggerFactory>().CreateLogger("Volo.Abp.AspNetCore")
                .Log(status == StatusCodes.Status500InternalServerError ? LogLevel.Error : LogLevel.Warning, exception, "{Message}", exception.Message);
            return Results.Json(new { error = new { message } }, JsonOptions, statusCode: status);
        }
    }
}
