using System.Collections.Generic;

/// <summary>
/// Rewards a reply grants (items, currencies); the base of the clear/reward replies.
/// </summary>
public class AchievementData : PacketBase
{
    public List<EquipData> EquipmentData = new List<EquipData>();
    public List<AvatarData> AvatarData = new List<AvatarData>();
    public List<ItemData> ItemData = new List<ItemData>();
    public int AdventurePoint;
    // The energy's countdown, as /player/ap gives it (JsonPlayerAP); the load reply (MyData) carries it.
    public int AdventurePointNext;
    public int AdventurePointCooltime;
    public string AdventurePointRegen;
    public int Gold;
    public int Cash;
    public int Free_cash;
    public PlayerKeyType GUID;
    public string AccountName;
    public int AccountLevel;
    public int AccountExp;
    public int Crystal;
    public int HonorMedal;
    public int HeroPoint;
    public List<GachaCount> GachaCount;
}
