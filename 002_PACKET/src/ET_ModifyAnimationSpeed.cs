/// <summary>
/// Animation speed rate 1 + parameter 0 (e.g. -0.3 plays 30% slower).
/// </summary>
public class ET_ModifyAnimationSpeed : EffectTypeBase
{
    public static float GetModifyAnimationSpeed(Actor actor)
    {
        float rate = 1f;
        var list = FindAll<ET_ModifyAnimationSpeed>(actor);
        for (int i = 0; i < list.Count; ++i)
            rate += list[i].GetFloatParam(0);
        return UnityEngine.Mathf.Max(0.05f, rate);
    }
}
