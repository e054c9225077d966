/*
 * Preloads large UI prefabs linked in the inspector. Start adds each listed prefab to jRes's UI
 * data table under its path, unless that path is already loaded, and then destroys the holder one
 * second later. DontDestroyOnLoad keeps the holder alive across scene loads until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO.Compression;
using UnityEngine;

[System.Serializable]
public class DataUIAssetRef
{
	public string		m_Desc;
	public string		m_PrefabPath;
	public GameObject	m_PrefabObject;
}

public class UIAssetRef : MonoBehaviour {

	[Header("고용량 UI Prefab을 미리 링크 시켜 두고 쓰기 위해서 사용됨")]
	[SerializeField]
	public	DataUIAssetRef[]	m_List;

	void Awake()
	{
		DontDestroyOnLoad( this.gameObject );
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		for( int i = 0; i < m_List.Length; ++i )
		{
			var dataUIAttRef = m_List[ i ];
			if( false == jRes.IsDataLoaded( dataUIAttRef.m_PrefabPath, "UI" ) )
			{
				jRes.AddToDataTable( dataUIAttRef.m_PrefabPath, dataUIAttRef.m_PrefabObject, "UI" );
			}
		}

		Destroy( this.gameObject, 1.0f );

		yield break;
	}
}
