/// <summary>
/// Marks a prefab that AutoInstancer turns into one scene instance.
/// </summary>
public interface AutoInstance {
}
