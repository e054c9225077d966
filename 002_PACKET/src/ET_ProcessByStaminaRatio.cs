/// <summary>
/// Once the actor's stamina falls to parameter 0 of its maximum (a rate), applies the status
/// effect in parameter 1 and ends.
/// </summary>
public class ET_ProcessByStaminaRatio : EffectTypeBase
{
    public static void CheckStaminaRatio(Actor actor, int value, int maxValue)
    {
        ProcessByRatio<ET_ProcessByStaminaRatio>(actor, value, maxValue);
    }
}
