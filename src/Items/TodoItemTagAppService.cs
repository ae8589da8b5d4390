using Jalrinix.Todo.Items.Dtos;
using System.Threading.Tasks;
using Volo.Abp;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;

namespace Jalrinix.Todo.Items {
    public class TodoItemTagAppService : TodoAppService, ITodoItemTagAppService {

        private readonly ITodoItemTagRepository _todoItemTagsRepository;

        public TodoItemTagAppService(ITodoItemTagRepository todoItemTagsRepository) {
            _todoItemTagsRepository = todoItemTagsRepository;
        }

        [Authorize(TodoPermissions.TodoItemTags.Create)]
        public async Task<TodoItemTagDto> CreateAsync(CreateTodoItemTagDto input) {

            var tag = await _todoItemTagsRepository.GetByNameAsync(input.Name);
            // A tag with this name already exists, so creation stops with a warning-level error
            // that includes the name.
            if (tag != null) {
                throw new UserFriendlyException("标签" + input.Name + "已存在", logLevel: LogLevel.Warning);
            }
            tag = new TodoItemTag(GuidGenerator.Create(), input.Name, CurrentTenant.Id);
            tag = await _todoItemTagsRepository.InsertAsync(tag);

            return ObjectMapper.Map<TodoItemTag, TodoItemTagDto>(tag);
        }

        [Authorize(TodoPermissions.TodoItemTags.Delete)]
        public async Task DeleteAsync(Guid id) {
            await _todoItemTagsRepository.DeleteAsync(id);
        }

        public async Task<TodoItemTagDto> GetAsync(Guid id) {
            var x = await _todoItemTagsRepository.GetAsync(id);
            return ObjectMapper.Map<TodoItemTag, TodoItemTagDto>(x);
        }

        public async Task<Volo.Abp.Application.Dtos.PagedResultDto<TodoItemTagDto>> GetListAsync(GetTodoItemTagListInput input) {

            // The total is counted over all tags; sorting and paging apply only to the returned
            // list.
            var count = await _todoItemTagsRepository.GetCountAsync();
            var list = await _todoItemTagsRepository.GetListAsync(input.Sorting, input.SkipCount, input.MaxResultCount);

            return new Volo.Abp.Application.Dtos.PagedResultDto<TodoItemTagDto>(count, ObjectMapper.Map<List<TodoItemTag>, List<TodoItemTagDto>>(list));
        }

        [Authorize(TodoPermissions.TodoItemTags.Update)]
        public async Task<TodoItemTagDto> UpdateAsync(Guid id, UpdateTodoItemTagDto input) {

            // Renaming is refused only when the name belongs to a different tag, so saving a tag
            // under its own current name passes this check.
            var check = await _todoItemTagsRepository.GetByNameAsync(input.Name);
            if (check != null && check.Id != id) {
                throw new UserFriendlyException("标签" + input.Name + "已存在", logLevel: LogLevel.Warning);
            }

            var tag = await _todoItemTagsRepository.GetAsync(id);
            tag.Name = input.Name;
            // The input's Enabled flag sets the tag's state, and the instance returned by the
            // repository update is what gets mapped back.
            tag.SetState(input.Enabled);

            tag = await _todoItemTagsRepository.UpdateAsync(tag);

            return ObjectMapper.Map<TodoItemTag, TodoItemTagDto>(tag);
        }
    }
}
