
/// <summary>
/// One promotion step of a class: level cap, unlocked skills and AI.
/// </summary>
public class PromotionData
{
    public CharacterClassType classType;
    public int promotionLevel;
    public string className;
    public int maxLevel;
    public int openSlotAccessory;
    public int openBaseSkillID;
    public int specialSkillID;
    public string leaderStatusEffectID;
    public string aiName;
    public string pvpAI;
    public float homingDistanceMin;
    public float homingDistanceMax;
    public float pvpHomingDistanceMin;
    public float pvpHomingDistanceMax;
}
