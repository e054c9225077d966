// automatically generated, do not modify

namespace PACKET
{
using FlatBuffers;

public sealed class RES_GUILD_ROOM_JOIN : Table {
  public static RES_GUILD_ROOM_JOIN GetRootAsRES_GUILD_ROOM_JOIN(ByteBuffer _bb) { return GetRootAsRES_GUILD_ROOM_JOIN(_bb, new RES_GUILD_ROOM_JOIN()); }
  public static RES_GUILD_ROOM_JOIN GetRootAsRES_GUILD_ROOM_JOIN(ByteBuffer _bb, RES_GUILD_ROOM_JOIN obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_GUILD_ROOM_JOIN __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Looks up field slot 0 through the vtable entry at offset 4; an absent field reads as 0, the
  /// same as a stored 0.
  /// </summary>
  public long USERINDEX { get { int o = __offset(4); return o != 0 ? bb.GetLong(o + bb_pos) : (long)0; } }

  public static Offset<RES_GUILD_ROOM_JOIN> CreateRES_GUILD_ROOM_JOIN(FlatBufferBuilder builder,
      long USER_INDEX = 0) {
    builder.StartObject(1);
    // AddLong skips writing a value equal to its default 0 unless the builder forces defaults, so
    // an index of 0 is normally left out of the buffer yet still reads back as 0.
    RES_GUILD_ROOM_JOIN.AddUSERINDEX(builder, USER_INDEX);
    return RES_GUILD_ROOM_JOIN.EndRES_GUILD_ROOM_JOIN(builder);
  }

  public static void StartRES_GUILD_ROOM_JOIN(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// Slot 0 here must match the vtable offset 4 that USERINDEX reads.
  /// </summary>
  public static void AddUSERINDEX(FlatBufferBuilder builder, long USERINDEX) { builder.AddLong(0, USERINDEX, 0); }
  public static Offset<RES_GUILD_ROOM_JOIN> EndRES_GUILD_ROOM_JOIN(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_GUILD_ROOM_JOIN>(o);
  }
};


}
