/*
 * Plan detail states with no explicit values, so they number 0, 1 and 2 in declaration order; new
 * details start at 未开始.
 */
namespace Jalrinix.Todo.Plans;

public enum MaintenancePlanDetailState
{
    未开始,
    进行中,
    已完成
}
