/// <summary>
/// Boss part max HP times (1 + parameter 0).
/// </summary>
public class ET_ModifyPartsMaxHP : EffectTypeBase
{
    /// <summary>
    /// Every effect's parameter is added to one shared rate, so the effects stack by adding rather
    /// than multiplying.
    /// </summary>
    public static int ModifyValue(Actor actor, int maxHp)
    {
        float rate = 1f;
        var list = FindAll<ET_ModifyPartsMaxHP>(actor);
        for (int i = 0; i < list.Count; ++i)
            rate += list[i].GetFloatParam(0);
        // Two effects of 0.2 and -0.5 give a rate of 0.7, so 1000 becomes 700, and the result
        // never drops below 1.
        return UnityEngine.Mathf.Max(1, UnityEngine.Mathf.RoundToInt(maxHp * rate));
    }
}
