using UnityEngine;

/// <summary>
/// Damage over time: every parameter 1 seconds (default 1) the actor loses parameter 0 of its
/// max HP (a rate, default 0.02), never below 1 HP from this alone.
/// </summary>
public class ET_DamageByTickAction : EffectTypeBase
{
    private float _timer;

    public override void OnUpdate(float deltaTime)
    {
        _timer += deltaTime;
        float interval = GetFloatParam(1, 1f);
        if (interval <= 0f || _timer < interval)
            return;

        _timer -= interval;
        if (actor == null || actor.dead)
            return;

        int damage = Mathf.Max(1, (int)(actor.GetMaxHp() * GetFloatParam(0, 0.02f)));
        damage = Mathf.Min(damage, actor.GetHp() - 1);
        if (damage > 0)
            actor.AddHp(-damage);
    }
}
