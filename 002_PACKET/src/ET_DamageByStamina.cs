using UnityEngine;

/// <summary>
/// Spending stamina also costs HP: parameter 0 HP per stamina point (default 1).
/// </summary>
public class ET_DamageByStamina : EffectTypeBase
{
    public static void OnEvent(Actor actor, int staminaChange)
    {
        if (staminaChange >= 0)
            return;

        var list = FindAll<ET_DamageByStamina>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            int damage = (int)(-staminaChange * list[i].GetFloatParam(0, 1f));
            if (damage > 0)
                actor.AddHp(-damage);
        }
    }
}
