/// <summary>
/// Frozen: the actor stands still until the effect ends or, with touchBreak, its freeze points
/// are tapped away. Parameters: freeze points (default 5), touch break 1/0 (default 1).
/// </summary>
public class ET_Freeze : EffectTypeBase
{
    public bool touchBreak = true;
    private int _freezePoint;

    public static bool IsEnable(Actor actor)
    {
        return Find<ET_Freeze>(actor) != null;
    }

    public static ET_Freeze GetFreeze(Actor actor)
    {
        return Find<ET_Freeze>(actor);
    }

    public override void OnApply()
    {
        _freezePoint = GetIntParam(0, 5);
        touchBreak = GetBoolParam(1, true);
        if (actor != null && actor.actorController != null)
            actor.actorController.SetMoveDirection(UnityEngine.Vector3.zero);
        if (actor != null && actor.actorAi != null)
            actor.actorAi.FreezeAI(true, ActionKind.IDLE);
    }

    public override void OnRemove()
    {
        if (actor != null && actor.actorAi != null)
            actor.actorAi.FreezeAI(false);
    }

    public int GetFreezePoint()
    {
        return _freezePoint;
    }

    /// <summary>
    /// At 0 points the freeze breaks.
    /// </summary>
    public void SetFreezePoint(float point)
    {
        _freezePoint = (int)point;
        if (_freezePoint <= 0 && owner != null)
            owner.RemoveStatusEffect(statusEffectId);
    }
}
