/*
 * Reads and builds a FlatBuffers table holding an int and a vector of ROOM_DATA tables. Writers
 * build every ROOM_DATA first, pack their offsets with CreateROOMDATASVector, and pass that vector
 * to CreateRES_NEST_ROOM_LIST. Readers loop j from 0 to ROOMDATASLength - 1 and call GetROOMDATAS.
 */
namespace PACKET
{
using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class RES_NEST_ROOM_LIST : Table {
  public static RES_NEST_ROOM_LIST GetRootAsRES_NEST_ROOM_LIST(ByteBuffer _bb) { return GetRootAsRES_NEST_ROOM_LIST(_bb, new RES_NEST_ROOM_LIST()); }
  public static RES_NEST_ROOM_LIST GetRootAsRES_NEST_ROOM_LIST(ByteBuffer _bb, RES_NEST_ROOM_LIST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_NEST_ROOM_LIST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public int NESTTYPE { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public ROOM_DATA GetROOMDATAS(int j) { return GetROOMDATAS(new ROOM_DATA(), j); }
  /// <summary>
  /// Each vector element is a 4-byte offset, so element j sits at the vector start plus j * 4, and
  /// __indirect resolves it to the table. The caller must keep j below ROOMDATASLength.
  /// </summary>
  public ROOM_DATA GetROOMDATAS(ROOM_DATA obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  /// <summary>
  /// Returns 0 when the vector slot is absent, so a loop over the elements simply runs zero times.
  /// </summary>
  public int ROOMDATASLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }

  public static Offset<RES_NEST_ROOM_LIST> CreateRES_NEST_ROOM_LIST(FlatBufferBuilder builder,
      [Optional] [DefaultParameterValue(0)] int NESTTYPE,
      [Optional] VectorOffset ROOM_DATASOffset) {
    builder.StartObject(2);
    RES_NEST_ROOM_LIST.AddROOMDATAS(builder, ROOM_DATASOffset);
    RES_NEST_ROOM_LIST.AddNESTTYPE(builder, NESTTYPE);
    return RES_NEST_ROOM_LIST.EndRES_NEST_ROOM_LIST(builder);
  }

  public static void StartRES_NEST_ROOM_LIST(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddNESTTYPE(FlatBufferBuilder builder, int NESTTYPE) { builder.AddInt(0, NESTTYPE, 0); }
  public static void AddROOMDATAS(FlatBufferBuilder builder, VectorOffset ROOMDATASOffset) { builder.AddOffset(1, ROOMDATASOffset.Value, 0); }
  /// <summary>
  /// The builder writes back to front, so the offsets are added from last to first. For data [a, b,
  /// c] it adds c, b, a, and GetROOMDATAS(0) then returns a.
  /// </summary>
  public static VectorOffset CreateROOMDATASVector(FlatBufferBuilder builder, Offset<ROOM_DATA>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartROOMDATASVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<RES_NEST_ROOM_LIST> EndRES_NEST_ROOM_LIST(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_NEST_ROOM_LIST>(o);
  }
};


}
