/// <summary>
/// A named trust condition of an equipped option; an action keyed to the name runs only while the
/// condition data holds (no data: always).
/// </summary>
public class CachedTrustCondition
{
    public string trustCondition = string.Empty;
    public ConditionData contidionData;
}
