/*
 * Reads and writes two FlatBuffers tables, ROOM_DATA and SLOT_INFO. On the read side, GetRoot
 * binds an object to the table that the buffer's root offset points at. Each property then looks
 * its field up through the vtable and returns 0, false or null when the field is absent. On the
 * write side, strings and the member vector must be built first. Then come StartObject, the Add
 * calls and End, which the Create helpers wrap in one call.
 */
using FlatBuffers;
using System;
using UnityEngine;

namespace PACKET
{
public sealed class ROOM_DATA : FlatBuffers.Table
{
    public ROOM_DATA() { }
    public static ROOM_DATA GetRootAsROOM_DATA(ByteBuffer _bb) { return GetRootAsROOM_DATA(_bb, new ROOM_DATA()); }
    /// <summary>
    /// The int at Position is an offset relative to Position, so adding Position gives the table's
    /// absolute start. Passing an existing obj rebinds it instead of allocating.
    /// </summary>
    public static ROOM_DATA GetRootAsROOM_DATA(ByteBuffer _bb, ROOM_DATA obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public ROOM_DATA __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    /// <summary>
    /// The vtable offset is 4 + 2 × slot, so slot 0 (CHANNEL) is 4 and slot 7 (MEMBERLIST) is 18.
    /// </summary>
    public int CHANNEL { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
    public int QUESTID { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
    public string OWNERNAME { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetOWNERNAMEBytes() { return __vector_as_arraysegment(8); }
    /// <summary>
    /// The bool is stored as one byte, and any nonzero byte reads as true.
    /// </summary>
    public bool PRIVATE { get { int o = __offset(10); return o != 0 ? 0 != bb.Get(o + bb_pos) : false; } }
    public int NESTTYPE { get { int o = __offset(12); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
    public bool STARTED { get { int o = __offset(14); return o != 0 ? 0 != bb.Get(o + bb_pos) : false; } }
    public int ERRORCODE { get { int o = __offset(16); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
    /// <summary>
    /// __vector gives the first element, and each element is a 4-byte offset to a string, so index
    /// 2 sits at +8. j is not checked, so callers keep it below MEMBERLISTLength.
    /// </summary>
    public string GetMEMBERLIST(int j) { int o = __offset(18); return o != 0 ? __string(__vector(o) + j * 4) : null; }
    public int MEMBERLISTLength { get { int o = __offset(18); return o != 0 ? __vector_len(o) : 0; } }

    /// <summary>
    /// The string and vector offsets must be created before this call, because a table cannot be
    /// started while another object is being built. Their default value of 0 matches the AddOffset
    /// default, so those fields are left out.
    /// </summary>
    public static Offset<ROOM_DATA> CreateROOM_DATA(FlatBufferBuilder builder,
        int CHANNEL = 0,
        int QUEST_ID = 0,
        StringOffset OWNER_NAMEOffset = new StringOffset(),
        bool PRIVATE = false,
        int NESTTYPE = 0,
        bool STARTED = false,
        int ERRORCODE = 0,
        VectorOffset MEMBERLISTOffset = new VectorOffset()) 
    {
        // The 4-byte fields go before the 1-byte bools to keep padding small. Where each field is
        // read from depends only on the slot index in its Add call.
        builder.StartObject(8);
        AddMEMBERLIST(builder, MEMBERLISTOffset);
        AddERRORCODE(builder, ERRORCODE);
        AddNESTTYPE(builder, NESTTYPE);
        AddOWNERNAME(builder, OWNER_NAMEOffset);
        AddQUESTID(builder, QUEST_ID);
        AddCHANNEL(builder, CHANNEL);
        AddSTARTED(builder, STARTED);
        AddPRIVATE(builder, PRIVATE);
        return EndROOM_DATA(builder);
    }

    public static void StartROOM_DATA(FlatBufferBuilder builder) { builder.StartObject(8); }
    /// <summary>
    /// When the value equals the default 0, AddInt writes nothing, and reading the missing field
    /// still yields 0.
    /// </summary>
    public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(0, CHANNEL, 0); }
    public static void AddQUESTID(FlatBufferBuilder builder, int QUESTID) { builder.AddInt(1, QUESTID, 0); }
    public static void AddOWNERNAME(FlatBufferBuilder builder, StringOffset OWNERNAMEOffset) { builder.AddOffset(2, OWNERNAMEOffset.Value, 0); }
    public static void AddPRIVATE(FlatBufferBuilder builder, bool PRIVATE) { builder.AddBool(3, PRIVATE, false); }
    public static void AddNESTTYPE(FlatBufferBuilder builder, int NESTTYPE) { builder.AddInt(4, NESTTYPE, 0); }
    public static void AddSTARTED(FlatBufferBuilder builder, bool STARTED) { builder.AddBool(5, STARTED, false); }
    public static void AddERRORCODE(FlatBufferBuilder builder, int ERRORCODE) { builder.AddInt(6, ERRORCODE, 0); }
    public static void AddMEMBERLIST(FlatBufferBuilder builder, VectorOffset MEMBERLISTOffset) { builder.AddOffset(7, MEMBERLISTOffset.Value, 0); }
    /// <summary>
    /// The builder writes back to front, so the elements are added in reverse. For data [a, b, c],
    /// c is added first and index 0 reads a.
    /// </summary>
    public static VectorOffset CreateMEMBERLISTVector(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    /// <summary>
    /// After this call, the caller adds numElems string offsets in reverse and calls
    /// builder.EndVector.
    /// </summary>
    public static void StartMEMBERLISTVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static Offset<ROOM_DATA> EndROOM_DATA(FlatBufferBuilder builder)
    {
        // EndObject writes the vtable and returns the table's offset, which is wrapped here as a
        // typed Offset.
        int o = builder.EndObject();
        return new Offset<ROOM_DATA>(o);
    }
};

public sealed class SLOT_INFO : FlatBuffers.Table {
  public SLOT_INFO() {}
  public static SLOT_INFO GetRootAsSLOT_INFO(ByteBuffer _bb) { return GetRootAsSLOT_INFO(_bb, new SLOT_INFO()); }
  public static SLOT_INFO GetRootAsSLOT_INFO(ByteBuffer _bb, SLOT_INFO obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public SLOT_INFO __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// OPEN is the table's only field, in slot 0 at vtable offset 4, and it reads false when absent.
  /// </summary>
  public bool OPEN { get { int o = __offset(4); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }

  public static Offset<SLOT_INFO> CreateSLOT_INFO(FlatBufferBuilder builder,
      bool OPEN = false) {
    builder.StartObject(1);
    AddOPEN(builder, OPEN);
    return EndSLOT_INFO(builder);
  }

  public static void StartSLOT_INFO(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// A false value matches the default, so the field is omitted and reads back as false.
  /// </summary>
  public static void AddOPEN(FlatBufferBuilder builder, bool OPEN) { builder.AddBool(0, OPEN, false); }
  public static Offset<SLOT_INFO> EndSLOT_INFO(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<SLOT_INFO>(o);
  }
};
}
