/*
 * Reads and builds a reward response table with seventeen fields: a user id string, ten ints in
 * now/pre pairs, two boolean flags and four reward strings. Readers wrap a received buffer with
 * GetRootAsRES_REWARD and query properties. Each property looks up its vtable slot and falls back
 * to 0, false or null when the field was never written. Writers can pass every value to
 * CreateRES_REWARD in one call, or call StartRES_REWARD, any Add methods and then EndRES_REWARD
 * themselves. In both cases every string offset must be created before the object is started.
 */
namespace PACKET
{

using System;
using FlatBuffers;

public sealed class RES_REWARD : Table {
  public static RES_REWARD GetRootAsRES_REWARD(ByteBuffer _bb) { return GetRootAsRES_REWARD(_bb, new RES_REWARD()); }
  /// <summary>
  /// The 32-bit value at the buffer's position is relative to that position, so the sum is the
  /// table start. Passing an existing obj lets a caller reuse one instance instead of allocating
  /// per message.
  /// </summary>
  public static RES_REWARD GetRootAsRES_REWARD(ByteBuffer _bb, RES_REWARD obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public RES_REWARD __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// Vtable entries sit at 4 + 2 × slot, so USERID at slot 0 reads entry 4 and REWARDETCBOOST at
  /// slot 16 reads entry 36. __offset gives 0 for a field absent from the vtable, which yields null
  /// here.
  /// </summary>
  public string USERID { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
  /// <summary>
  /// Returns the raw UTF-8 bytes of the string without building a string object, or null when the
  /// field is absent.
  /// </summary>
  public ArraySegment<byte>? GetUSERIDBytes() { return __vector_as_arraysegment(4); }
  /// <summary>
  /// An absent int reads as 0, and a stored 0 looks the same because AddInt skips values equal to
  /// its default of 0.
  /// </summary>
  public int GOLDNOW { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int GOLDPRE { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int CASHNOW { get { int o = __offset(10); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int CASHPRE { get { int o = __offset(12); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int ACCOUNTEXPNOW { get { int o = __offset(14); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int ACCOUNTEXPPRE { get { int o = __offset(16); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int CHARACTERLEVELNOW { get { int o = __offset(18); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int CHARACTERLEVELPRE { get { int o = __offset(20); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int CHARACTEREXPNOW { get { int o = __offset(22); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public int CHARACTEREXPPRE { get { int o = __offset(24); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  /// <summary>
  /// A bool is one stored byte, and any nonzero byte reads as true. An absent flag reads as false.
  /// </summary>
  public bool BOOSTEXP { get { int o = __offset(26); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }
  public bool BOOSTGOLD { get { int o = __offset(28); return o != 0 ? 0!=bb.Get(o + bb_pos) : false; } }
  public string REWARDEQUIP { get { int o = __offset(30); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetREWARDEQUIPBytes() { return __vector_as_arraysegment(30); }
  public string REWARDEQUIPBOOST { get { int o = __offset(32); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetREWARDEQUIPBOOSTBytes() { return __vector_as_arraysegment(32); }
  public string REWARDETC { get { int o = __offset(34); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetREWARDETCBytes() { return __vector_as_arraysegment(34); }
  public string REWARDETCBOOST { get { int o = __offset(36); return o != 0 ? __string(o + bb_pos) : null; } }
  public ArraySegment<byte>? GetREWARDETCBOOSTBytes() { return __vector_as_arraysegment(36); }

  public static Offset<RES_REWARD> CreateRES_REWARD(FlatBufferBuilder builder,
      StringOffset USER_IDOffset = default(StringOffset),
      int GOLD_NOW = 0,
      int GOLD_PRE = 0,
      int CASH_NOW = 0,
      int CASH_PRE = 0,
      int ACCOUNT_EXP_NOW = 0,
      int ACCOUNT_EXP_PRE = 0,
      int CHARACTER_LEVEL_NOW = 0,
      int CHARACTER_LEVEL_PRE = 0,
      int CHARACTER_EXP_NOW = 0,
      int CHARACTER_EXP_PRE = 0,
      bool BOOST_EXP = false,
      bool BOOST_GOLD = false,
      StringOffset REWARD_EQUIPOffset = default(StringOffset),
      StringOffset REWARD_EQUIP_BOOSTOffset = default(StringOffset),
      StringOffset REWARD_ETCOffset = default(StringOffset),
      StringOffset REWARD_ETC_BOOSTOffset = default(StringOffset)) {
    // Seventeen is the vtable slot count, and every slot index used by the Add methods, 0 through
    // 16, must stay below it.
    builder.StartObject(17);
    // All offsets and ints, each four bytes wide, are added before the one-byte bools, which keeps
    // padding between fields down. Call order does not change slot numbers, and only slot numbers
    // decide where readers look.
    RES_REWARD.AddREWARDETCBOOST(builder, REWARD_ETC_BOOSTOffset);
    RES_REWARD.AddREWARDETC(builder, REWARD_ETCOffset);
    RES_REWARD.AddREWARDEQUIPBOOST(builder, REWARD_EQUIP_BOOSTOffset);
    RES_REWARD.AddREWARDEQUIP(builder, REWARD_EQUIPOffset);
    RES_REWARD.AddCHARACTEREXPPRE(builder, CHARACTER_EXP_PRE);
    RES_REWARD.AddCHARACTEREXPNOW(builder, CHARACTER_EXP_NOW);
    RES_REWARD.AddCHARACTERLEVELPRE(builder, CHARACTER_LEVEL_PRE);
    RES_REWARD.AddCHARACTERLEVELNOW(builder, CHARACTER_LEVEL_NOW);
    RES_REWARD.AddACCOUNTEXPPRE(builder, ACCOUNT_EXP_PRE);
    RES_REWARD.AddACCOUNTEXPNOW(builder, ACCOUNT_EXP_NOW);
    RES_REWARD.AddCASHPRE(builder, CASH_PRE);
    RES_REWARD.AddCASHNOW(builder, CASH_NOW);
    RES_REWARD.AddGOLDPRE(builder, GOLD_PRE);
    RES_REWARD.AddGOLDNOW(builder, GOLD_NOW);
    RES_REWARD.AddUSERID(builder, USER_IDOffset);
    RES_REWARD.AddBOOSTGOLD(builder, BOOST_GOLD);
    RES_REWARD.AddBOOSTEXP(builder, BOOST_EXP);
    return RES_REWARD.EndRES_REWARD(builder);
  }

  /// <summary>
  /// Use this with the Add methods and EndRES_REWARD when fields are chosen one by one. Build every
  /// string first, because the builder does not allow creating a string while an object is open.
  /// </summary>
  public static void StartRES_REWARD(FlatBufferBuilder builder) { builder.StartObject(17); }
  /// <summary>
  /// Slot 0 becomes vtable entry 4, which USERID reads. A default StringOffset has value 0, which
  /// matches the default here, so nothing is written.
  /// </summary>
  public static void AddUSERID(FlatBufferBuilder builder, StringOffset USERIDOffset) { builder.AddOffset(0, USERIDOffset.Value, 0); }
  /// <summary>
  /// A GOLDNOW of 0 equals the default and is not stored, yet the reader still returns 0. The same
  /// holds for every int slot up to 10.
  /// </summary>
  public static void AddGOLDNOW(FlatBufferBuilder builder, int GOLDNOW) { builder.AddInt(1, GOLDNOW, 0); }
  public static void AddGOLDPRE(FlatBufferBuilder builder, int GOLDPRE) { builder.AddInt(2, GOLDPRE, 0); }
  public static void AddCASHNOW(FlatBufferBuilder builder, int CASHNOW) { builder.AddInt(3, CASHNOW, 0); }
  public static void AddCASHPRE(FlatBufferBuilder builder, int CASHPRE) { builder.AddInt(4, CASHPRE, 0); }
  public static void AddACCOUNTEXPNOW(FlatBufferBuilder builder, int ACCOUNTEXPNOW) { builder.AddInt(5, ACCOUNTEXPNOW, 0); }
  public static void AddACCOUNTEXPPRE(FlatBufferBuilder builder, int ACCOUNTEXPPRE) { builder.AddInt(6, ACCOUNTEXPPRE, 0); }
  public static void AddCHARACTERLEVELNOW(FlatBufferBuilder builder, int CHARACTERLEVELNOW) { builder.AddInt(7, CHARACTERLEVELNOW, 0); }
  public static void AddCHARACTERLEVELPRE(FlatBufferBuilder builder, int CHARACTERLEVELPRE) { builder.AddInt(8, CHARACTERLEVELPRE, 0); }
  public static void AddCHARACTEREXPNOW(FlatBufferBuilder builder, int CHARACTEREXPNOW) { builder.AddInt(9, CHARACTEREXPNOW, 0); }
  public static void AddCHARACTEREXPPRE(FlatBufferBuilder builder, int CHARACTEREXPPRE) { builder.AddInt(10, CHARACTEREXPPRE, 0); }
  /// <summary>
  /// Passing false equals the default, so the byte is not stored and BOOSTEXP reads false from the
  /// missing slot.
  /// </summary>
  public static void AddBOOSTEXP(FlatBufferBuilder builder, bool BOOSTEXP) { builder.AddBool(11, BOOSTEXP, false); }
  public static void AddBOOSTGOLD(FlatBufferBuilder builder, bool BOOSTGOLD) { builder.AddBool(12, BOOSTGOLD, false); }
  public static void AddREWARDEQUIP(FlatBufferBuilder builder, StringOffset REWARDEQUIPOffset) { builder.AddOffset(13, REWARDEQUIPOffset.Value, 0); }
  public static void AddREWARDEQUIPBOOST(FlatBufferBuilder builder, StringOffset REWARDEQUIPBOOSTOffset) { builder.AddOffset(14, REWARDEQUIPBOOSTOffset.Value, 0); }
  public static void AddREWARDETC(FlatBufferBuilder builder, StringOffset REWARDETCOffset) { builder.AddOffset(15, REWARDETCOffset.Value, 0); }
  public static void AddREWARDETCBOOST(FlatBufferBuilder builder, StringOffset REWARDETCBOOSTOffset) { builder.AddOffset(16, REWARDETCBOOSTOffset.Value, 0); }
  /// <summary>
  /// EndObject writes the vtable and returns the table's offset. The caller then hands it to
  /// builder.Finish or stores it in an enclosing table.
  /// </summary>
  public static Offset<RES_REWARD> EndRES_REWARD(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RES_REWARD>(o);
  }
};


}
