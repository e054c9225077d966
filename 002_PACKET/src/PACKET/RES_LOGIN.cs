/*
 * Reads and builds a fieldless FlatBuffers login-response table; GetRoot wraps an existing buffer,
 * while Start and End bracket building one.
 */
using FlatBuffers;

namespace PACKET
{
public sealed class RES_LOGIN : FlatBuffers.Table {
  public RES_LOGIN() {}
  public static RES_LOGIN GetRootAsRES_LOGIN(ByteBuffer _bb) { return GetRootAsRES_LOGIN(_bb, new RES_LOGIN()); }
  /// <summary>
  /// The int stored at the buffer's current position is a relative offset; adding that position
  /// gives the table's absolute start.
  /// </summary>
  public static RES_LOGIN GetRootAsRES_LOGIN(ByteBuffer _bb, RES_LOGIN obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_LOGIN __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Zero field slots, so the table carries no data.
  /// </summary>
  public static void StartRES_LOGIN(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<RES_LOGIN> EndRES_LOGIN(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_LOGIN>(o);
  }
}

}
