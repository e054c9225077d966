/*
 * Holds "JewelMixTable" and seventeen static int fields starting at -1. They include six
 * ingredient entries, each paired with its own _Count field.
 */
using UnityEngine;

public class JewelMixTableManifest {
	
	public JewelMixTableManifest(){ }


	public const string DATA_NAME = "JewelMixTable";

	public static int GroupId = -1;
	public static int ItemId = -1;
	public static int IconName = -1;
	public static int RewerdItem = -1;
	public static int GoldCost = -1;
	public static int Ingredient = -1;
	public static int Ingredient_Count = -1;
	/// <summary>
	/// The lettered ingredients A to E follow the unlettered one. Here the _Count suffix marks an
	/// ordinary -1 field, not a group size.
	/// </summary>
	public static int IngredientA = -1;
	public static int IngredientA_Count = -1;
	public static int IngredientB = -1;
	public static int IngredientB_Count = -1;
	public static int IngredientC = -1;
	public static int IngredientC_Count = -1;
	public static int IngredientD = -1;
	public static int IngredientD_Count = -1;
	public static int IngredientE = -1;
	public static int IngredientE_Count = -1;
}
