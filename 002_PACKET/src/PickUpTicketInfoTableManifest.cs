using UnityEngine;

/// <summary>
/// Column-index table for the PickUpTicketInfoTable sheet. Each index is -1 until loaded.
/// </summary>
public class PickUpTicketInfoTableManifest {
	
	public PickUpTicketInfoTableManifest(){ }


	public const string DATA_NAME = "PickUpTicketInfoTable";

	public static int Table = -1;
}
