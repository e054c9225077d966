/*
 * Defines a table with no fields, so the message carries no data beyond its type. It has no
 * getters and no Create method. A writer calls StartRES_LOADCOMPLETE_ALL and then
 * EndRES_LOADCOMPLETE_ALL, which yields an offset to an empty table. A reader can locate the table
 * with GetRootAsRES_LOADCOMPLETE_ALL but has nothing to read from it.
 */
namespace PACKET
{
using FlatBuffers;

public sealed class RES_LOADCOMPLETE_ALL : Table {
  public RES_LOADCOMPLETE_ALL() {}
  public static RES_LOADCOMPLETE_ALL GetRootAsRES_LOADCOMPLETE_ALL(ByteBuffer _bb) { return GetRootAsRES_LOADCOMPLETE_ALL(_bb, new RES_LOADCOMPLETE_ALL()); }
  public static RES_LOADCOMPLETE_ALL GetRootAsRES_LOADCOMPLETE_ALL(ByteBuffer _bb, RES_LOADCOMPLETE_ALL obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_LOADCOMPLETE_ALL __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public static void StartRES_LOADCOMPLETE_ALL(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<RES_LOADCOMPLETE_ALL> EndRES_LOADCOMPLETE_ALL(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_LOADCOMPLETE_ALL>(o);
  }
};


}
