/*
 * Reply to using a voucher ticket. It bundles the updated items, character, daily missions,
 * achievements, events and request jobs into one packet beside success and err.
 */
#region using

using System.Collections.Generic;

#endregion

/// <summary>
///     바우처 티켓 사용
/// </summary>
public class JsonUseTicket : PacketBase
{
    public List<JsonItem> ItemData;
    public JsonCharacter CharacterData;
    public List<JsonDailyMissionInfo> DailyMissionData;
    public List<JsonAchievementInfo> AchievementData;
    public List<JsonEventData> EventData;
    public List<JsonRequestJobData> ReceivedJobData;
}
