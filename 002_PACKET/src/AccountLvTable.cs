/*
 * Reads account-level rows from a text table resource, either synchronously or as a coroutine, and
 * answers lookups by level, taking the player's current level from GameManager when asked. Each
 * parsed row is keyed by its level, and a lookup falls back to the nearest lower row. It also
 * builds the owned/max text for inventory menus from PlayerData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per account level: the AP cap, the AP given on reaching it and the friend limit.
/// </summary>
public class AccountLvTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/AccountLvTable";

    private Dictionary<int, AcountLvInfo> _accountLvInfoList = new Dictionary<int, AcountLvInfo>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseAccountLvInfo);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseAccountLvInfo);
    }

    private void ParseAccountLvInfo(string[] data)
    {
        AcountLvInfo info = new AcountLvInfo();
        if (ParseLine(data, info,
                        new DataFieldDesc("acountLv"),
                        new DataFieldDesc("maxAp"),
                        new DataFieldDesc("rewardAP"),
                        new DataFieldDesc("maxFriend")) == true)
        {
            // A repeated level replaces the earlier row; a line that ParseLine rejects is skipped.
            _accountLvInfoList[info.acountLv] = info;
        }
    }

    /// <summary>
    /// The row of the level; above the last row, the last row.
    /// </summary>
    public AcountLvInfo GetAccountLvInfo(int accountLv)
    {
        AcountLvInfo info;
        if (_accountLvInfoList.TryGetValue(accountLv, out info))
            return info;

        // Fallback to the highest row not above the requested level. Example: with rows 1 to 50,
        // level 60 gives row 50; below the lowest row, or with no rows, the result is null.
        AcountLvInfo last = null;
        foreach (AcountLvInfo item in _accountLvInfoList.Values)
        {
            if (item.acountLv <= accountLv && (last == null || item.acountLv > last.acountLv))
                last = item;
        }
        return last;
    }

    public AcountLvInfo GetCurAccountLvInfo()
    {
        return GetAccountLvInfo(GameManager.instance.playerData.accountLevel);
    }

    /// <summary>
    /// "owned/max" of the inventory a menu shows: costumes, other items or equipment.
    /// </summary>
    public string GetCountString(ItemMenuType type)
    {
        PlayerData playerData = GameManager.instance.playerData;
        switch (type)
        {
            case ItemMenuType.AVATAR_EQUIP:
            case ItemMenuType.AVATAR_SELL:
                return string.Format("{0}/{1}", playerData.inventoryAvatarItemList.Count, playerData.GetMaxAvatarInventoryCnt());
            case ItemMenuType.ETC:
            case ItemMenuType.ETC_SELL:
            case ItemMenuType.SELECT_ETC:
            case ItemMenuType.SELECT_BATTLEPOTION:
                return string.Format("{0}/{1}", playerData.itemDataList.Count, playerData.GetMaxEtcInventoryCnt());
            // Every other menu type, equipment included, counts equipment.
            default:
                return string.Format("{0}/{1}", playerData.inventoryEquipItemList.Count, playerData.GetMaxEquipInventoryCnt());
        }
    }
}
