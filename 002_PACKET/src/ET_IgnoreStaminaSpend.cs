/// <summary>
/// Actions cost no stamina; parameter 0 limits it to one action (an ActionKind name).
/// </summary>
public class ET_IgnoreStaminaSpend : EffectTypeBase
{
    public static bool CheckIgnore(Actor actor, ActionKind actionKind)
    {
        var list = FindAll<ET_IgnoreStaminaSpend>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            string name = list[i].GetStringParam(0);
            if (name.Length == 0 || string.Equals(name, actionKind.ToString(), System.StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
}
