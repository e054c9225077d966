/*
 * Binds the name "ChapterData" to five static int fields, each -1 until assigned by code
 * elsewhere.
 */
using UnityEngine;

public class ChapterDataManifest {
	
	public ChapterDataManifest(){ }


	public const string DATA_NAME = "ChapterData";

	public static int Category = -1;
	public static int ChapterID = -1;
	public static int ChapterNameID = -1;
	public static int ChapterDescID = -1;
	public static int ButtonImg = -1;
}
