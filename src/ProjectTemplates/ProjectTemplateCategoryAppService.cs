/*
 * Exposes create, read, update, delete and listing of project template categories to authorized
 * callers, converting between DTOs and ProjectTemplateCategory entities. Create and update first
 * ask the category manager whether the name is free. If it is not, they stop with a warning-level
 * user-friendly error before the repository is written. Reads and deletes go straight to the
 * repository, and every returned entity passes through MapDto, so callers only see
 * ProjectTemplateCategoryDto. A new category takes its tenant from the current tenant at creation
 * time.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.ProjectTemplates
{
    /// <summary>
    /// 项目模板分类服务
    /// </summary>
    [Authorize]
    public class ProjectTemplateCategoryAppService : TodoAppService, IProjectTemplateCategoryAppService
    {
        /// <summary>
        /// Domain service used here only for the name-availability check before create and update.
        /// </summary>
        protected IProjectTemplateCategoryManager CategoryManager { get; }
        protected IProjectTemplateCategoryRepository Repository { get; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="projectTemplateCategoryManager"></param>
        /// <param name="projectTemplateCategoryRepository"></param>
        public ProjectTemplateCategoryAppService(IProjectTemplateCategoryManager projectTemplateCategoryManager, IProjectTemplateCategoryRepository projectTemplateCategoryRepository)
        {
            CategoryManager = projectTemplateCategoryManager;
            Repository = projectTemplateCategoryRepository;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<ProjectTemplateCategoryDto> CreateAsync(CreateProjectTemplateCategoryDto input)
        {
            // A false result means the name is already taken. The check runs before the entity is
            // built, so nothing is inserted on a duplicate.
            if (!await CategoryManager.CheckNameAsync(input.Name))
            {
                throw new UserFriendlyException(L["NameAlreadyExisted", input.Name], null, null, null, LogLevel.Warning);
            }

            // The id comes from the GUID generator and the tenant from the current request
            // context. ParentId is set afterwards because the constructor does not take it.
            var entity = new ProjectTemplateCategory(GuidGenerator.Create(), input.Name, input.Description, input.Sort, CurrentTenant.Id);
            entity.ParentId = input.ParentId;

            // The instance returned by InsertAsync is the one mapped, so any values the repository
            // fills in reach the DTO.
            entity = await Repository.InsertAsync(entity);
            return MapDto(entity);
        }

        private ProjectTemplateCategoryDto MapDto(ProjectTemplateCategory category)
        {
            return ObjectMapper.Map<ProjectTemplateCategory, ProjectTemplateCategoryDto>(category);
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
        public async Task<ProjectTemplateCategoryDto> GetAsync(System.Guid id)
        {
            // The repository's GetAsync is used rather than FindAsync, so a missing id surfaces as
            // a not-found error instead of a null DTO.
            var entity = await Repository.GetAsync(id);
            return MapDto(entity);
        }

        ///<inheritdoc/>
        public async Task<PagedResultDto<ProjectTemplateCategoryDto>> GetListAsync(GetProjectTemplateCategoriesInput input)
        {
            // The page uses skip, max and sorting, while the count below uses only the filter, so
            // TotalCount is the size of the whole filtered set. Example: 25 matches with SkipCount
            // 20 and MaxResultCount 10 give 5 items and a TotalCount of 25.
            var entities = await Repository.GetListAsync(input.Filter, input.SkipCount, input.MaxResultCount, input.Sorting);
            var entityDtos = entities.Select(x => MapDto(x)).ToList();

            var count = await Repository.GetCountAsync(input.Filter);

            return new PagedResultDto<ProjectTemplateCategoryDto>(count, entityDtos);
        }
        /// <summary>
        /// 获取所有
        /// </summary>
        /// <returns></returns>
        public async Task<ListResultDto<ProjectTemplateCategoryDto>> GetListAllAsync()
        {
            // Returns every category in one ListResultDto, with no paging or filter.
            var entities = await Repository.GetListAllAsync();

            return new ListResultDto<ProjectTemplateCategoryDto>(entities.Select(x => MapDto(x)).ToList());
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task<ProjectTemplateCategoryDto> UpdateAsync(System.Guid id, UpdateProjectTemplateCategoryDto input)
        {
            // Loading first makes an unknown id fail before the name check runs.
            var entity = await Repository.GetAsync(id);

            // Unlike create, the id of the category being edited is passed to the manager along
            // with the new name.
            if (!await CategoryManager.CheckNameAsync(input.Name, id))
            {
                throw new UserFriendlyException(L["NameAlreadyExisted", input.Name], null, null, null, LogLevel.Warning);
            }

            // All four editable fields are replaced from the input rather than merged, so the
            // input must carry the current values of any field it means to keep.
            entity.Name = input.Name;
            entity.Description = input.Description;
            entity.Sort = input.Sort;
            entity.ParentId = input.ParentId;

            // Persisted before mapping, so the DTO reflects the saved state.
            await Repository.UpdateAsync(entity);

            return MapDto(entity);
        }
    }
}
