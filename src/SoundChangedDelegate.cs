/// <summary>
/// Parameterless void callback type that passes no data about the change.
/// </summary>
public delegate void SoundChangedDelegate();
