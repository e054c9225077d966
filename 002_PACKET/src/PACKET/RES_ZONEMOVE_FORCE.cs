/*
 * Reads and writes a FlatBuffers table that holds one integer, ZONEID. A reader wraps a received
 * buffer with GetRootAsRES_ZONEMOVE_FORCE and reads the field straight from its bytes. A writer
 * either calls CreateRES_ZONEMOVE_FORCE, or calls Start, AddZONEID and End in that order on one
 * builder.
 */
namespace PACKET
{
  using FlatBuffers;

  public sealed class RES_ZONEMOVE_FORCE : Table {
    public static RES_ZONEMOVE_FORCE GetRootAsRES_ZONEMOVE_FORCE(ByteBuffer _bb) { return GetRootAsRES_ZONEMOVE_FORCE(_bb, new RES_ZONEMOVE_FORCE()); }
    /// <summary>
    /// The root table sits at the int stored at the buffer's current position plus that position,
    /// so the buffer must be positioned at the message start.
    /// </summary>
    public static RES_ZONEMOVE_FORCE GetRootAsRES_ZONEMOVE_FORCE(ByteBuffer _bb, RES_ZONEMOVE_FORCE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_ZONEMOVE_FORCE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public int ZONEID { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<RES_ZONEMOVE_FORCE> CreateRES_ZONEMOVE_FORCE(FlatBufferBuilder builder,
      int ZONEID = 0) {
    builder.StartObject(1);
    RES_ZONEMOVE_FORCE.AddZONEID(builder, ZONEID);
    return RES_ZONEMOVE_FORCE.EndRES_ZONEMOVE_FORCE(builder);
  }

  public static void StartRES_ZONEMOVE_FORCE(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// A ZONEID of 0 equals the default, so it is not written, and ZONEID reads it back as 0.
  /// </summary>
  public static void AddZONEID(FlatBufferBuilder builder, int ZONEID) { builder.AddInt(0, ZONEID, 0); }
  public static Offset<RES_ZONEMOVE_FORCE> EndRES_ZONEMOVE_FORCE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_ZONEMOVE_FORCE>(o);
  }
};


}
