/*
 * Defines a FlatBuffers table with no fields, so the request carries no values and only its
 * arrival matters.
 */
namespace PACKET
{
using FlatBuffers;

public sealed class REQ_CHANNEL_LIST : Table {
  public static REQ_CHANNEL_LIST GetRootAsREQ_CHANNEL_LIST(ByteBuffer _bb) { return GetRootAsREQ_CHANNEL_LIST(_bb, new REQ_CHANNEL_LIST()); }
  public static REQ_CHANNEL_LIST GetRootAsREQ_CHANNEL_LIST(ByteBuffer _bb, REQ_CHANNEL_LIST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_CHANNEL_LIST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Opens a table with zero slots. Ending it right away still writes a vtable, so readers can
  /// locate the root.
  /// </summary>
  public static void StartREQ_CHANNEL_LIST(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<REQ_CHANNEL_LIST> EndREQ_CHANNEL_LIST(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_CHANNEL_LIST>(o);
  }
};


}
