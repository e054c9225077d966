/*
 * Pairs the constant "RandomBoxInfoTableData" with eighteen static int fields, all -1 at type
 * initialization and shared by every reader in the process.
 */
using UnityEngine;

public class RandomBoxInfoTableDataManifest {
	
	public RandomBoxInfoTableDataManifest(){ }


	public const string DATA_NAME = "RandomBoxInfoTableData";

	public static int GachaID = -1;
	public static int GachaType = -1;
	public static int GachaTable = -1;
	public static int IllustName = -1;
	public static int BookletDesc = -1;
	public static int DropRateDesc = -1;
	public static int UseTicketID = -1;
	/// <summary>
	/// The 1EA and 10EA variants are separate fields, and no count field ties them together.
	/// </summary>
	public static int DiaPrice1EA = -1;
	public static int DiscountPrice1EA = -1;
	public static int DiaPrice10EA = -1;
	public static int DiscountPrice10EA = -1;
	public static int DiscountDailyReset = -1;
	public static int Start = -1;
	public static int End = -1;
	public static int DiscountStart = -1;
	public static int DiscountEnd = -1;
	public static int DiscountCount1EA = -1;
	public static int DiscountCount10EA = -1;
}
