namespace PACKET
{
using System;
using FlatBuffers;

public sealed class REQ_GUILD_JOIN : Table {
  public static REQ_GUILD_JOIN GetRootAsREQ_GUILD_JOIN(ByteBuffer _bb) { return GetRootAsREQ_GUILD_JOIN(_bb, new REQ_GUILD_JOIN()); }
  public static REQ_GUILD_JOIN GetRootAsREQ_GUILD_JOIN(ByteBuffer _bb, REQ_GUILD_JOIN obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_GUILD_JOIN __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string GUILDUUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetGUILDUUIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetGUILDUUIDBytes() { return __vector_as_arraysegment(4); }
#endif
  public string USERINDEX { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUSERINDEXBytes() { return __vector_as_span(6); }
#else
  public ArraySegment<byte>? GetUSERINDEXBytes() { return __vector_as_arraysegment(6); }
#endif
  public string USERNAME { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUSERNAMEBytes() { return __vector_as_span(8); }
#else
  public ArraySegment<byte>? GetUSERNAMEBytes() { return __vector_as_arraysegment(8); }
#endif

  public static Offset<REQ_GUILD_JOIN> CreateREQ_GUILD_JOIN(FlatBufferBuilder builder,
      StringOffset GUILD_UUIDOffset = default(StringOffset),
      StringOffset USER_INDEXOffset = default(StringOffset),
      StringOffset USER_NAMEOffset = default(StringOffset)) {
    builder.StartObject(3);
    REQ_GUILD_JOIN.AddUSERNAME(builder, USER_NAMEOffset);
    REQ_GUILD_JOIN.AddUSERINDEX(builder, USER_INDEXOffset);
    REQ_GUILD_JOIN.AddGUILDUUID(builder, GUILD_UUIDOffset);
    return REQ_GUILD_JOIN.EndREQ_GUILD_JOIN(builder);
  }

  public static void StartREQ_GUILD_JOIN(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddGUILDUUID(FlatBufferBuilder builder, StringOffset GUILDUUIDOffset) { builder.AddOffset(0, GUILDUUIDOffset.Value, 0); }
  public static void AddUSERINDEX(FlatBufferBuilder builder, StringOffset USERINDEXOffset) { builder.AddOffset(1, USERINDEXOffset.Value, 0); }
  public static void AddUSERNAME(FlatBufferBuilder builder, StringOffset USERNAMEOffset) { builder.AddOffset(2, USERNAMEOffset.Value, 0); }
  public static Offset<REQ_GUILD_JOIN> EndREQ_GUILD_JOIN(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_GUILD_JOIN>(o);
  }
};


}
