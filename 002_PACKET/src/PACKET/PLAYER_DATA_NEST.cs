/*
 * Reads and writes a player record in FlatBuffers form. The getters read each field in place from
 * a ByteBuffer, and the static helpers build the same record in a FlatBufferBuilder. Each field
 * has a fixed slot number, and the reader finds slot n at vtable offset 4 + 2n, so the Add methods
 * and the getters must agree on those numbers. Strings and the four nested vectors must be created
 * in the builder before the table is started. Their offsets are then passed to the Add methods or
 * to CreatePLAYER_DATA_NEST.
 */
namespace PACKET
{

using System;
using FlatBuffers;

/// <summary>
/// Holds only the buffer and table start inherited from Table, and every property looks its field
/// up again on each access, so one instance can be pointed at another record with __init.
/// </summary>
public sealed class PLAYER_DATA_NEST : Table {
  /// <summary>
  /// Allocates a new reader on each call, while the other overload lets the caller reuse an
  /// instance.
  /// </summary>
  public static PLAYER_DATA_NEST GetRootAsPLAYER_DATA_NEST(ByteBuffer _bb) { return GetRootAsPLAYER_DATA_NEST(_bb, new PLAYER_DATA_NEST()); }
  /// <summary>
  /// The four bytes at the buffer's current Position hold the distance to the root table, and
  /// adding Position gives the absolute start; for example, Position 0 with a stored 12 puts the
  /// table at byte 12.
  /// </summary>
  public static PLAYER_DATA_NEST GetRootAsPLAYER_DATA_NEST(ByteBuffer _bb, PLAYER_DATA_NEST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  /// <summary>
  /// Points this instance at a table start and returns it, which lets GetRootAs and the vector
  /// getters fill a caller-supplied object.
  /// </summary>
  public PLAYER_DATA_NEST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// __offset(4) looks up slot 0 in the vtable and gives 0 when the field was never written, in
  /// which case null comes back; other slots follow offset 4 + 2 × slot, so NAME at slot 3 reads
  /// offset 10.
  /// </summary>
  public string USERINDEX { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  /// <summary>
  /// Gives the string's raw UTF-8 bytes as a segment of the underlying buffer, or null when the
  /// field is absent.
  /// </summary>
  public ArraySegment<Byte>? GetUSERINDEXBytes() { return __vector_as_arraysegment(4); }
  public string CHARACTERID { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetCHARACTERIDBytes() { return __vector_as_arraysegment(6); }
  public string ACCTID { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetACCTIDBytes() { return __vector_as_arraysegment(8); }
  public string NAME { get { int o = __offset(10); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetNAMEBytes() { return __vector_as_arraysegment(10); }
  /// <summary>
  /// A missing numeric field reads as 0, the same default AddCLASSTYPE passes, so a 0 that was
  /// written and a field never written look the same to the reader.
  /// </summary>
  public int CLASSTYPE { get { int o = __offset(12); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int LEVEL { get { int o = __offset(14); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int PROMOTIONLEVEL { get { int o = __offset(16); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  /// <summary>
  /// Stored as one byte, so any nonzero byte reads as true, and an absent field reads as false.
  /// </summary>
  public bool READY { get { int o = __offset(18); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }
  public bool HOST { get { int o = __offset(20); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }
  public int SLOTNUM { get { int o = __offset(22); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public string HAIRTYPE { get { int o = __offset(24); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetHAIRTYPEBytes() { return __vector_as_arraysegment(24); }
  public string HAIRCOLOR1 { get { int o = __offset(26); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetHAIRCOLOR1Bytes() { return __vector_as_arraysegment(26); }
  public string HAIRCOLOR2 { get { int o = __offset(28); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetHAIRCOLOR2Bytes() { return __vector_as_arraysegment(28); }
  public string HAIRCOLOR3 { get { int o = __offset(30); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetHAIRCOLOR3Bytes() { return __vector_as_arraysegment(30); }
  /// <summary>
  /// Absent float fields read as 0, matching the 0.0 default passed by AddHAIRSHINIESS.
  /// </summary>
  public float HAIRSHINIESS { get { int o = __offset(32); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
  public float HAIRINTENSITY { get { int o = __offset(34); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
  public string EYECOLOR { get { int o = __offset(36); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetEYECOLORBytes() { return __vector_as_arraysegment(36); }
  public string EYESFORMPATH { get { int o = __offset(38); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetEYESFORMPATHBytes() { return __vector_as_arraysegment(38); }
  public string MAKEUPPATH { get { int o = __offset(40); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<Byte>? GetMAKEUPPATHBytes() { return __vector_as_arraysegment(40); }
  /// <summary>
  /// Allocates a fresh EQUIP_NEST for each element read.
  /// </summary>
  public EQUIP_NEST GetEQUIPS(int j) { return GetEQUIPS(new EQUIP_NEST(), j); }
  /// <summary>
  /// Each element is a 4-byte offset to a separate EQUIP_NEST table, so element j sits at the
  /// vector start plus j × 4 and __indirect follows it; j = 2 reads the offset 8 bytes in. No
  /// bounds check is made here, so j must stay below EQUIPSLength.
  /// </summary>
  public EQUIP_NEST GetEQUIPS(EQUIP_NEST obj, int j) { int o = __offset(42); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  /// <summary>
  /// Returns 0 both for an empty vector and for a record written without one.
  /// </summary>
  public int EQUIPSLength { get { int o = __offset(42); return o != 0 ? __vector_len(o) : 0; } }
  public AVATAR_NEST GetAVATARS(int j) { return GetAVATARS(new AVATAR_NEST(), j); }
  /// <summary>
  /// Same layout as GetEQUIPS, here for slot 20 at vtable offset 44.
  /// </summary>
  public AVATAR_NEST GetAVATARS(AVATAR_NEST obj, int j) { int o = __offset(44); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int AVATARSLength { get { int o = __offset(44); return o != 0 ? __vector_len(o) : 0; } }
  public ACC_INT_STAT GetACCSTATSINT(int j) { return GetACCSTATSINT(new ACC_INT_STAT(), j); }
  public ACC_INT_STAT GetACCSTATSINT(ACC_INT_STAT obj, int j) { int o = __offset(46); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int ACCSTATSINTLength { get { int o = __offset(46); return o != 0 ? __vector_len(o) : 0; } }
  public ACC_FLOAT_STAT GetACCSTATSFLOAT(int j) { return GetACCSTATSFLOAT(new ACC_FLOAT_STAT(), j); }
  public ACC_FLOAT_STAT GetACCSTATSFLOAT(ACC_FLOAT_STAT obj, int j) { int o = __offset(48); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int ACCSTATSFLOATLength { get { int o = __offset(48); return o != 0 ? __vector_len(o) : 0; } }

  /// <summary>
  /// Writes a whole record in one call. Every string and vector offset must already exist in this
  /// builder, because a string or vector cannot be started while a table is open. Offsets left at
  /// their default are omitted.
  /// </summary>
  public static Offset<PLAYER_DATA_NEST> CreatePLAYER_DATA_NEST(FlatBufferBuilder builder,
      [System.Runtime.InteropServices.Optional] StringOffset USER_INDEXOffset,
      [System.Runtime.InteropServices.Optional] StringOffset CHARACTER_IDOffset,
      [System.Runtime.InteropServices.Optional] StringOffset ACCT_IDOffset,
      [System.Runtime.InteropServices.Optional] StringOffset NAMEOffset,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(0)]int CLASSTYPE,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(0)]int LEVEL,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(0)]int PROMOTIONLEVEL,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(false)]bool READY,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(false)]bool HOST,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(0)]int SLOTNUM,
      [System.Runtime.InteropServices.Optional] StringOffset HAIRTYPEOffset,
      [System.Runtime.InteropServices.Optional] StringOffset HAIRCOLOR1Offset,
      [System.Runtime.InteropServices.Optional] StringOffset HAIRCOLOR2Offset,
      [System.Runtime.InteropServices.Optional] StringOffset HAIRCOLOR3Offset,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(0.0f)]float HAIRSHINIESS,
      [System.Runtime.InteropServices.Optional] [System.Runtime.InteropServices.DefaultParameterValue(0.0f)]float HAIRINTENSITY,
      [System.Runtime.InteropServices.Optional] StringOffset EYECOLOROffset,
      [System.Runtime.InteropServices.Optional] StringOffset EYESFORMPATHOffset,
      [System.Runtime.InteropServices.Optional] StringOffset MAKEUPPATHOffset,
      [System.Runtime.InteropServices.Optional] VectorOffset EQUIPSOffset,
      [System.Runtime.InteropServices.Optional] VectorOffset AVATARSOffset,
      [System.Runtime.InteropServices.Optional] VectorOffset ACCSTATS_INTOffset,
      [System.Runtime.InteropServices.Optional] VectorOffset ACCSTATS_FLOATOffset) {
    // Opens a table with 23 slots, numbered 0 to 22 as used by the Add methods below.
    builder.StartObject(23);
    // Fields go in with the 4-byte offsets, ints and floats first and the two 1-byte bools last,
    // which keeps alignment padding small. This order does not change slot numbers or what readers
    // see.
    PLAYER_DATA_NEST.AddACCSTATSFLOAT(builder, ACCSTATS_FLOATOffset);
    PLAYER_DATA_NEST.AddACCSTATSINT(builder, ACCSTATS_INTOffset);
    PLAYER_DATA_NEST.AddAVATARS(builder, AVATARSOffset);
    PLAYER_DATA_NEST.AddEQUIPS(builder, EQUIPSOffset);
    PLAYER_DATA_NEST.AddMAKEUPPATH(builder, MAKEUPPATHOffset);
    PLAYER_DATA_NEST.AddEYESFORMPATH(builder, EYESFORMPATHOffset);
    PLAYER_DATA_NEST.AddEYECOLOR(builder, EYECOLOROffset);
    PLAYER_DATA_NEST.AddHAIRINTENSITY(builder, HAIRINTENSITY);
    PLAYER_DATA_NEST.AddHAIRSHINIESS(builder, HAIRSHINIESS);
    PLAYER_DATA_NEST.AddHAIRCOLOR3(builder, HAIRCOLOR3Offset);
    PLAYER_DATA_NEST.AddHAIRCOLOR2(builder, HAIRCOLOR2Offset);
    PLAYER_DATA_NEST.AddHAIRCOLOR1(builder, HAIRCOLOR1Offset);
    PLAYER_DATA_NEST.AddHAIRTYPE(builder, HAIRTYPEOffset);
    PLAYER_DATA_NEST.AddSLOTNUM(builder, SLOTNUM);
    PLAYER_DATA_NEST.AddPROMOTIONLEVEL(builder, PROMOTIONLEVEL);
    PLAYER_DATA_NEST.AddLEVEL(builder, LEVEL);
    PLAYER_DATA_NEST.AddCLASSTYPE(builder, CLASSTYPE);
    PLAYER_DATA_NEST.AddNAME(builder, NAMEOffset);
    PLAYER_DATA_NEST.AddACCTID(builder, ACCT_IDOffset);
    PLAYER_DATA_NEST.AddCHARACTERID(builder, CHARACTER_IDOffset);
    PLAYER_DATA_NEST.AddUSERINDEX(builder, USER_INDEXOffset);
    PLAYER_DATA_NEST.AddHOST(builder, HOST);
    PLAYER_DATA_NEST.AddREADY(builder, READY);
    return PLAYER_DATA_NEST.EndPLAYER_DATA_NEST(builder);
  }

  /// <summary>
  /// Starts the same 23-slot table for callers who add fields one by one. They must finish with
  /// EndPLAYER_DATA_NEST before starting another table.
  /// </summary>
  public static void StartPLAYER_DATA_NEST(FlatBufferBuilder builder) { builder.StartObject(23); }
  /// <summary>
  /// The last argument is the default: an offset of 0, meaning no string was supplied, is skipped
  /// unless the builder forces defaults, so USERINDEX later reads as null.
  /// </summary>
  public static void AddUSERINDEX(FlatBufferBuilder builder, StringOffset USERINDEXOffset) { builder.AddOffset(0, USERINDEXOffset.Value, 0); }
  public static void AddCHARACTERID(FlatBufferBuilder builder, StringOffset CHARACTERIDOffset) { builder.AddOffset(1, CHARACTERIDOffset.Value, 0); }
  public static void AddACCTID(FlatBufferBuilder builder, StringOffset ACCTIDOffset) { builder.AddOffset(2, ACCTIDOffset.Value, 0); }
  public static void AddNAME(FlatBufferBuilder builder, StringOffset NAMEOffset) { builder.AddOffset(3, NAMEOffset.Value, 0); }
  public static void AddCLASSTYPE(FlatBufferBuilder builder, int CLASSTYPE) { builder.AddInt(4, CLASSTYPE, 0); }
  public static void AddLEVEL(FlatBufferBuilder builder, int LEVEL) { builder.AddInt(5, LEVEL, 0); }
  public static void AddPROMOTIONLEVEL(FlatBufferBuilder builder, int PROMOTIONLEVEL) { builder.AddInt(6, PROMOTIONLEVEL, 0); }
  /// <summary>
  /// Slot 7 is added last in CreatePLAYER_DATA_NEST but is still read through vtable offset 18.
  /// </summary>
  public static void AddREADY(FlatBufferBuilder builder, bool READY) { builder.AddBool(7, READY, false); }
  public static void AddHOST(FlatBufferBuilder builder, bool HOST) { builder.AddBool(8, HOST, false); }
  public static void AddSLOTNUM(FlatBufferBuilder builder, int SLOTNUM) { builder.AddInt(9, SLOTNUM, 0); }
  public static void AddHAIRTYPE(FlatBufferBuilder builder, StringOffset HAIRTYPEOffset) { builder.AddOffset(10, HAIRTYPEOffset.Value, 0); }
  public static void AddHAIRCOLOR1(FlatBufferBuilder builder, StringOffset HAIRCOLOR1Offset) { builder.AddOffset(11, HAIRCOLOR1Offset.Value, 0); }
  public static void AddHAIRCOLOR2(FlatBufferBuilder builder, StringOffset HAIRCOLOR2Offset) { builder.AddOffset(12, HAIRCOLOR2Offset.Value, 0); }
  public static void AddHAIRCOLOR3(FlatBufferBuilder builder, StringOffset HAIRCOLOR3Offset) { builder.AddOffset(13, HAIRCOLOR3Offset.Value, 0); }
  /// <summary>
  /// The 0.0 default means a shininess of exactly 0 is normally not stored, and the getter's
  /// fallback of 0 gives the same value back.
  /// </summary>
  public static void AddHAIRSHINIESS(FlatBufferBuilder builder, float HAIRSHINIESS) { builder.AddFloat(14, HAIRSHINIESS, 0.0); }
  public static void AddHAIRINTENSITY(FlatBufferBuilder builder, float HAIRINTENSITY) { builder.AddFloat(15, HAIRINTENSITY, 0.0); }
  public static void AddEYECOLOR(FlatBufferBuilder builder, StringOffset EYECOLOROffset) { builder.AddOffset(16, EYECOLOROffset.Value, 0); }
  public static void AddEYESFORMPATH(FlatBufferBuilder builder, StringOffset EYESFORMPATHOffset) { builder.AddOffset(17, EYESFORMPATHOffset.Value, 0); }
  public static void AddMAKEUPPATH(FlatBufferBuilder builder, StringOffset MAKEUPPATHOffset) { builder.AddOffset(18, MAKEUPPATHOffset.Value, 0); }
  public static void AddEQUIPS(FlatBufferBuilder builder, VectorOffset EQUIPSOffset) { builder.AddOffset(19, EQUIPSOffset.Value, 0); }
  /// <summary>
  /// The builder writes back to front, so elements are added from last to first to leave data[0] as
  /// element 0. StartVector takes the element size of 4 bytes, the count and 4-byte alignment. An
  /// empty array yields a zero-length vector.
  /// </summary>
  public static VectorOffset CreateEQUIPSVector(FlatBufferBuilder builder, Offset<EQUIP_NEST>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// For manual filling: after this call, the caller adds numElems offsets in reverse order, then
  /// calls the builder's EndVector to get the VectorOffset.
  /// </summary>
  public static void StartEQUIPSVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddAVATARS(FlatBufferBuilder builder, VectorOffset AVATARSOffset) { builder.AddOffset(20, AVATARSOffset.Value, 0); }
  public static VectorOffset CreateAVATARSVector(FlatBufferBuilder builder, Offset<AVATAR_NEST>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartAVATARSVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddACCSTATSINT(FlatBufferBuilder builder, VectorOffset ACCSTATSINTOffset) { builder.AddOffset(21, ACCSTATSINTOffset.Value, 0); }
  public static VectorOffset CreateACCSTATSINTVector(FlatBufferBuilder builder, Offset<ACC_INT_STAT>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartACCSTATSINTVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddACCSTATSFLOAT(FlatBufferBuilder builder, VectorOffset ACCSTATSFLOATOffset) { builder.AddOffset(22, ACCSTATSFLOATOffset.Value, 0); }
  public static VectorOffset CreateACCSTATSFLOATVector(FlatBufferBuilder builder, Offset<ACC_FLOAT_STAT>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartACCSTATSFLOATVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<PLAYER_DATA_NEST> EndPLAYER_DATA_NEST(FlatBufferBuilder builder) {
    // EndObject writes the vtable for the fields added since StartObject and returns the table's
    // offset, which can be stored in a parent table or passed to the builder's Finish.
    int o = builder.EndObject();
    return new Offset<PLAYER_DATA_NEST>(o);
  }
};


}
