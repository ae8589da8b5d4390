/*
 * Plan states numbered 0 and 1 in declaration order; new plans start in Create.
 */
namespace Jalrinix.Todo.Plans;

public enum MaintenancePlanState
{
    Create,
    Generate
}
