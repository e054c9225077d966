/// <summary>
/// Error codes of the relay ERROR_CODE packet (RES_ERROR.CODE) and of a room info reply.
/// </summary>
public enum ERROR_CODE
{
    NONE = 0,
    CANT_FINE_MATCHING = 1,
    WHISPER_NO_PLAYER = 2,
    NEST_INVITE_CHANNEL_NOT_EXIST = 3,
    NEST_INVITE_CHANNEL_NOT_JOIN = 4,
    LOCKED_ROOM = 5,
    CANT_JOIN_ROOM_BALCKLIST = 6,
    CANT_CREATE_ROOM = 7,
    CANT_JOIN_ROOM = 8,
}
