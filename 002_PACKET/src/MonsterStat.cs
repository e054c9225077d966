/*
 * Holds one monster's table data on top of the shared BaseStat stat arrays: identity and
 * presentation values, grade, species and battle settings, AI and reward flags, elemental data,
 * and stun and range values. It has no behaviour of its own; other code fills and reads its public
 * fields.
 */
using UnityEngine;

/// <summary>
/// Inherits the fixed-size int and float stat arrays from BaseStat.
/// </summary>
public class MonsterStat : BaseStat
{
    public string                           monsterId;
    public string                           monsterNameStringId;
    public string                           monsterPrefab;
    public int                              customDepth;
    public string                           customAi;
    public MonsterGrade                     monsterGrade;
    public MonsterSpecies                   monsterSpecies;
    public StaticType                       staticType;
    public int								hideMob;
    public bool                             ignoreReward;
    public bool                             useLockOn;                  // 국내에서 외국 몬스터 잠금기능
    public bool                             missionCompleteCondition;
    public bool                             useHit;                     // 쉴드게이지
    public int                              hitCount;
    public bool                             partsBreak;
    public string                           monsterTribe;
    public MonsterBattleType                monsterBattleType;
    public ElementalType                    elementalType;
    public float                            elementalValue;
    public SoundMaterial                    soundMaterial;
    public int                              monsterLevel;
    public float                            effectScale;
    public bool                             isAggressive;               // 공격성
    public int                              stunGaugeValue;
    public float                            stunRegen;
    public float                            stunRecovery;
    public float                            meleeRange;
    public float                            rangedRange;
}
