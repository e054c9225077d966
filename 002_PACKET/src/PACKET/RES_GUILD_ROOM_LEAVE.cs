// automatically generated, do not modify

namespace PACKET
{
using FlatBuffers;

public sealed class RES_GUILD_ROOM_LEAVE : Table {
  public static RES_GUILD_ROOM_LEAVE GetRootAsRES_GUILD_ROOM_LEAVE(ByteBuffer _bb) { return GetRootAsRES_GUILD_ROOM_LEAVE(_bb, new RES_GUILD_ROOM_LEAVE()); }
  /// <summary>
  /// Fills the caller's obj instead of allocating, pointing it at the root offset read from the
  /// buffer's current position plus that position.
  /// </summary>
  public static RES_GUILD_ROOM_LEAVE GetRootAsRES_GUILD_ROOM_LEAVE(ByteBuffer _bb, RES_GUILD_ROOM_LEAVE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_GUILD_ROOM_LEAVE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Same layout as the join message: slot 0 at vtable offset 4, with 0 returned when the field is
  /// absent.
  /// </summary>
  public long USERINDEX { get { int o = __offset(4); return o != 0 ? bb.GetLong(o + bb_pos) : (long)0; } }

  public static Offset<RES_GUILD_ROOM_LEAVE> CreateRES_GUILD_ROOM_LEAVE(FlatBufferBuilder builder,
      long USER_INDEX = 0) {
    builder.StartObject(1);
    // A USER_INDEX of 0 equals the default, so it is normally not stored and the reader falls back
    // to 0.
    RES_GUILD_ROOM_LEAVE.AddUSERINDEX(builder, USER_INDEX);
    return RES_GUILD_ROOM_LEAVE.EndRES_GUILD_ROOM_LEAVE(builder);
  }

  /// <summary>
  /// Start, AddUSERINDEX and End must run in that order on one builder, with no other table begun
  /// in between.
  /// </summary>
  public static void StartRES_GUILD_ROOM_LEAVE(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddUSERINDEX(FlatBufferBuilder builder, long USERINDEX) { builder.AddLong(0, USERINDEX, 0); }
  public static Offset<RES_GUILD_ROOM_LEAVE> EndRES_GUILD_ROOM_LEAVE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_GUILD_ROOM_LEAVE>(o);
  }
};


}
