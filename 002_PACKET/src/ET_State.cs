/// <summary>
/// A named state (parameter 0) that key actions can require; with no name it only marks the
/// status effect as present.
/// </summary>
public class ET_State : EffectTypeBase
{
    public static bool CheckState(Actor actor, string stateName)
    {
        var list = FindAll<ET_State>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].GetStringParam(0) == stateName || list[i].statusEffectId == stateName)
                return true;
        }
        return false;
    }
}
