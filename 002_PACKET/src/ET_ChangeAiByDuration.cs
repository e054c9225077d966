/// <summary>
/// Runs another AI (parameter 0) while it lasts, then gives the actor its own AI back.
/// </summary>
public class ET_ChangeAiByDuration : EffectTypeBase
{
    /// <summary>
    /// Read from parameter 0 on apply, and readable by others through GetChangeAiByDuration.
    /// </summary>
    public string changeAiId = string.Empty;
    private string _originAiId = string.Empty;

    public static ET_ChangeAiByDuration GetChangeAiByDuration(Actor actor)
    {
        return Find<ET_ChangeAiByDuration>(actor);
    }

    public override void OnApply()
    {
        changeAiId = GetStringParam(0);
        if (actor == null || actor.actorAi == null || string.IsNullOrEmpty(changeAiId))
            return;

        // The current AI id is kept so OnRemove can restore it. If OnApply returned early, it
        // stays empty and OnRemove does nothing.
        _originAiId = actor.actorAi.id;
        // In mission clear quest mode the controller makes the switch; otherwise the actor's AI is
        // set directly.
        MissionClearQuestModeController controller = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (controller != null)
            controller.ChangeAiByDurationStart(actor, changeAiId);
        else
            actor.actorAi.SetAI(actor, changeAiId);
    }

    public override void OnRemove()
    {
        if (actor == null || actor.actorAi == null || string.IsNullOrEmpty(_originAiId))
            return;

        // The restore goes through the same path that OnApply used, depending on the current mode.
        MissionClearQuestModeController controller = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (controller != null)
            controller.ChangeAiByDurationEnd(actor, _originAiId);
        else
            actor.actorAi.SetAI(actor, _originAiId);
    }
}
