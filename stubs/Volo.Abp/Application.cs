// Stand-in for the ABP framework (Volo.Abp.Ddd.Application): DTO bases and the application service
// base. Own code written from this project's callers; not ABP's implementation.
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Timing;
using Volo.Abp.Users;

namespace Volo.Abp.Application.Dtos
{
    public class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public class ListResultDto<T>
    {
        /// <summary>
        /// Items stays as passed, so it can be null here, unlike ABP, whose getter returns an empty
        /// list in place of null.
        /// </summary>
        public IReadOnlyList<T> Items { get; set; }

        public ListResultDto(IReadOnlyList<T> items)
        {
            Items = items;
        }
    }

    public class PagedResultDto<T> : ListResultDto<T>
    {
        public long TotalCount { get; set; }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
        {
            TotalCount = totalCount;
        }
    }

    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }

        /// <summary>
        /// There is no range check here, unlike ABP, which rejects a MaxResultCount below 1 or
        /// above its configured maximum.
        /// </summary>
        public int MaxResultCount { get; set; } = 10;

        public string Sorting { get; set; }
    }
}

namespace Volo.Abp.Application.Services
{
    /// <summary>Marks the interfaces that the host serves at /api/app/{service}/{method}.</summary>
    public interface IApplicationService
    {
    }

    public abstract class ApplicationService : IApplicationService, ITransientDependency
    {
        private IStringLocalizer _localizer;

        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

        protected Type LocalizationResource { get; set; }

        protected Type ObjectMapperContext { get; set; }

        protected IStringLocalizer L => _localizer ??= new JsonStringLocalizer(LocalizationResource);

        /// <summary>
        /// ObjectMapperContext is ignored here; in ABP, a set context makes ObjectMapper resolve
        /// the IObjectMapper of that context.
        /// </summary>
        protected IObjectMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper>();

        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();

        protected IClock Clock => LazyServiceProvider.LazyGetRequiredService<IClock>();

        protected ICurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<ICurrentUser>();

        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();

        protected IAuthorizationService AuthorizationService => LazyServiceProvider.LazyGetRequiredService<IAuthorizationService>();

        protected ILogger Logger => LazyServiceProvider.LazyGetService<ILoggerFactory>()?.CreateLogger(GetType().FullName!) ?? NullLogger.Instance;
    }
}

namespace Volo.Abp.Application
{
    /// <summary>Registers the framework services that application services use.</summary>
    public class AbpDddApplicationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddHttpContextAccessor();
            context.Services.AddAuthorization();
            context.Services.AddDistributedMemoryCache();
            context.Services.AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
        }
    }
}
