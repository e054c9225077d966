/*
 * Reply packet that wraps a JsonNestQuest list beside the inherited success and err fields.
 */
#region using

using System.Collections.Generic;

#endregion

public class JsonNestQuestData : PacketBase
{
    public List<JsonNestQuest> NestQuest;
}
