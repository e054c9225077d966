/*
 * Builds an area-type actor from a monster stat row and answers its stat queries. Create and
 * CreateSimulationAreaActor look up the stat by monster id and level and store the custom AI name
 * on it. They then initialise the actor, set up its AI and register it with the current game
 * mode's team manager. The two differ only in controller type and in whether the AI is started.
 * Int, float and skill-option lookups go to the summoner actor unless UseSelfStat is set or there
 * is no summoner. GetMaxHp is fixed at 1, so the actor cannot be killed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AreaActor : Actor
{
    private string _monsterId;
    /// <summary>
    /// When false and a summoner is present, GetIntStat, GetFloatStat and GetSkillOptionData return
    /// the summoner's values instead of this actor's own stat row.
    /// </summary>
    private bool _useSelfStat = false;

    #region [ Create ]
    /// <summary>
    /// Both factories assign this before calling InitActor, so anything InitActor triggers can
    /// already read it; every stat getter below dereferences it.
    /// </summary>
    public MonsterStat monsterStat { get; protected set; }

    public string monsterId
    {
        get
        {
            return _monsterId;
        }

        set
        {
            _monsterId = value;
        }
    }

    /// <summary>
    /// Returns null and registers nothing when the table has no stat for this id and level;
    /// otherwise the actor is added to the given team before it is returned.
    /// </summary>
    public static AreaActor Create(int teamId, string monsterId, int inLevel, string customAi)
    {
        MonsterStat stat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, inLevel);
        if (stat == null)
        {
            GLog.Debug.LogError("NOT FIND MONSTER STAT [" + monsterId + "]");
            return null;
        }

        // The AI name is written onto the stat object so GetCustomAi can read it back a few lines
        // below.
        stat.customAi = customAi;

        var monster = new AreaActor();
        monster.monsterStat = stat;
        monster.InitActor(ActorType.AREA);
        monster.controllerType = CharacterControllerType.NONE;
        monster.dontDestroyOnLoad = false;

        // An AI instance is created only if initialisation did not already provide one.
        if (monster.actorAi == null)
	    {
            monster.actorAi = new ActorAi();
	    }

        // A null or empty AI name leaves the actor with its AI deactivated instead of started.
        var monsterAiName = monster.GetCustomAi();
        if (!string.IsNullOrEmpty(monsterAiName))
        {
            monster.actorAi.SetAI(monster, monsterAiName);
            monster.actorAi.ActiveAI();
        }
        else
        {
            monster.actorAi.DeactiveAI(true);
        }

        GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, monster);
        return monster;
    }


    /// <summary>
    /// Same setup as Create but with a SIMULATE controller, and the AI ends up deactivated even
    /// when a named AI was assigned.
    /// </summary>
    public static AreaActor CreateSimulationAreaActor(int teamId, string monsterId, int inLevel, string customAi)
    {
        MonsterStat stat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, inLevel);
        if (stat == null)
        {
            GLog.Debug.LogError("NOT FIND MONSTER STAT [" + monsterId + "]");
            return null;
        }

        stat.customAi = customAi;

        var monster = new AreaActor();
        monster.monsterStat = stat;
        monster.InitActor(ActorType.AREA);
        monster.controllerType = CharacterControllerType.SIMULATE;
        monster.dontDestroyOnLoad = false;

        if (monster.actorAi == null)
        {
            monster.actorAi = new ActorAi();
        }

        var monsterAiName = monster.GetCustomAi();
        if (!string.IsNullOrEmpty(monsterAiName))
        {
            monster.actorAi.SetAI(monster, monsterAiName);
        }

        // Runs whether or not an AI name was set, unlike Create, which only deactivates when the
        // name is empty.
        monster.actorAi.DeactiveAI(true);

        GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, monster);
        return monster;
    }

    /// <summary>
    /// Loads "Units/Enemy/&lt;monsterPrefab&gt;" from the asset bundle or from resources, depending
    /// on the game manager flag. Returns false if either the prefab or its instance is missing; on
    /// success the controller is bound to this actor and loaded.
    /// </summary>
    protected override bool CreateActorController()
    {
        // cachedString is a reused builder, so it is cleared first to keep earlier text out of the
        // path.
        cachedString.Remove(0, cachedString.Length);
        cachedString.AppendFormat("Units/Enemy/{0}", monsterStat.monsterPrefab);

        GameObject prefabObject = null;
	    if(GameManager.instance.useBundleMonster)
        {
            prefabObject = ABDownloader.Instance.GetLoadedAsset<GameObject>(cachedString.ToString(), false);
        } else {
            prefabObject = jRes.LoadData<GameObject>(cachedString.ToString());
        }
        
        if (prefabObject == null)
        {
            GLog.Debug.LogError(cachedString.ToString() + " is not found!");
            return false;
        }

        // The layer is applied to the prefab before instantiation, so the new copy inherits it.
        GameUtility.ApplyLayer(prefabObject, "Unit");
        
        GameObject insGO = (GameObject)UnityEngine.Object.Instantiate(prefabObject);
        if (insGO == null)
        {
            return false;
        }

        Transform tr = insGO.transform;
        tr.name = prefabObject.name;
        tr.localScale = prefabObject.transform.localScale;

        actorController = tr.GetComponent<ActorController>();

        // Prefabs without an ActorController get one added, so the following setup always has a
        // controller to work on.
        if (actorController == null)
        {
            actorController = tr.gameObject.AddComponent<ActorController>();
        }

        actorController.actor = this;
        actorController.Restart();

        // Draw depth comes from the stat's customDepth column.
        actorController.actionDepth = GetCustomDepth();
        actorController.prefabName = prefabObject.name;

        actorController.LoadData();
        return true;
    }

    #endregion [ Create ]
    #region [ Stat ]
    public override void InitStat()
    {
        // GetMaxHp below always returns 1, so HP starts at 1.
        _hp = GetMaxHp();

        isAggressive = monsterStat.isAggressive;
    }

    public override int GetLevel()
    {
        return monsterStat.monsterLevel;
    }

    public override string GetMonsterId()
    {
        return monsterStat.monsterId;
    }

    public override string GetMonsterName()
    {
        return TableManager.instance.GetTable<String2Table>().GetStringData(monsterStat.monsterNameStringId);
    }

    public override string GetMonsterNameID()
    {
        return monsterStat.monsterNameStringId;
    }

    public override float GetEffectScale()
    {
        return monsterStat.effectScale;
    }

    public int GetCustomDepth()
    {
        return monsterStat.customDepth;
    }

    public string GetCustomAi()
    {
        return monsterStat.customAi;
    }

    #endregion [ Stat ]
    #region [ Stat from SummonMonster ]

    public bool UseSelfStat
    {
        get
        {
            return _useSelfStat;
        }

        set
        {
            _useSelfStat = value;
        }
    }

    /// <summary>
    /// The first seven stat indices are scaled by the float stat at the same index; for example, an
    /// int value of 100 with a float value of 0.5 gives (int)(100 * 1.5) = 150. Indices 7 and above
    /// are returned unscaled.
    /// </summary>
    public override int GetIntStat(IntStatType statType, bool noBuff = false, Actor attackerActor = null, Actor defenderActor = null)
    {
        if (_useSelfStat == false && _summonerActor != null)
        {
            return _summonerActor.GetIntStat(statType, noBuff, attackerActor, defenderActor);
        }

        int nIndex = (int)statType;
        if(nIndex < 7)
        {
            return (int)(monsterStat._intStatType[nIndex] * (1f + monsterStat._floatStatType[nIndex]));
        }
        else
        {
            return monsterStat._intStatType[nIndex];
        }
    }

    public override float GetFloatStat(FloatStatType statType, Actor attackerActor = null, Actor defenderActor = null)
    {
        // This check comes before delegation, so a summoner's critical apply rate never reaches
        // this actor.
        if(statType == FloatStatType.CriticalApplyRate)
        {
            return 0f;
        }

        if (_useSelfStat == false && _summonerActor != null)
        {
            return _summonerActor.GetFloatStat(statType, attackerActor, defenderActor);
        }

        return monsterStat._floatStatType[(int)statType];
    }

    public override int GetMaxHp()
    {
        //AreaActor에는 HP라는 개념이 없다.
        //따라서 아무리 큰 데미지를 입었어도
        //이 함수에서 1을 반환하여
        //Actor::ModifyDamageAmount 에서
        //damage 값이 maxHp - 1 을 해서
        //kill이 안되도록 해준다.
        return 1;
    }

    /// <summary>
    /// Returns 0 whenever the lookup is not delegated to a summoner.
    /// </summary>
    public override float GetSkillOptionData(int baseSkillId, SkillOptionType skillOptionType, bool removeTemporarySkillOption = false)
    {
        if (_useSelfStat == false && _summonerActor != null)
        {
            return _summonerActor.GetSkillOptionData(baseSkillId, skillOptionType, removeTemporarySkillOption);
        }

        return 0f;
    }

    #endregion [ Stat from SummonMonster ]
}
