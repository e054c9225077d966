namespace PACKET {

using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class REQ_NEST_ROOM_LIST : Table {
  public static REQ_NEST_ROOM_LIST GetRootAsREQ_NEST_ROOM_LIST(ByteBuffer _bb) { return GetRootAsREQ_NEST_ROOM_LIST(_bb, new REQ_NEST_ROOM_LIST()); }
  public static REQ_NEST_ROOM_LIST GetRootAsREQ_NEST_ROOM_LIST(ByteBuffer _bb, REQ_NEST_ROOM_LIST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_NEST_ROOM_LIST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string PLAYERGUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetPLAYERGUIDBytes() { return __vector_as_span(4); }
#else
  public ArraySegment<byte>? GetPLAYERGUIDBytes() { return __vector_as_arraysegment(4); }
#endif
  public int GetQUESTID(int j) { int o = __offset(6); return o != 0 ? bb.GetInt(__vector(o) + j * 4) : (int)0; }
  public int QUESTIDLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }
#if ENABLE_SPAN_T
  public Span<byte> GetQUESTIDBytes() { return __vector_as_span(6); }
#else
  public ArraySegment<byte>? GetQUESTIDBytes() { return __vector_as_arraysegment(6); }
#endif
  public int NESTTYPE { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<REQ_NEST_ROOM_LIST> CreateREQ_NEST_ROOM_LIST(FlatBufferBuilder builder,
      [Optional] StringOffset PLAYER_GUIDOffset,
      [Optional] VectorOffset QUEST_IDOffset,
      int NESTTYPE = 0) {
    builder.StartObject(3);
    REQ_NEST_ROOM_LIST.AddNESTTYPE(builder, NESTTYPE);
    REQ_NEST_ROOM_LIST.AddQUESTID(builder, QUEST_IDOffset);
    REQ_NEST_ROOM_LIST.AddPLAYERGUID(builder, PLAYER_GUIDOffset);
    return REQ_NEST_ROOM_LIST.EndREQ_NEST_ROOM_LIST(builder);
  }

  public static void StartREQ_NEST_ROOM_LIST(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddPLAYERGUID(FlatBufferBuilder builder, StringOffset PLAYERGUIDOffset) { builder.AddOffset(0, PLAYERGUIDOffset.Value, 0); }
  public static void AddQUESTID(FlatBufferBuilder builder, VectorOffset QUESTIDOffset) { builder.AddOffset(1, QUESTIDOffset.Value, 0); }
  public static VectorOffset CreateQUESTIDVector(FlatBufferBuilder builder, int[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt(data[i]); return builder.EndVector(); }
  public static void StartQUESTIDVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddNESTTYPE(FlatBufferBuilder builder, int NESTTYPE) { builder.AddInt(2, NESTTYPE, 0); }
  public static Offset<REQ_NEST_ROOM_LIST> EndREQ_NEST_ROOM_LIST(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_NEST_ROOM_LIST>(o);
  }
}

}
