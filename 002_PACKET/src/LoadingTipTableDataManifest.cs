/*
 * Ties the constant "LoadingTipTableData" to six static int fields, each -1 at type initialization
 * and shared across the process.
 */
using UnityEngine;

public class LoadingTipTableDataManifest {
	
	public LoadingTipTableDataManifest(){ }


	public const string DATA_NAME = "LoadingTipTableData";

	public static int Category = -1;
	public static int Index = -1;
	public static int ImageName = -1;
	public static int TipTitleID = -1;
	public static int DescriptionID = -1;
	public static int ExposeRatio = -1;
}
