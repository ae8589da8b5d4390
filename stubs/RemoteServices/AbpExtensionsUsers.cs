// Stands in for the maker's Jalrinix.AbpExtensions users module (IUserMapper),
// mapping the users of the host's configuration section "RemoteServices:Users".
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Jalrinix.AbpExtensions
{
    public class UserInfo
    {
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }
    }
}

namespace Jalrinix.AbpExtensions.Users.Application
{
    public class HdAbpExtensionsUsersApplicationModule : AbpModule
    {
    }
}

namespace Jalrinix.AbpExtensions.Users.Mapping
{
    public interface IUserMapper
    {
        Task<UserInfo> MapByIdAsync(Guid id);
    }

    public class UserMapper(IConfiguration configuration) : IUserMapper, ITransientDependency
    {
        public Task<UserInfo> MapByIdAsync(Guid id)
        {
            var users = configuration.GetSection("RemoteServices:Users").Get<List<UserInfo>>() ?? new();
            return Task.FromResult(users.FirstOrDefault(x => x.Id == id));
        }
    }
}
