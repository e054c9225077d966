/*
 * Hard-mode packets: per chapter, stage and quest effect lists with reset times, plus a
 * maintenance flag.
 */
#region using

using System.Collections.Generic;

#endregion

public class HardMadeEffectData
{
    public int ChapterID;
    public int Stage;
    public int QuestID;
    public List<string> EffectIDs;
}

public class JsonHardModeEffectList : PacketBase
{
    public List<HardMadeEffectData> EffectList;
    public string LastResetTime;
    public string NextResetTime;
}

public class JsonHardModeState : PacketBase
{
    public bool IsMaintenance;
}
