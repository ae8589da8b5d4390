namespace Jalrinix.Todo.Items;

/// <summary>
/// Values are explicit; keep the numbers fixed wherever they are stored.
/// </summary>
public enum OutputTypes
{
    工单 = 0,
    检修 = 1,
    技改 = 2,
    其他 = 3
}
