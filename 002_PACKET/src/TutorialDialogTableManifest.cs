/*
 * Ties the constant "TutorialDialogTable" to seven static int fields, each -1 until assigned and
 * shared across the process.
 */
using UnityEngine;

public class TutorialDialogTableManifest {
	
	public TutorialDialogTableManifest(){ }


	public const string DATA_NAME = "TutorialDialogTable";

	public static int ID = -1;
	public static int Group = -1;
	public static int Talk_String = -1;
	public static int Npc_Img = -1;
	public static int Npc_Name = -1;
	public static int Img_Position = -1;
	public static int Dlg_Position = -1;
}
