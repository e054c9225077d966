/*
 * Pairs "ErrorData" with two static int fields that start at -1.
 */
using UnityEngine;

public class ErrorDataManifest {
	
	public ErrorDataManifest(){ }


	public const string DATA_NAME = "ErrorData";

	public static int ErrorMessage = -1;
	public static int StirngKey = -1;
}
