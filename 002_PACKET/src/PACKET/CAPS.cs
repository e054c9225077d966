/*
 * Declares FlatBuffers table accessors and builders for a set of response messages. Each sealed
 * class reads its fields lazily from a shared ByteBuffer. A GetRootAs method finds the table from
 * the root offset at the buffer's Position, and each property looks up its field through the
 * vtable, returning a default when the field is absent. Writing goes the other way, through a
 * FlatBufferBuilder: strings and vectors are created first, then StartObject, one Add per field,
 * and EndObject, which yields the table's offset. Each Create method bundles that Start/Add/End
 * sequence into one call.
 */
namespace PACKET
{
  using global::System;
  using global::FlatBuffers;

  /// <summary>
  /// RES_MOVE carries a character id string, four floats and a bool. An accessor holds only a
  /// position into the buffer, so the buffer must stay unchanged while the accessor is in use.
  /// </summary>
  public sealed class RES_MOVE : Table {
    public static RES_MOVE GetRootAsRES_MOVE(ByteBuffer _bb) { return GetRootAsRES_MOVE(_bb, new RES_MOVE()); }
    /// <summary>
    /// The root of a finished buffer is a 4-byte offset stored at the buffer's current Position.
    /// Adding Position turns it into the absolute start of the table; with Position 0 and a stored
    /// value of 12, the table begins at byte 12. Passing an existing obj reuses it instead of
    /// allocating a new one.
    /// </summary>
    public static RES_MOVE GetRootAsRES_MOVE(ByteBuffer _bb, RES_MOVE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    /// <summary>
    /// Rebinds this accessor to a table start and a buffer and returns itself, so one instance can
    /// be pointed at many tables in turn.
    /// </summary>
    public RES_MOVE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    /// <summary>
    /// __offset takes the vtable slot 4 + 2 × field index (CHARACTERID is field 0, so slot 4) and
    /// returns 0 when the table has no such field, in which case null comes back. Slot numbers here
    /// must stay in step with the field indexes used by the Add methods.
    /// </summary>
    public string CHARACTERID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    /// <summary>
    /// Gives the raw UTF-8 bytes of the same field without decoding a string, or null when the
    /// field is absent.
    /// </summary>
    public ArraySegment<byte>? GetCHARACTERIDBytes() { return __vector_as_arraysegment(4); }
    /// <summary>
    /// POSX is field 1, read from slot 6. An absent field reads as 0, which is also the value a
    /// writer leaves out.
    /// </summary>
    public float POSX { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
    public float POSZ { get { int o = __offset(8); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
    public float ANGLE { get { int o = __offset(10); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
    public float MOVESPEEDRATE { get { int o = __offset(12); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
    /// <summary>
    /// Any nonzero byte reads as true, and a missing field reads as false.
    /// </summary>
    public bool ISPLAYER { get { int o = __offset(14); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }

    /// <summary>
    /// The character id string must already be created in the same builder, because a string cannot
    /// be written while a table is open. Leaving CHARACTER_IDOffset at its default (value 0) makes
    /// the field equal to its default, so it is not stored and reads back as null.
    /// </summary>
    public static Offset<RES_MOVE> CreateRES_MOVE(FlatBufferBuilder builder,
      StringOffset CHARACTER_IDOffset = default(StringOffset),
      float POSX = 0,
      float POSZ = 0,
      float ANGLE = 0,
      float MOVESPEEDRATE = 0,
      bool ISPLAYER = false) {
      // Reserves six field slots; the count must cover the highest field index used, which is 5.
      builder.StartObject(6);
      // The four-byte floats and the string offset are added before the one-byte bool, so larger
      // fields are written first and padding stays small. The order of Add calls does not change
      // which slot a field lands in.
      RES_MOVE.AddMOVESPEEDRATE(builder, MOVESPEEDRATE);
      RES_MOVE.AddANGLE(builder, ANGLE);
      RES_MOVE.AddPOSZ(builder, POSZ);
      RES_MOVE.AddPOSX(builder, POSX);
      RES_MOVE.AddCHARACTERID(builder, CHARACTER_IDOffset);
      RES_MOVE.AddISPLAYER(builder, ISPLAYER);
      // EndObject writes the vtable and returns the table's offset, which a caller can use as the
      // buffer root or embed in another table.
      return RES_MOVE.EndRES_MOVE(builder);
    }

    /// <summary>
    /// Start, the Add methods and End form the manual path: call Start once, then any Adds, then
    /// End, with no other object opened in between.
    /// </summary>
    public static void StartRES_MOVE(FlatBufferBuilder builder) { builder.StartObject(6); }
    /// <summary>
    /// The third argument is the default. With the builder's default settings, a value equal to it
    /// is skipped, so an unset StringOffset leaves field 0 absent.
    /// </summary>
    public static void AddCHARACTERID(FlatBufferBuilder builder, StringOffset CHARACTERIDOffset) { builder.AddOffset(0, CHARACTERIDOffset.Value, 0); }
    /// <summary>
    /// Field indexes 1 to 4 map to read slots 6, 8, 10 and 12. A value of 0 is not written, and it
    /// reads as 0 anyway.
    /// </summary>
    public static void AddPOSX(FlatBufferBuilder builder, float POSX) { builder.AddFloat(1, POSX, 0); }
    public static void AddPOSZ(FlatBufferBuilder builder, float POSZ) { builder.AddFloat(2, POSZ, 0); }
    public static void AddANGLE(FlatBufferBuilder builder, float ANGLE) { builder.AddFloat(3, ANGLE, 0); }
    public static void AddMOVESPEEDRATE(FlatBufferBuilder builder, float MOVESPEEDRATE) { builder.AddFloat(4, MOVESPEEDRATE, 0); }
    /// <summary>
    /// Field 5, read back from slot 14; false is not stored.
    /// </summary>
    public static void AddISPLAYER(FlatBufferBuilder builder, bool ISPLAYER) { builder.AddBool(5, ISPLAYER, false); }
    public static Offset<RES_MOVE> EndRES_MOVE(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_MOVE>(o);
    }
  };


  /// <summary>
  /// Single-field table holding one id string in field 0, read from slot 4; the read and build
  /// pattern is the same as in RES_MOVE.
  /// </summary>
  public sealed class RES_MOVETRIGGER : Table {
    public static RES_MOVETRIGGER GetRootAsRES_MOVETRIGGER(ByteBuffer _bb) { return GetRootAsRES_MOVETRIGGER(_bb, new RES_MOVETRIGGER()); }
    public static RES_MOVETRIGGER GetRootAsRES_MOVETRIGGER(ByteBuffer _bb, RES_MOVETRIGGER obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_MOVETRIGGER __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    /// <summary>
    /// Returns null when the writer left the id out, so callers must handle a missing id.
    /// </summary>
    public string ID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetIDBytes() { return __vector_as_arraysegment(4); }

    /// <summary>
    /// IDOffset must come from a string created in this builder before the call. With the default
    /// offset, the table is written with no fields.
    /// </summary>
    public static Offset<RES_MOVETRIGGER> CreateRES_MOVETRIGGER(FlatBufferBuilder builder,
      StringOffset IDOffset = default(StringOffset)) {
      builder.StartObject(1);
      RES_MOVETRIGGER.AddID(builder, IDOffset);
      return RES_MOVETRIGGER.EndRES_MOVETRIGGER(builder);
    }

    public static void StartRES_MOVETRIGGER(FlatBufferBuilder builder) { builder.StartObject(1); }
    public static void AddID(FlatBufferBuilder builder, StringOffset IDOffset) { builder.AddOffset(0, IDOffset.Value, 0); }
    public static Offset<RES_MOVETRIGGER> EndRES_MOVETRIGGER(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_MOVETRIGGER>(o);
    }
  };


  /// <summary>
  /// Two strings: USERID in field 0 (slot 4) and MESSAGE in field 1 (slot 6). Either may be absent
  /// on its own and then reads as null.
  /// </summary>
  public sealed class RES_NESTCHAT : Table {
    public static RES_NESTCHAT GetRootAsRES_NESTCHAT(ByteBuffer _bb) { return GetRootAsRES_NESTCHAT(_bb, new RES_NESTCHAT()); }
    public static RES_NESTCHAT GetRootAsRES_NESTCHAT(ByteBuffer _bb, RES_NESTCHAT obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NESTCHAT __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string USERID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetUSERIDBytes() { return __vector_as_arraysegment(4); }
    public string MESSAGE { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetMESSAGEBytes() { return __vector_as_arraysegment(6); }

    /// <summary>
    /// Both strings must be created before this call, since creating a string inside an open table
    /// is not allowed. The parameter USER_IDOffset feeds AddUSERID.
    /// </summary>
    public static Offset<RES_NESTCHAT> CreateRES_NESTCHAT(FlatBufferBuilder builder,
      StringOffset USER_IDOffset = default(StringOffset),
      StringOffset MESSAGEOffset = default(StringOffset)) {
      builder.StartObject(2);
      // MESSAGE is added before USERID. Both are four-byte offsets, so the order does not affect
      // layout, and each still goes to its own slot.
      RES_NESTCHAT.AddMESSAGE(builder, MESSAGEOffset);
      RES_NESTCHAT.AddUSERID(builder, USER_IDOffset);
      return RES_NESTCHAT.EndRES_NESTCHAT(builder);
    }

    public static void StartRES_NESTCHAT(FlatBufferBuilder builder) { builder.StartObject(2); }
    public static void AddUSERID(FlatBufferBuilder builder, StringOffset USERIDOffset) { builder.AddOffset(0, USERIDOffset.Value, 0); }
    public static void AddMESSAGE(FlatBufferBuilder builder, StringOffset MESSAGEOffset) { builder.AddOffset(1, MESSAGEOffset.Value, 0); }
    public static Offset<RES_NESTCHAT> EndRES_NESTCHAT(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NESTCHAT>(o);
    }
  };


  /// <summary>
  /// Three strings in fields 0 to 2 (CALLERINDEX, CALLEEINDEX, SERVERADDRESS) and an int CHANNEL in
  /// field 3, read from slot 10.
  /// </summary>
  public sealed class RES_NEST_CALL : Table {
    public static RES_NEST_CALL GetRootAsRES_NEST_CALL(ByteBuffer _bb) { return GetRootAsRES_NEST_CALL(_bb, new RES_NEST_CALL()); }
    public static RES_NEST_CALL GetRootAsRES_NEST_CALL(ByteBuffer _bb, RES_NEST_CALL obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_CALL __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string CALLERINDEX { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetCALLERINDEXBytes() { return __vector_as_arraysegment(4); }
    public string CALLEEINDEX { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetCALLEEINDEXBytes() { return __vector_as_arraysegment(6); }
    public string SERVERADDRESS { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetSERVERADDRESSBytes() { return __vector_as_arraysegment(8); }
    /// <summary>
    /// A channel of 0 cannot be told apart from an absent field, because both read as 0.
    /// </summary>
    public int CHANNEL { get { int o = __offset(10); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

    /// <summary>
    /// All three string offsets must be built beforehand in the same builder. Any offset left at
    /// its default is omitted and reads back as null.
    /// </summary>
    public static Offset<RES_NEST_CALL> CreateRES_NEST_CALL(FlatBufferBuilder builder,
      StringOffset CALLER_INDEXOffset = default(StringOffset),
      StringOffset CALLEE_INDEXOffset = default(StringOffset),
      StringOffset SERVER_ADDRESSOffset = default(StringOffset),
      int CHANNEL = 0) {
      // Four slots for fields 0 to 3. The Adds run from the highest index down, which does not
      // affect where each field is placed.
      builder.StartObject(4);
      RES_NEST_CALL.AddCHANNEL(builder, CHANNEL);
      RES_NEST_CALL.AddSERVERADDRESS(builder, SERVER_ADDRESSOffset);
      RES_NEST_CALL.AddCALLEEINDEX(builder, CALLEE_INDEXOffset);
      RES_NEST_CALL.AddCALLERINDEX(builder, CALLER_INDEXOffset);
      return RES_NEST_CALL.EndRES_NEST_CALL(builder);
    }

    public static void StartRES_NEST_CALL(FlatBufferBuilder builder) { builder.StartObject(4); }
    public static void AddCALLERINDEX(FlatBufferBuilder builder, StringOffset CALLERINDEXOffset) { builder.AddOffset(0, CALLERINDEXOffset.Value, 0); }
    public static void AddCALLEEINDEX(FlatBufferBuilder builder, StringOffset CALLEEINDEXOffset) { builder.AddOffset(1, CALLEEINDEXOffset.Value, 0); }
    public static void AddSERVERADDRESS(FlatBufferBuilder builder, StringOffset SERVERADDRESSOffset) { builder.AddOffset(2, SERVERADDRESSOffset.Value, 0); }
    public static void AddCHANNEL(FlatBufferBuilder builder, int CHANNEL) { builder.AddInt(3, CHANNEL, 0); }
    public static Offset<RES_NEST_CALL> EndRES_NEST_CALL(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_CALL>(o);
    }
  };


  /// <summary>
  /// Has the same caller and callee strings as RES_NEST_CALL in fields 0 and 1, plus an int ANSWER
  /// in field 2, read from slot 8.
  /// </summary>
  public sealed class RES_NEST_CALL_ANSWER : Table {
    public static RES_NEST_CALL_ANSWER GetRootAsRES_NEST_CALL_ANSWER(ByteBuffer _bb) { return GetRootAsRES_NEST_CALL_ANSWER(_bb, new RES_NEST_CALL_ANSWER()); }
    public static RES_NEST_CALL_ANSWER GetRootAsRES_NEST_CALL_ANSWER(ByteBuffer _bb, RES_NEST_CALL_ANSWER obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_CALL_ANSWER __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string CALLERINDEX { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetCALLERINDEXBytes() { return __vector_as_arraysegment(4); }
    public string CALLEEINDEX { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetCALLEEINDEXBytes() { return __vector_as_arraysegment(6); }
    /// <summary>
    /// 0 is both the default and what an absent field reads as, so an answer of 0 is sent as no
    /// field at all.
    /// </summary>
    public int ANSWER { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

    public static Offset<RES_NEST_CALL_ANSWER> CreateRES_NEST_CALL_ANSWER(FlatBufferBuilder builder,
      StringOffset CALLER_INDEXOffset = default(StringOffset),
      StringOffset CALLEE_INDEXOffset = default(StringOffset),
      int ANSWER = 0) {
      builder.StartObject(3);
      RES_NEST_CALL_ANSWER.AddANSWER(builder, ANSWER);
      RES_NEST_CALL_ANSWER.AddCALLEEINDEX(builder, CALLEE_INDEXOffset);
      RES_NEST_CALL_ANSWER.AddCALLERINDEX(builder, CALLER_INDEXOffset);
      return RES_NEST_CALL_ANSWER.EndRES_NEST_CALL_ANSWER(builder);
    }

    public static void StartRES_NEST_CALL_ANSWER(FlatBufferBuilder builder) { builder.StartObject(3); }
    public static void AddCALLERINDEX(FlatBufferBuilder builder, StringOffset CALLERINDEXOffset) { builder.AddOffset(0, CALLERINDEXOffset.Value, 0); }
    public static void AddCALLEEINDEX(FlatBufferBuilder builder, StringOffset CALLEEINDEXOffset) { builder.AddOffset(1, CALLEEINDEXOffset.Value, 0); }
    public static void AddANSWER(FlatBufferBuilder builder, int ANSWER) { builder.AddInt(2, ANSWER, 0); }
    public static Offset<RES_NEST_CALL_ANSWER> EndRES_NEST_CALL_ANSWER(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_CALL_ANSWER>(o);
    }
  };


  /// <summary>
  /// Holds no strings, so it can be built without creating anything first. TYPE is field 0 (slot 4)
  /// and ANGLEX is field 1 (slot 6).
  /// </summary>
  public sealed class RES_NEST_CHANGECAMERA : Table {
    public static RES_NEST_CHANGECAMERA GetRootAsRES_NEST_CHANGECAMERA(ByteBuffer _bb) { return GetRootAsRES_NEST_CHANGECAMERA(_bb, new RES_NEST_CHANGECAMERA()); }
    public static RES_NEST_CHANGECAMERA GetRootAsRES_NEST_CHANGECAMERA(ByteBuffer _bb, RES_NEST_CHANGECAMERA obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_CHANGECAMERA __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public int TYPE { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
    public float ANGLEX { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }

    /// <summary>
    /// With both arguments at 0, neither field is stored, yet reads still return 0 and 0.
    /// </summary>
    public static Offset<RES_NEST_CHANGECAMERA> CreateRES_NEST_CHANGECAMERA(FlatBufferBuilder builder,
      int TYPE = 0,
      float ANGLEX = 0) {
      builder.StartObject(2);
      RES_NEST_CHANGECAMERA.AddANGLEX(builder, ANGLEX);
      RES_NEST_CHANGECAMERA.AddTYPE(builder, TYPE);
      return RES_NEST_CHANGECAMERA.EndRES_NEST_CHANGECAMERA(builder);
    }

    public static void StartRES_NEST_CHANGECAMERA(FlatBufferBuilder builder) { builder.StartObject(2); }
    public static void AddTYPE(FlatBufferBuilder builder, int TYPE) { builder.AddInt(0, TYPE, 0); }
    public static void AddANGLEX(FlatBufferBuilder builder, float ANGLEX) { builder.AddFloat(1, ANGLEX, 0); }
    public static Offset<RES_NEST_CHANGECAMERA> EndRES_NEST_CHANGECAMERA(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_CHANGECAMERA>(o);
    }
  };


  /// <summary>
  /// A monster id string in field 0 and an int TYPE in field 1, read from slot 6.
  /// </summary>
  public sealed class RES_NEST_CHANGEMONSTERTYPE : Table {
    public static RES_NEST_CHANGEMONSTERTYPE GetRootAsRES_NEST_CHANGEMONSTERTYPE(ByteBuffer _bb) { return GetRootAsRES_NEST_CHANGEMONSTERTYPE(_bb, new RES_NEST_CHANGEMONSTERTYPE()); }
    public static RES_NEST_CHANGEMONSTERTYPE GetRootAsRES_NEST_CHANGEMONSTERTYPE(ByteBuffer _bb, RES_NEST_CHANGEMONSTERTYPE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_CHANGEMONSTERTYPE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string MONSTERID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetMONSTERIDBytes() { return __vector_as_arraysegment(4); }
    public int TYPE { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }

    /// <summary>
    /// MONSTERIDOffset must be created before the call. TYPE is added first, then the id offset,
    /// each into its own slot.
    /// </summary>
    public static Offset<RES_NEST_CHANGEMONSTERTYPE> CreateRES_NEST_CHANGEMONSTERTYPE(FlatBufferBuilder builder,
      StringOffset MONSTERIDOffset = default(StringOffset),
      int TYPE = 0) {
      builder.StartObject(2);
      RES_NEST_CHANGEMONSTERTYPE.AddTYPE(builder, TYPE);
      RES_NEST_CHANGEMONSTERTYPE.AddMONSTERID(builder, MONSTERIDOffset);
      return RES_NEST_CHANGEMONSTERTYPE.EndRES_NEST_CHANGEMONSTERTYPE(builder);
    }

    public static void StartRES_NEST_CHANGEMONSTERTYPE(FlatBufferBuilder builder) { builder.StartObject(2); }
    public static void AddMONSTERID(FlatBufferBuilder builder, StringOffset MONSTERIDOffset) { builder.AddOffset(0, MONSTERIDOffset.Value, 0); }
    public static void AddTYPE(FlatBufferBuilder builder, int TYPE) { builder.AddInt(1, TYPE, 0); }
    public static Offset<RES_NEST_CHANGEMONSTERTYPE> EndRES_NEST_CHANGEMONSTERTYPE(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_CHANGEMONSTERTYPE>(o);
    }
  };


  /// <summary>
  /// Same shape as RES_MOVETRIGGER: one id string in field 0, which reads as null when absent.
  /// </summary>
  public sealed class RES_NEST_CHARACTER_ZONEMOVE : Table {
    public static RES_NEST_CHARACTER_ZONEMOVE GetRootAsRES_NEST_CHARACTER_ZONEMOVE(ByteBuffer _bb) { return GetRootAsRES_NEST_CHARACTER_ZONEMOVE(_bb, new RES_NEST_CHARACTER_ZONEMOVE()); }
    public static RES_NEST_CHARACTER_ZONEMOVE GetRootAsRES_NEST_CHARACTER_ZONEMOVE(ByteBuffer _bb, RES_NEST_CHARACTER_ZONEMOVE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_CHARACTER_ZONEMOVE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string ID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetIDBytes() { return __vector_as_arraysegment(4); }

    public static Offset<RES_NEST_CHARACTER_ZONEMOVE> CreateRES_NEST_CHARACTER_ZONEMOVE(FlatBufferBuilder builder,
      StringOffset IDOffset = default(StringOffset)) {
      builder.StartObject(1);
      RES_NEST_CHARACTER_ZONEMOVE.AddID(builder, IDOffset);
      return RES_NEST_CHARACTER_ZONEMOVE.EndRES_NEST_CHARACTER_ZONEMOVE(builder);
    }

    public static void StartRES_NEST_CHARACTER_ZONEMOVE(FlatBufferBuilder builder) { builder.StartObject(1); }
    public static void AddID(FlatBufferBuilder builder, StringOffset IDOffset) { builder.AddOffset(0, IDOffset.Value, 0); }
    public static Offset<RES_NEST_CHARACTER_ZONEMOVE> EndRES_NEST_CHARACTER_ZONEMOVE(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_CHARACTER_ZONEMOVE>(o);
    }
  };


  /// <summary>
  /// Holds STRINGKEY in field 0, a float TIME in field 1 and a GUID string in field 2, read from
  /// slot 8.
  /// </summary>
  public sealed class RES_NEST_DISPLAY_MESSAGE : Table {
    public static RES_NEST_DISPLAY_MESSAGE GetRootAsRES_NEST_DISPLAY_MESSAGE(ByteBuffer _bb) { return GetRootAsRES_NEST_DISPLAY_MESSAGE(_bb, new RES_NEST_DISPLAY_MESSAGE()); }
    public static RES_NEST_DISPLAY_MESSAGE GetRootAsRES_NEST_DISPLAY_MESSAGE(ByteBuffer _bb, RES_NEST_DISPLAY_MESSAGE obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_DISPLAY_MESSAGE __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string STRINGKEY { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetSTRINGKEYBytes() { return __vector_as_arraysegment(4); }
    public float TIME { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : (float)0; } }
    public string GUID { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetGUIDBytes() { return __vector_as_arraysegment(8); }

    /// <summary>
    /// Both string offsets are needed up front. A TIME of 0 is not stored and reads as 0.
    /// </summary>
    public static Offset<RES_NEST_DISPLAY_MESSAGE> CreateRES_NEST_DISPLAY_MESSAGE(FlatBufferBuilder builder,
      StringOffset STRINGKEYOffset = default(StringOffset),
      float TIME = 0,
      StringOffset GUIDOffset = default(StringOffset)) {
      builder.StartObject(3);
      RES_NEST_DISPLAY_MESSAGE.AddGUID(builder, GUIDOffset);
      RES_NEST_DISPLAY_MESSAGE.AddTIME(builder, TIME);
      RES_NEST_DISPLAY_MESSAGE.AddSTRINGKEY(builder, STRINGKEYOffset);
      return RES_NEST_DISPLAY_MESSAGE.EndRES_NEST_DISPLAY_MESSAGE(builder);
    }

    public static void StartRES_NEST_DISPLAY_MESSAGE(FlatBufferBuilder builder) { builder.StartObject(3); }
    public static void AddSTRINGKEY(FlatBufferBuilder builder, StringOffset STRINGKEYOffset) { builder.AddOffset(0, STRINGKEYOffset.Value, 0); }
    public static void AddTIME(FlatBufferBuilder builder, float TIME) { builder.AddFloat(1, TIME, 0); }
    public static void AddGUID(FlatBufferBuilder builder, StringOffset GUIDOffset) { builder.AddOffset(2, GUIDOffset.Value, 0); }
    public static Offset<RES_NEST_DISPLAY_MESSAGE> EndRES_NEST_DISPLAY_MESSAGE(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_DISPLAY_MESSAGE>(o);
    }
  };


  /// <summary>
  /// The only table here with a vector. Field 3 holds a list of offsets to INTERACTIONDATA tables,
  /// alongside a GUID string, an int TYPE and a bool ACTIVE.
  /// </summary>
  public sealed class RES_NEST_INTERACTION_EVENT : Table {
    public static RES_NEST_INTERACTION_EVENT GetRootAsRES_NEST_INTERACTION_EVENT(ByteBuffer _bb) { return GetRootAsRES_NEST_INTERACTION_EVENT(_bb, new RES_NEST_INTERACTION_EVENT()); }
    public static RES_NEST_INTERACTION_EVENT GetRootAsRES_NEST_INTERACTION_EVENT(ByteBuffer _bb, RES_NEST_INTERACTION_EVENT obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
    public RES_NEST_INTERACTION_EVENT __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

    public string GUID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
    public ArraySegment<byte>? GetGUIDBytes() { return __vector_as_arraysegment(4); }
    public int TYPE { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
    public bool ACTIVE { get { int o = __offset(8); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }
    /// <summary>
    /// Allocates a new INTERACTIONDATA accessor on every call; the overload below lets a caller
    /// reuse one instead.
    /// </summary>
    public INTERACTIONDATA GetDATAS(int j) { return GetDATAS(new INTERACTIONDATA(), j); }
    /// <summary>
    /// __vector gives the start of the vector's elements. Each element is a 4-byte relative offset,
    /// so element j sits j × 4 bytes in (8 for j = 2), and __indirect follows it to the nested
    /// table. The index is not compared with DATASLength here, so j must be in 0 to DATASLength -
    /// 1. An absent vector gives null.
    /// </summary>
    public INTERACTIONDATA GetDATAS(INTERACTIONDATA obj, int j) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
    /// <summary>
    /// Element count of the vector, or 0 when the field is absent, so a loop up to DATASLength also
    /// works when there is no data.
    /// </summary>
    public int DATASLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }

    /// <summary>
    /// The vector must be built with CreateDATASVector, or with StartDATASVector and manual adds,
    /// before this call. Its INTERACTIONDATA tables must also be finished first, since none can be
    /// open while this table is.
    /// </summary>
    public static Offset<RES_NEST_INTERACTION_EVENT> CreateRES_NEST_INTERACTION_EVENT(FlatBufferBuilder builder,
      StringOffset GUIDOffset = default(StringOffset),
      int TYPE = 0,
      bool ACTIVE = false,
      VectorOffset DATASOffset = default(VectorOffset)) {
      builder.StartObject(4);
      RES_NEST_INTERACTION_EVENT.AddDATAS(builder, DATASOffset);
      RES_NEST_INTERACTION_EVENT.AddTYPE(builder, TYPE);
      RES_NEST_INTERACTION_EVENT.AddGUID(builder, GUIDOffset);
      // ACTIVE, a one-byte bool, is added last, after the four-byte fields, to keep padding down.
      RES_NEST_INTERACTION_EVENT.AddACTIVE(builder, ACTIVE);
      return RES_NEST_INTERACTION_EVENT.EndRES_NEST_INTERACTION_EVENT(builder);
    }

    public static void StartRES_NEST_INTERACTION_EVENT(FlatBufferBuilder builder) { builder.StartObject(4); }
    public static void AddGUID(FlatBufferBuilder builder, StringOffset GUIDOffset) { builder.AddOffset(0, GUIDOffset.Value, 0); }
    public static void AddTYPE(FlatBufferBuilder builder, int TYPE) { builder.AddInt(1, TYPE, 0); }
    public static void AddACTIVE(FlatBufferBuilder builder, bool ACTIVE) { builder.AddBool(2, ACTIVE, false); }
    public static void AddDATAS(FlatBufferBuilder builder, VectorOffset DATASOffset) { builder.AddOffset(3, DATASOffset.Value, 0); }
    /// <summary>
    /// StartVector takes element size 4, the count and alignment 4. The builder writes from the end
    /// of the buffer toward the front, so adding elements from last to first leaves data[0] as
    /// element 0 on read. An empty array yields a vector of length 0, which is still present.
    /// </summary>
    public static VectorOffset CreateDATASVector(FlatBufferBuilder builder, Offset<INTERACTIONDATA>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
    /// <summary>
    /// On the manual path, the caller adds numElems offsets itself, also from last to first. It
    /// then calls builder.EndVector to get the VectorOffset for AddDATAS.
    /// </summary>
    public static void StartDATASVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
    public static Offset<RES_NEST_INTERACTION_EVENT> EndRES_NEST_INTERACTION_EVENT(FlatBufferBuilder builder) {
      int o = builder.EndObject();
      return new Offset<RES_NEST_INTERACTION_EVENT>(o);
    }
  };


}
