// Stands in for the maker's Jalrinix.Coder service (business code generation):
// per business name, the date (yyyyMMdd) and a running number that never repeats while the host runs.
using System.Collections.Concurrent;
using Jalrinix.Coder.Coding.Dtos;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Jalrinix.Coder
{
    public class CoderApplicationContractsModule : AbpModule
    {
    }
}

namespace Jalrinix.Coder.Coding.Dtos
{
    public class GetCodeRequestDto
    {
        public string BusinessName { get; set; }

        public List<NameValue> Parameters { get; set; } = new();
    }
}

namespace Jalrinix.Coder.Coding
{
    public interface ICodeGeneratorAppService
    {
        Task<string> GetNextCodeAsync(GetCodeRequestDto input);
    }

    public class CodeGeneratorAppService : ICodeGeneratorAppService, ISingletonDependency
    {
        private readonly ConcurrentDictionary<string, long> _counters = new();

        public Task<string> GetNextCodeAsync(GetCodeRequestDto input)
        {
            var number = _counters.AddOrUpdate(input.BusinessName ?? "", 1, (_, last) => last + 1);
            return Task.FromResult($"{DateTime.Now:yyyyMMdd}{number:D4}");
        }
    }
}
