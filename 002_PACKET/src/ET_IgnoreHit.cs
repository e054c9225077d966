/// <summary>
/// The actor cannot be hit while this lasts.
/// </summary>
public class ET_IgnoreHit : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_IgnoreHit>(actor) != null;
    }
}
