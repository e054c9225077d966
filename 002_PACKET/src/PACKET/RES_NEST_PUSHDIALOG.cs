/*
 * Reads and builds a FlatBuffers table holding an int and a float. It has no strings or nested
 * tables, so CreateRES_NEST_PUSHDIALOG can be called with plain values and no earlier builder
 * work.
 */
namespace PACKET
{
using FlatBuffers;

public sealed class RES_NEST_PUSHDIALOG : Table {
  public static RES_NEST_PUSHDIALOG GetRootAsRES_NEST_PUSHDIALOG(ByteBuffer _bb) { return GetRootAsRES_NEST_PUSHDIALOG(_bb, new RES_NEST_PUSHDIALOG()); }
  public static RES_NEST_PUSHDIALOG GetRootAsRES_NEST_PUSHDIALOG(ByteBuffer _bb, RES_NEST_PUSHDIALOG obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_PUSHDIALOG __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public int DIALOGID { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  /// <summary>
  /// Vtable offset 6 is slot 1, the slot AddDELAY writes. The value is read from the buffer as a
  /// 4-byte float, and 0 is returned when the slot is absent.
  /// </summary>
  public float DELAY { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }

  public static Offset<RES_NEST_PUSHDIALOG> CreateRES_NEST_PUSHDIALOG(FlatBufferBuilder builder,
      int DIALOGID = 0,
      float DELAY = 0) {
    builder.StartObject(2);
    // Values equal to 0 are not written. A DIALOGID of 0 or a DELAY of 0 leaves that slot empty,
    // and it still reads back as 0.
    RES_NEST_PUSHDIALOG.AddDELAY(builder, DELAY);
    RES_NEST_PUSHDIALOG.AddDIALOGID(builder, DIALOGID);
    return RES_NEST_PUSHDIALOG.EndRES_NEST_PUSHDIALOG(builder);
  }

  public static void StartRES_NEST_PUSHDIALOG(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddDIALOGID(FlatBufferBuilder builder, int DIALOGID) { builder.AddInt(0, DIALOGID, 0); }
  public static void AddDELAY(FlatBufferBuilder builder, float DELAY) { builder.AddFloat(1, DELAY, 0); }
  public static Offset<RES_NEST_PUSHDIALOG> EndRES_NEST_PUSHDIALOG(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_PUSHDIALOG>(o);
  }
};


}
