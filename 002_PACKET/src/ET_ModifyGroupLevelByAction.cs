/// <summary>
/// Ends when the actor starts the action in parameter 0 (an ActionKind name), applying the status
/// effect in parameter 1 if one is given (the next level of the group).
/// </summary>
public class ET_ModifyGroupLevelByAction : EffectTypeBase
{
    public static void CheckAction(Actor actor, ActionKind actionKind)
    {
        var list = FindAll<ET_ModifyGroupLevelByAction>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            if (string.Equals(list[i].GetStringParam(0), actionKind.ToString(), System.StringComparison.OrdinalIgnoreCase) == false)
                continue;

            string next = list[i].GetStringParam(1);
            list[i].owner.RemoveStatusEffect(list[i].statusEffectId);
            if (next.Length > 0)
                actor.ApplyStatusEffect(next, actor);
        }
    }
}
