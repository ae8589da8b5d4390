using Microsoft.AspNetCore.Authorization.Infrastructure;

namespace Jalrinix.Todo.Items {
    public static class TodoItemOperations {

        /// <summary>
        /// The handler matches on Name, so this string identifies the operation.
        /// </summary>
        public static OperationAuthorizationRequirement Complete = new OperationAuthorizationRequirement { Name = "Complete" };
        public static OperationAuthorizationRequirement CancelCompleted = new OperationAuthorizationRequirement { Name = "CancelCompleted" };
    }
}
