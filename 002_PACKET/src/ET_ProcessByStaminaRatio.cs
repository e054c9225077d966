/// <summary>
/// Once the actor's stamina falls to parameter 0 of its maximum (a rate), applies the status
/// effect in parameter 1 and ends.
/// </summary>
public class ET_ProcessByStaminaRatio : EffectTypeBase
{
    public static void CheckStaminaRatio(Actor actor, int value, int maxValue)
    {
        if (maxValue <= 0)
            return;

        float ratio = (float)value / maxValue;
        var list = FindAll<ET_ProcessByStaminaRatio>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            if (ratio > list[i].GetFloatParam(0, 0.5f))
                continue;

            string next = list[i].GetStringParam(1);
            list[i].owner.RemoveStatusEffect(list[i].statusEffectId);
            if (next.Length > 0)
                actor.ApplyStatusEffect(next, actor);
        }
    }
}
