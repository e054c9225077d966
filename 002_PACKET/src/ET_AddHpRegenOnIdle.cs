/// <summary>
/// Extra HP per second (parameter 0) while the actor stands idle.
/// </summary>
public class ET_AddHpRegenOnIdle : EffectTypeBase
{
    public static float CheckRegen(Actor actor, int regen)
    {
        if (actor == null || actor.actorController == null || actor.actorController.actionType != ActionType.IDLE)
            return regen;

        float result = regen;
        var list = FindAll<ET_AddHpRegenOnIdle>(actor);
        for (int i = 0; i < list.Count; ++i)
            result += list[i].GetFloatParam(0);
        return result;
    }
}
