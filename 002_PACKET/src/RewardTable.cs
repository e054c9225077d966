/*
 * Loads reward rows into a list in file order. Each row keeps a cash amount, a character SP value,
 * up to four equipment group keys and up to twelve nonzero item IDs. Lookups scan the list for an
 * exact ID match. RandomRewardTable reads the group keys and item IDs through GetRewardData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class RewardTable : Table
{
    private const string REWARD_TABLE_FILE_NAME = "Xmls/Tables/RewardTable";

    private List<RewardData> _rewardList = new List<RewardData>();

    public List<RewardData> rewardList
    {
        get { return _rewardList; }
    }

    /// <summary>
    /// Exact match: returns the first row whose ID equals the given ID.
    /// </summary>
    public RewardData GetRewardData(string rewardId)
    {   
        for (int i = 0; i < rewardList.Count; i++)
        {
            if (rewardList[i].rewardId == rewardId)
            {
                return rewardList[i];
            }
        }

        return null;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(REWARD_TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }
    public override IEnumerator LoadTableAsync()
    {
        /// 로컬로 할 경우
        if (GameManager.instance.useBundleData == false)
        {
            ResourceRequest req = Resources.LoadAsync(REWARD_TABLE_FILE_NAME);
            yield return req;

            Parse(req.asset as TextAsset);
        }
        else
        {
            AssetBundleLoadAssetOperation op = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(REWARD_TABLE_FILE_NAME);
            yield return op;
            Parse(op.GetAsset<TextAsset>());
        }
    }
    
    /// <summary>
    /// Each row is read as 56 columns: ID, one skipped, cash, four skipped, SP, four groups of
    /// three, and twelve items of three.
    /// </summary>
    public void Parse(TextAsset ta)
    {
        int index = 0;

        string[] pages = ta.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        string firstLine = pages[index++];

        StringBuilder sb = new StringBuilder(firstLine);
        sb.Append(" END");

        string readLine = string.Empty;
        int parser = 0;

        while (index < pages.Length)
        {
            readLine = pages[index++].Trim();
            string[] split = readLine.Split('\t');
            parser = 0;

            if (string.Compare(split[parser], sb.ToString()) == 0)
                break;

            RewardData data = new RewardData();
            data.rewardId = split[parser++];
            // The column after the ID is skipped.
            parser++;

            //카드
            string[] cashSplit = split[parser++].Split('~');
            // Only the part before the first '~' is kept, so "100~200" stores 100 as cash.
            data.cash = int.Parse(cashSplit[0]);

            parser++; //sp tp
            parser++;
            parser++; //money 4,
            parser++; //장비강화석

            // SP comes after the four skipped columns.
            data.characterSP = int.Parse(split[parser++]);

            // Only the first column of each three-column group is used. A key of "none", in any
            // letter case, is left out.
            for (int i = 0; i < 4; i++)
            {
                string key = split[parser++];

                parser++;
                parser++;

                if (string.Compare(key.ToLower(), "none") != 0)
                {
                    data.equipGroupList.Add(key);
                }
            }

            int itemid = 0;
            for (int i = 0; i < 12; i++)
            {
                // Only the first of each three columns is used, and item ID 0 marks an empty slot.
                itemid = int.Parse(split[parser++]);

                if (itemid != 0)
                {
                    data.etcItemIdList.Add(itemid);
                }

                parser++;
                parser++;
            }

            // Rows are appended without any duplicate check, so for a repeated ID GetRewardData
            // returns the first one.
            rewardList.Add(data);
        }
    }
}
