/*
 * Declares the AutoMapper maps from domain entities to the DTOs and event objects used by this
 * application layer. The module registers these maps with validation on, so every destination
 * member must be either mapped by name or marked with Ignore. Members marked with Ignore keep
 * their default value after mapping.
 */
using AutoMapper;
using Jalrinix.Todo.Items;
using Jalrinix.Todo.Items.Dtos;
using Jalrinix.Todo.ProjectTemplates;
using Jalrinix.Todo.ProjectTemplates.Dtos;
using Jalrinix.Todo.Plans;
using Jalrinix.Todo.Processing;
using Jalrinix.Todo.Processing.Dtos;
using Jalrinix.Todo.Projects;

namespace Jalrinix.Todo;

public class TodoApplicationAutoMapperProfile : Profile
{
    public TodoApplicationAutoMapperProfile()
    {
        CreateMap<TodoItem, TodoItemEto>();
        // Both display fields are ignored, so mapping leaves them at their defaults and
        // configuration validation does not reject them.
        CreateMap<TodoItem, TodoItemDto>().ForMember(x => x.DutyOfficerUserInfo, x => x.Ignore()).ForMember(x=>x.DutyOrganizationUnitDisplay,x=>x.Ignore());
        CreateMap<TodoItemSource, TodoItemSourceDto>();
        CreateMap<TodoProcess, TodoProcessDto>().ForMember(x => x.DutyOfficerUserInfo, x => x.Ignore());
        CreateMap<TodoItemAttachment, TodoItemAttachmentDto>();
        CreateMap<TodoItemTag, TodoItemTagDto>();
        CreateMap<TodoItemIdTag, TodoItemIdTagDto>();
        CreateMap<MaintenancePlan, MaintenancePlanDto>().ForMember(x=>x.OrganizationUnitDisplay,x=>x.Ignore());
        // Plan is ignored as well, so a mapped detail does not carry its parent plan.
        CreateMap<MaintenancePlanDetail, MaintenancePlanDetailDto>()
            .ForMember(x => x.OrganizationUnitDisplay, x => x.Ignore())
            .ForMember(x => x.DutyUserName, x => x.Ignore())
            .ForMember(x => x.Plan, x => x.Ignore());
        CreateMap<MaintenanceProject, MaintenanceProjectDto>()
            .ForMember(x=>x.OrganizationUnitDisplay,x=>x.Ignore())
            .ForMember(x=>x.HandlerName,x=>x.Ignore())
            .ForMember(x=>x.DesignerName,x=>x.Ignore());
        CreateMap<MaintenanceProjectDetail, MaintenanceProjectDetailDto>()
            .ForMember(x=>x.OrganizationUnitDisplay,x=>x.Ignore())
            .ForMember(x=>x.Todos,x=>x.Ignore());
        CreateMap<ProjectDetailSparePart, ProjectDetailSparePartDto>();
        CreateMap<MaintenanceProjectDetailResult, MaintenanceProjectDetailResultDto>();
        CreateMap<MaintenanceProjectDetailResultAttachment, MaintenanceProjectDetailResultAttachmentDto>();
        CreateMap<MaintenanceProjectGroup, MaintenanceProjectGroupDto>();
        // Used by ProjectTemplateAppService.MapDto for every template it returns.
        CreateMap<ProjectTemplate, ProjectTemplateDto>();
        CreateMap<ProjectTemplateDetail, ProjectTemplateDetailDto>();
        CreateMap<ProjectTemplateDetailSparePart,ProjectTemplateDetailSparePartDto>();
        CreateMap<ProjectTemplateCategory, ProjectTemplateCategoryDto>();
        CreateMap<ProjectTemplateDetailGroup, ProjectTemplateDetailGroupDto>();
    }
}
