/*
 * Data shapes for event packets. JsonEventList carries a list of events, and each event nests its
 * clear conditions. JsonEventReceiveClearReward adds that same event list to a mail-receive
 * result. Start, End and the other times stay as strings, with no parsing done here.
 */
#region using

using System.Collections.Generic;

#endregion

public class JsonEventList : PacketBase
{
    public List<JsonEventData> EventData;
}

public class JsonEventData
{
    public int UniqueID;
    public string EventTable;
    public string BannerImg;
    public string BannerIllust;
    public string Desc;
    public string Start;
    public string End;
    public List<JsonEventClearData> ClearData;
}

/// <summary>
/// OpenCondition reuses the Start and End span type that weekly quests use.
/// </summary>
public class JsonEventBuff
{
    public int UniqueID;
    public string Start;
    public string End;
    public float Rate;
    public List<int> WeekDays;
    public List<JsonOpened> OpenCondition;
}

public class JsonEventClearData
{
    public bool IsRewarded;
    public int UniqueID;
    public int CurrentValue;
    public string TermsType;
    public int Count;
    public int MaxCount;
    /// <summary>
    /// Rewards come as three fixed, numbered slots, each a type, id and count triple, rather than
    /// as a list.
    /// </summary>
    public string RewardType1;
    public int RewardID1;
    public int RewardCount1;
    public string RewardType2;
    public int RewardID2;
    public int RewardCount2;
    public string RewardType3;
    public int RewardID3;
    public int RewardCount3;
    public string Desc;
}

public class JsonEventReceiveClearReward : JsonMailReceive
{
    public List<JsonEventData> EventData;
}
