/// <summary>
/// Confusion: the actor's input and targeting are mixed up and it cannot use its fatal skill.
/// </summary>
public class ET_Confuse : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_Confuse>(actor) != null;
    }
}
