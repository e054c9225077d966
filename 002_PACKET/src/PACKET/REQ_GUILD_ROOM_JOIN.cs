namespace PACKET
{
using System;
using FlatBuffers;

public sealed class REQ_GUILD_ROOM_JOIN : Table {
  public static REQ_GUILD_ROOM_JOIN GetRootAsREQ_GUILD_ROOM_JOIN(ByteBuffer _bb) { return GetRootAsREQ_GUILD_ROOM_JOIN(_bb, new REQ_GUILD_ROOM_JOIN()); }
  public static REQ_GUILD_ROOM_JOIN GetRootAsREQ_GUILD_ROOM_JOIN(ByteBuffer _bb, REQ_GUILD_ROOM_JOIN obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_GUILD_ROOM_JOIN __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string GUILDUUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetGUILDUUIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetGUILDUUIDBytes() { return __vector_as_arraysegment(4); }
#endif

  public static Offset<REQ_GUILD_ROOM_JOIN> CreateREQ_GUILD_ROOM_JOIN(FlatBufferBuilder builder,
      StringOffset GUILD_UUIDOffset = default(StringOffset)) {
    builder.StartObject(1);
    REQ_GUILD_ROOM_JOIN.AddGUILDUUID(builder, GUILD_UUIDOffset);
    return REQ_GUILD_ROOM_JOIN.EndREQ_GUILD_ROOM_JOIN(builder);
  }

  public static void StartREQ_GUILD_ROOM_JOIN(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddGUILDUUID(FlatBufferBuilder builder, StringOffset GUILDUUIDOffset) { builder.AddOffset(0, GUILDUUIDOffset.Value, 0); }
  public static Offset<REQ_GUILD_ROOM_JOIN> EndREQ_GUILD_ROOM_JOIN(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_GUILD_ROOM_JOIN>(o);
  }
};


}
