/*
 * Process states with fixed values. New processes start at Default and move to End once every
 * linked item has ended.
 */
namespace Jalrinix.Todo.Processing;

public enum TodoProcessState
{
    Default = 0,
    Responsed = 1,
    End = 2
}
