/// <summary>
/// Once the actor's hp falls to parameter 0 of its maximum (a rate), applies the status
/// effect in parameter 1 and ends.
/// </summary>
public class ET_ProcessByHpRatio : EffectTypeBase
{
    public static void CheckHpRatio(Actor actor, int value, int maxValue)
    {
        ProcessByRatio<ET_ProcessByHpRatio>(actor, value, maxValue);
    }
}
