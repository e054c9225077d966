
/*
 * Defines the float rate fields shared by grade and tribe stat sets; tribe sets are keyed by a
 * tribe name string serialized as an XML attribute.
 */
using System.Xml.Serialization;

public class MonsterMultiplyStat
{
    public float Max_HP_Rate;
    public float MoveSpeedRate;
    public float AttackPhysicalRate;
    public float AttackMagicalRate;
    public float DefensePhysicalRate;
    public float DefenseMagicalRate;
    /// <summary>
    /// Named like the base stat's field rather than with an extra Rate suffix.
    /// </summary>
    public float CriticalApplyRate;
    public float CriticalDamageAddRate;
    public float StunGaugeValueRate;
    public float StunGaugeRegenRate;
    public float StunGaugeRecoveryRate;
    public float DebuffTimeReduceRate;
    public float DefensePhysicalPenetrateRate;
    public float DefenseMagicalPenetrateRate;
    public float Persecond_HP_Regen_Rate;
    public float Max_HitCount_Rate;
}

public class MonsterTribeStat : MonsterMultiplyStat
{
    [XmlAttribute]
    public string monsterTribe;
}
