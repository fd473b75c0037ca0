/// <summary>
/// Contract for a chance-based pick: whether a caller may select it, plus a float chance.
/// </summary>
public interface ChancedSelect {
    bool CanSelect(object caller);
    float GetChance();
}
