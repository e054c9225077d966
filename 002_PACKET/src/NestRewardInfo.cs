/*
 * A plain data holder with no behavior: each amount is kept as a now field and a pre field side by
 * side, and boosted rewards sit in their own lists.
 */
using System.Collections.Generic;

/// <summary>
/// A party member's nest rewards (before/after values and reward lists), shared over the relay.
/// </summary>
public class NestRewardInfo
{
    public PlayerKeyType user_guid;
    public int nowGold;
    public int preGold;
    public int nowCash;
    public int preCash;
    public int nowAccountExp;
    public int preAccountExp;
    public int nowCharacterLevel;
    public int preCharacterLevel;
    public int nowCharacterExp;
    public int preCharacterExp;
    public bool boostExp;
    public bool boostGold;
    public List<JsonRewardItem> rewardItemList = new List<JsonRewardItem>();
    public List<JsonRewardItem> rewardBoostItemList = new List<JsonRewardItem>();
    /// <summary>
    /// Normal equipment rewards are EquipData, while boosted ones (next line) are
    /// JsonRewardEquipment, so the two lists hold different types.
    /// </summary>
    public List<EquipData> rewardEquipList = new List<EquipData>();
    public List<JsonRewardEquipment> rewardBoostEquipList = new List<JsonRewardEquipment>();
}
