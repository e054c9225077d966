/// <summary>
/// Darkens the player's screen. Parameter: darkness 0..1 (default 0.8).
/// </summary>
public class ET_SetScreenBrightness : EffectTypeBase
{
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_SetScreenBrightness>(actor) != null;
    }

    /// <summary>
    /// The darkest active darkness, 0 when none.
    /// </summary>
    public static float ScreenBlind(Actor actor)
    {
        float alpha = 0f;
        var list = FindAll<ET_SetScreenBrightness>(actor);
        for (int i = 0; i < list.Count; ++i)
            alpha = UnityEngine.Mathf.Max(alpha, UnityEngine.Mathf.Clamp01(list[i].GetFloatParam(0, 0.8f)));
        return alpha;
    }
}
