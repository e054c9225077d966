/*
 * Holds the two PVP rosters as neighbor JSON entries, turns them into actors on the ally and enemy
 * teams, and later switches their AI on. Spawn walks each roster in order. For each non-null entry
 * it creates an actor and registers it with the team manager and the quest HUD. An actor that has
 * a controller is then placed, given its AI, parked in IDLE and has its guid recorded. ActiveAiAll
 * waits a delay and uses those recorded guids to find the living actors again and activate them.
 * SetPvpProperty only copies balance rates into the game manager's shared PVP property object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPInfo
{
    /// <summary>
    /// Roster inputs for Spawn, filled by callers. The list index is the slot index used for
    /// placement, so a null entry leaves a gap rather than shifting later entries.
    /// </summary>
    public List<JsonNeighbor> allyCharacterJsonList { get; private set; }
    public List<JsonNeighbor> enemyCharacterJsonList { get; private set; }

    /// <summary>
    /// Guids of spawned actors that got a controller, in spawn order; CrtActiveAiAll looks actors
    /// up by these. No member here clears them, so a second Spawn appends to the earlier entries.
    /// </summary>
    public List<CharacterKeyType> allyGuidList { get; private set; }
    public List<CharacterKeyType> enemyGuidList { get; private set; }

    /// <summary>
    /// Starts with four empty lists, so Spawn and the coroutine can run on an unfilled roster; an
    /// empty roster spawns nothing.
    /// </summary>
    public PVPInfo()
    {
        Debug.Log("[PVPInfo]");

        allyCharacterJsonList = new List<JsonNeighbor>();
        enemyCharacterJsonList = new List<JsonNeighbor>();

        allyGuidList = new List<CharacterKeyType>();
        enemyGuidList = new List<CharacterKeyType>();
    }

    /// <summary>
    /// Copies all thirty rates field by field into the existing GameManager.instance.pvpProperty
    /// instead of replacing that object, so code already holding a reference to it sees the new
    /// values.
    /// </summary>
    public void SetPvpProperty(PVPProperty pvpProperty)
    {
        GameManager.instance.pvpProperty.hpRateWarrior = pvpProperty.hpRateWarrior;
        GameManager.instance.pvpProperty.hpRateArcher = pvpProperty.hpRateArcher;
        GameManager.instance.pvpProperty.hpRateCleric = pvpProperty.hpRateCleric;
        GameManager.instance.pvpProperty.hpRateSorceress = pvpProperty.hpRateSorceress;
        GameManager.instance.pvpProperty.hpRateAcademic = pvpProperty.hpRateAcademic;

        GameManager.instance.pvpProperty.staminaRateWarrior = pvpProperty.staminaRateWarrior;
        GameManager.instance.pvpProperty.staminaRateArcher = pvpProperty.staminaRateArcher;
        GameManager.instance.pvpProperty.staminaRateCleric = pvpProperty.staminaRateCleric;
        GameManager.instance.pvpProperty.staminaRateSorceress = pvpProperty.staminaRateSorceress;
        GameManager.instance.pvpProperty.staminaRateAcademic = pvpProperty.staminaRateAcademic;

        GameManager.instance.pvpProperty.attackSpeedWarrior = pvpProperty.attackSpeedWarrior;
        GameManager.instance.pvpProperty.attackSpeedArcher = pvpProperty.attackSpeedArcher;
        GameManager.instance.pvpProperty.attackSpeedCleric = pvpProperty.attackSpeedCleric;
        GameManager.instance.pvpProperty.attackSpeedSorceress = pvpProperty.attackSpeedSorceress;
        GameManager.instance.pvpProperty.attackSpeedAcademic = pvpProperty.attackSpeedAcademic;

        GameManager.instance.pvpProperty.moveSpeedWarrior = pvpProperty.moveSpeedWarrior;
        GameManager.instance.pvpProperty.moveSpeedArcher = pvpProperty.moveSpeedArcher;
        GameManager.instance.pvpProperty.moveSpeedCleric = pvpProperty.moveSpeedCleric;
        GameManager.instance.pvpProperty.moveSpeedSorceress = pvpProperty.moveSpeedSorceress;
        GameManager.instance.pvpProperty.moveSpeedAcademic = pvpProperty.moveSpeedAcademic;

        GameManager.instance.pvpProperty.physicalDamageWarrior = pvpProperty.physicalDamageWarrior;
        GameManager.instance.pvpProperty.physicalDamageArcher = pvpProperty.physicalDamageArcher;
        GameManager.instance.pvpProperty.physicalDamageCleric = pvpProperty.physicalDamageCleric;
        GameManager.instance.pvpProperty.physicalDamageSorceress = pvpProperty.physicalDamageSorceress;
        GameManager.instance.pvpProperty.physicalDamageAcademic = pvpProperty.physicalDamageAcademic;

        GameManager.instance.pvpProperty.magicalDamageWarrior = pvpProperty.magicalDamageWarrior;
        GameManager.instance.pvpProperty.magicalDamageArcher = pvpProperty.magicalDamageArcher;
        GameManager.instance.pvpProperty.magicalDamageCleric = pvpProperty.magicalDamageCleric;
        GameManager.instance.pvpProperty.magicalDamageSorceress = pvpProperty.magicalDamageSorceress;
        GameManager.instance.pvpProperty.magicalDamageAcademic = pvpProperty.magicalDamageAcademic;
    }

    public void Spawn()
    {
        // Without the HUD nothing is spawned and the guid lists stay as they were, because every
        // spawned actor is also registered with the HUD.
        if (MissionClearQuestHud.instance == null)
            return;

        for (int i = 0; i < allyCharacterJsonList.Count; i++)
        {
            if (allyCharacterJsonList[i] != null)
            {
                PvpPlayerActor actor = StaticFunction.CreatePvpActorByNeighborData(allyCharacterJsonList[i], false);
                // The actor joins the team and the HUD before the controller check. An actor
                // without a controller therefore still counts for the team and the HP display, but
                // is never positioned, given AI or recorded for activation.
                GameManager.instance.currentGameModeController.teamManager.AddActor((int)TeamID.ALLY, actor);

                MissionClearQuestHud.instance.AddArmyHp(actor);

                if (actor.actorController != null)
                {
                    // Allies line up at x = -10 along z, one unit apart, starting at z = 5. For
                    // example, the entry at index 2 goes to (-10, 0, 7). Enemies use the same rule
                    // at x = 10.
                    Vector3 pos = new Vector3(-10, 0, i + 5);
                    actor.transform.localPosition = pos;

                    string pvpAI = actor.characterData.GetPromotionData().pvpAI;

                    // The promotion's PVP AI id is used when it is not the empty string; otherwise
                    // the character's aiId is used. The AI is deactivated right after being set,
                    // so the actor stays in IDLE until ActiveAiAll.
                    actor.actorAi.SetAI(actor, pvpAI != string.Empty ? pvpAI : actor.characterData.aiId);
                    actor.actorAi.DeactiveAI(true);

                    actor.actorController.SetAnimation(ActionKind.IDLE);

                    allyGuidList.Add(actor.characterData.guid);
                }
            }
        }

        // Same steps as the ally loop, but actors go to the ENEMY team and the x = 10 line, and
        // their guids go to enemyGuidList.
        for (int i = 0; i < enemyCharacterJsonList.Count; i++)
        {
            if (enemyCharacterJsonList[i] != null)
            {
                PvpPlayerActor actor = StaticFunction.CreatePvpActorByNeighborData(enemyCharacterJsonList[i], false);
                GameManager.instance.currentGameModeController.teamManager.AddActor((int)TeamID.ENEMY, actor);

                MissionClearQuestHud.instance.AddArmyHp(actor);

                if (actor.actorController != null)
                {
                    Vector3 pos = new Vector3(10, 0, i + 5);
                    actor.transform.localPosition = pos;

                    string pvpAI = actor.characterData.GetPromotionData().pvpAI;

                    actor.actorAi.SetAI(actor, pvpAI != string.Empty ? pvpAI : actor.characterData.aiId);
                    actor.actorAi.DeactiveAI(true);

                    actor.actorController.SetAnimation(ActionKind.IDLE);

                    enemyGuidList.Add(actor.characterData.guid);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the parameterless Spawn, but each actor takes the position and rotation of the
    /// transform at its own roster index. Both arrays must be at least as long as their rosters,
    /// because null entries still advance the index.
    /// </summary>
    public void Spawn(Transform[] spawnTrans, Transform[] spawnEnemy)
    {
        if (MissionClearQuestHud.instance == null)
            return;


        for (int i = 0; i < allyCharacterJsonList.Count; i++)
        {
            if (allyCharacterJsonList[i] != null)
            {
                PvpPlayerActor actor = StaticFunction.CreatePvpActorByNeighborData(allyCharacterJsonList[i], false);
                GameManager.instance.currentGameModeController.teamManager.AddActor((int)TeamID.ALLY, actor);

                MissionClearQuestHud.instance.AddArmyHp(actor);

                if (actor.actorController != null)
                {
                    // The transform's world position and rotation are written into the actor's
                    // local position and rotation.
                    actor.transform.localPosition = spawnTrans[i].position;
                    actor.transform.localRotation = spawnTrans[i].rotation;

                    string pvpAI = actor.characterData.GetPromotionData().pvpAI;

                    actor.actorAi.SetAI(actor, pvpAI != string.Empty ? pvpAI : actor.characterData.aiId);
                    actor.actorAi.DeactiveAI(true);

                    actor.actorController.SetAnimation(ActionKind.IDLE);

                    allyGuidList.Add(actor.characterData.guid);
                }
            }
        }

        for (int i = 0; i < enemyCharacterJsonList.Count; i++)
        {
            if (enemyCharacterJsonList[i] != null)
            {
                PlayerActor actor = StaticFunction.CreatePvpActorByNeighborData(enemyCharacterJsonList[i], false);
                GameManager.instance.currentGameModeController.teamManager.AddActor((int)TeamID.ENEMY, actor);
                MissionClearQuestHud.instance.AddArmyHp(actor);

                if (actor.actorController != null)
                {
                    actor.transform.localPosition = spawnEnemy[i].position;
                    actor.transform.localRotation = spawnEnemy[i].rotation;

                    string pvpAI = actor.characterData.GetPromotionData().pvpAI;

                    actor.actorAi.SetAI(actor, pvpAI != string.Empty ? pvpAI : actor.characterData.aiId);
                    actor.actorAi.DeactiveAI(true);

                    actor.actorController.SetAnimation(ActionKind.IDLE);

                    enemyGuidList.Add(actor.characterData.guid);
                }
            }
        }
    }

    /// <summary>
    /// The coroutine runs on the current game mode controller, so it stops if that controller is
    /// destroyed or its GameObject is deactivated before it finishes.
    /// </summary>
    public void ActiveAiAll(float delay)
    {
        GameManager.instance.currentGameModeController.StartCoroutine(CrtActiveAiAll(delay));
    }

    private IEnumerator CrtActiveAiAll(float delay)
    {
        // WaitForSeconds counts scaled time, so a time scale of 0 holds activation back.
        yield return new WaitForSeconds(delay);

        var teamManager = GameManager.instance.currentGameModeController.teamManager;

        for (int i = 0; i < allyGuidList.Count; i++)
        {
            // Matched by guid among living PlayerActors on the ally team. An actor that died
            // during the delay or left the team gives null and is skipped.
            PlayerActor army = teamManager.GetTeam((int)TeamID.ALLY).actorList.Find(x => x is PlayerActor && !x.dead && (x as PlayerActor).characterData.guid == allyGuidList[i]) as PlayerActor;
            if (army != null)
            {
                // A player-controlled ally is activated only while the HUD's auto mode is on and
                // its AI is not paused; other allies are always activated.
                if (army.controllerType == CharacterControllerType.PLAYER)
                {
                    if (MissionClearQuestHud.instance.IsAutoActive() && !army.actorAi.IsPaused())
                        army.actorAi.ActiveAI();
                }
                else
                    army.actorAi.ActiveAI();
            }
        }

        for (int i = 0; i < enemyGuidList.Count; i++)
        {
            PlayerActor army = teamManager.GetTeam((int)TeamID.ENEMY).actorList.Find(x => x is PlayerActor && !x.dead && (x as PlayerActor).characterData.guid == enemyGuidList[i]) as PlayerActor;
            if (army != null)
            {
                // Every recorded enemy that is still alive is activated, with no auto-mode or
                // pause check.
                army.actorAi.ActiveAI();
            }
        }
    }
}
