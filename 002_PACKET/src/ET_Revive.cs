/// <summary>
/// The actor gets up again once its death animation ends. Parameter: HP rate on revival (default
/// 0.5).
/// </summary>
public class ET_Revive : EffectTypeBase
{
    public static bool IsReviving(Actor actor)
    {
        return Find<ET_Revive>(actor) != null;
    }

    public static void Revive(Actor actor)
    {
        ET_Revive revive = Find<ET_Revive>(actor);
        if (revive == null)
            return;

        float rate = revive.GetFloatParam(0, 0.5f);
        revive.owner.RemoveStatusEffect(revive.statusEffectId);

        actor.SetHp(UnityEngine.Mathf.Max(1, (int)(actor.GetMaxHp() * rate)));
        if (actor.actorController != null)
            actor.actorController.SetAnimation(ActionKind.REVIVE, 0, 0.2f);
        if (actor.actorAi != null)
            actor.actorAi.ActiveAI();
    }
}
