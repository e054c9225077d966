/// <summary>
/// Lock-on is switched off and cannot be switched on while this lasts.
/// </summary>
public class ET_SetLockOnToOff : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_SetLockOnToOff>(actor) != null;
    }
}
