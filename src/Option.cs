/// <summary>
/// Menu choices backed by int: Start 0, Options 1, Exit 2.
/// </summary>
public enum Option : int {
    Start,
    Options,
    Exit
}
