/*
 * Declares one read-only call that returns the results for one project detail as an unpaged list.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Jalrinix.Todo.Projects;

public interface IMaintenanceProjectDetailResultAppService : IApplicationService
{
    Task<ListResultDto<MaintenanceProjectDetailResultDto>> GetListAsync(Guid projectDetailId);
}
