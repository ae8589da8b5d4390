/*
 * Two detail states numbered 0 and 1 in declaration order, so reordering the members changes their
 * numeric values.
 */
namespace Jalrinix.Todo.Projects;

public enum MaintenanceProjectDetailState
{
    None,
    Completed
}
