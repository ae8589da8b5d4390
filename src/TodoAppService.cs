using Jalrinix.Todo.Localization;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo;

/* Inherit your application services from this class.
 */
public abstract class TodoAppService : ApplicationService
{
    /// <summary>
    /// Base for this module's application services so they share its localization resource and
    /// object mapper.
    /// </summary>
    protected TodoAppService()
    {
        LocalizationResource = typeof(TodoResource);
        // Makes ObjectMapper use the maps registered for this module.
        ObjectMapperContext = typeof(TodoApplicationModule);
    }
}
