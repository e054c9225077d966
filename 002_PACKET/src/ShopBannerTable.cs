/*
 * Loads the shop banner rows from a tab-separated text table into a list, either at once through
 * Resources or as a coroutine that reads from an asset bundle or from Resources depending on
 * GameManager's useBundleData flag. Both paths end in ParseShopBannerTable, which appends one
 * ShopBannerData per row until it reaches the END marker row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class ShopBannerTable : Table 
{
	const string SHOP_BANNER_TABLE_FILE_NAME = "Xmls/Tables/ShopBannerTable";

	/// <summary>
	/// Only ever appended to, so each parse adds its rows after any already present;
	/// GetBannerDataList returns this same list object.
	/// </summary>
	List<ShopBannerData> listBannerData = new List<ShopBannerData>();
	
	public List<ShopBannerData> GetBannerDataList()
	{
		return listBannerData;
	}
	
	public override IEnumerator LoadTableAsync()
	{
		// Skipped when no GameManager exists, because the inner coroutine both runs on it and
		// reads its useBundleData flag.
		if (GameManager.instance != null)
			yield return GameManager.instance.StartCoroutine(LoadShopBannerTableAsync());
	}

	public override void LoadTable()
	{
		LoadShopBannerTable();
	}
	
	public void LoadShopBannerTable()
	{
		TextAsset ta = Resources.Load (SHOP_BANNER_TABLE_FILE_NAME) as TextAsset; 
		ParseShopBannerTable (ta);
	}
	
	public IEnumerator LoadShopBannerTableAsync()
	{
		if(GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SHOP_BANNER_TABLE_FILE_NAME, false);
			yield return operation;
			ParseShopBannerTable(operation.GetAsset<TextAsset>());	
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync (SHOP_BANNER_TABLE_FILE_NAME);
			yield return async;
			ParseShopBannerTable (async.asset as TextAsset);
		}
	}
	
	public void ParseShopBannerTable(TextAsset ta)
	{
		int lineNum = 0;
		string[] lineTokens = ta.text.Split(new string[] {"\r\n"}, System.StringSplitOptions.None);
		
		// The first line is a header, and its whole text plus " END" is the marker that stops the
		// parse when it is a row's first field; e.g. header "Banner" stops at a row starting
		// "Banner END", and later lines are never read.
		string descLine = lineTokens[lineNum++];
		StringBuilder checkText = new StringBuilder(descLine);
		checkText.Append(" END");
		
		string line = System.String.Empty;
		
		TableManager.instance.GetDataColumnIndices<ShopBannerDataManifest>("ShopBannerData");

		while(lineNum < lineTokens.Length)
		{
			line = lineTokens[lineNum++].Trim();
			string[] tokens = line.Split('\t');
			
			if (String.Compare(tokens[0], checkText.ToString()) == 0)
			{
				break;
			}

			ShopBannerData bannerData = new ShopBannerData();
			bannerData.indexID = int.Parse(tokens[ShopBannerDataManifest.IndexId]);	
			// The ShowShop field is matched to ShowShopType ignoring case; a name that is not a
			// member makes Enum.Parse throw and aborts the parse.
			bannerData.Type = (ShopBannerData.ShowShopType)Enum.Parse (typeof(ShopBannerData.ShowShopType), (tokens[ShopBannerDataManifest.ShowShop]).ToUpper(), true);
			bannerData.BannerImage = tokens[ShopBannerDataManifest.BannerImg];
			
			listBannerData.Add(bannerData);
		}
	}
}
