/*
 * Manages the groups that organise a project template's items; each group is tied to one template
 * and can have a parent group. Create and update ask the group manager whether the name is free
 * within the template, and stop with a warning-level user-friendly error when it is not. Reads and
 * deletes go straight to the repository, and every returned entity passes through MapDto. New
 * groups take the current tenant's id.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.Todo.ProjectTemplates
{
    /// <summary>
    /// 项目模板明细分组服务
    /// </summary>
    [Authorize]
    public class ProjectTemplateDetailGroupAppService : TodoAppService, IProjectTemplateDetailGroupAppService
    {
        protected IProjectTemplateDetailGroupRepository Repository { get; }
        protected IProjectTemplateDetailGroupManager ProjectTemplateDetailGroupManager { get; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="projectTemplateDetailGroupManager"></param>
        /// <param name="projectTemplateDetailGroupRepository"></param>
        public ProjectTemplateDetailGroupAppService(IProjectTemplateDetailGroupManager projectTemplateDetailGroupManager, IProjectTemplateDetailGroupRepository projectTemplateDetailGroupRepository)
        {
            ProjectTemplateDetailGroupManager = projectTemplateDetailGroupManager;
            Repository = projectTemplateDetailGroupRepository;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<ProjectTemplateDetailGroupDto> CreateAsync(CreateProjectTemplateDetailGroupDto input)
        {
            // The check is scoped by the template id, and a false result means the name is taken.
            // It runs before the entity is built, so a duplicate leaves nothing inserted.
            if (!await ProjectTemplateDetailGroupManager.CheckNameAsync(input.TemplateId, input.Name))
            {
                throw new UserFriendlyException(L["NameAlreadyExisted", input.Name], null, null, null, LogLevel.Warning);
            }

            // The constructor takes the template, name, parent and tenant; Description is set
            // afterwards because the constructor does not take it.
            var entity = new ProjectTemplateDetailGroup(GuidGenerator.Create(), input.TemplateId, input.Name, input.ParentId, CurrentTenant.Id);
            entity.Description = input.Description;

            // The instance returned by InsertAsync is the one mapped into the result.
            entity = await Repository.InsertAsync(entity);
            return MapDto(entity);
        }

        private ProjectTemplateDetailGroupDto MapDto(ProjectTemplateDetailGroup group)
        {
            return ObjectMapper.Map<ProjectTemplateDetailGroup, ProjectTemplateDetailGroupDto>(group);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task DeleteAsync(System.Guid id)
        {
            // Delegates entirely to the repository by id; no manager rule is checked first.
            await Repository.DeleteAsync(id);
        }

        ///<inheritdoc/>
        public async Task<ProjectTemplateDetailGroupDto> GetAsync(System.Guid id)
        {
            // The repository's GetAsync is used, so an unknown id surfaces as a not-found error
            // rather than a null DTO.
            var entity = await Repository.GetAsync(id);
            return MapDto(entity);
        }

        /// <summary>
        /// Returns every group of one template in a single list, with no paging or sorting input.
        /// </summary>
        public async Task<ListResultDto<ProjectTemplateDetailGroupDto>> GetListAllAsync(System.Guid templateId)
        {
            var entities = await Repository.GetListAllAsync(templateId);

            return new ListResultDto<ProjectTemplateDetailGroupDto>(entities.Select(x => MapDto(x)).ToList());
        }

        ///<inheritdoc/>
        public async Task<PagedResultDto<ProjectTemplateDetailGroupDto>> GetListAsync(GetProjectTemplateDetailGroupsInput input)
        {
            // Both page and count are scoped only by template, and the count ignores skip and max.
            // For example, 12 groups with SkipCount 10 and MaxResultCount 10 give 2 items and a
            // TotalCount of 12.
            var entities = await Repository.GetListAsync(input.TemplateId, input.SkipCount, input.MaxResultCount, input.Sorting);
            var entityDtos = entities.Select(x => MapDto(x)).ToList();

            var count = await Repository.GetCountAsync(input.TemplateId);

            return new PagedResultDto<ProjectTemplateDetailGroupDto>(count, entityDtos);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task<ProjectTemplateDetailGroupDto> UpdateAsync(System.Guid id, UpdateProjectTemplateDetailGroupDto input)
        {
            // As on create, a changed name must stay unique within the group's template.
            var entity = await Repository.GetAsync(id);
            // The manager is not called when the name is unchanged. The template id used for the
            // check comes from the stored group, not from the input.
            if (entity.Name != input.Name && !await ProjectTemplateDetailGroupManager.CheckNameAsync(entity.TemplateId, input.Name))
            {
                throw new UserFriendlyException(L["NameAlreadyExisted", input.Name], null, null, null, LogLevel.Warning);
            }

            // Name, ParentId and Description are replaced rather than merged, so the input must
            // carry the current values of any it means to keep.
            entity.Name = input.Name;
            entity.ParentId = input.ParentId;
            entity.Description = input.Description;

            // Persisted before mapping, so the returned DTO matches the saved group.
            await Repository.UpdateAsync(entity);

            return MapDto(entity);
        }
    }
}
