
/// <summary>
/// A trust option: its condition and the status effects and bonuses it gives.
/// </summary>
public class TrustOptionData
{
    public int optionId;
    public int conditionId;
    public string perHitStatusEffectList;
    public string perKillStatusEffectList;
    public string perDamageStatusEffectList;
    public string stunBreakStatusEffectList;
    public string partsBreakStatusEffectList;
    public string permanentStatusEffectList;
    public float criticalRate;
    public float addDamageRate;
    public string trustCondition;
    public string trustDescriptionId;
}
