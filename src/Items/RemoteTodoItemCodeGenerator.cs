using Jalrinix.Coder.Coding;
using Jalrinix.Coder.Coding.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace Jalrinix.Todo.Items;

public class RemoteTodoItemCodeGenerator : ITodoItemCodeGenerator, ITransientDependency
{
    public IAbpLazyServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Resolved lazily through the property-set provider on each access, so the remote service is
    /// only obtained when a code is requested.
    /// </summary>
    protected ICodeGeneratorAppService CodeGeneratorAppService => ServiceProvider.LazyGetRequiredService<ICodeGeneratorAppService>();
    public IGuidGenerator GuidGenerator { get; set; }
    public async Task<string> CreateTodoItemCodeAsync()
    {
        try
        {
            return await CodeGeneratorAppService.GetNextCodeAsync(new GetCodeRequestDto()
            {
                BusinessName = "Coder.TodoItemCode",
                Parameters =[]
            });
        }
        catch (Exception)
        {
            return GuidGenerator.Create().ToString("N");
        }
    }
}
