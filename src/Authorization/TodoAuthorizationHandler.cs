using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using DataPipeline.Application.Contracts.OrgaizationUnits;
using Jalrinix.Todo.Items;
using Jalrinix.Todo.Processing;

namespace Jalrinix.Todo.Authorization {
    public class TodoAuthorizationHandler : AuthorizationHandler<OperationAuthorizationRequirement, TodoAuthorizationResource> {


        private readonly ITodoItemRepository _todoItemRepository;
        private readonly ITodoProcessRepository _todoProcessRepository;
        /// <summary>
        /// Supplies every organization unit together with its member users; only the process check
        /// uses it.
        /// </summary>
        private readonly IHdOrganizationUnitLookupAppService _hdOrganizationUnitLookupAppService;

        public TodoAuthorizationHandler(ITodoItemRepository todoItemRepository, ITodoProcessRepository todoProcessRepository, IHdOrganizationUnitLookupAppService hdOrganizationUnitLookupAppService) {
            _hdOrganizationUnitLookupAppService = hdOrganizationUnitLookupAppService;
            _todoItemRepository = todoItemRepository;
            _todoProcessRepository = todoProcessRepository;
        }

        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            OperationAuthorizationRequirement requirement,
            TodoAuthorizationResource resource) {
            // resource.Id.Value throws when the resource carries no id, so callers must set Id for
            // every operation.
            if (requirement.Name == TodoItemOperations.Complete.Name) {
                var item = await _todoItemRepository.GetAsync(resource.Id.Value);
                if (await HasCompleteTodoItemPermissionAsync(context, item)) {
                    context.Succeed(requirement);
                    return;
                }
            }

            if (requirement.Name == TodoItemOperations.CancelCompleted.Name) {
                var item = await _todoItemRepository.GetAsync(resource.Id.Value);
                if (await HasCancelCompletedPermissionAsync(context, item)) {
                    context.Succeed(requirement);
                    return;
                }
            }

            if (requirement.Name == TodoProcessOperations.TodoProcessHandle.Name) {
                var item = await _todoProcessRepository.GetAsync(resource.Id.Value);
                if (await HasTodoProcessHandlePermissionAsync(context, item)) {
                    context.Succeed(requirement);
                    return;
                }
            }

            // Reached for unknown operation names and for failed checks; Fail marks the whole
            // authorization as failed, even if another handler succeeds the same requirement.
            context.Fail();
            return;
        }

        /// <summary>
        /// Example: with duty unit U and no officer, any member of U may handle the process; with
        /// officer V, only V may, and only if V is also a member of U. Without a unit, anyone may
        /// handle it when no officer is set, and otherwise only the officer may.
        /// </summary>
        private async Task<bool> HasTodoProcessHandlePermissionAsync(AuthorizationHandlerContext context, TodoProcess item) {
            var userId = context.User.Identity.FindUserId();
            if (!userId.HasValue) {
                return false;
            }

            var allUsers = await _hdOrganizationUnitLookupAppService.GetAllOrganizationUnitsWithUsersAsync();

            if (item.DutyOrganizationUnit.HasValue) {
                // Null when the unit is missing from the lookup or the user is not among its
                // members, and both cases fall through to false.
                var user = allUsers.Items.FirstOrDefault(x => x.OrganizationUnits.Id == item.DutyOrganizationUnit.Value)?.Users.FirstOrDefault(x => x.Id == userId.Value);
                if (user != null) {
                    if (!item.DutyOfficer.HasValue) {
                        return true;
                    }

                    return item.DutyOfficer.Value == userId.Value;
                }
            } else {
                return !item.DutyOfficer.HasValue || item.DutyOfficer.Value == userId.Value;
            }

            return false;

        }

        /// <summary>
        /// Only the creator may cancel completion; an item with no CreatorId is refused to every
        /// user.
        /// </summary>
        private async Task<bool> HasCancelCompletedPermissionAsync(AuthorizationHandlerContext context, TodoItem item) {
            var userId = context.User.Identity.FindUserId();
            if (!userId.HasValue) {
                return false;
            }

            if (item.CreatorId.HasValue) {
                if (userId.Value == item.CreatorId.Value) {
                    return true;
                }
            }

            await Task.CompletedTask;
            return false;
        }

        /// <summary>
        /// Same creator-only rule as cancelling: a user who did not create the item cannot complete
        /// it.
        /// </summary>
        private async Task<bool> HasCompleteTodoItemPermissionAsync(AuthorizationHandlerContext context, TodoItem item) {
            var userId = context.User.Identity.FindUserId();
            if (!userId.HasValue) {
                return false;
            }

            if (item.CreatorId.HasValue) {
                if (userId.Value == item.CreatorId.Value) {
                    return true;
                }
            }

            await Task.CompletedTask;
            return false;
        }
    }

    public class TodoAuthorizationResource {
        public Guid? Id { get; set; }
    }
}
