using UnityEngine;

/// <summary>
/// Colours the fatal skill intro and lasts only while the fatal skill plays. Parameters: red,
/// green, blue 0..1 (default white).
/// </summary>
public class ET_SpecialSkillEffect : EffectTypeBase
{
    public static Color GetSpecialSkillColor(Actor actor)
    {
        ET_SpecialSkillEffect effect = Find<ET_SpecialSkillEffect>(actor);
        if (effect == null)
            return Color.white;
        return new Color(effect.GetFloatParam(0, 1f), effect.GetFloatParam(1, 1f), effect.GetFloatParam(2, 1f), 1f);
    }

    /// <summary>
    /// Ends the effect once the actor's fatal skill is over.
    /// </summary>
    public static void CheckDestroy(Actor actor)
    {
        if (actor == null || actor.IsPlayingSpecialAction())
            return;
        actor.RemoveStatusEffectByEffectType<ET_SpecialSkillEffect>();
    }
}
