/// <summary>
/// A rate added while the condition data holds (no data: always).
/// </summary>
public class CachedTrustValue
{
    public float value;
    public ConditionData contidionData;
}
