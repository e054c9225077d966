/*
 * Declares a FlatBuffers table with no fields, so the message carries meaning only by being sent.
 * Readers just resolve its root, and writers call Start and then End.
 */
namespace PACKET
{
using FlatBuffers;

public sealed class RES_ROOM_BREAK : Table {
  public static RES_ROOM_BREAK GetRootAsRES_ROOM_BREAK(ByteBuffer _bb) { return GetRootAsRES_ROOM_BREAK(_bb, new RES_ROOM_BREAK()); }
  public static RES_ROOM_BREAK GetRootAsRES_ROOM_BREAK(ByteBuffer _bb, RES_ROOM_BREAK obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_ROOM_BREAK __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// With zero slots, End produces a table holding only its vtable.
  /// </summary>
  public static void StartRES_ROOM_BREAK(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<RES_ROOM_BREAK> EndRES_ROOM_BREAK(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_ROOM_BREAK>(o);
  }
};


}
