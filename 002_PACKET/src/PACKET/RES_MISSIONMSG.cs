/*
 * Reads and writes a table holding a message string and two wave counters, WAVE and WAVEMAX. The
 * MSG string must be created in the builder before the table is opened. The two ints can be passed
 * straight to CreateRES_MISSIONMSG, or added between StartRES_MISSIONMSG and EndRES_MISSIONMSG.
 */
namespace PACKET
{
using System;
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_MISSIONMSG : Table {
  public RES_MISSIONMSG() {}
  public static RES_MISSIONMSG GetRootAsRES_MISSIONMSG(ByteBuffer _bb) { return GetRootAsRES_MISSIONMSG(_bb, new RES_MISSIONMSG()); }
  public static RES_MISSIONMSG GetRootAsRES_MISSIONMSG(ByteBuffer _bb, RES_MISSIONMSG obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_MISSIONMSG __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string MSG { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetMSGBytes() { return __vector_as_arraysegment(4); }
  /// <summary>
  /// Both counters read as 0 when absent, and a counter written as 0 is not stored at all. A
  /// missing field and an explicit 0 therefore cannot be told apart.
  /// </summary>
  public int WAVE { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int WAVEMAX { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

  public static Offset<RES_MISSIONMSG> CreateRES_MISSIONMSG(FlatBufferBuilder builder,
      StringOffset MSGOffset = default(StringOffset),
      int WAVE = 0,
      int WAVEMAX = 0) {
    builder.StartObject(3);
    // Fields are added from the last slot to the first. All three are 4 bytes, and each lands in
    // the slot named by its Add method, whatever the order of the calls.
    RES_MISSIONMSG.AddWAVEMAX(builder, WAVEMAX);
    RES_MISSIONMSG.AddWAVE(builder, WAVE);
    RES_MISSIONMSG.AddMSG(builder, MSGOffset);
    return RES_MISSIONMSG.EndRES_MISSIONMSG(builder);
  }

  public static void StartRES_MISSIONMSG(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddMSG(FlatBufferBuilder builder, StringOffset MSGOffset) { builder.AddOffset(0, MSGOffset.Value, 0); }
  public static void AddWAVE(FlatBufferBuilder builder, int WAVE) { builder.AddInt(1, WAVE, 0); }
  public static void AddWAVEMAX(FlatBufferBuilder builder, int WAVEMAX) { builder.AddInt(2, WAVEMAX, 0); }
  public static Offset<RES_MISSIONMSG> EndRES_MISSIONMSG(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_MISSIONMSG>(o);
  }
};


}
