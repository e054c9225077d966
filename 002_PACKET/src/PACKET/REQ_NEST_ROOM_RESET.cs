/*
 * Reads and writes a FlatBuffers table with one boolean field, either by wrapping a received
 * buffer at its root or by building the table through a FlatBufferBuilder.
 */
namespace PACKET {
using FlatBuffers;

public sealed class REQ_NEST_ROOM_RESET : Table {
  public static REQ_NEST_ROOM_RESET GetRootAsREQ_NEST_ROOM_RESET(ByteBuffer _bb) { return GetRootAsREQ_NEST_ROOM_RESET(_bb, new REQ_NEST_ROOM_RESET()); }
  /// <summary>
  /// The int at the buffer's current position is the root table's offset relative to that position.
  /// </summary>
  public static REQ_NEST_ROOM_RESET GetRootAsREQ_NEST_ROOM_RESET(ByteBuffer _bb, REQ_NEST_ROOM_RESET obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_NEST_ROOM_RESET __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public bool PRIVATE { get { int o = __offset(4); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }

  public static Offset<REQ_NEST_ROOM_RESET> CreateREQ_NEST_ROOM_RESET(FlatBufferBuilder builder,
      bool PRIVATE = false) {
    builder.StartObject(1);
    REQ_NEST_ROOM_RESET.AddPRIVATE(builder, PRIVATE);
    return REQ_NEST_ROOM_RESET.EndREQ_NEST_ROOM_RESET(builder);
  }

  public static void StartREQ_NEST_ROOM_RESET(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// A false value equals the default, so the builder may omit it, and readers then get false.
  /// </summary>
  public static void AddPRIVATE(FlatBufferBuilder builder, bool PRIVATE) { builder.AddBool(0, PRIVATE, false); }
  public static Offset<REQ_NEST_ROOM_RESET> EndREQ_NEST_ROOM_RESET(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_NEST_ROOM_RESET>(o);
  }
}

}
