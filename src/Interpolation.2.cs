/// <summary>
/// Contract for a resettable source of a current float value.
/// </summary>
public interface Interpolation
{
    void Reset();
    float Current();
}
