/// <summary>
/// Leaves an area actor (parameter 0, a monster id) under the actor every parameter 1 seconds
/// (default 1).
/// </summary>
public class ET_SummonDamageFieldByTick : EffectTypeBase
{
    private float _timer;

    public static void ResetTimer(Actor actor)
    {
        var list = FindAll<ET_SummonDamageFieldByTick>(actor);
        for (int i = 0; i < list.Count; ++i)
            list[i]._timer = 0f;
    }

    public override void OnUpdate(float deltaTime)
    {
        _timer += deltaTime;
        float interval = GetFloatParam(1, 1f);
        if (interval <= 0f || _timer < interval)
            return;

        _timer -= interval;
        if (actor != null && actor.dead == false)
            ET_SummonDamageField.SummonField(actor, GetStringParam(0));
    }
}
