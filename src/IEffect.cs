/// <summary>
/// Contract with a start call and a stop call for an effect.
/// </summary>
public interface IEffect {
    void StartEffect();
    void StopEffect();
}
