/// <summary>
/// A downed monster that allies revive by tapping it; the actor cannot be hit meanwhile.
/// Parameters: touches needed (default 5), HP rate on revival (default 0.3).
/// </summary>
public class ET_ReviveByTouchCount : EffectTypeBase
{
    private int _touchPoint;

    public static bool IsEnable(Actor actor)
    {
        return Find<ET_ReviveByTouchCount>(actor) != null;
    }

    public static ET_ReviveByTouchCount GetReviveByTounchCount(Actor actor)
    {
        return Find<ET_ReviveByTouchCount>(actor);
    }

    public override void OnApply()
    {
        _touchPoint = GetIntParam(0, 5);
    }

    public int GetTouchPoint()
    {
        return _touchPoint;
    }

    /// <summary>
    /// At 0 touches the actor gets its HP back and the effect ends.
    /// </summary>
    public void SetTouchPoint(int point)
    {
        _touchPoint = point;
        if (_touchPoint > 0 || owner == null)
            return;

        Actor target = actor;
        owner.RemoveStatusEffect(statusEffectId);
        if (target != null)
        {
            target.SetHp(UnityEngine.Mathf.Max(1, (int)(target.GetMaxHp() * GetFloatParam(1, 0.3f))));
            if (target.actorController != null)
                target.actorController.SetAnimation(ActionKind.IDLE, 0, 0.2f);
        }
    }
}
