/// <summary>
/// What a hit does to its target: damage share of the attack stat, reaction, push, stop and the
/// status effects it applies.
/// </summary>
public abstract class ActorHitInfo : ActorFrameEvent
{
    public float hitPercent = 1f;
    public HitId hitAction = HitId.HIT_NORMAL;
    public float hitDistance;
    public float hitWaitTimes;
    public float hitJump;
    public float stunDamage = 1f;
    public int hitSP = 1;
    public AttackAttrType attackAttrType;
    public ElementalType elementalType;
    public TeamCheckType teamCheckType = TeamCheckType.OtherTeam;

    public string statusEffectList = string.Empty;
    public float statusEffectApplyRatio = 1f;
    public int useSkillStatusEffect;
    public string perHitBuffStatusEffectList = string.Empty;
    public string perKillBuffStatusEffectList = string.Empty;
    public string partsBreakBuffStatusEffectList = string.Empty;
    public string stunBreakBuffStatusEffectList = string.Empty;
    public string trustCondition = string.Empty;
}
