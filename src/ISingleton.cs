/// <summary>
/// Marks a class that Singleton keeps one instance of.
/// </summary>
public interface ISingleton {
}
