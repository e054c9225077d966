using UnityEngine;

/// <summary>
/// Column-index table for the EffectTypeData sheet. Each index is -1 until loaded.
/// </summary>
public class EffectTypeDataManifest {
	
	public EffectTypeDataManifest(){ }


	public const string DATA_NAME = "EffectTypeData";

	public static int Effect_ID = -1;
	public static int Effect_Type = -1;
	public static int Parameter_1 = -1;
	/// <summary>
	/// Fixed count of consecutive columns starting at Parameter_1, not a column index.
	/// </summary>
	public static int Parameter__COUNT = 4;
}
