/*
 * Player actor used in PvP, built from a character key or from a neighbor's JSON data. Max HP,
 * stamina and move speed are scaled by per-class PvP rates. The first seven int stats add a PvP
 * float bonus to their normal float rate, and critical resist adds its PvP counterpart. An actor
 * counts as dead once its controller's GameObject is inactive.
 */
using UnityEngine;

public class PvpPlayerActor : PlayerActor
{
    /// <summary>
    /// The PvP float bonus for int stat index i is stored at FloatStatType index 64 + i.
    /// </summary>
    private const int PvpFloatStatOffset = 64;

    public override bool IsPvpPlayer()
    {
        return true;
    }

    #region Create
	// ************************************************************************************** //
	// Create
	// ************************************************************************************** //

	public static PvpPlayerActor Create(int teamId, CharacterKeyType id, CharacterControllerType controllerType, string path, string aiId)
	{
        // Returns null, after logging, when the class is NONE or no stat exists for the key. The
        // stat and prefab path are set before InitActor, and team registration happens last.
        CharacterClassType characterClass = GameManager.instance.playerData.GetCharacterClass(id);
        if (CharacterClassType.NONE == characterClass)
        {
            GLog.Debug.LogError("Main Character Class is NONE");
            return null;
        }

        PvpPlayerActor actor = new PvpPlayerActor();

        if (actor.SetCharacterStat(id) == false)
        {
            GLog.Debug.LogError("PLAYER STAT NOT FIND!!  ID [" + id + "]");
            return null;
        }

        actor.prefabPath = path;

        actor.InitActor(ActorType.ARMY);

        actor.controllerType = controllerType;
        actor.triggerType = TriggerType.CHARACTER;
        actor.dontDestroyOnLoad = true;

        // AI
        if (actor.actorAi == null)
        {
            actor.actorAi = new ActorAi();
        }

        // A non-empty AI id configures the AI; otherwise the AI is created but kept inactive.
        if (!string.IsNullOrEmpty(aiId))
        {
            actor.actorAi.SetAI(actor, aiId);
        }
        else
        {
            actor.actorAi.DeactiveAI();
        }

        // set team
        GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, actor);

        // In mission clear quest mode, the controller gets a ghost image with black color and zero
        // values.
        if (GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST)
        {
            if (actor.actorController != null)
            {
                actor.actorController.CreateGhostImage(string.Empty, 0, 0, Color.black, 0f, 0f);
            }
        }

        return actor;
    }

    public static PvpPlayerActor ConvertJsonNeighbor2PlayerActor(JsonNeighbor neighbor, bool useForVillage = true)
    {
        // The village prefab is used unless useForVillage is false. The actor is a COMRADE with AI
        // always off and is not added to any team.
        CharacterClassType classType = VillageModeController.GetNeighborClassType(neighbor);
        string prefabPath = CharacterData.GetVillageCharacterPrefabName(classType);
        if (!useForVillage)
            prefabPath = CharacterData.GetCharacterPrefabName(classType);

        CharacterControllerType controllerType = CharacterControllerType.COMRADE;

        PvpPlayerActor actor = new PvpPlayerActor();
        actor.characterData = new CharacterData();
        // Stats come from the neighbor's JSON character and player data rather than from
        // SetCharacterStat. The displayed name is replaced by the account name.
        actor.characterData.LoadCharacterData(neighbor.CharacterData, neighbor.PlayerData);
        actor.characterData.name = neighbor.PlayerData.accountName;

        actor.prefabPath = prefabPath;

        actor.InitActor(ActorType.ARMY);

        actor.controllerType = controllerType;
        actor.dontDestroyOnLoad = true;

        if (actor.actorAi == null)
        {
            actor.actorAi = new ActorAi();
        }
        actor.actorAi.DeactiveAI();

        return actor;
    }
    #endregion




    #region Stat
	// ************************************************************************************** //
	// Stat
	// ************************************************************************************** //
    public override int GetMaxHp()
    {
        int maxHp = base.GetMaxHp();
        // The result is truncated, for example a base of 1000 with rate 1.2 gives 1200.
        maxHp = (int)(maxHp * GameManager.instance.pvpProperty.GetHpRate(characterData.classType));
        return maxHp;
    }

    public override int GetMaxStamina()
    {
        int maxStamina = base.GetMaxStamina();
        maxStamina = (int)(maxStamina * GameManager.instance.pvpProperty.GetStaminaRate(characterData.classType));
        return maxStamina;
    }

    public override int GetIntStat(IntStatType statType, bool noBuff = false, Actor attackerActor = null, Actor defenderActor = null)
    {
        int index = (int)statType;

        // Only the first seven int stats take a float rate. Without buffs the value is rounded,
        // for example 100 × (0.1 + 0.05 + 1) gives 115. With buffs the status effect receives the
        // base value and the combined rate.
        if (index < 7)
        {
            if (noBuff)
            {
                return Mathf.RoundToInt(characterData.GetCachedIntStat(statType) * (characterData.GetCachedFloatStat((FloatStatType)index) + characterData.GetCachedFloatStat((FloatStatType)(PvpFloatStatOffset + index)) + 1.0f));
            }
            return _statusEffect.GetModifiedStat(statType, characterData.GetCachedIntStat(statType), (characterData.GetCachedFloatStat((FloatStatType)index) + characterData.GetCachedFloatStat((FloatStatType)(PvpFloatStatOffset + index))), attackerActor, defenderActor);
        }

        // Remaining int stats get no rate; noBuff returns the cached value unchanged.
        return noBuff ? characterData.GetCachedIntStat(statType) : _statusEffect.GetModifiedStat(statType, characterData.GetCachedIntStat(statType), 0f, attackerActor, defenderActor);
    }

    public override float GetFloatStat(FloatStatType statType, Actor attackerActor = null, Actor defenderActor = null)
    {
        float value = characterData.GetCachedFloatStat(statType);

        switch (statType)
        {
            case FloatStatType.CriticalResist:
                // Critical resist is the only float stat with a PvP bonus added before status
                // effects apply.
                value += characterData.GetCachedFloatStat(FloatStatType.PVP_CriticalResist);
                break;
        }

        return _statusEffect.GetModifiedStat(statType, value, attackerActor, defenderActor);
    }

    public override float GetMoveSpeed()
    {
        // Ghost actors move at a fixed 5, ignoring stats and PvP rates.
        if (actorType == ActorType.GHOST)
            return (5.0f);

        float speed = base.GetMoveSpeed();
        speed *= GameManager.instance.pvpProperty.GetMoveSpeedRate(characterData.classType);

        return speed;
    }
    #endregion
    #region Process
    // ************************************************************************************** //
    // Process
    // ************************************************************************************** //

    protected override bool CheckDeadPVP()
    {
        // Without a controller this never reports death.
        if (actorController != null && !actorController.gameObject.activeInHierarchy)
        {
            return true;
        }

        return false;
    }

    #endregion
}
