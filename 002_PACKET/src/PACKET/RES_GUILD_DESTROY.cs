// automatically generated, do not modify

namespace PACKET
{
using FlatBuffers;

public sealed class RES_GUILD_DESTROY : Table {
  public static RES_GUILD_DESTROY GetRootAsRES_GUILD_DESTROY(ByteBuffer _bb) { return GetRootAsRES_GUILD_DESTROY(_bb, new RES_GUILD_DESTROY()); }
  /// <summary>
  /// Reads the int at the buffer's current position as the root offset and adds that position, so
  /// 12 stored at position 0 puts the table at byte 12.
  /// </summary>
  public static RES_GUILD_DESTROY GetRootAsRES_GUILD_DESTROY(ByteBuffer _bb, RES_GUILD_DESTROY obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_GUILD_DESTROY __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }


  /// <summary>
  /// Opens a table with zero field slots; End must follow on the same builder, so the message
  /// carries no data.
  /// </summary>
  public static void StartRES_GUILD_DESTROY(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<RES_GUILD_DESTROY> EndRES_GUILD_DESTROY(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_GUILD_DESTROY>(o);
  }
};


}
