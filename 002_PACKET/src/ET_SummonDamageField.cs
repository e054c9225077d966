/*
 * Leaves an area actor where an actor died, one for each effect of this type, using each effect's
 * first string parameter as the monster id. CheckDie loops over the effects, and SummonField
 * creates each field at the dead actor's position and facing, then registers it with the actor's
 * team.
 */
using UnityEngine;

/// <summary>
/// When the actor dies, an area actor (parameter 0, a monster id) is left where it fell.
/// </summary>
public class ET_SummonDamageField : EffectTypeBase
{
    public static void CheckDie(Actor actor)
    {
        var list = FindAll<ET_SummonDamageField>(actor);
        for (int i = 0; i < list.Count; ++i)
            SummonField(actor, list[i].GetStringParam(0));
    }

    public static void SummonField(Actor actor, string monsterId)
    {
        // An empty id, or an actor without a controller, spawns nothing.
        if (actor == null || string.IsNullOrEmpty(monsterId) || actor.actorController == null)
            return;

        // The field takes the dead actor's level, raised to at least 1.
        AreaActor field = AreaActor.Create(actor.teamId, monsterId, Mathf.Max(1, actor.GetLevel()), string.Empty);
        if (field == null || field.actorController == null)
            return;

        field.actorController.transform.position = actor.actorController.transform.position;
        field.actorController.transform.rotation = actor.actorController.transform.rotation;
        // The field joins the dead actor's team, not a neutral one.
        GameManager.instance.currentGameModeController.teamManager.AddActor(actor.teamId, field);
    }
}
