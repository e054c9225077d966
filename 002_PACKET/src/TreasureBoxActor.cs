/*
 * Actor whose stats all come from a monster stat row looked up by id and level. Create registers
 * it with a team under the TREASUREBOX type with no controller type. CreateActorController loads
 * the "Units/Enemy/" prefab from an asset bundle or resources, instantiates it and attaches an
 * ActorController. Stat getters read the row's arrays directly, with no status effects and no use
 * of the attacker or defender.
 */
using UnityEngine;

public class TreasureBoxActor : Actor
{
    /// <summary>
    /// Backing field for monsterId. Create does not set it, and the id getters read monsterStat
    /// instead.
    /// </summary>
    private string _monsterId;

    // ************************************************************************************** //
    // Stat
    // ************************************************************************************** //
    public MonsterStat monsterStat { get; protected set; }

    public string monsterId{ get { return _monsterId; } set{ _monsterId = value; } }
    // ************************************************************************************** //
    // Create. Destroy
    // ************************************************************************************** //

    public static TreasureBoxActor Create(int teamId, string monsterId, int inLevel)
    {
        // A missing row logs an error and returns null before any actor exists.
        var monsterStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(monsterId, inLevel);
        if (null == monsterStat)
        {
            GLog.Debug.LogError("NOT FIND MONSTER STAT [" + monsterId + "]");
            return null;
        }

        TreasureBoxActor actor = new TreasureBoxActor();
        // Set before InitActor because every property and stat override here reads monsterStat.
        actor.monsterStat = monsterStat;

        actor.InitActor(ActorType.TREASUREBOX);

        actor.controllerType = CharacterControllerType.NONE;
        actor.dontDestroyOnLoad = false;


        GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, actor);

        return actor;
    }

    protected override bool CreateActorController()
    {

        // The shared builder is cleared before formatting the prefab path.
        cachedString.Remove(0, cachedString.Length);
        cachedString.AppendFormat("Units/Enemy/{0}", monsterStat.monsterPrefab);
        GameObject originalPrefab = null;
        if (GameManager.instance.useBundleMonster == true)
            originalPrefab = ABDownloader.Instance.GetLoadedAsset<GameObject>(cachedString.ToString(), false);
        else
            originalPrefab = jRes.LoadData<GameObject>(cachedString.ToString());
        if (null == originalPrefab)
        {
            GLog.Debug.LogError(cachedString.ToString() + " is not found!");
            return false;
        }

        // The layer is applied to the source prefab, so the instance copies it.
        GameUtility.ApplyLayer(originalPrefab, "Unit");

        var instancePrefab = GameObject.Instantiate(originalPrefab) as GameObject;
        if (null == instancePrefab)
        {
            return false;
        }

        Transform tr = instancePrefab.transform;
        // The instance takes the prefab's name, dropping the "(Clone)" suffix Unity adds.
        tr.name = originalPrefab.name;
        tr.localScale = originalPrefab.transform.localScale;

        // An existing ActorController is reused, otherwise one is added. It is then linked,
        // restarted, given the row's depth and prefab name, and loaded.
        actorController = tr.GetComponent<ActorController>();
        if (actorController == null)
            actorController = tr.gameObject.AddComponent<ActorController>();
        actorController.actor = this;
        actorController.Restart();
        actorController.actionDepth = GetCustomDepth();
        actorController.prefabName = originalPrefab.name;
        actorController.LoadData();

        return true;
    }

    public override void InitStat()
    {
        // Starts at full HP.
        _hp = GetMaxHp();
    }
    // ************************************************************************************** //
    // Property
    // ************************************************************************************** //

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
        return this.monsterStat.monsterNameStringId;
    }

    public override float GetEffectScale()
    {
        return this.monsterStat.effectScale;
    }

    public int GetCustomDepth()
    {
        return this.monsterStat.customDepth;
    }

    public string GetCustomAi()
    {
        return this.monsterStat.customAi;
    }

    // ************************************************************************************** //
    // Stat
    // ************************************************************************************** //
    public override int GetIntStat(IntStatType statType, bool noBuff = false, Actor attackerActor = null, Actor defenderActor = null)
    {
        int index = (int)statType;

        if (index < 7)
        {
            // The first seven int stats are scaled and truncated, for example 200 × (0.25 + 1)
            // gives 250.
            return (int)(monsterStat._intStatType[index] * (monsterStat._floatStatType[index] + 1.0f));
        }

        // Other int stats, and every float stat, are the raw row values; noBuff has no effect.
        return monsterStat._intStatType[index];
    }

    public override float GetFloatStat(FloatStatType statType, Actor attackerActor = null, Actor defenderActor = null)
    {
        return (monsterStat._floatStatType[(int)statType]);
    }
}
