/// <summary>
/// Run speed times (1 + parameter 0).
/// </summary>
public class ET_AddRunSpeed : EffectTypeBase
{
    public static float GetModifyValue(Actor actor, float baseSpeed)
    {
        // Parameters from every instance are added, not multiplied: 0.2 and -0.5 give a rate of
        // 0.7. Any rate below 0 becomes 0, so the speed never turns negative.
        float rate = 1f;
        var list = FindAll<ET_AddRunSpeed>(actor);
        for (int i = 0; i < list.Count; ++i)
            rate += list[i].GetFloatParam(0);
        return baseSpeed * UnityEngine.Mathf.Max(0f, rate);
    }
}
