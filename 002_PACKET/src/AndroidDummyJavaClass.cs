/*
 * Answers named calls with locally built values and passes each result to the matching
 * PlatformManager callback rather than returning it. Only the name-only overload and the
 * name-plus-int overload dispatch anything; every other overload, and any name not listed, does
 * nothing. getAppInfo is the one handler that reads a file. It merges fixed fields with version
 * data from an XML file beside the project folder and hands the JSON text on.
 */
using System;
using System.Xml;
using UnityEngine;
using SimpleJSON;

public class AndroidDummyJavaClass
{
	public void Call (string funcName)
	{
		// Each case reports through a PlatformManager callback, so callers get their answer there
		// and not from Call.
		switch(funcName){
			case "getAppInfo" : getAppInfo(); break;
			case "showUpdateApp" : showUpdateApp(); break;
			case "getSKey" : getSKey(); break;
			case "getFreeMemory" : getFreeMemory(); break;
			case "getUsedMemory" : getUsedMemory(); break;
			case "getPhotoAlbumPath" : getPhotoAlbumPath(); break;
			case "updateFreeDiskSpace" : updateFreeDiskSpace(); break;
		}
	}

	public void Call (string funcName, string a1)
	{
	}

	public void Call (string funcName, string a1, string a2)
	{
	}

	public void Call (string funcName, int a1, string a2, string a3)
	{
	}

	public void Call (string funcName, bool a1)
	{
	}

	public void Call (string funcName, int a1)
	{
		// The int argument is ignored; this is the only name this overload handles.
		switch (funcName) {
		case "getStoragePermissionCheck" :
			getStoragePermissionCheck();
			break;
		}
	}

	public void Call (string funcName, long a1, string a2)
	{
	}

	/*----------------------------------------------------------------*/

	private void getAppInfo ()
	{
		JSONClass appInfoJson = new JSONClass ();
		appInfoJson.Add ("store", new JSONData("google"));
		appInfoJson.Add ("appid", new JSONData("Valtevik"));
		appInfoJson.Add ("bundleid", new JSONData("com.zalnoren.valtevik"));
		appInfoJson.Add ("auth", new JSONData("galnovo"));
		appInfoJson.Add ("idfv", new JSONData("D0509959397B0000"));
		appInfoJson.Add ("idfa", new JSONData("5e917413-118a-4b9f-b070-450936a14a1c"));

		// This drops the last path segment, so ".../Project/Assets" becomes ".../Project" and
		// version.xml is looked for outside the data folder.
		int lastIndex = Application.dataPath.LastIndexOf ("/");
		string destPath = Application.dataPath.Substring (0, lastIndex);

		XmlDocument mDoc = new XmlDocument ();
		// With no resolver set, external references in the file are not fetched while it loads.
		mDoc.XmlResolver = null;
		mDoc.Load (destPath + "/BuildProjects/version.xml");

		string platform = string.Empty;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platform = "iOS";
		} else {
			platform = "Android";
		}

		string gbcVersion = "0";
		string displayVersion = "1.0";

		XmlElement versionsElement = mDoc.LastChild as XmlElement;
		// "//Platform" searches the whole document, not just versionsElement. The first element
		// whose name matches the running platform wins, and if none matches the defaults "0" and
		// "1.0" are sent.
		XmlNodeList platformList = versionsElement.SelectNodes("//Platform");
		for (int i = 0; i < platformList.Count; i++) {
			XmlElement elem = platformList.Item(i) as XmlElement;

			if (elem.GetAttribute("name") == platform) {
				gbcVersion = elem.GetAttribute("version");
				displayVersion = elem.GetAttribute("display_version");
				break;
			}
		}

		appInfoJson.Add ("versionname", new JSONData(displayVersion));
		appInfoJson.Add ("versioncode", new JSONData(gbcVersion));
		appInfoJson.Add ("model", new JSONData("EditorWindows"));
		appInfoJson.Add ("ram", new JSONData("4294967296"));

		// The JSON goes out as text, and the callback gets every field added above, version fields
		// included.
		PlatformManager.Instance.OnGetAppInfo ( appInfoJson.ToString() );
		PlatformManager.Instance.ShowDebugLog (string.Empty);
	}

	private void showUpdateApp ()
	{
	}

	private void getSKey ()
	{
		Guid guid = Guid.NewGuid ();
		string sKey = guid.ToString ();

		PlatformManager.Instance.OnGetSKey (sKey);
	}

	private void getFreeMemory ()
	{
		// 1024 * 1024 * 1024 = 1073741824, which fits in int before it is widened to Int64.
		Int64 freeMemory = 1024 * 1024 * 1024;
		PlatformManager.Instance.OnGetFreeMemory(freeMemory.ToString());
	}

	private void getUsedMemory ()
	{
		Int64 usedMemory = 1024 * 1024 * 1024;
		PlatformManager.Instance.OnGetUsedMemory(usedMemory.ToString());
	}

	private void getPhotoAlbumPath ()
	{
		PlatformManager.Instance.OnGetPhotoAlbumPath (Application.persistentDataPath);
	}

	private void updateFreeDiskSpace ()
	{
		// This reuses PlatformManager's own free-space figure, sent back to it as a string.
		PlatformManager.Instance.OnUpdateFreeDiskSpace (PlatformManager.Instance.GetFreeDiskSpace().ToString());
	}

	private void getStoragePermissionCheck ()
	{
		PlatformManager.Instance.OnGetWriteStorage ("true");
	}
}
