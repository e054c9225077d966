/// <summary>
/// Status effect ids (comma list) applied when the condition data holds (no data: always).
/// </summary>
public class CachedTrustStatusEffect
{
    public string statusEffectList = string.Empty;
    public ConditionData contidionData;
}
