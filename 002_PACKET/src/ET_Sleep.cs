/// <summary>
/// Sleep: the actor cannot act until hit or the effect ends.
/// </summary>
public class ET_Sleep : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_Sleep>(actor) != null;
    }

    public override void OnApply()
    {
        if (actor != null && actor.actorAi != null)
            actor.actorAi.FreezeAI(true, ActionKind.IDLE);
    }

    public override void OnRemove()
    {
        if (actor != null && actor.actorAi != null)
            actor.actorAi.FreezeAI(false);
    }
}
