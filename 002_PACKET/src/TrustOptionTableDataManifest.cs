/*
 * Uses the same twelve field names as TrustOptionListManifest, filed under "TrustOptionTableData".
 * Each static int starts at -1, and changes here do not reach the other class.
 */
using UnityEngine;

public class TrustOptionTableDataManifest {
	
	public TrustOptionTableDataManifest(){ }


	public const string DATA_NAME = "TrustOptionTableData";

	public static int ClassId = -1;
	public static int ConditionId = -1;
	public static int PerHitStatusEffectList = -1;
	public static int PerKillStatusEffectList = -1;
	public static int PerDamageStatusEffectList = -1;
	public static int StunBreakStatusEffectList = -1;
	public static int PartsBreakStatusEffectList = -1;
	public static int PermanentStatusEffectList = -1;
	/// <summary>
	/// CriticalRate and AddDamageRate are ints like every other field, so they cannot store a
	/// fractional value.
	/// </summary>
	public static int CriticalRate = -1;
	public static int AddDamageRate = -1;
	public static int TrustCondition = -1;
	public static int TrustDescriptionStringId = -1;
}
