/*
 * Scales a monster's stun gauge size, stun regeneration and stun recovery time by rates summed
 * from every effect of this type on the actor. GetRates adds each effect's three parameters onto a
 * base of 1. The public methods then apply those rates to the matching monsterStat values. Actors
 * that are not monsters, or monsters without stats, get zero back or keep the values the caller
 * passed in.
 */
using UnityEngine;

/// <summary>
/// Changes a monster's stun gauge. Parameters: gauge size rate, regeneration rate, recovery time
/// rate (each added to 1).
/// </summary>
public class ET_ModifyStunGaugeRecover : EffectTypeBase
{
    /// <summary>
    /// The rates are recomputed on every call, so they reflect the effects present at that moment;
    /// parameters 0.25 and -0.5 on two effects give a gauge rate of 0.75.
    /// </summary>
    private static void GetRates(Actor actor, out float gauge, out float regen, out float recovery)
    {
        gauge = 1f;
        regen = 1f;
        recovery = 1f;
        var list = FindAll<ET_ModifyStunGaugeRecover>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            gauge += list[i].GetFloatParam(0);
            regen += list[i].GetFloatParam(1);
            recovery += list[i].GetFloatParam(2);
        }
    }

    /// <summary>
    /// The gauge refilled while stunned (flat, over recoveryMaxTime seconds) and the regeneration
    /// per second otherwise.
    /// </summary>
    public static void GetModifyValue(Actor actor, ref int flatValueAdded, ref float percentageValue, ref float recoveryMaxTime)
    {
        MonsterActor monster = actor as MonsterActor;
        // For an actor that is not a monster, the ref arguments are left exactly as the caller
        // passed them.
        if (monster == null || monster.monsterStat == null)
            return;

        float gauge, regen, recovery;
        GetRates(actor, out gauge, out regen, out recovery);
        // The flat value comes from GetModifyStunGaugeValue, which runs GetRates a second time;
        // the gauge rate reaches the result only through that call.
        flatValueAdded = GetModifyStunGaugeValue(actor);
        percentageValue = monster.monsterStat.stunRegen * Mathf.Max(0f, regen);
        // Recovery time is floored at 0.1 seconds, so stunRecovery 5 with a summed recovery rate
        // of -1 still gives 0.1.
        recoveryMaxTime = Mathf.Max(0.1f, monster.monsterStat.stunRecovery * Mathf.Max(0f, recovery));
    }

    public static int GetModifyStunGaugeValue(Actor actor)
    {
        MonsterActor monster = actor as MonsterActor;
        if (monster == null || monster.monsterStat == null)
            return 0;

        float gauge, regen, recovery;
        GetRates(actor, out gauge, out regen, out recovery);
        // A stunGaugeValue of 100 with a gauge rate of 1.25 gives 125, and a negative rate clamps
        // the result to 0.
        return Mathf.Max(0, Mathf.RoundToInt(monster.monsterStat.stunGaugeValue * gauge));
    }

    public static float GetModifyStunRecovery(Actor actor)
    {
        MonsterActor monster = actor as MonsterActor;
        if (monster == null || monster.monsterStat == null)
            return 0f;

        float gauge, regen, recovery;
        GetRates(actor, out gauge, out regen, out recovery);
        // Unlike GetModifyValue, no 0.1 floor is applied here, so a rate of 0 or less returns 0.
        return monster.monsterStat.stunRecovery * Mathf.Max(0f, recovery);
    }
}
