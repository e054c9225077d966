/// <summary>
/// The actor may hit its own party while this lasts.
/// </summary>
public class ET_PermitToAttackParty : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_PermitToAttackParty>(actor) != null;
    }
}
