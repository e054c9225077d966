/// <summary>
/// Bonuses a character's passive skills give: SP per hit, SP per attack increase, longer fever
/// time and extra damage by HP ratio steps.
/// </summary>
public class PassiveSkillStat
{
    public int spBonus;
    public float spPerIncreasedATK;
    public float addFeverTime;
    public float[] addPerHpDamage = new float[0];
}
