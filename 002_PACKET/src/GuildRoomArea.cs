using UnityEngine;

/// <summary>
/// A place in the guild room: where a member stands (and the action it starts with), an object,
/// or the treasure box.
/// </summary>
public class GuildRoomArea : MonoBehaviour
{
    public enum GuildRoomTriggerType
    {
        USER = 0,
        OBJECT,
        TREASUREBOX
    }

    public GuildRoomTriggerType guildRoomTriggerType = GuildRoomTriggerType.USER;
    public string startActionKind = "IDLE";
}
