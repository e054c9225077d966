/*
 * Caches loaded Unity assets and deserialized JSON and XML objects in static dictionaries keyed by
 * path, so that while caching is allowed a repeated load returns the stored object instead of
 * loading again. Asset loads first turn backslashes into slashes with FixPath, then look in the
 * table for their tag with FindData, and on a miss load from an asset bundle or Resources and
 * store the result with AddToDataTable. Each cached asset keeps a five-slot use history: every
 * lookup marks the newest slot, ShiftDataHistory ages all entries, and ClearOldDataOfTag drops
 * entries not used in the three newest slots. ClearDataOnChangeMode uses these calls to choose
 * which tables survive. JSON lookups check the preload table before the ordinary one, and the XML
 * and PlayerPrefs helpers read and write through XmlSerializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using MiniJSON;

/// <summary>
/// Property attribute that only records the Type passed to its constructor.
/// </summary>
public class WeakReferenceAttribute : PropertyAttribute
{
	public Type type;

	public WeakReferenceAttribute( Type type )
	{
		this.type = type;
	}
}

//! res lib
public class jRes
{
	/// <summary>
	/// A tag chooses a cache table: NoTag uses the default table, TAG_FONT uses the separate font
	/// table, and every other tag gets its own table in m_DataTable, created on its first add.
	/// </summary>
	public const string NoTag = "None";
	public const string TAG_EQUIP = "Equip";
	public const string TAG_UI = "UI";
	public const string TAG_FX = "Effect";
	public const string TAG_MONSTER = "Monster";
	public const string TAG_FONT = "Font";
	/// <summary>
	/// SIZE_HISTORY is how many aging periods each ResInfo remembers; SIZE_RECENT is how many of
	/// the newest of them IsOldRes checks.
	/// </summary>
	private const int SIZE_HISTORY = 5;
	private const int SIZE_RECENT = 3;

	protected class ResInfo
	{
		public UnityEngine.Object m_Object;
		/// <summary>
		/// Index 0 is the current period and higher indices are older; a 1 means the asset was used
		/// in that period.
		/// </summary>
		public int[] m_UseHistory = new int[SIZE_HISTORY];

		public ResInfo( UnityEngine.Object obj )
		{
			m_Object = obj;
			// A new entry counts as used in the current period, so it cannot be dropped as old
			// until it has been aged three times.
			MarkUsed();
		}

		public void MarkUsed()
		{
			m_UseHistory[0] = 1;
		}

		/// <summary>
		/// Moves every flag one period older, discards the oldest flag and leaves the current
		/// period unused; for example [1,0,0,0,0] becomes [0,1,0,0,0].
		/// </summary>
		public void ShiftHistory()
		{
			for( int i = SIZE_HISTORY - 1; i > 0; --i )
			{
				m_UseHistory[i] = m_UseHistory[i - 1];
			}

			m_UseHistory[0] = 0;
		}

		/// <summary>
		/// True only when none of the three newest slots is set; for example [0,1,0,0,0] is kept,
		/// while [0,0,0,1,0] is old.
		/// </summary>
		public bool IsOldRes()
		{
			for( int i = 0; i < SIZE_RECENT; ++i )
			{
				if( m_UseHistory[i] == 1 )
				{
					return false;
				}
			}

			return true;
		}
	}

	// priority list of memory garbage collector
	private static Dictionary<string, Dictionary<string, ResInfo>> m_DataTable = new Dictionary<string, Dictionary<string, ResInfo>>();
	/// <summary>
	/// Points at the same dictionary that m_DataTable holds under NoTag; it stays null until the
	/// first NoTag add and ClearData resets it, so NoTag lookups and FreeData calls before that
	/// find nothing.
	/// </summary>
	private static Dictionary<string, ResInfo> m_DataTableDefault = null;
	/// <summary>
	/// Fonts are never put in m_DataTable, so ClearData, ClearDataOfTag, FreeData and
	/// ShiftDataHistory all leave them in place.
	/// </summary>
	private static Dictionary<string, ResInfo> m_DataTableFont = new Dictionary<string, ResInfo>();	// 폰트만 별도로 관리한다. 어짜피 사이즈가 크지 않음.

	private static Dictionary<string, object> m_XmlTable = new Dictionary<string, object>();
	/// <summary>
	/// Preloaded JSON survives ClearJson(false) and ClearData; only ClearJson(true) empties it.
	/// </summary>
	private static Dictionary<string, ISerializable> _jsonTable_Preload = new Dictionary<string, ISerializable>();
	private static Dictionary<string, ISerializable> _jsonTable = new Dictionary<string, ISerializable>();

	/// <summary>
	/// Asset bundle 의 사용 여부
	/// </summary>
	public static bool allowUseBundle
	{
		// As an auto-property it starts false, so the synchronous LoadData variants read from
		// Resources until it is set to true.
		get;
		set;
	}

	/// <summary>
	/// When this is false, AddToDataTable stores nothing, so every load goes back to its source;
	/// entries cached earlier are still found.
	/// </summary>
	private static bool m_allowCaching = true;

	/// <summary>
	/// 2014.11.25 - Cache 의 허용 여부
	/// </summary>
	public static bool allowCaching
	{
		get { return m_allowCaching; }
		set { m_allowCaching = value; }
	}

	/// <summary>
	/// Leaves obj null and returns false when the tag has no table or the path is missing; a hit
	/// also marks the entry as used in the current period.
	/// </summary>
	public static bool FindData( string path, ref UnityEngine.Object obj, string tag )
	{
		obj = null;
		ResInfo dataObj = null;

		Dictionary<string, ResInfo> dataTable = null;

		if( tag == NoTag )
		{
			dataTable = m_DataTableDefault;
		}
		else if( tag == TAG_FONT )
		{
			dataTable = m_DataTableFont;
		}
		else
		{
			m_DataTable.TryGetValue( tag, out dataTable );
		}

		if( null != dataTable && dataTable.TryGetValue( path, out dataObj ) )
		{
			dataObj.MarkUsed();
			obj = dataObj.m_Object;
			return true;
		}

		return false;
	}

	// 2014.11.19 data 가 loading 된 상태인지의 여부를 판단
	// UI 에서 loading indicator 를 보여줄지 말지 결정하기 위해
	public static bool IsDataLoaded( string path, string tag )
	{
		if( string.IsNullOrEmpty( path ) )
		{
			return false;
		}

		string fixedPath;
		// Normalizing here makes "UI\Icon" and "UI/Icon" share one cache entry.
		if( FixPath( path, out fixedPath ) )
		{
			path = fixedPath;
		}

		UnityEngine.Object obj = null;
		if( FindData( path, ref obj, tag ) )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The cache key is the path alone, not the type. A path first cached as one type comes back as
	/// that object for any later type, and a failed Resources.Load caches null, so later calls
	/// return null without loading again.
	/// </summary>
	public static UnityEngine.Object LoadData( string path, Type type, string tag = NoTag )
	{
		if( string.IsNullOrEmpty( path ) )
		{
			return null;
		}


		string fixedPath;
		if( FixPath( path, out fixedPath ) )
		{
			path = fixedPath;
		}


		UnityEngine.Object obj = null;
		if( !FindData( path, ref obj, tag ) )
		{
			obj = Resources.Load( path, type );
			AddToDataTable( path, obj, tag );
		}
		return obj;
	}

	/// <summary>
	/// Returns true and a slash-only copy only when the path contains a backslash, e.g. "FX\Hit"
	/// becomes "FX/Hit". Otherwise pathFixed stays empty, so callers replace their path only on
	/// true.
	/// </summary>
	public static bool FixPath( string path, out string pathFixed )
	{
		pathFixed = string.Empty;

		// 경로 표기법 - 2015.01.16
		// load 하려는 resource 가 같더라도 표기법이 틀리다면 새로 loading 해오기 때문에 여기서 통일한다.

		if( path.IndexOf( '\\' ) >= 0 )
		{
			pathFixed = path.Replace( '\\', '/' );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the bundle only when bundles are on for the game, allowUseBundle is set and the bundle
	/// index lists the path; otherwise it uses Resources. The category variants below follow the
	/// same rule with their own flag and tag.
	/// </summary>
	public static T LoadData_Default<T>( string path ) where T : UnityEngine.Object
	{
		if( GameManager.IsUsingBundle() && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, NoTag );
		}
		else
		{
			return LoadDataFromResources<T>( path, NoTag );
		}
	}

	public static T LoadData_FX<T>( string path ) where T : UnityEngine.Object
	{
		if( GameManager.instance.useBundleFX && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, TAG_FX );
		}
		else
		{
			return LoadDataFromResources<T>( path, TAG_FX );
		}
	}

	public static T LoadData_UI<T>( string path ) where T : UnityEngine.Object
	{
		if( GameManager.instance.useBundleUi && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, TAG_UI );
		}
		else
		{
			return LoadDataFromResources<T>( path, TAG_UI );
		}
	}

	public static T LoadData_Equip<T>( string path ) where T : UnityEngine.Object
	{
		if( GameManager.instance.useBundleEquip && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, TAG_EQUIP );
		}
		else
		{
			return LoadDataFromResources<T>( path, TAG_EQUIP );
		}
	}

	public static T LoadData_Monster<T>( string path ) where T : UnityEngine.Object
	{
		if( GameManager.instance.useBundleMonster && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, TAG_MONSTER );
		}
		else
		{
			return LoadDataFromResources<T>( path, TAG_MONSTER );
		}
	}

	/// <summary>
	/// Unlike the other category loaders, this one and LoadData_Sound check GameManager.instance
	/// for null first and fall back to Resources when it is missing.
	/// </summary>
	public static T LoadData_Font<T>( string path ) where T : UnityEngine.Object
	{
		if( null != GameManager.instance && GameManager.instance.useBundleFont && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, TAG_FONT );
		}
		else
		{
			return LoadDataFromResources<T>( path, TAG_FONT );
		}
	}

	public static T LoadData_Sound<T>( string path ) where T : UnityEngine.Object
	{
		if( null != GameManager.instance && GameManager.instance.useBundleSound && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			// Sound assets are cached under NoTag, so they share the default table and are what
			// ClearDataExceptAudio keeps.
			return LoadDataFromBundle<T>( path, NoTag );
		}
		else
		{
			return LoadDataFromResources<T>( path, NoTag );
		}
	}

	public static T LoadData<T>( string path, string tag = NoTag ) where T : UnityEngine.Object
	{
		if( GameManager.IsUsingBundle() && allowUseBundle && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
		{
			return LoadDataFromBundle<T>( path, tag );
		}
		else
		{
			return LoadDataFromResources<T>( path, tag );
		}
	}

	private static T LoadDataFromResources<T>( string path, string tag = NoTag ) where T : UnityEngine.Object
	{
		// The `as T` cast gives null when the cached object under this path is of another type.
		return LoadData( path, typeof( T ), tag ) as T;
	}

	/// <summary>
	/// Takes the asset from what ABDownloader has already loaded and loads no bundle itself;
	/// whatever comes back, null included, is cached under the tag.
	/// </summary>
	private static T LoadDataFromBundle<T>( string path, string tag = NoTag ) where T : UnityEngine.Object
	{
		if( string.IsNullOrEmpty( path ) )
		{
			return null;
		}

		string fixedPath;
		if( FixPath( path, out fixedPath ) )
		{
			path = fixedPath;
		}

		UnityEngine.Object obj = null;
		if( !FindData( path, ref obj, tag ) )
		{
			// not loaded obj
			// load from ABDownloader.LoadedAssets
			// add to resources tables
			obj = ABDownloader.Instance.GetLoadedAsset<T>( path, false );

			AddToDataTable( path, obj, tag );
		}

		return obj as T;
	}

	/// <summary>
	/// Coroutine that only fills the cache and yields no asset to the caller; read the result
	/// afterwards with LoadData or FindData using the same path and tag. It does not check
	/// allowUseBundle.
	/// </summary>
	public static IEnumerator LoadDataAsync<T>( string path, string tag = NoTag ) where T : UnityEngine.Object
	{
		if( string.IsNullOrEmpty( path ) )
		{
			yield break;
		}

		string pathFixed;
		if( FixPath( path, out pathFixed ) )
		{
			path = pathFixed;
		}

		UnityEngine.Object obj = null;
		if( !FindData( path, ref obj, tag ) )
		{
			if( GameManager.IsUsingBundle() && ABDownloader.Instance.IsAssetExistInAssetBundle( path ) )
			{
				var assetBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset( path );
				// The asset can only be read from its bundle once the bundle is loaded, so a
				// missing bundle is awaited first.
				if( false == ABDownloader.Instance.IsBundleLoaded( assetBundleName ) )
				{
					yield return ABDownloader.Instance.LoadBundleAsync( assetBundleName, false );
				}

				AssetBundleLoadAssetOperation loadOp = ABDownloader.Instance.LoadAssetAsync<T>( path, false );
				yield return loadOp;
				obj = loadOp.GetAsset<T>();
				AddToDataTable( path, obj, tag );
			}
			else
			{
				var resourceRequest = Resources.LoadAsync<T>( path );
				yield return resourceRequest;
				// The result is cached even when asset is null, so later synchronous loads of this
				// path return null.
				AddToDataTable( path, resourceRequest.asset, tag );
			}
		}
	}

	/// <summary>
	/// The first add wins: adding a path that is already cached changes nothing, and the existing
	/// object is not replaced.
	/// </summary>
	public static void AddToDataTable( string path, UnityEngine.Object obj, string tag )
	{
		if( false == allowCaching )
		{
			return;
		}

		Dictionary<string, ResInfo> dataTable = null;

		if( tag == TAG_FONT )
		{
			dataTable = m_DataTableFont;

			if( false == dataTable.ContainsKey( path ) )
			{
				ResInfo newChunk = new ResInfo( obj );
				dataTable.Add( path, newChunk );
			}

			return;
		}

		if( false == m_DataTable.TryGetValue( tag, out dataTable ) )
		{
			// not exist (first time)
			dataTable = new Dictionary<string, ResInfo>();
			m_DataTable.Add( tag, dataTable );
			// Keeps the alias in step so that NoTag lookups reach the table that was just created.
			if( tag == NoTag )
			{
				m_DataTableDefault = dataTable;
			}
		}

		if( false == dataTable.ContainsKey( path ) )
		{
			ResInfo newChunk = new ResInfo( obj );
			dataTable.Add( path, newChunk );
		}
	}

	/// <summary>
	/// Only drops the cache entry; the asset is not unloaded here. Font paths always return false
	/// because fonts are never stored in m_DataTable.
	/// </summary>
	public static bool FreeData( string path, string tag = NoTag )
	{
		Dictionary<string, ResInfo> dataTable = null;
		if( tag == NoTag )
		{
			dataTable = m_DataTableDefault;
		}
		else
		{
			m_DataTable.TryGetValue( tag, out dataTable );
		}

		if( null != dataTable && dataTable.ContainsKey( path ) )
		{
			dataTable.Remove( path );
			return true;
		}

		return false;
	}

	/// <summary>
	/// Affects only the default table, which also holds sound loaded through LoadData_Sound.
	/// </summary>
	public static void ClearDataExceptAudio()
	{
		if( null != m_DataTableDefault )
		{
			ClearDataExceptType<AudioClip>( m_DataTableDefault );
		}
	}

	private static void ClearDataExceptType<T>( Dictionary<string, ResInfo> dict ) where T : UnityEngine.Object
	{
		List<string> removeList = new List<string>();
		foreach( var item in dict )
		{
			// Null entries are kept, and because of Unity's overloaded null check this includes
			// destroyed objects as well as failed loads.
			if( item.Value.m_Object != null )
			{
				T type = item.Value.m_Object as T;
				if( null == type )
				{
					removeList.Add( item.Key );
				}
			}
		}

		for( int i = 0; i < removeList.Count; ++i )
		{
			dict.Remove( removeList[i] );
		}
	}

	/// <summary>
	/// Empties every tagged table and removes the NoTag alias, then clears only the ordinary JSON
	/// table; fonts, preloaded JSON and XML are kept.
	/// </summary>
	public static void ClearData()
	{
		Dictionary<string, ResInfo> subTable;
		foreach( var item in m_DataTable.Values )
		{
			subTable = item;
			subTable.Clear();
		}
		m_DataTable.Clear();
		m_DataTableDefault = null;

		ClearJson( false );
	}

	public static void ClearData_Default()
	{
		ClearDataOfTag( NoTag );
	}

	/// <summary>
	/// The table stays registered after being emptied, so later adds reuse it and the NoTag alias
	/// remains valid.
	/// </summary>
	public static void ClearDataOfTag( string tag )
	{
		Dictionary<string, ResInfo> dataTable = null;
		if( m_DataTable.TryGetValue( tag, out dataTable ) )
		{
			dataTable.Clear();
		}
	}

	public static void ClearOldDataOfTag( string tag )
	{
		Dictionary<string, ResInfo> dataTable = null;
		if( m_DataTable.TryGetValue( tag, out dataTable ) )
		{
			// Keys are collected first because a Dictionary cannot be changed while it is being
			// enumerated.
			var removeList = new List<string>();

			foreach( var item in dataTable )
			{
				if( item.Value.IsOldRes() )
				{
					removeList.Add( item.Key );
				}
			}

			for( int i = 0; i < removeList.Count; ++i )
			{
				dataTable.Remove( removeList[ i ] );
			}
		}
	}

	public static void ClearJson( bool fullyClear )
	{
		_jsonTable.Clear();

		if( true == fullyClear )
		{
			_jsonTable_Preload.Clear();
		}
	}

	/// <summary>
	/// With bundles in use and Equip or Effect flagged to stay, this clears default, Monster, UI
	/// and any non-kept tag. It ages histories only on a mode change and then removes old entries
	/// from the kept tags. For example, an Equip asset last used before three mode changes
	/// ([0,0,0,1,0]) is dropped. In every other case it clears everything and resets the memory
	/// warning count, which the early return skips.
	/// </summary>
	public static void ClearDataOnChangeMode( bool bModeChanged )
	{
		if( GameManager.IsUsingBundle() )
		{
			bool keepEquip = ABDownloader.Instance.ShouldKeepLoadedResourcesInMemory_Equip();
			bool keepEffect = ABDownloader.Instance.ShouldKeepLoadedResourcesInMemory_Effect();

			if( keepEquip || keepEffect )
			{
				ClearData_Default();
				ClearDataOfTag( jRes.TAG_MONSTER );
				ClearDataOfTag( jRes.TAG_UI );

				if( false == keepEquip )
				{
					ClearDataOfTag( jRes.TAG_EQUIP );
				}

				if( false == keepEffect )
				{
					ClearDataOfTag( jRes.TAG_FX );
				}

				if( bModeChanged )
				{
					// Aging only on a real mode change means repeated calls without one never
					// expire kept assets.
					ShiftDataHistory();
				}

				if( keepEquip )
				{
					ClearOldDataOfTag( jRes.TAG_EQUIP );
				}

				if( keepEffect )
				{
					ClearOldDataOfTag( jRes.TAG_FX );
				}
				return;
			}
		}

		ClearData();

		PlatformManager.Instance.ResetMemoryWarningCount();
	}

	/// <summary>
	/// Covers every table in m_DataTable, so font entries never age.
	/// </summary>
	public static void ShiftDataHistory()
	{
		Dictionary<string, ResInfo> subTable;
		foreach( var item in m_DataTable.Values )
		{
			subTable = item;
			foreach( var info in subTable.Values )
			{
				info.ShiftHistory();
			}
		}
	}

	/// <summary>
	/// Adds to the ordinary table, which ClearJson(false) empties, and never overwrites an existing
	/// path.
	/// </summary>
	public static void AddJson<T>( string path, T serializableObject ) where T : class, ISerializable
	{
		if( !_jsonTable.ContainsKey( path ) )
		{
			_jsonTable.Add( path, serializableObject );
			GLog.Debug.LogError( "## add: " + path );
		}
	}

	/// <summary>
	/// The preload table wins when both tables hold the path. A stored object of another type still
	/// returns true, but with jsonObject null.
	/// </summary>
	public static bool FindJson<T>( string path, out T jsonObject ) where T : class, ISerializable
	{
		ISerializable serializable;
		if( _jsonTable_Preload.TryGetValue( path, out serializable ) )
		{
			jsonObject = serializable as T;
			return true;
		}
		else if( _jsonTable.TryGetValue( path, out serializable ) )
		{
			jsonObject = serializable as T;
			return true;
		}

		jsonObject = null;
		return false;
	}

	/// <summary>
	/// Returns true even when the stored value is null, which LoadXml stores after a failed load.
	/// </summary>
	public static bool FindXml( string path, ref object obj )
	{
		if( m_XmlTable.ContainsKey( path ) )
		{

			obj = m_XmlTable[path];
			return true;
		}

		return false;
	}

	/// <summary>
	/// Replaces any existing value; Add alone would throw on a duplicate path.
	/// </summary>
	public static void SetXml( string path, object obj )
	{
		FreeXml( path );

		m_XmlTable.Add( path, obj );
	}

	/// <summary>
	/// On a miss it deserializes the Resources text asset with XmlSerializer, unloads the text
	/// asset and caches the result. A failure is cached as null, so it is not retried until
	/// FreeXml, SetXml or ClearXml.
	/// </summary>
	public static object LoadXml( string path, Type type )
	{
		object obj = null;

		if( !FindXml( path, ref obj ) )
		{
			// not exist
			TextAsset textAsset = Resources.Load( path, typeof( TextAsset ) ) as TextAsset;

			if( textAsset != null )
			{
				MemoryStream stream = new MemoryStream( textAsset.bytes );
				if( stream != null )
				{
					XmlSerializer serializer = new XmlSerializer( type );
					if( serializer != null )
					{
						obj = serializer.Deserialize( stream );
						serializer = null;
					}
					else
					{
						GLog.Debug.Log( "jRes.LoadXml-serial:err-" + path );
					}

					stream.Close();
					stream = null;
				}
				else
				{
					GLog.Debug.Log( "jRes.LoadXml-stream:err-" + path );
				}

				Resources.UnloadAsset( textAsset );
				textAsset = null;
			}
			else
			{
				GLog.Debug.Log( "jRes.LoadXml-textAsset:err-" + path );
			}

			m_XmlTable.Add( path, obj );
		}

		return obj;
	}

	public static T LoadXml<T>( string path ) where T : class
	{
		return LoadXml( path, typeof( T ) ) as T;
	}

	/// <summary>
	/// On a miss it reads the text asset from the bundle unless forceLoadLocal is set or bundle
	/// data is off, parses it with MiniJSON into a dictionary and fills a new T. The object goes
	/// into the preload or ordinary table; a missing asset is not cached, so the next call tries
	/// again.
	/// </summary>
	public static T LoadJson<T>( string path, bool forceLoadLocal = false, bool isPreloadJson = false ) where T : class, ISerializable, new()
	{
		ISerializable serializable = null;

		if( false == FindJson( path, out serializable ) )
		{
			TextAsset textAsset = null;
			if( false == forceLoadLocal && GameManager.instance.useBundleData )
			{
				textAsset = ABDownloader.Instance.GetLoadedAssetReloadable<TextAsset>( path );
			}
			else
			{
				textAsset = Resources.Load( path, typeof( TextAsset ) ) as TextAsset;
			}

			if( textAsset != null )
			{
				var dictionary = Json.Deserialize( textAsset.text ) as Dictionary<string, object>;

				// The text has already been parsed, so the asset is released before the object is
				// built.
				Resources.UnloadAsset( textAsset );

				serializable = new T();
				serializable.Deserialize( dictionary );

				if( isPreloadJson )
				{
					if( false == _jsonTable_Preload.ContainsKey( path ) )
					{
						_jsonTable_Preload.Add( path, serializable );
					}
				}
				else
				{
					if( false == _jsonTable.ContainsKey( path ) )
					{
						_jsonTable.Add( path, serializable );
					}
				}
			}
			else
			{
				GLog.Debug.LogWarning( "jRes.LoadXml-textAsset:err-" + path );
			}
		}

		return serializable as T;
	}

	/// <summary>
	/// FreeJson clears only the ordinary table, so a preloaded path still returns its cached
	/// object; other paths are reloaded. It never returns null.
	/// </summary>
	public static T LoadJsonEx<T>( string path ) where T : class, ISerializable, new()
	{
		FreeJson( path );

		T item = LoadJson<T>( path );
		if( null == item )
		{
			item = new T();
		}

		return item;
	}

	/// <summary>
	/// Forces a fresh Resources read. On failure the cached value is null and a new empty T is
	/// returned, but that T is not cached.
	/// </summary>
	public static T LoadXmlEx<T>( string path ) where T : class, new()
	{
		FreeXml( path );

		T item = LoadXml<T>( path );
		if( null == item )
		{
			item = new T();
		}

		return item;
	}

	public static T LoadJsonEditor<T>( string path ) where T : class, ISerializable, new()
	{
		return LoadJsonEx<T>( path );
	}

	public static T LoadXmlEditor<T>( string path ) where T : class, new()
	{
		return LoadXmlEx<T>( path );
	}

	public static bool FreeJson( string path )
	{
		if( _jsonTable.ContainsKey( path ) )
		{
			_jsonTable.Remove( path );
			return true;
		}

		return false;
	}

	public static bool FreeXml( string path )
	{
		if( m_XmlTable.ContainsKey( path ) )
		{
			m_XmlTable.Remove( path );
			return true;
		}

		return false;
	}

	public static void SaveJson( string path, ISerializable obj )
	{
	}

	public static void SaveXml( string path, object obj, Type type )
	{
	}

	// key 는 string 으로, type 을 가지고 공통으로 처리
	public static XmlElementAttribute AddAIDataType( Type type )
	{
		XmlElementAttribute ea = new XmlElementAttribute();
		ea.ElementName = type.ToString();
		ea.Type = type;
		return ea;
	}

	public static void SaveXml<T>( string path, object obj )
	{
		SaveXml( path, obj, typeof( T ) );
	}

	public static void ClearXml()
	{
		m_XmlTable.Clear();
	}

	// load from documentpath/, no assets/resources

	public static T LoadDocumentXml<T>( string path ) where T : class
	{
		path = PathUtility.GetDocumentPath( "/" + path + ".xml" );
		object obj = null;
		if( System.IO.File.Exists( path ) )
		{
			StreamReader reader = new StreamReader( path, System.Text.Encoding.UTF8 );
			if( null != reader )
			{
				XmlSerializer serializer = new XmlSerializer( typeof( T ) );
				if( null != serializer )
				{
					obj = serializer.Deserialize( reader );
					serializer = null;
				}
				else
				{
					GLog.Debug.Log( "jRes.LoadDocumentXml-serial:err-" + path );
				}

				reader.Close();
				reader = null;
			}
			else
			{
				GLog.Debug.Log( "jRes.LoadDocumentXml-reader:err-" + path );
			}
		}
		else
		{
			GLog.Debug.Log( "jRes.LoadDocumentXml-not file found:err-" + path );
		}

		return obj as T;
	}

	/// <summary>
	/// Never returns null; a new T stands for a missing or unreadable file.
	/// </summary>
	public static T LoadDocumentXmlEx<T>( string path ) where T : class, new()
	{
		T item = LoadDocumentXml<T>( path );
		if( null == item )
		{
			item = new T();
		}

		return item;

	}

	// save to doucmentpath, not asset/resources

	/// <summary>
	/// 게임 로컬 데큐먼트 폴더에 저장됨 - PC 는 appdata/locallow/company_name/product_name/로 폴더가 생성됨.
	/// </summary>
	public static void SaveDocumentXml<T>( string path, object obj )
	{
		path = PathUtility.GetDocumentPath( "/" + path + ".xml" );
		StreamWriter writer = new StreamWriter( path, false, System.Text.Encoding.UTF8 );
		if( writer != null )
		{
			XmlSerializer serializer = new XmlSerializer( typeof( T ) );
			if( serializer != null )
			{
				serializer.Serialize( writer, obj );
				serializer = null;
			}
			else
			{
				GLog.Debug.Log( "jRes.SaveDocumentXml-serial:err-" + path );
			}

			writer.Close();
			writer = null;
		}
		else
		{
			GLog.Debug.Log( "jRes.SaveDocumentXml-writer:err-" + path );
		}
	}

	// load from player prefs
	public static T LoadPlayerPrefs<T>( string key ) where T : class, new()
	{
		XmlSerializer serializer = new XmlSerializer( typeof( T ) );
		string value = PlayerPrefs.GetString( key, string.Empty );
		using( System.IO.StringReader reader = new System.IO.StringReader( value ) )
		{
			if( PlayerPrefs.HasKey( key ) )
			{
				return serializer.Deserialize( reader ) as T;
			}
		}

		return new T();
	}

	/// <summary>
	/// Stores the XML text under the key in the form LoadPlayerPrefs reads back.
	/// </summary>
	public static void SavePlayerPrefs<T>( string key, T data ) where T : class
	{
		XmlSerializer serializer = new XmlSerializer( typeof( T ) );
		using( System.IO.StringWriter writer = new System.IO.StringWriter() )
		{
			serializer.Serialize( writer, data );

			var saveData = writer.ToString();
			PlayerPrefs.SetString( key, saveData );
		}
	}
}
