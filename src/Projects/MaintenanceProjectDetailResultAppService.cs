/*
 * Read-only application service that returns the completion results recorded for one maintenance
 * project detail, mapping each stored result entity to its DTO.
 */
using Jalrinix.Todo;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Jalrinix.Todo.Projects
{
    [Authorize]
    public class MaintenanceProjectDetailResultAppService : TodoAppService, IMaintenanceProjectDetailResultAppService
    {
        protected IMaintenanceProjectDetailResultRepository Repository { get; }

        public MaintenanceProjectDetailResultAppService(IMaintenanceProjectDetailResultRepository maintenanceProjectDetailResultRepository)
        {
            Repository = maintenanceProjectDetailResultRepository;
        }

        /// <summary>
        /// This returns every result for the given detail id, unpaged, in the order the repository
        /// supplies them.
        /// </summary>
        public async Task<ListResultDto<MaintenanceProjectDetailResultDto>> GetListAsync(Guid projectDetailId)
        {
            var entities = await Repository.GetListAsync(projectDetailId);
            return new ListResultDto<MaintenanceProjectDetailResultDto>(entities.Select(x => ObjectMapper.Map<MaintenanceProjectDetailResult, MaintenanceProjectDetailResultDto>(x)).ToList());
        }
    }
}
