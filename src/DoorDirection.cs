/// <summary>
/// Three door positions with fixed integer values: Center 0, Right 1, Left 2.
/// </summary>
public enum DoorDirection
{
    Center = 0,
    Right = 1,
    Left = 2
}
