using System.Collections.Generic;

/// <summary>
/// A nest room from the relay room list / room info.
/// </summary>
public class room_data
{
    public int channel;
    public string owner_name;
    public int nesttype;
    public bool is_private;
    public int quest_id;
    public bool started;
    public List<PlayerKeyType> memberlist = new List<PlayerKeyType>();
    public ERROR_CODE errorCode = ERROR_CODE.NONE;

    /// <summary>
    /// The room's quest: normal nests are in the nest quest list, chapter and event nests in the
    /// quest list. Null when the quest is unknown.
    /// </summary>
    public QuestInfo GetQuestInfo()
    {
        QuestTable table = TableManager.instance.GetTable<QuestTable>();
        int questId = quest_id;
        QuestInfo info = null;
        if (nesttype == (int)NEST_TYPE.NEST && table.nestQuestList != null)
        {
            info = table.nestQuestList.Find((x) => { return x.questID == questId; });
        }
        if (info == null && table.questInfoList != null)
        {
            info = table.questInfoList.Find((x) => { return x.questID == questId; });
        }
        if (info == null)
        {
            info = table.GetQuestInfo(questId);
        }
        return info;
    }
}
