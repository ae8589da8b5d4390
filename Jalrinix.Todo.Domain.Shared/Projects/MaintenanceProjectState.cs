/*
 * Three states numbered 0 to 2 in declaration order, so reordering the members changes their
 * numeric values.
 */
namespace Jalrinix.Todo.Projects;

public enum MaintenanceProjectState
{
    None,
    Processing,
    Completed
}
