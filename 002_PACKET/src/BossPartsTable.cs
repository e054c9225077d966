/*
 * Loads two resource tables into dictionaries keyed by monster id and answers lookups on them. The
 * synchronous and coroutine loaders hand each row to the same two parse callbacks. Part rows pile
 * up in a list per monster, while colour rows are kept whole. The reward query joins the part rows
 * with ActorStatTable, to match bosses by name string id, and with RandomRewardTable, to turn drop
 * indexes into rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Breakable parts of bosses (BossPartsTable: the monster id, then the BossPartsData fields in
/// declaration order, lists '|' separated) and the colours a boss shows as its parts break
/// (BossPartsColorTable: monster id, break count, vertex colours, rim colours as "#rrggbb|...").
/// </summary>
public class BossPartsTable : Table
{
    const string PARTS_TABLE_FILE_NAME = "Xmls/Tables/BossPartsTable";
    const string COLOR_TABLE_FILE_NAME = "Xmls/Tables/BossPartsColorTable";

    private Dictionary<string, List<BossPartsData>> _bossPartsList = new Dictionary<string, List<BossPartsData>>();
    private Dictionary<string, string[]> _partsColorList = new Dictionary<string, string[]>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(PARTS_TABLE_FILE_NAME) as TextAsset, ParseBossParts);
        ParseTableNew(Resources.Load(COLOR_TABLE_FILE_NAME) as TextAsset, ParsePartsColor);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(PARTS_TABLE_FILE_NAME, ParseBossParts);
        yield return LoadAsyncAndParse(COLOR_TABLE_FILE_NAME, ParsePartsColor);
    }

    private void ParseBossParts(string[] data)
    {
        // A row holding only the monster id, or nothing at all, has no part fields and is skipped
        // without a log.
        if (data.Length < 2)
            return;

        // The first column serves only as the dictionary key. The copy shifts data[1] onward to
        // index 0, so it lines up with the descriptors starting at "id".
        string[] fields = new string[data.Length - 1];
        System.Array.Copy(data, 1, fields, 0, fields.Length);

        BossPartsData parts = new BossPartsData();
        if (ParseLine(fields, parts,
                        new DataFieldDesc("id"),
                        new DataFieldDesc("partsName"),
                        new DataFieldDesc("isBreakable"),
                        new DataFieldDesc("breakAniKind"),
                        new DataFieldDesc("partsDropIndex"),
                        new DataFieldDesc("partsRewardDifficultyID2"),
                        new DataFieldDesc("partsRewardDifficultyID3"),
                        new DataFieldDesc("hardPartsDropIndex"),
                        new DataFieldDesc("partsBreakMaterialName"),
                        new DataFieldDesc("buffStatusEffect"),
                        new DataFieldDesc("debuffStatusEffect"),
                        new DataFieldDesc("actionDepth"),
                        new DataFieldDesc("executeAiID"),
                        new DataFieldDesc("cameraAniKind"),
                        new DataFieldDesc("elementalType"),
                        new DataFieldDesc("defenseMagicalRatio"),
                        new DataFieldDesc("defensePhysicalRatio"),
                        new DataFieldDesc("partsNameStringId"),
                        new DataFieldDesc("boneNameList"),
                        new DataFieldDesc("hpList"),
                        new DataFieldDesc("addPartsNameList"),
                        new DataFieldDesc("addPartsBreakMaterialNameList")) == false)
        {
            // A row that fails to parse is logged under its monster id and never reaches the
            // dictionary.
            GLog.Debug.LogError("BossPartsTable: bad row " + data[0]);
            return;
        }

        List<BossPartsData> partsList;
        // A monster may own many part rows, which are appended in file order. GetPartsDataInfo
        // returns the first row whose partsName matches.
        if (_bossPartsList.TryGetValue(data[0], out partsList) == false)
        {
            partsList = new List<BossPartsData>();
            _bossPartsList.Add(data[0], partsList);
        }
        partsList.Add(parts);
    }

    private void ParsePartsColor(string[] data)
    {
        // The whole row is stored, id included, which is why GetPartsBreakColorInfo reads its
        // cells from index 1. A later row with the same id replaces the earlier one.
        _partsColorList[data[0]] = data;
    }

    /// <summary>
    /// The row of a part of the boss, or null; the row is shared.
    /// </summary>
    public BossPartsData GetPartsDataInfo(string monsterId, string partsName)
    {
        List<BossPartsData> partsList;
        if (monsterId == null || _bossPartsList.TryGetValue(monsterId, out partsList) == false)
            return null;
        return partsList.Find(x => x.partsName == partsName);
    }

    /// <summary>
    /// Fills the break count and the colour lists of the boss; a boss without a row gets 0 and
    /// empty lists.
    /// </summary>
    public void GetPartsBreakColorInfo(string monsterId, ref int maxBreakCount, ref List<Color> vertexColorList, ref List<Color> rimColorList)
    {
        // Outputs are reset before the lookup, so a caller reusing its lists never sees stale
        // values. Both lists must already exist, because Clear is called on them.
        maxBreakCount = 0;
        vertexColorList.Clear();
        rimColorList.Clear();

        string[] row;
        if (monsterId == null || _partsColorList.TryGetValue(monsterId, out row) == false)
            return;

        maxBreakCount = GetCell(row, 1, 0);
        AddColors(GetCell(row, 2), vertexColorList);
        AddColors(GetCell(row, 3), rimColorList);
    }

    private static void AddColors(string text, List<Color> colorList)
    {
        if (string.IsNullOrEmpty(text))
            return;

        // For example, "#ff0000|#00ff00" yields two colours. An entry that fails to parse is
        // dropped, so a list can end up shorter than the break count.
        string[] colors = text.Split('|');
        for (int i = 0; i < colors.Length; i++)
        {
            Color color;
            if (ColorUtility.TryParseHtmlString(colors[i].Trim(), out color))
                colorList.Add(color);
        }
    }

    /// <summary>
    /// Rewards of breaking each part of the boss named by the string id, by part name. Hard quests
    /// use the drop of their star count (1..3); otherwise difficulty 2 and 3 have their own drops.
    /// Parts without a drop row are left out.
    /// </summary>
    public Dictionary<string, RandomItemInfo> GetBossPartsReward(string monsterNameStringId, int difficultyLevel, QuestInfo questInfo, int effectCount)
    {
        Dictionary<string, RandomItemInfo> rewards = new Dictionary<string, RandomItemInfo>();
        ActorStatTable statTable = TableManager.instance.GetTable<ActorStatTable>();
        RandomRewardTable rewardTable = TableManager.instance.GetTable<RandomRewardTable>();
        if (statTable == null || rewardTable == null)
            return rewards;

        // The dictionary is keyed by monster id, not name string id, so every monster is scanned.
        // Monsters sharing the name string id all contribute, and a repeated part name keeps the
        // last reward written.
        foreach (KeyValuePair<string, List<BossPartsData>> pair in _bossPartsList)
        {
            // The level-1 stat is read only for its name string id.
            MonsterStat stat = statTable.GetMonsterStat(pair.Key, 1);
            if (stat == null || stat.monsterNameStringId != monsterNameStringId)
                continue;

            for (int i = 0; i < pair.Value.Count; i++)
            {
                BossPartsData parts = pair.Value[i];
                string dropIndex;
                // On hard quests, effectCount picks the drop by star count. With three entries,
                // effectCount 0 clamps to 1 and takes index 0, while 5 clamps to 3 and takes index
                // 2.
                if (questInfo != null && questInfo.category == QuestCategory.HARD && parts.hardPartsDropIndex != null && parts.hardPartsDropIndex.Length > 0)
                    dropIndex = parts.hardPartsDropIndex[Mathf.Clamp(effectCount, 1, parts.hardPartsDropIndex.Length) - 1];
                else if (difficultyLevel == 2 && string.IsNullOrEmpty(parts.partsRewardDifficultyID2) == false)
                    dropIndex = parts.partsRewardDifficultyID2;
                else if (difficultyLevel >= 3 && string.IsNullOrEmpty(parts.partsRewardDifficultyID3) == false)
                    dropIndex = parts.partsRewardDifficultyID3;
                else
                    dropIndex = parts.partsDropIndex;

                // An empty drop index, or one the reward table cannot resolve, leaves the part out
                // of the result.
                RandomItemInfo info = string.IsNullOrEmpty(dropIndex) ? null : rewardTable.GetRandomRewardData(dropIndex);
                if (info != null)
                    rewards[parts.partsName] = info;
            }
        }

        return rewards;
    }
}
