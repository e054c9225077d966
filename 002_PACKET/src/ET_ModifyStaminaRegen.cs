/// <summary>
/// Stamina regeneration times (1 + parameter 0).
/// </summary>
public class ET_ModifyStaminaRegen : EffectTypeBase
{
    public static float CheckRegen(Actor actor, int regen)
    {
        float rate = 1f;
        var list = FindAll<ET_ModifyStaminaRegen>(actor);
        for (int i = 0; i < list.Count; ++i)
            rate += list[i].GetFloatParam(0);
        // Parameters 0.5 and -2 sum to a rate of -0.5, which is clamped to 0, so regeneration
        // stops instead of going negative.
        return regen * UnityEngine.Mathf.Max(0f, rate);
    }
}
