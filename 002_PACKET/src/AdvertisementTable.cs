/*
 * Reads a tab-separated advertisement table and turns each row into an AdvertisementData kept in
 * one shared list. LoadTable reads it synchronously from Resources, while LoadTableAsync loads it
 * from an asset bundle or from Resources. Both paths pass the text to ParseShopBannerTable, which
 * appends to the list; nothing clears it, so each load adds its rows after earlier ones.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class AdvertisementTable : Table
{
	const string AD_TABLE_FILE_NAME = "Xmls/Tables/AdvertisementTable";
	
	// 이미지 파일 이름,시작시간,종료시간,타입,터지면 갈 곳
    List<AdvertisementData> m_listAvertizementData = new List<AdvertisementData>();
	
	public AdvertisementTable()
	{
	}
	
    public List<AdvertisementData> GetAdvertizementDataList()
	{
		return m_listAvertizementData;
		
	}

    public override IEnumerator LoadTableAsync()
    {
        // Without a GameManager instance the coroutine ends at once and the list stays as it was.
        if (GameManager.instance != null)
            yield return GameManager.instance.StartCoroutine(LoadAdvertizementTableAsync());
    }

    public override void LoadTable()
    {
        LoadAdvertizementTable();
    }
	
	public void LoadAdvertizementTable()
	{
        TextAsset ta = Resources.Load(AD_TABLE_FILE_NAME) as TextAsset;
        ParseShopBannerTable(ta);
	}
	
    public IEnumerator LoadAdvertizementTableAsync()
	{
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation bundleRequest = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(AD_TABLE_FILE_NAME, false);

            yield return bundleRequest;

            ParseShopBannerTable(bundleRequest.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(AD_TABLE_FILE_NAME);
            yield return request;

            ParseShopBannerTable(request.asset as TextAsset);
        }
	}

    public void ParseShopBannerTable(TextAsset ta)
	{
        int idx = 0;

        // Only CRLF breaks lines, so an LF-only file arrives as a single line.
        string[] strVals = ta.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        //첫 줄은 Column Name이고 끝 줄은 END일 것이다.
        string columnLine = strVals[idx++];
        // The stop marker is the whole header line plus " END", for example "ID\tIllustName END"
        // for a header "ID\tIllustName".
        StringBuilder endCheck = new StringBuilder(columnLine);
        endCheck.Append(" END");

        string buffer = string.Empty;

        TableManager.instance.GetDataColumnIndices<AdvertisementDataManifest>("AdvertisementData");

        while (idx < strVals.Length)
        {
            buffer = strVals[idx++].Trim();
            string[] values = buffer.Split('\t');

            // Only the first tab field of a row is compared with the marker; without a match,
            // parsing runs to the last line.
            if (string.Compare(values[0], endCheck.ToString()) == 0)
                break;

            AdvertisementData Data = new AdvertisementData();
			
            Data.m_Index 			= int.Parse(values[AdvertisementDataManifest.ID]);
			Data.m_IllustName 		= values[AdvertisementDataManifest.IllustName];
            Data.m_StartTime 		= DateTime.Parse(values[AdvertisementDataManifest.Start]);
            Data.m_EndTime 			= DateTime.Parse(values[AdvertisementDataManifest.End]);
            Data.m_LinkType 		= values[AdvertisementDataManifest.Type];
            // The link value column is optional; shorter rows leave m_LinkValue at its default.
            if (AdvertisementDataManifest.Value < values.Length)
            {
                Data.m_LinkValue = values[AdvertisementDataManifest.Value];
            }
            m_listAvertizementData.Add(Data);
        }
	}
}
