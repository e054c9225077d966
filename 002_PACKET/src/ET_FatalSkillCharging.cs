/// <summary>
/// The fatal skill is being charged: using it again releases the charge with the action in
/// parameter 0 (an ActionKind name) instead of starting a new one.
/// </summary>
public class ET_FatalSkillCharging : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_FatalSkillCharging>(actor) != null;
    }

    /// <summary>
    /// True while charging: the fatal skill input goes to the release instead.
    /// </summary>
    public static bool CheckPause(Actor actor)
    {
        return IsEnable(actor);
    }

    public static void ReleaseChargingAction(Actor actor)
    {
        ET_FatalSkillCharging effect = Find<ET_FatalSkillCharging>(actor);
        if (effect == null)
            return;

        ActionKind release = ActionKind.IDLE;
        string name = effect.GetStringParam(0);
        if (name.Length > 0)
        {
            try { release = (ActionKind)System.Enum.Parse(typeof(ActionKind), name, true); }
            catch (System.ArgumentException) { }
        }

        effect.owner.RemoveStatusEffect(effect.statusEffectId);
        if (actor.actorController != null)
            actor.actorController.SetAnimation(release, 0, 0.1f);
    }
}
