/*
 * Builds and reads a FlatBuffers table with no fields. Start and End produce an empty table, and
 * GetRootAsRES_NEST_ZONECLEAR only binds an accessor to it.
 */
namespace PACKET
{
using FlatBuffers;

public sealed class RES_NEST_ZONECLEAR : Table {
  public static RES_NEST_ZONECLEAR GetRootAsRES_NEST_ZONECLEAR(ByteBuffer _bb) { return GetRootAsRES_NEST_ZONECLEAR(_bb, new RES_NEST_ZONECLEAR()); }
  public static RES_NEST_ZONECLEAR GetRootAsRES_NEST_ZONECLEAR(ByteBuffer _bb, RES_NEST_ZONECLEAR obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_ZONECLEAR __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }


  /// <summary>
  /// Zero slots are reserved, so the table's vtable lists no fields.
  /// </summary>
  public static void StartRES_NEST_ZONECLEAR(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<RES_NEST_ZONECLEAR> EndRES_NEST_ZONECLEAR(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_ZONECLEAR>(o);
  }
};


}
