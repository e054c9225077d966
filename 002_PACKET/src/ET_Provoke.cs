/// <summary>
/// Provoke: the actor keeps attacking the one who applied it.
/// </summary>
public class ET_Provoke : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_Provoke>(actor) != null;
    }

    public override void OnApply()
    {
        if (actor != null && applier != null && applier != actor && applier.dead == false)
            actor.SetTargetActor(applier, null, true);
    }
}
