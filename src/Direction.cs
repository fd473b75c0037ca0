/// <summary>
/// Four directions backed by int: left 0, up 1, right 2, down 3.
/// </summary>
public enum Direction : int {
    left,
    up,
    right,
    down,
}
