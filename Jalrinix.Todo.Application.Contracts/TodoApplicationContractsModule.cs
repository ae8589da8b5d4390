/*
 * Empty ABP module class that registers this contracts assembly with ABP's module system and adds
 * no configuration.
 */
using Volo.Abp.Modularity;

namespace Jalrinix.Todo;

public class TodoApplicationContractsModule : AbpModule
{
}
