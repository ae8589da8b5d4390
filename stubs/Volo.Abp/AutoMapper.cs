// Stand-in for the ABP framework (Volo.Abp.AutoMapper, Volo.Abp.ObjectMapping): the object mapper over
// AutoMapper. Own code written from this project's callers; not ABP's implementation.
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperModule : AbpModule
    {
        public override void OnApplicationInitialization(ApplicationInitializationContext context)
        {
            // Builds the mapper at startup, so maps added with validation are asserted then.
            context.ServiceProvider.GetService<IObjectMapper>();
        }
    }

    public class AbpAutoMapperOptions
    {
        internal List<(Type ModuleType, bool Validate)> Maps { get; } = new();

        /// <summary>Adds every AutoMapper profile of the module's assembly; with validate, the maps are
        /// asserted when the mapper is built, so a destination member with no source fails.</summary>
        public void AddMaps<TModule>(bool validate = false)
        {
            Maps.Add((typeof(TModule), validate));
        }
    }

    public class AutoMapperObjectMapper : IObjectMapper
    {
        private readonly IMapper _mapper;

        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options)
        {
            var configuration = new MapperConfiguration(expression =>
            {
                foreach (var (moduleType, _) in options.Value.Maps)
                {
                    expression.AddMaps(moduleType.Assembly);
                }
            });
            if (options.Value.Maps.Any(x => x.Validate))
            {
                configuration.AssertConfigurationIsValid();
            }
            _mapper = configuration.CreateMapper();
        }

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);
    }

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
        {
            return services.AddSingleton<IObjectMapper, AutoMapperObjectMapper>();
        }
    }
}
