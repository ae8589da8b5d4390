/*
 * Manages the items of a project template and the spare parts each item carries. Create and
 * spare-part deletion first confirm through the template repository that the template exists.
 * Create also asks the detail manager whether the title is free within that template, and any
 * failed check raises a warning-level user-friendly error before anything is written. Spare parts
 * and the group are applied through the entity's own methods rather than by setting fields.
 * Listing counts and pages with the same template, filter and group arguments.
 */
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace Jalrinix.Todo.ProjectTemplates
{
    /// <summary>
    /// 项目模板明细服务
    /// </summary>
    [Authorize]
    public class ProjectTemplateDetailAppService : TodoAppService, IProjectTemplateDetailAppService
    {
        /// <summary>
        /// Read only by CheckTemplateAsync to confirm that a template id exists.
        /// </summary>
        private readonly IProjectTemplateRepository _projectTemplateRepository;
        protected IProjectTemplateDetailManager ProjectTemplateDetailManager { get; }
        protected IProjectTemplateDetailRepository Repository { get; }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="projectTemplateDetailRepository"></param>
        /// <param name="projectTemplateDetailManager"></param>
        /// <param name="projectTemplateRepository"></param>
        public ProjectTemplateDetailAppService(IProjectTemplateDetailRepository projectTemplateDetailRepository, IProjectTemplateDetailManager projectTemplateDetailManager, IProjectTemplateRepository projectTemplateRepository)
        {
            Repository = projectTemplateDetailRepository;
            ProjectTemplateDetailManager = projectTemplateDetailManager;
            _projectTemplateRepository = projectTemplateRepository;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task<ProjectTemplateDetailDto> CreateAsync(CreateProjectTemplateDetailDto input)
        {
            // Runs before the title check, so an unknown template is reported as missing rather
            // than as a title conflict.
            await CheckTemplateAsync(input.TemplateId);

            // The check is scoped by the template id, and a false result means the title is
            // already in use.
            if (!await ProjectTemplateDetailManager.CheckTitleAsync(input.TemplateId, input.Title))
            {
                throw new UserFriendlyException(L["NameAlreadyExisted", input.Title], null, null, null, LogLevel.Warning);
            }

            var entity = new ProjectTemplateDetail(GuidGenerator.Create(), input.TemplateId, input.Title, input.Description);

            // A null or empty list skips the loop, so an item can be created with no spare parts.
            if (input.SpareParts != null && input.SpareParts.Any())
            {
                foreach (var sparePart in input.SpareParts)
                {
                    // Each entry is applied to the entity in input order, passing only its name
                    // and count.
                    entity.AddOrUpdateSparePart(sparePart.Name, sparePart.Count);
                }
            }

            // The group is set after the parts and before the insert, so the stored item already
            // carries it.
            entity.SetGroupId(input.GroupId);

            entity = await Repository.InsertAsync(entity);
            return MapDto(entity);
        }

        private ProjectTemplateDetailDto MapDto(ProjectTemplateDetail detail)
        {
            return ObjectMapper.Map<ProjectTemplateDetail, ProjectTemplateDetailDto>(detail);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task DeleteAsync(System.Guid id)
        {
            await Repository.DeleteAsync(id);
        }

        ///<inheritdoc/>
        public async Task<ProjectTemplateDetailDto> GetAsync(System.Guid id)
        {
            var entity = await Repository.GetAsync(id);
            return MapDto(entity);
        }

        ///<inheritdoc/>
        public async Task<PagedResultDto<ProjectTemplateDetailDto>> GetListAsync(GetProjectTemplateDetailsInput input)
        {
            // Count and page take the same template, filter and group arguments, so TotalCount
            // matches the set being paged. The count ignores skip, max and sorting; for example,
            // 30 matches with SkipCount 0 and MaxResultCount 10 give 10 items and a TotalCount of
            // 30.
            var count = await Repository.GetCountAsync(input.TemplateId, input.Filter, input.GroupId);
            var entities = await Repository.GetListAsync(input.TemplateId, input.Filter, input.GroupId, input.SkipCount, input.MaxResultCount, input.Sorting);

            var entityDtos = entities.Select(x => MapDto(x)).ToList();
            return new PagedResultDto<ProjectTemplateDetailDto>(count, entityDtos);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task<ProjectTemplateDetailDto> UpdateAsync(System.Guid id, UpdateProjectTemplateDetailDto input)
        {
            // Loading first makes an unknown id fail before the title check runs.
            var entity = await Repository.GetAsync(id);

            // A changed title must stay unique within the item's template, as on create.
            if (entity.Title != input.Title && !await ProjectTemplateDetailManager.CheckTitleAsync(entity.TemplateId, input.Title))
            {
                throw new UserFriendlyException(L["NameAlreadyExisted", input.Title], null, null, null, LogLevel.Warning);
            }
            // The title goes through SetTitle while Description is assigned directly.
            entity.SetTitle(input.Title);
            entity.Description = input.Description;

            //批量添加备件
            if (input.SpareParts != null && input.SpareParts.Any())
            {
                foreach (var sparePart in input.SpareParts)
                {
                    // Parts listed in the input are passed to AddOrUpdateSparePart. Parts left out
                    // are not removed by this method; removal goes through DeleteSparePartAsync.
                    entity.AddOrUpdateSparePart(sparePart.Name, sparePart.Count);
                }
            }

            entity.SetGroupId(input.GroupId);

            return MapDto(entity);
        }

        /// <summary>
        /// 删除备件
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        public async Task DeleteSparePartAsync(System.Guid templateId, DeleteSparePartDto input)
        {
            // Checks run in order: the template exists, the item exists, and the item belongs to
            // the template. Each failure raises a warning-level error before any data changes.
            await CheckTemplateAsync(templateId);
            var detail = await Repository.FindAsync(input.Id);
            if (detail == null)
            {
                throw new UserFriendlyException(L["TemplateDetailNotExist"], null, null, null, LogLevel.Warning);
            }

            // Stops a spare part from being removed through a template the item does not belong
            // to.
            if (detail.TemplateId != templateId)
            {
                throw new UserFriendlyException("当前项不属于当前模板", null, null, null, LogLevel.Warning);
            }

            // The spare-part collection is loaded before removal, so RemoveSparePart works on the
            // stored parts rather than an unloaded collection.
            await Repository.EnsureCollectionLoadedAsync(detail, x => x.SpareParts);

            // The part to remove is chosen by the name given in the input.
            detail.RemoveSparePart(input.Name);

            // Persists the item with the part removed.
            await Repository.UpdateAsync(detail);

        }

        /// <summary>
        /// Uses FindAsync with a null check, so a missing template yields the localized
        /// TemplateNotExist message instead of the repository's not-found error.
        /// </summary>
        private async Task CheckTemplateAsync(System.Guid templateId)
        {
            var template = await _projectTemplateRepository.FindAsync(templateId);
            if (template == null)
            {
                throw new UserFriendlyException(L["TemplateNotExist"], null, null, null, LogLevel.Warning);
            }
        }
    }
}
