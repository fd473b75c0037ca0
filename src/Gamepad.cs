/// <summary>
/// Pad ids where P1 is 0 and P2 is 1, used as controller array indices.
/// </summary>
public enum Gamepad : int
{
	P1,
	P2,
}
