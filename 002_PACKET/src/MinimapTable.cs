/*
 * Reads a minimap table that maps a minimap name to X and Z offsets. LoadTable and LoadTableAsync
 * both pass the text asset to Parse; the async path uses an asset bundle or Resources according to
 * GameManager.instance.useBundleData. Parse reads a leading count and then that many lines through
 * MinimapInfo.ReadData. GetMinimapInfo looks up by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class MinimapTable : Table
{
	public class MinimapInfo
	{
		public	string	name = null;
		public	float	offsetX = 0.0f;
		public	float	offsetZ = 0.0f;

		public void ReadData(ByteReader br)
		{
			// Each line is name, offsetX and offsetZ. float.Parse uses the invariant culture.
			string[]	words = br.ReadLine().Split('\t');
			name = words[0];
			offsetX = float.Parse(words[1], CultureInfo.InvariantCulture);
			offsetZ = float.Parse(words[2], CultureInfo.InvariantCulture);
		}
	}

	public const float		ZONE_SIZE_X = 300.0f;
	public const float		ZONE_SIZE_Z = 300.0f;

	private const string	MINIMAP_TABLE_FILE_NAME = "Minimaps/MinimapTable";

	private Dictionary<string, MinimapInfo>	_minimapInfos = new Dictionary<string, MinimapInfo>();

	/// <summary>
	/// An unknown name logs an error and returns null, because TryGetValue leaves the out value
	/// null.
	/// </summary>
	public MinimapInfo GetMinimapInfo(string minimapName)
	{
		MinimapInfo	minimapInfo;
		if (!_minimapInfos.TryGetValue(minimapName, out minimapInfo))
		{
			GLog.Debug.LogError(minimapName + "에 해당하는 정보가 없습니다!");
		}
		return minimapInfo;
	}

	#region Implementation of Table interface
	public override void LoadTable()
	{
		TextAsset	taMinimapFile = Resources.Load(MINIMAP_TABLE_FILE_NAME) as TextAsset;

		Parse(taMinimapFile);
	}

	public override IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (MINIMAP_TABLE_FILE_NAME, false);
			yield return operation;
			Parse (operation.GetAsset <TextAsset> ());
		}
		else
		{
			ResourceRequest	async = Resources.LoadAsync(MINIMAP_TABLE_FILE_NAME);
			yield return async;
			Parse (async.asset as TextAsset);
		}
	}
	#endregion

	public void Parse(TextAsset ta)
	{
		// A missing asset logs and returns before Clear, so previously loaded entries stay in
		// place.
		if (null == ta)
		{
			GLog.Debug.LogError("MinimapTable이 없습니다!");
			return ;
		}

		ByteReader	br = new ByteReader(ta);

		// The first line holds the entry count; exactly that many lines are read after it,
		// whatever else follows.
		int	infoCount = int.Parse(br.ReadLine());

		// Clearing first makes a reparse replace the old entries instead of colliding with them.
		_minimapInfos.Clear();
		for (int i = 0; i < infoCount; i++)
		{
			MinimapInfo	minimapInfo = new MinimapInfo();
			minimapInfo.ReadData(br);
			// Keyed by the name in the first column; a repeated name makes Add throw.
			_minimapInfos.Add(minimapInfo.name, minimapInfo);
		}
	}
}
