/*
 * Parses the random reward table into per-row equipment and rank ratios. For each row it builds a
 * RandomItemInfo stored by unique ID. When a row has no equipment ID, that info lists every
 * equipment part and rank pair whose ratios are above zero. Otherwise it holds the colon-separated
 * avatar or equipment IDs. GetRandomRewardData looks up a reward in RewardTable, merges the infos
 * for each of its equipment groups without duplicates, and adds the reward's other item IDs.
 * RewardTable must already be loaded before GetRandomRewardData is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// Holds one parsed row. dictEquipRatio gets eight part keys and dictRankRatio gets ranks 1 through
/// 6.
/// </summary>
public class RandomRewardData
{
    public string uniqueID;
    public ItemType itemType;
    public string equipmentId;
    public int classType = 0;
    public Dictionary<CharacterEquipParts, int> dictEquipRatio = new Dictionary<CharacterEquipParts, int>();
    public Dictionary<int, int> dictRankRatio = new Dictionary<int, int>();
}
/// <summary>
/// Holds one part and rank pair, built by SetRandomRewardData only where both ratios are above
/// zero.
/// </summary>
public class RandomItem
{
    public RandomItem(CharacterEquipParts _parts, int _rank)
    {
        equipParts = _parts;
        rank = _rank;
    }
    public CharacterEquipParts equipParts = CharacterEquipParts.Max;
    public int rank = 0;
}
/// <summary>
/// SetRandomRewardData never fills etcList. It gets entries only in the merged result of
/// GetRandomRewardData, from the reward's etcItemIdList.
/// </summary>
public class RandomItemInfo
{
    public List<int> avatarIdList = new List<int>();
    public List<int> equipIdList = new List<int>();
    public List<RandomItem> randomItemList = new List<RandomItem>();
    public List<int> etcList = new List<int>();
}

public class RandomRewardTable : Table
{
    private const string RANDOM_REWARD_TABLE_FILE_NAME = "Xmls/Tables/RandomRewardTable";

    private List<RandomRewardData> _randomRewardData = new List<RandomRewardData>();
    private Dictionary<string, RandomItemInfo> _randomItemInfoData = new Dictionary<string, RandomItemInfo>();

    public List<RandomRewardData> randomRewardData
    {
        get { return _randomRewardData; }
    }
    public Dictionary<string, RandomItemInfo> randomItemInfoData
    {
        get { return _randomItemInfoData; }
    }

    /// <summary>
    /// Returns null when RewardTable has no such reward. Otherwise it returns a fresh merged info
    /// on every call. Group keys with no stored info are skipped.
    /// </summary>
    public RandomItemInfo GetRandomRewardData(string rewardID)
    {
        RandomItemInfo rewardItemInfo = new RandomItemInfo();

        RewardData rewardData = TableManager.instance.GetTable<RewardTable>().GetRewardData(rewardID);
        if (rewardData == null)
        {
            return null;
        }

        for (int i = 0; i < rewardData.equipGroupList.Count; i++)
        {
            if (_randomItemInfoData.ContainsKey(rewardData.equipGroupList[i]))
            {
                RandomItemInfo _randomItemInfo = _randomItemInfoData[rewardData.equipGroupList[i]];
                for (int j = 0; j < _randomItemInfo.equipIdList.Count; j++)
                {
                    // List.Find returns 0 when nothing matches, so a result of 0 or below counts
                    // as absent. With [5], adding 5 finds 5 and is skipped, while adding 7 finds 0
                    // and is added. An ID of 0 or below is never seen as present, so it is added
                    // each time.
                    if (rewardItemInfo.equipIdList.Find(x => x == _randomItemInfo.equipIdList[j]) <= 0)
                    {
                        rewardItemInfo.equipIdList.Add(_randomItemInfo.equipIdList[j]);
                    }
                }

                for (int j = 0; j < _randomItemInfo.avatarIdList.Count; j++)
                {
                    if (rewardItemInfo.avatarIdList.Find(x => x == _randomItemInfo.avatarIdList[j]) <= 0)
                    {
                        rewardItemInfo.avatarIdList.Add(_randomItemInfo.avatarIdList[j]);
                    }
                }

                for (int j = 0; j < _randomItemInfo.randomItemList.Count; j++)
                {
                    // Pairs are compared by part and rank. The RandomItem objects stored in the
                    // table are added themselves, not copies.
                    RandomItem exist = rewardItemInfo.randomItemList.Find(x => x.equipParts == _randomItemInfo.randomItemList[j].equipParts && x.rank == _randomItemInfo.randomItemList[j].rank);
                    if (exist == null)
                    {
                        rewardItemInfo.randomItemList.Add(_randomItemInfo.randomItemList[j]);
                    }
                }

                for (int j = 0; j < _randomItemInfo.etcList.Count; j++)
                {
                    if (rewardItemInfo.etcList.Find(x => x == _randomItemInfo.etcList[j]) <= 0)
                    {
                        rewardItemInfo.etcList.Add(_randomItemInfo.etcList[j]);
                    }
                }
            }
        }

        // The reward's own item IDs go in after the group data, using the same Find-based
        // duplicate check.
        for (int i = 0; i < rewardData.etcItemIdList.Count; i++)
        {
            if (rewardItemInfo.etcList.Find(x => x == rewardData.etcItemIdList[i]) <= 0)
            {
                rewardItemInfo.etcList.Add(rewardData.etcItemIdList[i]);
            }
        }

        return rewardItemInfo;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(RANDOM_REWARD_TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        /// 로컬로 할 경우
        if (GameManager.instance.useBundleData == false)
        {
            ResourceRequest req = Resources.LoadAsync(RANDOM_REWARD_TABLE_FILE_NAME);
            yield return req;

            Parse(req.asset as TextAsset);
        }
        else
        {
            AssetBundleLoadAssetOperation op = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(RANDOM_REWARD_TABLE_FILE_NAME);
            yield return op;
            Parse(op.GetAsset<TextAsset>());
        }
    }
    /// <summary>
    /// Reads through ByteReader. The do-while reads at least one row after the first line, and
    /// parsing stops at the row whose first column is the first line plus " END".
    /// </summary>
    public void Parse(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string firstline = reader.ReadLine();

        StringBuilder sb = new StringBuilder(firstline);
        sb.Append(" END");

        string readline = string.Empty;
        int parser = 0;

        do
        {
            readline = reader.ReadLine();
            
            string[] split = readline.Split('\t');
            parser = 0;

            if (string.Compare(split[parser], sb.ToString()) == 0)
                break;

            RandomRewardData data = new RandomRewardData();
            data.uniqueID = split[parser++];

            // A row with an empty second column is dropped. It reaches neither the row list nor
            // the info dictionary, so lookups for its ID skip it.
            if (string.IsNullOrEmpty(split[parser]) == true)
            {
                continue;
            }
            else
            {
                data.itemType = (ItemType)Enum.Parse(typeof(ItemType), split[parser++]);
                data.equipmentId = split[parser++];

                data.classType = int.Parse(split[parser++]);

                // Eight ratio columns are read, one per part, in the order MainWeapon, SubWeapon,
                // Helmet, Armor, Pants, Glove, Boots, Accessory.
                data.dictEquipRatio.Add(CharacterEquipParts.MainWeapon, int.Parse(split[parser++]));
                data.dictEquipRatio.Add(CharacterEquipParts.SubWeapon, int.Parse(split[parser++]));

                data.dictEquipRatio.Add(CharacterEquipParts.Helmet, int.Parse(split[parser++]));
                data.dictEquipRatio.Add(CharacterEquipParts.Armor, int.Parse(split[parser++]));
                data.dictEquipRatio.Add(CharacterEquipParts.Pants, int.Parse(split[parser++]));
                data.dictEquipRatio.Add(CharacterEquipParts.Glove, int.Parse(split[parser++]));
                data.dictEquipRatio.Add(CharacterEquipParts.Boots, int.Parse(split[parser++]));

                data.dictEquipRatio.Add(CharacterEquipParts.Accessory, int.Parse(split[parser++]));

                parser++; //merge ring
                parser++; //wing
                parser++; //tail
                parser++; //fairy
                parser++; //pet

                // Six rank ratio columns follow the five skipped ones and become ranks 1 through
                // 6.
                data.dictRankRatio.Add(1, int.Parse(split[parser++]));
                data.dictRankRatio.Add(2, int.Parse(split[parser++]));
                data.dictRankRatio.Add(3, int.Parse(split[parser++]));
                data.dictRankRatio.Add(4, int.Parse(split[parser++]));
                data.dictRankRatio.Add(5, int.Parse(split[parser++]));
                data.dictRankRatio.Add(6, int.Parse(split[parser++]));

                _randomRewardData.Add(data);
                SetRandomRewardData(data);
            }

        } while (reader.canRead);
    }

    /// <summary>
    /// With no equipment ID, it forms the cross product of parts and ranks. For example, MainWeapon
    /// 50 and Helmet 30 with every other part 0, and rank 3 at 70 and rank 4 at 30, give four
    /// pairs. With an equipment ID, the IDs are split on ':', so "101:102" becomes [101, 102]. Item
    /// types other than Avatar and Equip then leave the info empty.
    /// </summary>
    private void SetRandomRewardData(RandomRewardData data)
    {
        RandomItemInfo info = new RandomItemInfo();

        if (string.IsNullOrEmpty(data.equipmentId))
        {
            foreach (KeyValuePair<CharacterEquipParts, int> items in data.dictEquipRatio)
            {
                if (items.Value > 0)
                {
                    foreach (KeyValuePair<int, int> rank in data.dictRankRatio)
                    {
                        if (rank.Value > 0)
                        {
                            RandomItem item = new RandomItem(items.Key, rank.Key);

                            info.randomItemList.Add(item);
                        }
                    }
                }
            }
        }
        else
        {
            if (data.itemType == ItemType.Avatar)
            {
                string[] equipIDlist = data.equipmentId.Split(':');
                for (int i = 0; i < equipIDlist.Length; i++)
                {
                    info.avatarIdList.Add(int.Parse(equipIDlist[i]));
                }
            }
            else if (data.itemType == ItemType.Equip)
            {
                string[] equipIDlist = data.equipmentId.Split(':');
                for (int i = 0; i < equipIDlist.Length; i++)
                {
                    info.equipIdList.Add(int.Parse(equipIDlist[i]));
                }
            }
        }

        // The info is stored even when empty. A repeated uniqueID makes Dictionary.Add throw
        // ArgumentException.
        _randomItemInfoData.Add(data.uniqueID, info);
    }
}
