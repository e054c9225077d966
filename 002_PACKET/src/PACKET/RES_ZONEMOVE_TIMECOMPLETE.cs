/*
 * Reads and writes a FlatBuffers table that holds one string, ID. A reader roots the table with
 * GetRootAsRES_ZONEMOVE_TIMECOMPLETE, then decodes ID or takes its raw bytes. A writer must build
 * the string on the builder first and then call Create, or call Start, AddID and End in that
 * order.
 */
namespace PACKET
{
  using System;
  using FlatBuffers;

  public sealed class RES_ZONEMOVE_TIMECOMPLETE : Table {
    public static RES_ZONEMOVE_TIMECOMPLETE GetRootAsRES_ZONEMOVE_TIMECOMPLETE(ByteBuffer _bb) { return GetRootAsRES_ZONEMOVE_TIMECOMPLETE(_bb, new RES_ZONEMOVE_TIMECOMPLETE()); }
    public static RES_ZONEMOVE_TIMECOMPLETE GetRootAsRES_ZONEMOVE_TIMECOMPLETE(ByteBuffer _bb, RES_ZONEMOVE_TIMECOMPLETE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_ZONEMOVE_TIMECOMPLETE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Returns null when the field was never written.
  /// </summary>
  public string ID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  /// <summary>
  /// Gives the stored UTF-8 bytes without decoding them, or null when the field is absent.
  /// </summary>
  public ArraySegment<byte>? GetIDBytes() { return __vector_as_arraysegment(4); }

  public static Offset<RES_ZONEMOVE_TIMECOMPLETE> CreateRES_ZONEMOVE_TIMECOMPLETE(FlatBufferBuilder builder,
      StringOffset IDOffset = default(StringOffset)) {
    builder.StartObject(1);
    RES_ZONEMOVE_TIMECOMPLETE.AddID(builder, IDOffset);
    return RES_ZONEMOVE_TIMECOMPLETE.EndRES_ZONEMOVE_TIMECOMPLETE(builder);
  }

  public static void StartRES_ZONEMOVE_TIMECOMPLETE(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// A default StringOffset has value 0, which equals the default here, so the field is left out
  /// and ID reads back as null.
  /// </summary>
  public static void AddID(FlatBufferBuilder builder, StringOffset IDOffset) { builder.AddOffset(0, IDOffset.Value, 0); }
  public static Offset<RES_ZONEMOVE_TIMECOMPLETE> EndRES_ZONEMOVE_TIMECOMPLETE(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_ZONEMOVE_TIMECOMPLETE>(o);
  }
};
}
