/*
 * Empty ABP module class for the domain layer; it adds no configuration of its own.
 */
using Volo.Abp.Modularity;

namespace Jalrinix.Todo;

public class TodoDomainModule : AbpModule
{
}
