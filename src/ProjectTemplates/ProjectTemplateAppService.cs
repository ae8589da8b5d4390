/*
 * Application service that creates, reads, lists, updates and deletes project templates, turning
 * each stored entity into a ProjectTemplateDto before returning it. The class-level policy guards
 * every method, and the create, update and delete methods also need their own stricter policy.
 * Create and update build or change the entity first, check the requested category with
 * SetCategory, and save only after that check, so an unknown category stops the call before
 * anything is written. Listing runs the page query and the count query as two separate calls with
 * the same filters.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp;

namespace Jalrinix.Todo.ProjectTemplates;

/// <summary>
/// 模板服务
/// </summary>
[Authorize("Todo.Maintenance.Template")]
public class ProjectTemplateAppService :
    TodoAppService,
    IProjectTemplateAppService
{
    /// <summary>
    /// Repositories and the domain manager come in through the constructor and are never
    /// reassigned.
    /// </summary>
    private readonly IProjectTemplateRepository _projectTemplateRepository;
    private readonly IProjectTemplateCategoryRepository _projectTemplateCategoryRepository;
    protected IProjectTemplateManager ProjectTemplateManager { get; }

    public ProjectTemplateAppService(IProjectTemplateManager projectTemplateManager,
        IProjectTemplateRepository projectTemplateRepository,
        IProjectTemplateCategoryRepository projectTemplateCategoryRepository)
    {
        ProjectTemplateManager = projectTemplateManager;
        _projectTemplateRepository = projectTemplateRepository;
        _projectTemplateCategoryRepository = projectTemplateCategoryRepository;
    }

    [Authorize("Todo.Maintenance.Template.Create")]
    public async Task<ProjectTemplateDto> CreateAsync(CreateProjectTemplateDto input)
    {
        // The manager builds the entity from title and description; the category is applied
        // afterwards, before the insert.
        var template = ProjectTemplateManager.Create(input.Title,input.Description);
        // 设置模板分类
        await SetCategory(input.CategoryId, template);
        template = await _projectTemplateRepository.InsertAsync(template);
        return MapDto(template);
    }

    /// <summary>
    /// A null categoryId leaves the template's current category untouched, so callers cannot clear
    /// a category through this path. A non-null id must exist, otherwise a UserFriendlyException is
    /// thrown and the template is not changed.
    /// </summary>
    private async Task SetCategory(Guid? categoryId, ProjectTemplate template)
    {
        if (categoryId != null)
        {
            var category =
                await _projectTemplateCategoryRepository.FindAsync(categoryId.Value);
            if (category == null)
            {
                throw new UserFriendlyException("模板分类未找到");
            }
            template.SetCategoryId(categoryId);
        }
    }

    private ProjectTemplateDto MapDto(ProjectTemplate template)
    {
        var dto = ObjectMapper.Map<ProjectTemplate, ProjectTemplateDto>(template);
        return dto;
    }

    [Authorize("Todo.Maintenance.Template.Delete")]
    public async Task DeleteAsync(Guid id)
    {
        await _projectTemplateRepository.DeleteAsync(id);
    }

    public async Task<ProjectTemplateDto> GetAsync(Guid id)
    {
        var x = await _projectTemplateRepository.GetAsync(id, true);
        var dto = MapDto(x);
        return dto;
    }

    public async Task<PagedResultDto<ProjectTemplateDto>> GetListAsync(
        GetProjectTemplatesInput input)
    {
        // Count uses only Filter and CategoryId, without paging, so TotalCount covers every match.
        // With SkipCount 20 and MaxResultCount 10 the items are matches 21 to 30, while the count
        // still covers them all.
        var list= await _projectTemplateRepository.GetListAsync(input.Filter,input.CategoryId, input.SkipCount,
            input.MaxResultCount, input.Sorting);
        return new PagedResultDto<ProjectTemplateDto>(
            await _projectTemplateRepository.GetCountAsync(input.Filter,input.CategoryId),
            list.Select(x=>MapDto(x)).ToList());
    }

    [Authorize("Todo.Maintenance.Template.Update")]
    public async Task<ProjectTemplateDto> UpdateAsync(Guid id,
        UpdateProjectTemplateDto input)
    {
        var template = await _projectTemplateRepository.GetAsync(id);
        // An empty or null title keeps the old title and skips the uniqueness check. A non-empty
        // title must pass CheckTitleAsync, which also receives the template's own id.
        if (!input.Title.IsNullOrEmpty())
        {
            if (!await ProjectTemplateManager.CheckTitleAsync(input.Title, id))
            {
                throw new UserFriendlyException("标题已经被使用");
            }
            template.SetTitle(input.Title);
        }
        // Description is always overwritten, so a null input clears it.
        template.Description = input.Description;
        // 设置模板分类
        await SetCategory(input.CategoryId, template);
        template = await _projectTemplateRepository.UpdateAsync(template);
        return MapDto(template);
    }
}
