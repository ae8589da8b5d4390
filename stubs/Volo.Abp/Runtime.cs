// Stand-in for the ABP framework (Volo.Abp.Timing, .Guids, .Users, .MultiTenancy, .Caching, .Data,
// .Authorization): the runtime services this project calls. Own code written from this project's
// callers; not ABP's implementation.
using System.Security.Claims;
using System.Security.Principal;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Uow;

namespace Volo.Abp.Timing
{
    public interface IClock
    {
        DateTime Now { get; }
    }

    public class Clock : IClock, ISingletonDependency
    {
        public DateTime Now => DateTime.Now;
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    /// <summary>
    /// This stub registers random GUIDs as the IGuidGenerator; ABP's default generator is
    /// SequentialGuidGenerator, which produces sequential GUIDs.
    /// </summary>
    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Volo.Abp.Users
{
    public interface ICurrentUser
    {
        Guid? Id { get; }
    }

    /// <summary>The user signed in on the current HTTP request.</summary>
    public class CurrentUser : ICurrentUser, ITransientDependency
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public CurrentUser(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public Guid? Id => _httpContextAccessor.HttpContext?.User.Identity?.FindUserId();
    }

    public static class CurrentUserExtensions
    {
        public static Guid GetId(this ICurrentUser currentUser)
        {
            return currentUser.Id ?? throw new AbpException("The current user is not signed in.");
        }
    }
}

namespace System.Security.Principal
{
    public static class AbpIdentityExtensions
    {
        public static Guid? FindUserId(this IIdentity identity)
        {
            var value = (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
            return Guid.TryParse(value, out var id) ? id : null;
        }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        Guid? Id { get; }

        /// <summary>Makes the given tenant current until the returned scope is disposed.</summary>
        IDisposable Change(Guid? id);
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private static readonly AsyncLocal<Guid?> CurrentId = new();

        public Guid? Id => CurrentId.Value;

        public IDisposable Change(Guid? id)
        {
            var previous = CurrentId.Value;
            CurrentId.Value = id;
            return new DisposeAction(() => CurrentId.Value = previous);
        }
    }
}

namespace Volo.Abp.Caching
{
    public interface IDistributedCache<TCacheItem, TKey> where TCacheItem : class
    {
        Task<TCacheItem> GetAsync(TKey key);

        Task SetAsync(TKey key, TCacheItem value, DistributedCacheEntryOptions options);
    }

    /// <summary>Typed items as JSON in the host's <see cref="IDistributedCache"/>.</summary>
    public class DistributedCache<TCacheItem, TKey> : IDistributedCache<TCacheItem, TKey> where TCacheItem : class
    {
        private readonly IDistributedCache _cache;

        public DistributedCache(IDistributedCache cache)
        {
            _cache = cache;
        }

        private static string CacheKey(TKey key) => typeof(TCacheItem).FullName + ":" + key;

        public async Task<TCacheItem> GetAsync(TKey key)
        {
            var bytes = await _cache.GetAsync(CacheKey(key));
            return bytes == null ? null : JsonSerializer.Deserialize<TCacheItem>(bytes);
        }

        public Task SetAsync(TKey key, TCacheItem value, DistributedCacheEntryOptions options)
        {
            return _cache.SetAsync(CacheKey(key), JsonSerializer.SerializeToUtf8Bytes(value), options);
        }
    }
}

namespace Volo.Abp.Data
{
    public class DataSeedContext
    {
        public Guid? TenantId { get; set; }
    }

    public interface IDataSeedContributor
    {
        Task SeedAsync(DataSeedContext context);
    }

    /// <summary>Runs every registered contributor, each in a unit of work of its own.</summary>
    public class DataSeeder : ITransientDependency
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public DataSeeder(IServiceProvider serviceProvider, IUnitOfWorkManager unitOfWorkManager)
        {
            _serviceProvider = serviceProvider;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Each contributor gets a unit of work of its own here, so a failing contributor leaves
        /// the earlier ones saved; ABP's DataSeeder runs all contributors in a single unit of work.
        /// </summary>
        public async Task SeedAsync(DataSeedContext context)
        {
            foreach (var contributor in _serviceProvider.GetServices<IDataSeedContributor>())
            {
                using var uow = _unitOfWorkManager.Begin();
                await contributor.SeedAsync(context);
                await uow.CompleteAsync();
            }
        }
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException : AbpException
    {
        public AbpAuthorizationException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.AspNetCore.Authorization
{
    using Volo.Abp.Authorization;

    public static class AbpAuthorizationServiceExtensions
    {
        /// <summary>Throws <see cref="AbpAuthorizationException"/> unless a handler grants the
        /// requirement on the resource to the user of the current request.</summary>
        public static async Task CheckAsync(this IAuthorizationService authorizationService, object resource, IAuthorizationRequirement requirement)
        {
            var user = new HttpContextAccessor().HttpContext?.User ?? new ClaimsPrincipal(new ClaimsIdentity());
            if (!(await authorizationService.AuthorizeAsync(user, resource, requirement)).Succeeded)
            {
                throw new AbpAuthorizationException("The current user is not granted " + requirement);
            }
        }
    }
}
