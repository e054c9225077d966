/*
 * Holds the constant "LegendaryOptionGroupList", two single static int fields and two numbered
 * groups of fifteen fields each. Every field starts at -1 except the two count fields, which hold
 * 15. Because all are static, each value is one shared copy for the whole process.
 */
using UnityEngine;

public class LegendaryOptionGroupListManifest {
	
	public LegendaryOptionGroupListManifest(){ }


	public const string DATA_NAME = "LegendaryOptionGroupList";

	public static int LegendaryOptionId = -1;
	public static int LegendaryOptionStringId = -1;
	/// <summary>
	/// 15 equals the run CharacterClassId1 through CharacterClassId15 declared below. Adding or
	/// removing a numbered field leaves this value unchanged unless it is edited too.
	/// </summary>
	public static int CharacterClassId_COUNT = 15;
	public static int CharacterClassId1 = -1;
	public static int CharacterClassId2 = -1;
	public static int CharacterClassId3 = -1;
	public static int CharacterClassId4 = -1;
	public static int CharacterClassId5 = -1;
	public static int CharacterClassId6 = -1;
	public static int CharacterClassId7 = -1;
	public static int CharacterClassId8 = -1;
	public static int CharacterClassId9 = -1;
	public static int CharacterClassId10 = -1;
	public static int CharacterClassId11 = -1;
	public static int CharacterClassId12 = -1;
	public static int CharacterClassId13 = -1;
	public static int CharacterClassId14 = -1;
	public static int CharacterClassId15 = -1;
	/// <summary>
	/// Also 15, matching TrustOptionClassId1 through TrustOptionClassId15, a separate run from the
	/// class ID group above.
	/// </summary>
	public static int TrustOptionClassId_COUNT = 15;
	public static int TrustOptionClassId1 = -1;
	public static int TrustOptionClassId2 = -1;
	public static int TrustOptionClassId3 = -1;
	public static int TrustOptionClassId4 = -1;
	public static int TrustOptionClassId5 = -1;
	public static int TrustOptionClassId6 = -1;
	public static int TrustOptionClassId7 = -1;
	public static int TrustOptionClassId8 = -1;
	public static int TrustOptionClassId9 = -1;
	public static int TrustOptionClassId10 = -1;
	public static int TrustOptionClassId11 = -1;
	public static int TrustOptionClassId12 = -1;
	public static int TrustOptionClassId13 = -1;
	public static int TrustOptionClassId14 = -1;
	public static int TrustOptionClassId15 = -1;
}
