/*
 * Tracks which parts of the game have something new or claimable and turns the matching notice
 * marks on UI objects on or off. A lazily created singleton on the GameManager object loads
 * per-player state once from PlayerPrefs: unseen equipment, avatars and other items, plus four
 * challenge flags. Other code adds new items or completed achievements to that state while the
 * game runs, and the state is written back on pause and quit. UI code calls UpdateNavigatorObj or
 * CheckNavigator with a NAVIGATOR_TYPE bit set and an optional value. CheckNavigator runs each
 * per-type checker in a fixed order and stops at the first true, so checkers that mark items seen
 * or clear flags only run when no earlier one matched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NavigatorManager : MonoBehaviour
{
	/// <summary>
	/// Each single member is one bit, so callers can OR several kinds into one request. Every
	/// checker tests its own bit with (type &amp; X) == X, so CHALLENGE runs all four challenge
	/// checkers and CHARACTER_SKILL runs the skill and character-equip ones.
	/// </summary>
	[Flags]
	public enum NAVIGATOR_TYPE
	{
		EQUIP_ITEM			= 1 << 0,
		PROMOTE				= 1 << 1,
		SKILL				= 1 << 2,
		CHALLENGE_NEST		= 1 << 3,
		FRIEND_REQUEST		= 1 << 4,
		CHALLENGE_WEEKLYQUEST	= 1 << 5,
		CHALLENGE_DARKLAIR	= 1 << 6,
		CHALLENGE_EVENT			= 1 << 7,
		ACHIEVEMENT				= 1 << 8,
		AVATAR_ITEM				= 1 << 9,
		ETC_ITEM				= 1 << 10,
		CHARACTER_EQUIP			= 1 << 11,
		EVENT					= 1 << 12,
		FREE_GACHAR				= 1 << 13,
		GUILD_OPENBOX			= 1 << 14,
		REQUEST_JOB				= 1 << 15,
		TRAINING				= 1 << 16,

		// Combined marks for the buttons that lead to several of the above.
		CHALLENGE				= CHALLENGE_NEST | CHALLENGE_WEEKLYQUEST | CHALLENGE_DARKLAIR | CHALLENGE_EVENT,
		CHARACTER_SKILL			= CHARACTER_EQUIP | SKILL,
	}

	/// <summary>
	/// Chooses which children of a NoticeBox SetVisiableNavigatorObj toggles: MARK the Icon, MSG
	/// the Balloon, BOTH the two.
	/// </summary>
	public enum NAVIGATOR_VIEW_TYPE
	{
		MARK,
		MSG,
		BOTH,
	}

	/// <summary>
	/// Its members serve only as indexes 0 to 3 into _checkValueList, and MAX (4) sizes that array;
	/// the saved flag string keeps the same order.
	/// </summary>
	[Flags]
	private enum CHECK_VALUE_TYPE
	{
		CHALLENGE_NEST,
		CHALLENGE_WEEKLYQUEST,
		CHALLENGE_DARKLAIR,
		CHALLENGE_EVENT,
		MAX,
	}

	private static NavigatorManager _instance;

	/// <summary>
	/// Base PlayerPrefs key names. The Load methods append an underscore and the player's guid to
	/// these fields in place, and the Save methods reuse the changed fields, so each player's data
	/// sits under its own key and each load must run only once.
	/// </summary>
	private string Prefs_ID_Navigator_Item = "Prefs_Navigator_Item";
	private string Prefs_ID_Navigator_Avatar = "Prefs_Navigator_Avatar";
	private string Prefs_ID_Navigator_Etc_Item = "Prefs_Navigator_Etc_Item";
	private string Prefs_ID_Navigator_Check = "Prefs_Navigator_Check";
	/// <summary>
	/// One flag per challenge kind, indexed by CHECK_VALUE_TYPE; true means the challenge mark
	/// should show. A challenge checker called with a value sets its flag to false, and nothing in
	/// this class sets it back to true after loading.
	/// </summary>
	private bool[] _checkValueList = new bool[(int)CHECK_VALUE_TYPE.MAX];

	/// <summary>
	/// One tracked new item. Equipment and avatar entries use _guid and etc items use _itemId;
	/// _isShowed turns true once the item has been viewed, and shown equipment and avatar entries
	/// are dropped at the next save.
	/// </summary>
	private class newData
	{
		public bool _isShowed = false;
		public string _guid = "0";
		public int _itemId = 0;
	}

	/// <summary>
	/// Unseen equipment and avatar entries are saved as comma-joined guids; etc items are saved
	/// together with their shown flag.
	/// </summary>
	private List<newData> _newGainItemList = new List<newData>();
	private List<newData> _newGainAvatarList = new List<newData> ();
	private List<newData> _newGainEtcItemList = new List<newData> ();

	/// <summary>
	/// Value for the ACHIEVEMENT check: the default achievementId of -1 asks about a whole group
	/// type, any other id about the group that achievement belongs to.
	/// </summary>
	public class CheckAchievementData
	{
		public AchievementGroupType achievementGroupType;
		public int achievementId = -1;
	}

	/// <summary>
	/// Completed achievements not yet acknowledged, unique by group type and id. The list lives in
	/// memory only; none of the save methods write it.
	/// </summary>
	private List<AchievementCountingData> _complateAchievementCountingDataList = new List<AchievementCountingData>();

	/// <summary>
	/// Cache for the guild box check: the exp data is looked up again only when the guild level
	/// differs from _guildLevel.
	/// </summary>
	private int _guildLevel = 0;
	private GuildExpData _guildExpData = null;

	/// <summary>
	/// Created on first access as a component on the GameManager's object and initialised once.
	/// While GameManager.instance is null this returns null, so callers get no instance until the
	/// game manager exists.
	/// </summary>
	public static NavigatorManager Instance
	{
		get
		{
			if( _instance == null && GameManager.instance != null )
			{
				_instance = GameManager.instance.gameObject.AddComponent<NavigatorManager>();
				_instance.Init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Order matters: the flags default to true before loading, so a missing or unreadable save
	/// leaves every challenge mark on; each load then turns its base key into the per-player key.
	/// </summary>
	private void Init()
	{
		for( int i = 0; i < _checkValueList.Length; ++i )
		{
			_checkValueList[i] = true;
		}
		LoadNewData( ref Prefs_ID_Navigator_Item, _newGainItemList, NAVIGATOR_TYPE.EQUIP_ITEM );
		LoadNewData( ref Prefs_ID_Navigator_Avatar, _newGainAvatarList, NAVIGATOR_TYPE.AVATAR_ITEM );
		LoadCheckQuestData ();
		LoadEtcItemData ();
	}

	/// <summary>
	/// Reads the four challenge flags from a comma-separated string such as True,False,True,True,
	/// in CHECK_VALUE_TYPE order. When nothing is saved the defaults stay.
	/// </summary>
	private void LoadCheckQuestData()
	{
		string guid = (string)GameManager.instance.playerData.guid;
		Prefs_ID_Navigator_Check = string.Format( "{0}_{1}", Prefs_ID_Navigator_Check, guid );
		string savedata = PlayerPrefs.GetString( Prefs_ID_Navigator_Check, null );

		if( savedata.IsNoneOrEmpty() )
			return;

		string[] splitdata = savedata.Split( ',' );

		// A value that isn't a bool, or more than four entries, throws. The error is logged and
		// the key deleted, while flags parsed before the failure keep their new values.
		try
		{
			for( int i = 0; i < splitdata.Length; ++i )
			{
				_checkValueList[i] = bool.Parse( splitdata[i] );
			}
		}
		catch( Exception e )
		{
			GLog.Debug.LogError( e.Message );
			PlayerPrefs.DeleteKey( Prefs_ID_Navigator_Check );
		}
	}

	/// <summary>
	/// Joins the flags with commas in index order, e.g. all true gives True,True,True,True, the
	/// form LoadCheckQuestData reads.
	/// </summary>
	private void SaveCheckQuestData()
	{
		string savedata = string.Empty;
		for( int i = 0; i < _checkValueList.Length; ++i )
		{
			if( i == 0 )
			{
				savedata = _checkValueList[i].ToString();
			}
			else
			{
				savedata += string.Format( ",{0}", _checkValueList[i].ToString() );
			}
		}
		PlayerPrefs.SetString( Prefs_ID_Navigator_Check, savedata );
	}

	/// <summary>
	/// Reads etc items saved as id,shown pairs joined by semicolons. A pair without exactly two
	/// parts is skipped. A bad number or bool throws, so the error is logged and the key deleted,
	/// and items added before the failure stay in the list.
	/// </summary>
	private void LoadEtcItemData()
	{
		string guid = (string)GameManager.instance.playerData.guid;
		Prefs_ID_Navigator_Etc_Item = string.Format( "{0}_{1}", Prefs_ID_Navigator_Etc_Item, guid );
		string savedata = PlayerPrefs.GetString( Prefs_ID_Navigator_Etc_Item, null );

		if( savedata.IsNoneOrEmpty() )
			return;

		string[] splitdata = savedata.Split( ';' );

		try
		{
			for( int i = 0; i < splitdata.Length; ++i )
			{
				string[] splitdata2 = splitdata[i].Split( ',' );
				if( splitdata2.Length != 2 )
					continue;

				newData data = new newData();
				data._itemId = int.Parse( splitdata2[0] );
				data._isShowed = bool.Parse( splitdata2[1] );

				_newGainEtcItemList.Add( data );
			}
		}
		catch( Exception e )
		{
			GLog.Debug.LogError( e.Message );
			PlayerPrefs.DeleteKey( Prefs_ID_Navigator_Etc_Item );
		}
	}

	/// <summary>
	/// Writes every etc item, shown or not, so shown ones stay known after a restart and
	/// AddNewEtcItem won't list them again. Example: item 5 unseen and item 9 seen give
	/// 5,False;9,True. An empty list writes an empty string.
	/// </summary>
	private void SaveEtcItemData()
	{
		string savedata = string.Empty;
		for( int i = 0; i < _newGainEtcItemList.Count; ++i )
		{
			if( i == 0 )
			{
				savedata = string.Format( "{0},{1}", _newGainEtcItemList[i]._itemId, _newGainEtcItemList[i]._isShowed );
			}
			else
			{
				savedata += string.Format( ";{0},{1}", _newGainEtcItemList[i]._itemId, _newGainEtcItemList[i]._isShowed );
			}
		}
		PlayerPrefs.SetString( Prefs_ID_Navigator_Etc_Item, savedata );
	}

	/// <summary>
	/// Rebuilds an equipment or avatar list from comma-joined guids. strPrefs is passed by ref so
	/// the guid-suffixed key is stored back into the field that SaveNavigatorData later uses.
	/// Loaded entries start unseen because _isShowed defaults to false.
	/// </summary>
	private void LoadNewData( ref string strPrefs, List<NavigatorManager.newData> listData, NAVIGATOR_TYPE type )
	{
		string guid = (string)GameManager.instance.playerData.guid;
		strPrefs = string.Format( "{0}_{1}", strPrefs, guid );
		string savedata = PlayerPrefs.GetString( strPrefs, null );

		if( savedata.IsNoneOrEmpty() )
			return;

		string[] splitdata = savedata.Split( ',' );

		try
		{
			for( int i = 0; i < splitdata.Length; ++i )
			{
				newData data = new newData();
				data._guid = splitdata[i];
				listData.Add( data );
			}

			// Entries for equipment or avatars the player no longer owns are removed. The loop
			// walks backwards so that a removal doesn't shift the next entry into an index already
			// passed.
			if (type == NAVIGATOR_TYPE.EQUIP_ITEM) 
			{
				for (int i = listData.Count - 1; i >= 0; --i) 
				{
					// 使用者已經不擁有這個裝備
					if (GameManager.instance.playerData.GetEquipData ((EquipmentKeyType)listData [i]._guid) == null) 
					{
						listData.Remove (listData [i]);
					}
				}
			} 
            else if (type == NAVIGATOR_TYPE.AVATAR_ITEM )
			{
				for (int i = listData.Count - 1; i >= 0; --i) 
				{
					// 使用者已經不擁有這個裝備
					if (GameManager.instance.playerData.GetAvatarData ((AvatarKeyType)listData [i]._guid) == null) 
					{
						listData.Remove (listData [i]);
					}
				}
			}
		}
		catch( Exception e )
		{
			GLog.Debug.LogError( e.Message );
			PlayerPrefs.DeleteKey( strPrefs );
		}
	}

	/// <summary>
	/// Writes the guids comma-joined, e.g. guids a and b give a,b. For an empty list the key is
	/// deleted, but only when something non-empty was saved before.
	/// </summary>
	private void SaveNewData( string strPrefs, List<NavigatorManager.newData> listData )
	{
		if( listData.Count == 0 )
		{
			string loadSaveData = PlayerPrefs.GetString( strPrefs, null );
			if( loadSaveData.IsNoneOrEmpty() )
				return;

			PlayerPrefs.DeleteKey( strPrefs );

			return;
		}

		string savedata = string.Empty;
		for( int i = 0; i < listData.Count; ++i )
		{
			if( i == 0 )
			{
				savedata = listData[i]._guid;
			}
			else
			{
				savedata += string.Format( ",{0}", listData[i]._guid );
			}
		}
		PlayerPrefs.SetString( strPrefs, savedata );
	}

	/// <summary>
	/// Unity calls this on both pause and resume; pauseStatus is ignored, so state is saved each
	/// time.
	/// </summary>
	void OnApplicationPause( bool pauseStatus )
	{
		SaveNavigatorData();
	}

	public void OnApplicationQuit()
	{
		SaveNavigatorData();
	}

	/// <summary>
	/// Shown equipment and avatar entries are removed before writing, so only unseen ones survive a
	/// restart; etc items are written with their flag instead.
	/// </summary>
	private void SaveNavigatorData()
	{
		DeleteNewAvatarItem();
		DeleteNewEquipItem();
		SaveNewData( Prefs_ID_Navigator_Item, _newGainItemList );
		SaveNewData( Prefs_ID_Navigator_Avatar, _newGainAvatarList );
		SaveCheckQuestData();
		SaveEtcItemData ();
	}

	/// <summary>
	/// 已經讀取過的資料刪除
	/// </summary>
	public void DeleteNewAvatarItem()
	{
		for( int i = _newGainAvatarList.Count - 1; i >= 0; --i )
		{
			if (_newGainAvatarList[i]._isShowed) 
			{
				_newGainAvatarList.Remove(_newGainAvatarList[i]);
			}
		}
	}

	/// <summary>
	/// Same backward removal as DeleteNewAvatarItem, applied to the equipment list.
	/// </summary>
	public void DeleteNewEquipItem()
	{
		for (int i = _newGainItemList.Count - 1; i >= 0; --i) 
		{
			if (_newGainItemList[i]._isShowed) 
			{
				_newGainItemList.Remove (_newGainItemList [i]);
			}
		}
	}

	/// <summary>
	/// Adds an unseen avatar entry without checking for duplicates; a guid added twice gives two
	/// entries, and both are saved.
	/// </summary>
	public void AddNewAvatarItem( AvatarKeyType guid )
	{
		NavigatorManager.newData newData = new NavigatorManager.newData();
		newData._guid = (string)guid;
		_newGainAvatarList.Add( newData );
	}

	public void AddNewEquipItem( EquipmentKeyType guid )
	{
		NavigatorManager.newData newData = new NavigatorManager.newData();
		newData._guid = (string)guid;
		_newGainItemList.Add( newData );
	}

	/// <summary>
	/// Ignores an id already in the list, even one already shown, so an item gained again keeps its
	/// shown state.
	/// </summary>
	public void AddNewEtcItem( int itemID )
	{
		for (int i = 0; i < _newGainEtcItemList.Count; ++i) 
		{
			if (_newGainEtcItemList [i]._itemId == itemID) 
			{
				return;
			}
		}

		NavigatorManager.newData newData = new NavigatorManager.newData();
		newData._itemId = itemID;
		_newGainEtcItemList.Add( newData );
	}

	/// <summary>
	/// Returns true only the first time an unseen item with this id is marked shown; returns false
	/// when it is already shown or not listed.
	/// </summary>
	public bool SetShowedEtcItem( int itemID )
	{
		for (int i = 0; i < _newGainEtcItemList.Count; ++i) 
		{
			if (_newGainEtcItemList [i]._itemId == itemID) 
			{
				if (_newGainEtcItemList [i]._isShowed == false) 
				{
					_newGainEtcItemList [i]._isShowed = true;
					return true;
				} 
				else 
				{
					return false;
				}

			}
		}
		return false;
	}

	/// <summary>
	/// Marks as shown any unseen etc item the player no longer holds, so it stops lighting the
	/// mark. The entry stays in the list and is still saved.
	/// </summary>
	public void CheckEtcItemList( )
	{
		if (GameManager.instance == null)
			return;
		if (GameManager.instance.playerData == null)
			return;
		
		for (int i = 0; i < _newGainEtcItemList.Count; ++i) 
		{
			if (_newGainEtcItemList [i]._isShowed == true)
				continue;
			
			if (GameManager.instance.playerData.GetEtcItemData (_newGainEtcItemList [i]._itemId) == null) 
			{
				_newGainEtcItemList [i]._isShowed = true;
			}
		}
	}

	/// <summary>
	/// Keeps one entry per pair of group type and id; a second add with the same pair is ignored.
	/// </summary>
	public void AddComplateAchievementData( AchievementCountingData data )
	{
		AchievementCountingData achieveData = _complateAchievementCountingDataList.Find( x => (x.achievementGroupType == data.achievementGroupType) && (x.achievementId == data.achievementId) );
		if( achieveData != null )
			return;
		
		_complateAchievementCountingDataList.Add( data );
	}

	/// <summary>
	/// Removes the stored entry that matches on group type and id, which need not be the same
	/// object as data.
	/// </summary>
	public void DeleteAchievementData( AchievementCountingData data )
	{
		AchievementCountingData achieveData = _complateAchievementCountingDataList.Find( x => (x.achievementGroupType == data.achievementGroupType) && (x.achievementId == data.achievementId) );
		if( achieveData != null )
		{
			_complateAchievementCountingDataList.Remove( achieveData );
		}
	}

	public void DeleteAchievementDataAll()
	{
		_complateAchievementCountingDataList.Clear();
	}

	/// <summary>
	/// Queues every equipment reward of the quest QuestManager is processing as unseen; no
	/// duplicate check is made.
	/// </summary>
	public void SetMissionRewardEquipItem()
	{
		List<EquipData> rewardList = QuestManager.instance.processQuestRecvItemData.rewardEquipList;
		for( int i = 0; i < rewardList.Count; ++i )
		{
			NavigatorManager.newData newData = new NavigatorManager.newData();
			newData._guid = (string)rewardList[i].guid;
			_newGainItemList.Add( newData );
		}
	}

	/// <summary>
	/// Same as SetMissionRewardEquipItem, for the avatar rewards of that quest.
	/// </summary>
	public void SetMissionRewardAvatarItem()
	{
		List<AvatarData> rewardList = QuestManager.instance.processQuestRecvItemData.rewardAvatarList;
		for( int i = 0; i < rewardList.Count; ++i )
		{
			NavigatorManager.newData newData = new NavigatorManager.newData();
			newData._guid = (string)rewardList[i].guid;
			_newGainAvatarList.Add( newData );
		}
	}

	/// <summary>
	/// Runs CheckNavigator, which can change seen state, then shows or hides the mark on obj and
	/// returns the check result.
	/// </summary>
	public bool UpdateNavigatorObj( NAVIGATOR_TYPE checkType, NAVIGATOR_VIEW_TYPE viewType, GameObject obj, object value = null )
	{
		bool IsViable = CheckNavigator( checkType, value );

		SetVisiableNavigatorObj( viewType, obj, IsViable, value );

		return IsViable;
	}

	/// <summary>
	/// Looks for a child named NoticeBox on obj and always activates it; visibility is set on its
	/// Icon and Balloon children. A missing obj or NoticeBox does nothing, and a missing child is
	/// skipped.
	/// </summary>
	public void SetVisiableNavigatorObj( NAVIGATOR_VIEW_TYPE viewType, GameObject obj, bool IsViable, object value = null )
	{
		if( obj == null )
			return;

		Transform noticeBoxTrans = obj.transform.Find( "NoticeBox" );
		if( noticeBoxTrans == null )
		{
			return;
		}

		if( !noticeBoxTrans.gameObject.activeSelf )
		{
			noticeBoxTrans.gameObject.SetActive(true);
		}

		Transform iconTrans = noticeBoxTrans.Find( "Icon" );
		Transform txtTrans = noticeBoxTrans.Find( "Balloon" );

		switch( viewType )
		{
		case NAVIGATOR_VIEW_TYPE.MARK:
			if( iconTrans != null )
			{
				iconTrans.gameObject.SetActive( IsViable );
			}
			break;

		case NAVIGATOR_VIEW_TYPE.MSG:
			if( txtTrans != null )
			{
				txtTrans.gameObject.SetActive( IsViable );
			}
			break;

		case NAVIGATOR_VIEW_TYPE.BOTH:
			if( iconTrans != null )
			{
				iconTrans.gameObject.SetActive( IsViable );
			}
			if( txtTrans != null )
			{
				txtTrans.gameObject.SetActive( IsViable );
			}
			break;
		}
	}

	/// <summary>
	/// The checkers run in this fixed order and the first true ends the call. Some checkers change
	/// state when a value is passed: the equipment, avatar and etc item checks mark a match shown,
	/// and the challenge checks clear their flag. Example: CHALLENGE with a value runs all four
	/// challenge checkers; each one clears its flag if that content is open and returns false, so
	/// the call returns false.
	/// </summary>
	public bool CheckNavigator( NAVIGATOR_TYPE type, object value = null )
	{
		bool IsViable = false;

		IsViable = CheckNavigator_Equip_Item( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Promote( type );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Friend_Request( type );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Skill( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Challenge_Nest( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Challenge_WeeklyQuest( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Challenge_Darklair( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Challenge_Event( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Achievement( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Avatar_Item( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Etc_Item (type, value);
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Character_Equip( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Event( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_FreeGachar( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Guild_Openbox( type );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Request_Job( type, value );
		if (IsViable == true )
			return IsViable;
		IsViable = CheckNavigator_Training( type, value );
		return IsViable;
	}

	/// <summary>
	/// With no value, returns true while any equipment entry is listed, shown or not. An
	/// EquipmentKeyType value marks the matching entry shown and returns true. A CharacterKeyType
	/// value returns true if any listed equipment the player still has fits all classes or that
	/// character's class.
	/// </summary>
	private bool CheckNavigator_Equip_Item( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.EQUIP_ITEM ) == NAVIGATOR_TYPE.EQUIP_ITEM )
		{
			if( value == null )
			{
				return ( _newGainItemList.Count >  0 );
			}
			else
			{
				if( _newGainItemList.Count == 0 )
					return false;

				if( value is EquipmentKeyType )
				{
					EquipmentKeyType guid = (EquipmentKeyType)value;
					for (int i = 0; i < _newGainItemList.Count; ++i)
					{
						if ((EquipmentKeyType)_newGainItemList [i]._guid != guid)
							continue;
						_newGainItemList [i]._isShowed = true;
						return true;
					}
				}

				if( value is CharacterKeyType )
				{
					CharacterKeyType characterKeyType = (CharacterKeyType)value;
					CharacterData characterData = GameManager.instance.playerData.GetCharacterData( characterKeyType );
					if( characterData == null )
						return false;

					for( int i = 0; i < _newGainItemList.Count; ++i )
					{
						EquipData equipData = GameManager.instance.playerData.GetEquipData( (EquipmentKeyType)_newGainItemList[i]._guid );
						if( equipData == null )
							continue;
						
						if( equipData.equipBaseTable.equipClass == CharacterClassType.ALL_CLASS || equipData.equipBaseTable.equipClass == CharacterClassType.All )
						{
							return true;
						}
						else if( StaticFunction.CompareCharacterClassType( equipData.equipBaseTable.equipClass, characterData.classType ) )
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reads the promote state from the quest table on each call; nothing is cached.
	/// </summary>
	private bool CheckNavigator_Promote( NAVIGATOR_TYPE type )
	{
		return ( ( type & NAVIGATOR_TYPE.PROMOTE ) == NAVIGATOR_TYPE.PROMOTE ) ? TableManager.instance.GetTable<QuestTable>().GetIsPromoteProcessable() : false;
	}

	/// <summary>
	/// Returns true while any received friend request is listed.
	/// </summary>
	private bool CheckNavigator_Friend_Request( NAVIGATOR_TYPE type )
	{
		return ( ( type & NAVIGATOR_TYPE.FRIEND_REQUEST ) == NAVIGATOR_TYPE.FRIEND_REQUEST ) ? ( FriendManager.instance.recivedList.Count > 0 ) : false;
	}

	/// <summary>
	/// With no value, returns true if any character can learn a new skill. A CharacterKeyType value
	/// asks about that character only, and other value types give false.
	/// </summary>
	private bool CheckNavigator_Skill( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.SKILL ) == NAVIGATOR_TYPE.SKILL )
		{
			if( value == null )
			{
				for( int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i )
				{
					if( GameManager.instance.playerData.characterDataList[i].isPossibleToLearnNewSkill )
					{
						return true;
					}
				}
			}
			else
			{
				if( value is CharacterKeyType )
				{
					CharacterKeyType characterKeyType = (CharacterKeyType)value;
					return GameManager.instance.playerData.GetCharacterData( characterKeyType ).isPossibleToLearnNewSkill;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Shows the saved flag only while the nest content is open. A non-null value of any type
	/// clears the flag and returns false, and the cleared flag is saved with the others.
	/// </summary>
	private bool CheckNavigator_Challenge_Nest( NAVIGATOR_TYPE type, object value = null )
	{
		bool IsViable = false;
		if( ( ( type & NAVIGATOR_TYPE.CHALLENGE_NEST ) == NAVIGATOR_TYPE.CHALLENGE_NEST ) && StaticFunction.OpenContentsInfo( OpenContentID.NEST_QUEST ) )
		{
			IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_NEST];
			if( value != null )
				IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_NEST] = false;
		}
		return IsViable;
	}

	/// <summary>
	/// Same pattern as the nest check, for the darklair content and its flag.
	/// </summary>
	private bool CheckNavigator_Challenge_Darklair( NAVIGATOR_TYPE type, object value = null )
	{
		bool IsViable = false;
		if( ( ( type & NAVIGATOR_TYPE.CHALLENGE_DARKLAIR ) == NAVIGATOR_TYPE.CHALLENGE_DARKLAIR ) && StaticFunction.OpenContentsInfo( OpenContentID.DARKLAIR_QUEST ) )
		{
			IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_DARKLAIR];
			if( value != null )
				IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_DARKLAIR] = false;
		}
		return IsViable;
	}

	/// <summary>
	/// Same pattern as the nest check, for the weekly quest content and its flag.
	/// </summary>
	private bool CheckNavigator_Challenge_WeeklyQuest( NAVIGATOR_TYPE type, object value = null )
	{
		bool IsViable = false;
		if( ( ( type & NAVIGATOR_TYPE.CHALLENGE_WEEKLYQUEST ) == NAVIGATOR_TYPE.CHALLENGE_WEEKLYQUEST ) && StaticFunction.OpenContentsInfo( OpenContentID.WEEKILY_QUEST ) )
		{
			IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_WEEKLYQUEST];
			if( value != null )
				IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_WEEKLYQUEST] = false;
		}
		return IsViable;
	}

	/// <summary>
	/// Same pattern as the nest check, for the event quest content and its flag.
	/// </summary>
	private bool CheckNavigator_Challenge_Event( NAVIGATOR_TYPE type, object value = null )
	{
		bool IsViable = false;
		if( ( ( type & NAVIGATOR_TYPE.CHALLENGE_EVENT ) == NAVIGATOR_TYPE.CHALLENGE_EVENT ) && StaticFunction.OpenContentsInfo( OpenContentID.EVENT_QUEST ) )
		{
			IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_EVENT];
			if( value != null )
				IsViable = _checkValueList[(int)CHECK_VALUE_TYPE.CHALLENGE_EVENT] = false;
		}
		return IsViable;
	}

	/// <summary>
	/// With no value, or a value that isn't a CheckAchievementData, returns true while any
	/// completed achievement is stored. An id of -1 checks for any completion in the given group
	/// type. Any other id is looked up in the player's achievement counting info and matched by
	/// group type and group id, so a completion anywhere in that achievement's group counts; an
	/// unknown id gives false.
	/// </summary>
	private bool CheckNavigator_Achievement( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.ACHIEVEMENT ) == NAVIGATOR_TYPE.ACHIEVEMENT )
		{
			if( value == null )
			{
				return ( _complateAchievementCountingDataList.Count > 0 );
			}
			else
			{
				CheckAchievementData checkData = value as CheckAchievementData;
				if( checkData == null )
				{
					return ( _complateAchievementCountingDataList.Count > 0 );
				}
				else
				{
					if( checkData.achievementId == -1 )
					{
						for( int i = 0; i < _complateAchievementCountingDataList.Count; ++i )
						{
							if( _complateAchievementCountingDataList[i].achievementGroupType == checkData.achievementGroupType )
							{
								return true;
							}
						}
						return false;
					}
					else
					{
						AchievementCountingData achievementCountingData = null;
						if( GameManager.instance.playerData.myAchievementCountingInfo.TryGetValue( checkData.achievementId, out achievementCountingData ) )
						{
							for( int i = 0; i < _complateAchievementCountingDataList.Count; ++i )
							{
								if( ( _complateAchievementCountingDataList[i].achievementGroupType == achievementCountingData.achievementGroupType ) && ( _complateAchievementCountingDataList[i].groupId == achievementCountingData.groupId ) )
								{
									return true;
								}
							}
							return false;
						}
						return false;
					}
				}
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Returns true when any event open at the server time has a clear goal that is reached but not
	/// rewarded, and both ends of the window count as open. Example: Count 10, CurrentValue 10 and
	/// IsRewarded false is claimable; once IsRewarded is set it is not. The dates are parsed with
	/// DateTime.Parse on every call.
	/// </summary>
	private bool CheckNavigator_Event( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.EVENT ) == NAVIGATOR_TYPE.EVENT )
		{
			List<JsonEventData> eventList = GameManager.instance.playerData.eventDataList;
			if( eventList == null )
				return false;

			if( eventList.Count == 0 )
				return false;

			DateTime timeNow = TimerManager.instance.GetServerTime();

			bool IsRewardable = false;

			for( int i = 0; i < eventList.Count; ++i )
			{
				JsonEventData eventData = eventList[i];

				DateTime dateOpen = DateTime.Parse( eventData.Start );
				DateTime dateClose = DateTime.Parse( eventData.End );

				if( ( timeNow < dateOpen ) || ( timeNow > dateClose ) )
				{
					continue;
				}

				for( int k = 0; k < eventData.ClearData.Count; ++k )
				{
					JsonEventClearData clearData = eventData.ClearData[k];

					bool isable = ( clearData.CurrentValue >= clearData.Count ) && ( !clearData.IsRewarded );
					if( !isable )
						continue;

					IsRewardable = true;

					break;
				}

				if( IsRewardable )
					break;
			}

			return IsRewardable;
		}
		return false;
	}

	/// <summary>
	/// Same rules as the equipment check, for avatars: an AvatarKeyType value marks the match
	/// shown, and a CharacterKeyType value matches by class.
	/// </summary>
	private bool CheckNavigator_Avatar_Item( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.AVATAR_ITEM ) == NAVIGATOR_TYPE.AVATAR_ITEM )
		{
			if( value == null )
			{
				return ( _newGainAvatarList.Count >  0 );
			}
			else
			{
				if( _newGainAvatarList.Count == 0 )
					return false;

				if( value is AvatarKeyType )
				{
					AvatarKeyType guid = (AvatarKeyType)value;
					for (int i = 0; i < _newGainAvatarList.Count; ++i)
					{
						if ((AvatarKeyType)_newGainAvatarList [i]._guid != guid)
							continue;
						_newGainAvatarList [i]._isShowed = true;
						return true;
					}
				}

				if( value is CharacterKeyType )
				{
					CharacterKeyType characterKeyType = (CharacterKeyType)value;
					CharacterData characterData = GameManager.instance.playerData.GetCharacterData( characterKeyType );
					if( characterData == null )
						return false;

					for( int i = 0; i < _newGainAvatarList.Count; ++i )
					{
						AvatarData avatarData = GameManager.instance.playerData.GetAvatarData( (AvatarKeyType)_newGainAvatarList[i]._guid );
						if( avatarData == null )
							continue;
						
						if( avatarData.avatarTable.equipClass == CharacterClassType.ALL_CLASS || avatarData.avatarTable.equipClass == CharacterClassType.All )
						{
							return true;
						}
						else if( StaticFunction.CompareCharacterClassType( avatarData.avatarTable.equipClass, characterData.classType ) )
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// With no value, returns true while any etc item is unseen. An int value marks the first
	/// unseen item with that id as shown and returns true, so only the first call for each item
	/// returns true.
	/// </summary>
	private bool CheckNavigator_Etc_Item( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.ETC_ITEM ) == NAVIGATOR_TYPE.ETC_ITEM )
		{
			if( value == null )
			{
				for( int i = 0; i < _newGainEtcItemList.Count; ++i )
				{
					if (_newGainEtcItemList [i]._isShowed == false) 
					{
						return true;
					}
				}
			}
			else
			{
				if( value is int )
				{
					int itemID = (int)value;
					for (int i = 0; i < _newGainEtcItemList.Count; ++i)
					{
						if (_newGainEtcItemList [i]._itemId != itemID || _newGainEtcItemList [i]._isShowed)
						{
							continue;
						}
						_newGainEtcItemList [i]._isShowed = true;
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Asks the player data whether a character has equipment to put on. With no value any
	/// character counts; a CharacterKeyType value asks about that character only.
	/// </summary>
	private bool CheckNavigator_Character_Equip( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.CHARACTER_EQUIP ) == NAVIGATOR_TYPE.CHARACTER_EQUIP )
		{
			if( value == null )
			{
				for( int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i )
				{
					if( GameManager.instance.playerData.IsHaveCharacterEquipItem( GameManager.instance.playerData.characterDataList[i] ) )
					{
						return true;
					}
				}
			}
			else
			{
				if( value is CharacterKeyType )
				{
					CharacterKeyType characterKeyType = (CharacterKeyType)value;
					return GameManager.instance.playerData.IsHaveCharacterEquipItem( GameManager.instance.playerData.GetCharacterData( characterKeyType ) );
				}
			}
		}
		return false;
	}

	/// <summary>
	/// With no value, tries each gacha type from Weapon up to the one whose integer value is 3 and
	/// stops at the first with a free draw. A GachaType value checks that type alone.
	/// </summary>
	private bool CheckNavigator_FreeGachar( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.FREE_GACHAR ) == NAVIGATOR_TYPE.FREE_GACHAR )
		{
			if( value == null )
			{
				bool IsViable = false;
				for( GachaType gachaType = GachaType.Weapon; (int)gachaType < 4; ++gachaType )
				{
					IsViable = isHaveFreeGachar( gachaType );
					if( IsViable )
					{
						return true;
					}
				}
			}
			else
			{
				if( value is GachaType )
				{
					GachaType gachaType = (GachaType)(int)value;
					return isHaveFreeGachar( gachaType );
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Nothing counts while a tutorial widget is active. A box counts when its discount window
	/// contains the server time (exclusive at both ends), its 1-pull or 10-pull discount price is
	/// 0, and either there is no draw count yet or a discount count exceeds the draws already used.
	/// Example: discountCount1EA 1 with Gacha1EA 0 counts; after one draw Gacha1EA is 1 and the
	/// 1-pull no longer counts.
	/// </summary>
	private bool isHaveFreeGachar( GachaType gachaType )
	{
		bool isViable = false;
		List<GachaBoxData> gachBoxList = TableManager.instance.GetTable<RandomBoxInfoTable>().GetGachaBoxList( gachaType );
		if( gachBoxList.Count == 0 )
			return isViable;

		if( !GameManager.instance.IsTutorialWidgetActive() )
		{
			for( int i = 0; i < gachBoxList.Count; ++i )
			{
				GachaBoxData gachaBoxData = gachBoxList[i];
				if( !string.IsNullOrEmpty (gachaBoxData.discountStartDate) && !string.IsNullOrEmpty (gachaBoxData.discountEndDate) )
				{
					DateTime currentTime = TimerManager.instance.GetServerTime();
					DateTime startDate = DateTime.Parse( gachaBoxData.discountStartDate );
					DateTime endDate = DateTime.Parse( gachaBoxData.discountEndDate );

					if( startDate.Ticks < currentTime.Ticks && currentTime.Ticks < endDate.Ticks )
					{
						if( gachaBoxData.discountDiaPrice1EA == 0 || gachaBoxData.discountDiaPrice10EA == 0 )
						{
							GachaCount gachaCount = GameManager.instance.playerData.GetDiscountGachaCount( gachaBoxData.gachaID );
							if( gachaCount != null )
							{
								if( gachaBoxData.discountCount1EA > gachaCount.Gacha1EA )
								{
									isViable = true;
									break;
								}
								else if( gachaBoxData.discountCount10EA > gachaCount.Gacha10EA )
								{
									isViable = true;
									break;
								}
							}
							else
							{
								isViable = true;
								isViable = true;
								break;
							}
						}
					}
				}
			}
		}
		return isViable;
	}

	/// <summary>
	/// Returns false outside a guild. The box is ready once the server time is past the last box
	/// date plus the level's cool time in seconds; e.g. a last box at 12:00 with guildBoxCoolTime
	/// 3600 is ready after 13:00.
	/// </summary>
	private bool CheckNavigator_Guild_Openbox( NAVIGATOR_TYPE type )
	{
		if( ( type & NAVIGATOR_TYPE.GUILD_OPENBOX ) == NAVIGATOR_TYPE.GUILD_OPENBOX )
		{
			if( !GameManager.instance.guild.isInGuild )
				return false;

			if( _guildLevel != GameManager.instance.guild.guildInfo.guildLevel )
			{
				_guildExpData = TableManager.instance.GetTable<GuildTable>().GetExpData( GameManager.instance.guild.guildInfo.guildLevel );
				_guildLevel = GameManager.instance.guild.guildInfo.guildLevel;
			}

			if( _guildExpData == null )
				return false;

			DateTime currentTime = TimerManager.instance.GetServerTime();
			DateTime nexttime = GameManager.instance.guild.GetMyData().lastBoxDate;
			nexttime = nexttime.AddSeconds( (double)_guildExpData.guildBoxCoolTime );

			if( currentTime.Ticks > nexttime.Ticks )
				return true;
		}
		return false;
	}

	/// <summary>
	/// With no value, returns true if any job is complete or the list can be refreshed. An int
	/// value picks one test: 0 for the refresh, 1 for completion; any other int gives false.
	/// </summary>
	private bool CheckNavigator_Request_Job( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.REQUEST_JOB ) == NAVIGATOR_TYPE.REQUEST_JOB )
		{
			if( value == null )
			{
				if( checkCompleteRequestJob() || checkPossibleRefreshBtn() )
				{
					return true;
				}
			}
			else
			{
				if( value is int )
				{
					int idx = (int)value;
					if( idx == 0 && checkPossibleRefreshBtn() == true )
					{
						return true;
					}
					else if( idx == 1 && checkCompleteRequestJob() == true )
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A job counts as complete once its Count has reached TermsValue, e.g. TermsValue 5 and Count
	/// 5.
	/// </summary>
	private bool checkCompleteRequestJob()
	{
		if (GameManager.instance == null)
			return false;
		if (GameManager.instance.playerData == null)
			return false;
		if (GameManager.instance.playerData.requestJobDataList == null)
			return false;
		
		for( int i = 0; i < GameManager.instance.playerData.requestJobDataList.Count; ++i )
		{
			JsonRequestJobData jsonRequestJob = GameManager.instance.playerData.requestJobDataList[i];
			if( jsonRequestJob.TermsValue <= jsonRequestJob.Count )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true once the server time is strictly past the saved next renew date; an empty date
	/// gives false.
	/// </summary>
	private bool checkPossibleRefreshBtn()
	{
		if (GameManager.instance == null)
			return false;
		if (GameManager.instance.playerData == null)
			return false;
		if (GameManager.instance.playerData.requestJobNextRenewDate.IsNoneOrEmpty ())
			return false;
		
		DateTime currTime = TimerManager.instance.GetServerTime();
		DateTime renewTime = DateTime.Parse( GameManager.instance.playerData.requestJobNextRenewDate );

		if( currTime.Ticks > renewTime.Ticks )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// With no value, returns true if any training info has a completed, unrewarded skill training.
	/// An int below 100 is taken as a class type and matches every training info whose class passes
	/// CompareCharacterClassJobType. An int of 100 or more must equal a ClassID exactly.
	/// </summary>
	private bool CheckNavigator_Training( NAVIGATOR_TYPE type, object value = null )
	{
		if( ( type & NAVIGATOR_TYPE.TRAINING ) == NAVIGATOR_TYPE.TRAINING )
		{
			if( GameManager.instance.playerData.trainingInfos == null )
				return false;
			
			if( value == null )
			{
				for( int i = 0; i < GameManager.instance.playerData.trainingInfos.Count; ++i )
				{
					JsonSkillTraining skillTraining = GameManager.instance.playerData.trainingInfos[i].SkillTraining.Find( x => ( x.IsCompleted == true && x.IsRewarded == false ) );
					if( skillTraining != null )
					{
						return true;
					}
				}
			}
			else
			{
				if( value is int )
				{
					int classID = (int)value;

					if( classID < 100 )
					{
						CharacterClassType classType = (CharacterClassType)classID;
						for( int i = 0; i < GameManager.instance.playerData.trainingInfos.Count; ++i )
						{
							JsonTrainingInfo jsonTrainingInfo = GameManager.instance.playerData.trainingInfos[i];
							if( !StaticFunction.CompareCharacterClassJobType( classType, (CharacterClassType)jsonTrainingInfo.ClassID ) )
								continue;

							JsonSkillTraining skillTraining = jsonTrainingInfo.SkillTraining.Find( x => ( x.IsCompleted == true && x.IsRewarded == false ) );
							if( skillTraining != null )
							{
								return true;
							}
						}
					}
					else
					{
						JsonTrainingInfo jsonTrainingInfo = GameManager.instance.playerData.trainingInfos.Find( x => ( x.ClassID == classID ) );
						if( jsonTrainingInfo != null )
						{
							JsonSkillTraining skillTraining = jsonTrainingInfo.SkillTraining.Find( x => ( x.IsCompleted == true && x.IsRewarded == false ) );
							if( skillTraining != null )
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}
}
