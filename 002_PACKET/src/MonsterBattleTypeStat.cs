
/*
 * Holds one level's absolute stat values for a monster battle type, as plain public fields:
 * whole-number stats as int, and critical, debuff-reduction and penetration values as float.
 */
using System.Xml.Serialization;

public class MonsterBattleTypeStat
{
    public int Level;
    public MonsterBattleType MonsterBattleType;
    public int Max_HP;
    public int MoveSpeed;
    public int AttackPhysical;
    public int AttackMagical;
    public int DefensePhysical;
    public int DefenseMagical;
    public float CriticalApplyRate;
    public float CriticalDamageAdd;
    public int StunGaugeValue;
    public int StunGaugeRegen;
    public int StunGaugeRecovery;
    public float  DebuffTimeReduce;
    public float DefensePhysicalPenetrate;
    public float DefenseMagicalPenetrate;
    public int PerSecond_HP_Regen;
    public int Max_HitCount;
}
