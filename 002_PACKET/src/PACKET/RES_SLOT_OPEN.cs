/*
 * Reads and builds a two-field table holding a slot number and an open flag.
 * GetRootAsRES_SLOT_OPEN wraps a received buffer, and CreateRES_SLOT_OPEN or the Start, Add and
 * End methods write one.
 */
namespace PACKET
{
using FlatBuffers;

public sealed class RES_SLOT_OPEN : Table {
  public static RES_SLOT_OPEN GetRootAsRES_SLOT_OPEN(ByteBuffer _bb) { return GetRootAsRES_SLOT_OPEN(_bb, new RES_SLOT_OPEN()); }
  public static RES_SLOT_OPEN GetRootAsRES_SLOT_OPEN(ByteBuffer _bb, RES_SLOT_OPEN obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_SLOT_OPEN __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Slot 0 sits at vtable entry 4 and slot 1 at entry 6. A missing field yields 0 or false, so a
  /// stored 0 or false cannot be told apart from an absent one.
  /// </summary>
  public int SLOTNUM { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public bool OPEN { get { int o = __offset(6); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }

  public static Offset<RES_SLOT_OPEN> CreateRES_SLOT_OPEN(FlatBufferBuilder builder,
      int SLOTNUM = 0,
      bool OPEN = false) {
    // Two slots match indices 0 and 1, which AddSLOTNUM and AddOPEN use.
    builder.StartObject(2);
    RES_SLOT_OPEN.AddSLOTNUM(builder, SLOTNUM);
    RES_SLOT_OPEN.AddOPEN(builder, OPEN);
    return RES_SLOT_OPEN.EndRES_SLOT_OPEN(builder);
  }

  public static void StartRES_SLOT_OPEN(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddSLOTNUM(FlatBufferBuilder builder, int SLOTNUM) { builder.AddInt(0, SLOTNUM, 0); }
  public static void AddOPEN(FlatBufferBuilder builder, bool OPEN) { builder.AddBool(1, OPEN, false); }
  public static Offset<RES_SLOT_OPEN> EndRES_SLOT_OPEN(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_SLOT_OPEN>(o);
  }
};


}
