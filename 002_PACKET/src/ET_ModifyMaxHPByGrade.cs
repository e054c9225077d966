/// <summary>
/// Max HP times (1 + parameter 0) for monsters of the grade in parameter 1 (any grade when empty).
/// </summary>
public class ET_ModifyMaxHPByGrade : EffectTypeBase
{
    /// <summary>
    /// The actor's max HP with these effects applied.
    /// </summary>
    public static int ModifyValue(Actor actor)
    {
        int maxHp = actor.GetIntStat(IntStatType.MAX_HP, false, null, null);
        float rate = 1f;
        var list = FindAll<ET_ModifyMaxHPByGrade>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            string grade = list[i].GetStringParam(1);
            if (grade.Length == 0 || string.Equals(grade, actor.GetMonsterGrade().ToString(), System.StringComparison.OrdinalIgnoreCase))
                rate += list[i].GetFloatParam(0);
        }
        return UnityEngine.Mathf.Max(1, UnityEngine.Mathf.RoundToInt(maxHp * rate));
    }
}
