namespace PACKET
{
using System;
using FlatBuffers;

public sealed class REQ_CREATE_NEST : Table {
  public static REQ_CREATE_NEST GetRootAsREQ_CREATE_NEST(ByteBuffer _bb) { return GetRootAsREQ_CREATE_NEST(_bb, new REQ_CREATE_NEST()); }
  public static REQ_CREATE_NEST GetRootAsREQ_CREATE_NEST(ByteBuffer _bb, REQ_CREATE_NEST obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public REQ_CREATE_NEST __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public int QUESTID { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public string ACCTID { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetACCTIDBytes() { return __vector_as_span(6); }
#else
  public ArraySegment<byte>? GetACCTIDBytes() { return __vector_as_arraysegment(6); }
#endif
  public string USERNAME { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUSERNAMEBytes() { return __vector_as_span(8); }
#else
  public ArraySegment<byte>? GetUSERNAMEBytes() { return __vector_as_arraysegment(8); }
#endif
  public string HASH { get { int o = __offset(10); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetHASHBytes() { return __vector_as_span(10); }
#else
  public ArraySegment<byte>? GetHASHBytes() { return __vector_as_arraysegment(10); }
#endif
  public string USERINDEX { get { int o = __offset(12); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUSERINDEXBytes() { return __vector_as_span(12); }
#else
  public ArraySegment<byte>? GetUSERINDEXBytes() { return __vector_as_arraysegment(12); }
#endif
  public string CHARACTERID { get { int o = __offset(14); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetCHARACTERIDBytes() { return __vector_as_span(14); }
#else
  public ArraySegment<byte>? GetCHARACTERIDBytes() { return __vector_as_arraysegment(14); }
#endif
  public int CLASSTYPE { get { int o = __offset(16); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int LEVEL { get { int o = __offset(18); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int PROMOTIONLEVEL { get { int o = __offset(20); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public string HAIRTYPE { get { int o = __offset(22); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetHAIRTYPEBytes() { return __vector_as_span(22); }
#else
  public ArraySegment<byte>? GetHAIRTYPEBytes() { return __vector_as_arraysegment(22); }
#endif
  public string HAIRCOLOR1 { get { int o = __offset(24); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetHAIRCOLOR1Bytes() { return __vector_as_span(24); }
#else
  public ArraySegment<byte>? GetHAIRCOLOR1Bytes() { return __vector_as_arraysegment(24); }
#endif
  public string HAIRCOLOR2 { get { int o = __offset(26); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetHAIRCOLOR2Bytes() { return __vector_as_span(26); }
#else
  public ArraySegment<byte>? GetHAIRCOLOR2Bytes() { return __vector_as_arraysegment(26); }
#endif
  public string HAIRCOLOR3 { get { int o = __offset(28); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetHAIRCOLOR3Bytes() { return __vector_as_span(28); }
#else
  public ArraySegment<byte>? GetHAIRCOLOR3Bytes() { return __vector_as_arraysegment(28); }
#endif
  public float HAIRSHINIESS { get { int o = __offset(30); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0.0f; } }
  public float HAIRINTENSITY { get { int o = __offset(32); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0.0f; } }
  public string EYECOLOR { get { int o = __offset(34); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetEYECOLORBytes() { return __vector_as_span(34); }
#else
  public ArraySegment<byte>? GetEYECOLORBytes() { return __vector_as_arraysegment(34); }
#endif
  public string EYESFORMPATH { get { int o = __offset(36); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetEYESFORMPATHBytes() { return __vector_as_span(36); }
#else
  public ArraySegment<byte>? GetEYESFORMPATHBytes() { return __vector_as_arraysegment(36); }
#endif
  public string MAKEUPPATH { get { int o = __offset(38); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetMAKEUPPATHBytes() { return __vector_as_span(38); }
#else
  public ArraySegment<byte>? GetMAKEUPPATHBytes() { return __vector_as_arraysegment(38); }
#endif
  public EQUIP_NEST GetEQUIPS(int j) { return GetEQUIPS(new EQUIP_NEST(), j); }
  public EQUIP_NEST GetEQUIPS(EQUIP_NEST obj, int j) { int o = __offset(40); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int EQUIPSLength { get { int o = __offset(40); return o != 0 ? __vector_len(o) : 0; } }
  public AVATAR_NEST GetAVATARS(int j) { return GetAVATARS(new AVATAR_NEST(), j); }
  public AVATAR_NEST GetAVATARS(AVATAR_NEST obj, int j) { int o = __offset(42); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int AVATARSLength { get { int o = __offset(42); return o != 0 ? __vector_len(o) : 0; } }
  public bool PRIVATE { get { int o = __offset(44); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }
  public int NESTTYPE { get { int o = __offset(46); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public string GetBLACKLIST(int j) { int o = __offset(48); return o != 0 ? __string(__vector(o) + j * 4) : null; }
  public int BLACKLISTLength { get { int o = __offset(48); return o != 0 ? __vector_len(o) : 0; } }
  public ACC_INT_STAT GetACCSTATSINT(int j) { return GetACCSTATSINT(new ACC_INT_STAT(), j); }
  public ACC_INT_STAT GetACCSTATSINT(ACC_INT_STAT obj, int j) { int o = __offset(50); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int ACCSTATSINTLength { get { int o = __offset(50); return o != 0 ? __vector_len(o) : 0; } }
  public ACC_FLOAT_STAT GetACCSTATSFLOAT(int j) { return GetACCSTATSFLOAT(new ACC_FLOAT_STAT(), j); }
  public ACC_FLOAT_STAT GetACCSTATSFLOAT(ACC_FLOAT_STAT obj, int j) { int o = __offset(52); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int ACCSTATSFLOATLength { get { int o = __offset(52); return o != 0 ? __vector_len(o) : 0; } }
  // Field 25: the creator as one PLAYER_DATA_NEST, as the nest code sends it.
  public PLAYER_DATA_NEST DATA { get { return GetDATA(new PLAYER_DATA_NEST()); } }
  public PLAYER_DATA_NEST GetDATA(PLAYER_DATA_NEST obj) { int o = __offset(54); return o != 0 ? obj.__init(__indirect(o + bb_pos), bb) : null; }

  public static Offset<REQ_CREATE_NEST> CreateREQ_CREATE_NEST(FlatBufferBuilder builder,
      Offset<PLAYER_DATA_NEST> DATAOffset,
      int QUESTID,
      VectorOffset BLACKLISTOffset,
      int NESTTYPE) {
    builder.StartObject(26);
    REQ_CREATE_NEST.AddDATA(builder, DATAOffset);
    REQ_CREATE_NEST.AddBLACKLIST(builder, BLACKLISTOffset);
    REQ_CREATE_NEST.AddNESTTYPE(builder, NESTTYPE);
    REQ_CREATE_NEST.AddQUESTID(builder, QUESTID);
    return REQ_CREATE_NEST.EndREQ_CREATE_NEST(builder);
  }

  public static Offset<REQ_CREATE_NEST> CreateREQ_CREATE_NEST(FlatBufferBuilder builder,
      int QUEST_ID = 0,
      StringOffset ACCT_IDOffset = default(StringOffset),
      StringOffset USER_NAMEOffset = default(StringOffset),
      StringOffset HASHOffset = default(StringOffset),
      StringOffset USER_INDEXOffset = default(StringOffset),
      StringOffset CHARACTER_IDOffset = default(StringOffset),
      int CLASSTYPE = 0,
      int LEVEL = 0,
      int PROMOTIONLEVEL = 0,
      StringOffset HAIRTYPEOffset = default(StringOffset),
      StringOffset HAIRCOLOR1Offset = default(StringOffset),
      StringOffset HAIRCOLOR2Offset = default(StringOffset),
      StringOffset HAIRCOLOR3Offset = default(StringOffset),
      float HAIRSHINIESS = 0.0f,
      float HAIRINTENSITY = 0.0f,
      StringOffset EYECOLOROffset = default(StringOffset),
      StringOffset EYESFORMPATHOffset = default(StringOffset),
      StringOffset MAKEUPPATHOffset = default(StringOffset),
      VectorOffset EQUIPSOffset = default(VectorOffset),
      VectorOffset AVATARSOffset = default(VectorOffset),
      bool PRIVATE = false,
      int NESTTYPE = 0,
      VectorOffset BLACKLISTOffset = default(VectorOffset),
      VectorOffset ACCSTATS_INTOffset = default(VectorOffset),
      VectorOffset ACCSTATS_FLOATOffset = default(VectorOffset)) {
    builder.StartObject(25);
    REQ_CREATE_NEST.AddACCSTATSFLOAT(builder, ACCSTATS_FLOATOffset);
    REQ_CREATE_NEST.AddACCSTATSINT(builder, ACCSTATS_INTOffset);
    REQ_CREATE_NEST.AddBLACKLIST(builder, BLACKLISTOffset);
    REQ_CREATE_NEST.AddNESTTYPE(builder, NESTTYPE);
    REQ_CREATE_NEST.AddAVATARS(builder, AVATARSOffset);
    REQ_CREATE_NEST.AddEQUIPS(builder, EQUIPSOffset);
    REQ_CREATE_NEST.AddMAKEUPPATH(builder, MAKEUPPATHOffset);
    REQ_CREATE_NEST.AddEYESFORMPATH(builder, EYESFORMPATHOffset);
    REQ_CREATE_NEST.AddEYECOLOR(builder, EYECOLOROffset);
    REQ_CREATE_NEST.AddHAIRINTENSITY(builder, HAIRINTENSITY);
    REQ_CREATE_NEST.AddHAIRSHINIESS(builder, HAIRSHINIESS);
    REQ_CREATE_NEST.AddHAIRCOLOR3(builder, HAIRCOLOR3Offset);
    REQ_CREATE_NEST.AddHAIRCOLOR2(builder, HAIRCOLOR2Offset);
    REQ_CREATE_NEST.AddHAIRCOLOR1(builder, HAIRCOLOR1Offset);
    REQ_CREATE_NEST.AddHAIRTYPE(builder, HAIRTYPEOffset);
    REQ_CREATE_NEST.AddPROMOTIONLEVEL(builder, PROMOTIONLEVEL);
    REQ_CREATE_NEST.AddLEVEL(builder, LEVEL);
    REQ_CREATE_NEST.AddCLASSTYPE(builder, CLASSTYPE);
    REQ_CREATE_NEST.AddCHARACTERID(builder, CHARACTER_IDOffset);
    REQ_CREATE_NEST.AddUSERINDEX(builder, USER_INDEXOffset);
    REQ_CREATE_NEST.AddHASH(builder, HASHOffset);
    REQ_CREATE_NEST.AddUSERNAME(builder, USER_NAMEOffset);
    REQ_CREATE_NEST.AddACCTID(builder, ACCT_IDOffset);
    REQ_CREATE_NEST.AddQUESTID(builder, QUEST_ID);
    REQ_CREATE_NEST.AddPRIVATE(builder, PRIVATE);
    return REQ_CREATE_NEST.EndREQ_CREATE_NEST(builder);
  }

  public static void StartREQ_CREATE_NEST(FlatBufferBuilder builder) { builder.StartObject(25); }
  public static void AddQUESTID(FlatBufferBuilder builder, int QUESTID) { builder.AddInt(0, QUESTID, 0); }
  public static void AddACCTID(FlatBufferBuilder builder, StringOffset ACCTIDOffset) { builder.AddOffset(1, ACCTIDOffset.Value, 0); }
  public static void AddUSERNAME(FlatBufferBuilder builder, StringOffset USERNAMEOffset) { builder.AddOffset(2, USERNAMEOffset.Value, 0); }
  public static void AddHASH(FlatBufferBuilder builder, StringOffset HASHOffset) { builder.AddOffset(3, HASHOffset.Value, 0); }
  public static void AddUSERINDEX(FlatBufferBuilder builder, StringOffset USERINDEXOffset) { builder.AddOffset(4, USERINDEXOffset.Value, 0); }
  public static void AddCHARACTERID(FlatBufferBuilder builder, StringOffset CHARACTERIDOffset) { builder.AddOffset(5, CHARACTERIDOffset.Value, 0); }
  public static void AddCLASSTYPE(FlatBufferBuilder builder, int CLASSTYPE) { builder.AddInt(6, CLASSTYPE, 0); }
  public static void AddLEVEL(FlatBufferBuilder builder, int LEVEL) { builder.AddInt(7, LEVEL, 0); }
  public static void AddPROMOTIONLEVEL(FlatBufferBuilder builder, int PROMOTIONLEVEL) { builder.AddInt(8, PROMOTIONLEVEL, 0); }
  public static void AddHAIRTYPE(FlatBufferBuilder builder, StringOffset HAIRTYPEOffset) { builder.AddOffset(9, HAIRTYPEOffset.Value, 0); }
  public static void AddHAIRCOLOR1(FlatBufferBuilder builder, StringOffset HAIRCOLOR1Offset) { builder.AddOffset(10, HAIRCOLOR1Offset.Value, 0); }
  public static void AddHAIRCOLOR2(FlatBufferBuilder builder, StringOffset HAIRCOLOR2Offset) { builder.AddOffset(11, HAIRCOLOR2Offset.Value, 0); }
  public static void AddHAIRCOLOR3(FlatBufferBuilder builder, StringOffset HAIRCOLOR3Offset) { builder.AddOffset(12, HAIRCOLOR3Offset.Value, 0); }
  public static void AddHAIRSHINIESS(FlatBufferBuilder builder, float HAIRSHINIESS) { builder.AddFloat(13, HAIRSHINIESS, 0.0); }
  public static void AddHAIRINTENSITY(FlatBufferBuilder builder, float HAIRINTENSITY) { builder.AddFloat(14, HAIRINTENSITY, 0.0); }
  public static void AddEYECOLOR(FlatBufferBuilder builder, StringOffset EYECOLOROffset) { builder.AddOffset(15, EYECOLOROffset.Value, 0); }
  public static void AddEYESFORMPATH(FlatBufferBuilder builder, StringOffset EYESFORMPATHOffset) { builder.AddOffset(16, EYESFORMPATHOffset.Value, 0); }
  public static void AddMAKEUPPATH(FlatBufferBuilder builder, StringOffset MAKEUPPATHOffset) { builder.AddOffset(17, MAKEUPPATHOffset.Value, 0); }
  public static void AddEQUIPS(FlatBufferBuilder builder, VectorOffset EQUIPSOffset) { builder.AddOffset(18, EQUIPSOffset.Value, 0); }
  public static VectorOffset CreateEQUIPSVector(FlatBufferBuilder builder, Offset<EQUIP_NEST>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartEQUIPSVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddAVATARS(FlatBufferBuilder builder, VectorOffset AVATARSOffset) { builder.AddOffset(19, AVATARSOffset.Value, 0); }
  public static VectorOffset CreateAVATARSVector(FlatBufferBuilder builder, Offset<AVATAR_NEST>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartAVATARSVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddPRIVATE(FlatBufferBuilder builder, bool PRIVATE) { builder.AddBool(20, PRIVATE, false); }
  public static void AddNESTTYPE(FlatBufferBuilder builder, int NESTTYPE) { builder.AddInt(21, NESTTYPE, 0); }
  public static void AddBLACKLIST(FlatBufferBuilder builder, VectorOffset BLACKLISTOffset) { builder.AddOffset(22, BLACKLISTOffset.Value, 0); }
  public static VectorOffset CreateBLACKLISTVector(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartBLACKLISTVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddACCSTATSINT(FlatBufferBuilder builder, VectorOffset ACCSTATSINTOffset) { builder.AddOffset(23, ACCSTATSINTOffset.Value, 0); }
  public static VectorOffset CreateACCSTATSINTVector(FlatBufferBuilder builder, Offset<ACC_INT_STAT>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartACCSTATSINTVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddACCSTATSFLOAT(FlatBufferBuilder builder, VectorOffset ACCSTATSFLOATOffset) { builder.AddOffset(24, ACCSTATSFLOATOffset.Value, 0); }
  public static VectorOffset CreateACCSTATSFLOATVector(FlatBufferBuilder builder, Offset<ACC_FLOAT_STAT>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartACCSTATSFLOATVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddDATA(FlatBufferBuilder builder, Offset<PLAYER_DATA_NEST> DATAOffset) { builder.AddOffset(25, DATAOffset.Value, 0); }
  public static Offset<REQ_CREATE_NEST> EndREQ_CREATE_NEST(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<REQ_CREATE_NEST>(o);
  }
};


}
