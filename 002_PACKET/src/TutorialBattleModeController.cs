using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mode of the old battle tutorial: the party fights a boss; the player may switch between party
/// members, and the fight resumes once the boss's entrance has played.
/// </summary>
public class TutorialBattleModeController : BaseModeController
{
    /// <summary>
    /// Hands control to the party member at index; false when that is not possible.
    /// </summary>
    public bool ChangePlayerCharacter(int index)
    {
        List<Actor> list = _teamManager.GetTeamActorList((int)TeamID.ALLY);
        if (list == null || index < 0 || index >= list.Count)
            return false;

        PlayerActor next = list[index] as PlayerActor;
        PlayerActor current = _teamManager.GetPlayerControllerActor();
        if (next == null || next.dead || next == current)
            return false;

        if (current != null)
        {
            current.controllerType = CharacterControllerType.COMRADE;
            current.actorAi.ActiveAI();
        }

        next.controllerType = CharacterControllerType.PLAYER;
        next.actorAi.DeactiveAI(false);
        _teamManager.SetPlayerControllerActor(next);
        return true;
    }

    /// <summary>
    /// The boss has made its entrance: every AI except the player's starts.
    /// </summary>
    public void OnEndBossAppearDirecting()
    {
        _teamManager.StartAllAiExcept(_teamManager.GetPlayerControllerActor());
    }
}
