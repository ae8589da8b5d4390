/*
 * Application module that registers the AutoMapper object mapper, the profiles of this assembly
 * and a custom authorization handler. It loads after the modules listed in DependsOn.
 */
using Jalrinix.Todo.Localization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application;
using Volo.Abp.Authorization;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;
using Jalrinix.AbpExtensions.Users.Application;
using DataPipeline.Application.Contracts;
using Jalrinix.EquipmentManagement;
using Jalrinix.Todo.Authorization;
using Jalrinix.Todo;
using Jalrinix.WorkOrder;
using Jalrinix.Coder;
using Jalrinix.AbpFlowable;

namespace Jalrinix.Todo;

[DependsOn(
    typeof(TodoDomainModule),
    typeof(TodoApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule),
    typeof(HdAbpExtensionsUsersApplicationModule),
    typeof(DataPipelineApplicationContractsModule),
    typeof(EquipmentManagementApplicationContractsModule),
    typeof(WorkOrderApplicationContractsModule),
    typeof(CoderApplicationContractsModule),
    typeof(AbpFlowableApplicationModule)
)]
public class TodoApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<TodoApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // Scans this assembly for profiles. With validate set to true, any destination member
            // left unmapped and not ignored fails validation.
            options.AddMaps<TodoApplicationModule>(validate: true);
        });
        // A single handler instance serves every authorization check.
        context.Services.AddSingleton<IAuthorizationHandler, TodoAuthorizationHandler>();
    }
}
