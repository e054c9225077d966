/// <summary>
/// The fatal skill cannot be used while this lasts.
/// </summary>
public class ET_DisableFatalSkill : EffectTypeBase
{
    public static bool IsDisable(Actor actor)
    {
        return Find<ET_DisableFatalSkill>(actor) != null;
    }
}
