/*
 * Reads and builds a FlatBuffers table whose only field refers to a nested ROOM_DATA table. That
 * ROOM_DATA must be built in the builder before this table is started.
 */
namespace PACKET
{
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_NEST_ROOMINFO : Table {
  public static RES_NEST_ROOMINFO GetRootAsRES_NEST_ROOMINFO(ByteBuffer _bb) { return GetRootAsRES_NEST_ROOMINFO(_bb, new RES_NEST_ROOMINFO()); }
  public static RES_NEST_ROOMINFO GetRootAsRES_NEST_ROOMINFO(ByteBuffer _bb, RES_NEST_ROOMINFO obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_ROOMINFO __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public ROOM_DATA ROOMDATA { get { return GetROOMDATA(new ROOM_DATA()); } }
  /// <summary>
  /// The slot holds a relative offset, and __indirect follows it to the nested table's position.
  /// ROOMDATA allocates a new ROOM_DATA on each call, while passing obj lets a caller reuse one.
  /// Null is returned when the field is absent.
  /// </summary>
  public ROOM_DATA GetROOMDATA(ROOM_DATA obj) { int o = __offset(4); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }

  public static Offset<RES_NEST_ROOMINFO> CreateRES_NEST_ROOMINFO(FlatBufferBuilder builder,
      [Optional] Offset<ROOM_DATA> ROOMDATAOffset) {
    builder.StartObject(1);
    RES_NEST_ROOMINFO.AddROOMDATA(builder, ROOMDATAOffset);
    return RES_NEST_ROOMINFO.EndRES_NEST_ROOMINFO(builder);
  }

  public static void StartRES_NEST_ROOMINFO(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddROOMDATA(FlatBufferBuilder builder, Offset<ROOM_DATA> ROOMDATAOffset) { builder.AddOffset(0, ROOMDATAOffset.Value, 0); }
  public static Offset<RES_NEST_ROOMINFO> EndRES_NEST_ROOMINFO(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_ROOMINFO>(o);
  }
};


}
