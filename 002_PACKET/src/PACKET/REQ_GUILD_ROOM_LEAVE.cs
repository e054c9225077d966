namespace PACKET
{
using System;
using FlatBuffers;

public sealed class REQ_GUILD_ROOM_LEAVE : Table {
  public static REQ_GUILD_ROOM_LEAVE GetRootAsREQ_GUILD_ROOM_LEAVE(ByteBuffer _bb) { return GetRootAsREQ_GUILD_ROOM_LEAVE(_bb, new REQ_GUILD_ROOM_LEAVE()); }
  public static REQ_GUILD_ROOM_LEAVE GetRootAsREQ_GUILD_ROOM_LEAVE(ByteBuffer _bb, REQ_GUILD_ROOM_LEAVE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_GUILD_ROOM_LEAVE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string GUILDUUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetGUILDUUIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetGUILDUUIDBytes() { return __vector_as_arraysegment(4); }
#endif

  public static Offset<REQ_GUILD_ROOM_LEAVE> CreateREQ_GUILD_ROOM_LEAVE(FlatBufferBuilder builder,
      StringOffset GUILD_UUIDOffset = default(StringOffset)) {
    builder.StartObject(1);
    REQ_GUILD_ROOM_LEAVE.AddGUILDUUID(builder, GUILD_UUIDOffset);
    return REQ_GUILD_ROOM_LEAVE.EndREQ_GUILD_ROOM_LEAVE(builder);
  }

  public static void StartREQ_GUILD_ROOM_LEAVE(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddGUILDUUID(FlatBufferBuilder builder, StringOffset GUILDUUIDOffset) { builder.AddOffset(0, GUILDUUIDOffset.Value, 0); }
  public static Offset<REQ_GUILD_ROOM_LEAVE> EndREQ_GUILD_ROOM_LEAVE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_GUILD_ROOM_LEAVE>(o);
  }
};


}
