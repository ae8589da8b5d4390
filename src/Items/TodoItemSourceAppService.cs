using Jalrinix.Todo.Items.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Items {
    public class TodoItemSourceAppService : TodoAppService, ITodoItemSourceAppService {

        private readonly ITodoItemSourceRepository _todoItemSourceRepository;

        public TodoItemSourceAppService(ITodoItemSourceRepository todoItemSourceRepository) {
            _todoItemSourceRepository = todoItemSourceRepository;
        }

        [Authorize(TodoPermissions.TodoItemSources.Create)]
        public async Task<TodoItemSourceDto> CreateAsync(CreateTodoItemSourceDto input) {

            // Names must be unique: an existing source with the same name raises a localized
            // warning-level error that includes the name.
            var source = await _todoItemSourceRepository.FindByNameAsync(input.Name);
            if (source != null) {
                throw new UserFriendlyException(L["Todo:010002", input.Name], logLevel: LogLevel.Warning);
            }

            // The third argument is a second new Guid in the "N" format, 32 hex digits without
            // hyphens; the tenant is the caller's current tenant.
            source = new TodoItemSource(GuidGenerator.Create(), input.Name, GuidGenerator.Create().ToString("N"), input.SourceUrl, CurrentTenant.Id);
            await _todoItemSourceRepository.InsertAsync(source);

            return ObjectMapper.Map<TodoItemSource, TodoItemSourceDto>(source);
        }

        [Authorize(TodoPermissions.TodoItemSources.Delete)]
        public async Task DeleteAsync(Guid id) {
            await _todoItemSourceRepository.DeleteAsync(id);
        }

        [Authorize(TodoPermissions.TodoItemSources.Default)]
        public async Task<TodoItemSourceDto> GetAsync(Guid id) {
            var x = await _todoItemSourceRepository.GetAsync(id);
            return ObjectMapper.Map<TodoItemSource, TodoItemSourceDto>(x);
        }

        [Authorize(TodoPermissions.TodoItemSources.Create)]
        public async Task<TodoItemSourceDto> GetByNameAsync(string name) {
            var x = await _todoItemSourceRepository.FindByNameAsync(name);
            if (x == null) {
                // A missing name is created rather than reported; here the Guid uses the default
                // format with hyphens and SourceUrl is empty. Passing true saves the insert at
                // once.
                x = new TodoItemSource(GuidGenerator.Create(), name, GuidGenerator.Create().ToString(), "", CurrentTenant.Id);
                await _todoItemSourceRepository.InsertAsync(x, true);
            }

            return ObjectMapper.Map<TodoItemSource, TodoItemSourceDto>(x);
        }

        /// <summary>
        /// Needs only an authenticated user; the count covers all sources, not just the returned
        /// page.
        /// </summary>
        [Authorize]
        public async Task<PagedResultDto<TodoItemSourceDto>> GetListAsync(PagedAndSortedResultRequestDto input) {

            var count = await _todoItemSourceRepository.GetCountAsync();
            var list = await _todoItemSourceRepository.GetPagedListAsync(input.SkipCount, input.MaxResultCount, input.Sorting);

            return new PagedResultDto<TodoItemSourceDto>(count, list.Select(x => ObjectMapper.Map<TodoItemSource, TodoItemSourceDto>(x)).ToList());
        }

        [Authorize(TodoPermissions.TodoItemSources.Update)]
        public async Task<TodoItemSourceDto> UpdateAsync(Guid id, UpdateTodoItemSourceDto input) {

            var source = await _todoItemSourceRepository.GetAsync(id);
            source.Name = input.Name;
            // A null or empty SourceUrl keeps the stored value, while Name is always overwritten.
            if (!string.IsNullOrEmpty(input.SourceUrl)) {
                source.SourceUrl = input.SourceUrl;
            }
            source.SetState(input.Enabled);

            await _todoItemSourceRepository.UpdateAsync(source);

            return ObjectMapper.Map<TodoItemSource, TodoItemSourceDto>(source);
        }
    }
}
