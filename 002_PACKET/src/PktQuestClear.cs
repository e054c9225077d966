/*
 * Builds the report sent when a quest ends, whether cleared or quit. It packs the chapter, quest
 * and key together with kill, item, score, battle-record and death data into string parameters,
 * several of them hand-built JSON arrays. The constructor reads the current game mode controller
 * from GameManager, so battle counts and the action log are filled only when that controller is a
 * MissionClearQuestModeController; otherwise they go as 0 and an empty string. The push_ methods
 * fill private lists that ToJson turns into parameter text, and Parse decodes the reply into
 * response.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktQuestClear : APIRequest
{
	/// <summary>
	/// An id and count pair, used for mission monsters, items and killed monsters and written out
	/// by ToJson.
	/// </summary>
	public class obj
	{
		public string id;
		public int count;

		public obj( string id, int count )
		{
			this.id = id;
			this.count = count;
		}
	}

	/// <summary>
	/// Zone, spawn, monster and part ids of one broken boss part, stored by push_bossparts.
	/// </summary>
	public class partsobj
	{
		public string zoneid;
		public int spawnid;
		public string monsterid;
		public string partid;
		
		public partsobj( string zone, int spawn, string monster, string part )
		{
			this.zoneid		= zone;
			this.spawnid	= spawn;
			this.monsterid	= monster;
			this.partid		= part;
		}
	}

	public QuestResult response;
	/// <summary>
	/// Filled by the constructor through the push_ methods before ToJson serializes them.
	/// </summary>
	private List<obj> missionMonsters = new List<obj>();
	private List<obj> items = new List<obj>();
	private List<obj> monsters = new List<obj>();
	private List<partsobj> bossparts = new List<partsobj>();

	/// <summary>
	/// Every list argument except questClearRankList and dieCharacterList is read without a null
	/// check, so each must be non-null.
	/// </summary>
	public PktQuestClear( int chapterID, long questID, List<int> questClearRankList, string questKey,
		List<MissionTypeDataNormal> missionKillList, List<MissionTypeDataGetItem> itemList,
		List<KillMonsterInfo> killList, List<KillRandomMonsterInfo> randomKillList, List<KillBossPartsInfo> bossPartsList, List<KillEventMonsterInfo> eventMonsterList,
		List<CharacterKeyType> dieCharacterList, bool isFailed = false )
	{
		// A failed run goes to the quit path and any other run to the clear path; every parameter
		// below is the same for both.
		this.uri		= ( isFailed ) ? "/quest/quit" : "/quest/clear";
		param["ChapterID"]	= chapterID.ToString();
		param["QuestID"]	= questID.ToString();
		// questKey must not be null, because calling ToString on it would throw.
		param["QuestKey"]	= questKey.ToString();

		// The three loops copy ids and counts in list order into the private lists.
		for (int i = 0; i < missionKillList.Count; i++)
		{
			push_missionMonster(missionKillList[i].targetId, missionKillList[i].targetCount);
		}
		for (int i = 0; i < itemList.Count; i++)
		{
			push_items(itemList[i].targetId, itemList[i].targetCount);
		}
		for (int i = 0; i < killList.Count; i++)
		{
			push_monster(killList[i].monsterId, killList[i].killCnt);
		}

		// Each list becomes a JSON array with the given key names. For example, one mission
		// monster "m1" with 3 kills gives [{"MonsterID":"m1","Count":3}], and an empty list gives
		// [].
		param["MissionMonsterData"]	= this.ToJson(this.missionMonsters, "MonsterID", "Count");
		param["ItemData"]			= this.ToJson(this.items, "ItemID", "Count");
		param["MonsterData"]		= this.ToJson(this.monsters, "MonsterID", "Count");


		// Ranks are joined with commas, so [1,0,1] gives "1,0,1"; a null or empty list falls back
		// to "0,0,0".
		string _questClearRank = string.Empty;
		if( questClearRankList != null )
		{
			for( int i = 0; i < questClearRankList.Count; ++i )
			{
				_questClearRank += questClearRankList[i].ToString();
				if( i != questClearRankList.Count - 1 )
					_questClearRank += ",";
			}
		}
		if( string.IsNullOrEmpty( _questClearRank ) )
			_questClearRank = "0,0,0";

		param["QuestScore"] = _questClearRank;
		

		// Treasure monsters are written by hand as JSON objects, with ZoneID and MonsterID quoted
		// and SpawnID not; no entries give [].
		string treasureMonsterStr = "[";
		List<string> treasureMonsterStrList = new List<string>();
		foreach( KillRandomMonsterInfo info in randomKillList )
		{
			string tempStr = "{";
			List<string> tempList = new List<string>();
			tempList.Add( string.Format( "\"ZoneID\":\"{0}\"", info.zoneId ) );
			tempList.Add( string.Format( "\"SpawnID\":{0}", info.spawnId ) );
			tempList.Add( string.Format( "\"MonsterID\":\"{0}\"", info.monsterId ) );
			tempStr += string.Join( ",", tempList.ToArray() );
			tempStr += "}";

			treasureMonsterStrList.Add( tempStr );
		}
		treasureMonsterStr += string.Join( ",", treasureMonsterStrList.ToArray() );
		treasureMonsterStr += "]";
		param["TreasureMonsterData"] = treasureMonsterStr;
		
		

		string bossPartsKillInfoStr = "[";
		// The same list is cleared and reused for boss parts, so treasure entries do not carry
		// into this array.
		treasureMonsterStrList.Clear();
		foreach( KillBossPartsInfo info in bossPartsList )
		{
			string tempStr = "{";
			List<string> tempList = new List<string>();
			tempList.Add( string.Format( "\"ZoneID\":\"{0}\"", info.zoneId ) );
			tempList.Add( string.Format( "\"SpawnID\":{0}", info.spawnId ) );
			tempList.Add( string.Format( "\"MonsterID\":\"{0}\"", info.monsterId ) );
			// PartID is written without quotes, unlike ZoneID and MonsterID.
			tempList.Add( string.Format( "\"PartID\":{0}", info.partId ) );
			tempStr += string.Join( ",", tempList.ToArray() );
			tempStr += "}";

			treasureMonsterStrList.Add( tempStr );
		}
		bossPartsKillInfoStr += string.Join( ",", treasureMonsterStrList.ToArray() );
		bossPartsKillInfoStr += "]";
		param[ "BossPartsData" ] = bossPartsKillInfoStr;



		string eventMonsterInfoStr = "[";
		// The list is cleared again so the event monster array starts empty.
		treasureMonsterStrList.Clear();
		foreach( KillEventMonsterInfo info in eventMonsterList )
		{
			string tempStr = "{";
			List<string> tempList = new List<string>();
			tempList.Add( string.Format( "\"ZoneID\":\"{0}\"", info.zoneId ) );
			tempList.Add( string.Format( "\"SpawnID\":{0}", info.spawnId ) );
			tempList.Add( string.Format( "\"MonsterID\":\"{0}\"", info.monsterId ) );
			tempStr += string.Join( ",", tempList.ToArray() );
			tempStr += "}";

			treasureMonsterStrList.Add( tempStr );
		}
		eventMonsterInfoStr += string.Join( ",", treasureMonsterStrList.ToArray() );
		eventMonsterInfoStr += "]";
		param[ "EventMonsterData" ] = eventMonsterInfoStr;

		// These stay 0 unless the current mode controller is a MissionClearQuestModeController.
		int reviveCharacter				= 0;
		int combo						= 0;
		int knockdown					= 0;
		int specialSkill				= 0;
		int partsBreak					= 0;
		int useItemCount				= 0;
		int partyCount					= 0;

		MissionClearQuestModeController mode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
		if( mode != null )
		{
			reviveCharacter		= mode.actionAnalysisManager.GetBattleRecordCount( ActionAnalysisManager.eBattleRecordType.Revive_Character );
			combo				= mode.actionAnalysisManager.GetBattleRecordCount( ActionAnalysisManager.eBattleRecordType.Combo );
			knockdown			= mode.actionAnalysisManager.GetBattleRecordCount( ActionAnalysisManager.eBattleRecordType.Knockdown );
			// The special skill count comes from QuestManager, not from the action analysis
			// manager.
			specialSkill		= QuestManager.instance.usingFatalSkillCount;
			partsBreak			= mode.actionAnalysisManager.GetBattleRecordCount( ActionAnalysisManager.eBattleRecordType.Parts_Break );
			useItemCount		= mode.actionAnalysisManager.GetBattleRecordCount( ActionAnalysisManager.eBattleRecordType.UseItem );
			partyCount			= mode.actionAnalysisManager.GetBattleRecordCount( ActionAnalysisManager.eBattleRecordType.PartyCount );
		}

		param[ "ReviveCharacter" ]		= reviveCharacter.ToString();
		param[ "Combo" ]				= combo.ToString();
		param[ "Knockdown" ]			= knockdown.ToString();
		param[ "SpecialSkill" ]			= specialSkill.ToString();
		param[ "PartsBreak" ]			= partsBreak.ToString();
		param[ "UseItemCount" ]			= useItemCount.ToString();
		param[ "PartyCount" ]			= partyCount.ToString();

		// The rank string is reused here to join the dead character keys with commas; a null or
		// empty list sends an empty string.
		_questClearRank = string.Empty;
		if( dieCharacterList != null )
		{
			for( int i = 0; i < dieCharacterList.Count; ++i )
			{
				_questClearRank += (string)dieCharacterList[i];
				if( i != dieCharacterList.Count - 1 )
					_questClearRank += ",";
			}
		}

		param[ "DeadCharacterData" ]	= _questClearRank;
		// Set to empty first so the key exists even without a matching mode controller.
		param[ "ActionLog" ]			= string.Empty;
		if( mode != null )
		{
			param["ActionLog"] = mode.GetQuestClearActionLog();
		}
	}


	public void push_missionMonster(string id, int count)
	{
		missionMonsters.Add(new obj(id, count));
	}


	public void push_items(string id, int count)
	{
		items.Add(new obj(id, count));
	}


	public void push_monster(string id, int count)
	{
		monsters.Add(new obj(id, count));
	}


	public void push_bossparts(string zoneid, int spawnid, string monsterid, string partid)
	{
		bossparts.Add( new partsobj(zoneid, spawnid, monsterid, partid) );
	}



	/// <summary>
	/// Builds a JSON array string from objList using the given key names, with the id quoted and
	/// the count written as a bare number; items keep list order.
	/// </summary>
	public string ToJson( List<obj> objList, string tag_id, string tag_count )
	{
		string retStr = "[";
		List<string> objStrList = new List<string>();
		foreach( obj tempObj in objList )
		{
			string tempStr = "{";
			List<string> tempList = new List<string>();
			tempList.Add( string.Format( "\"{0}\":\"{1}\"", tag_id, tempObj.id ) );
			tempList.Add( string.Format( "\"{0}\":{1}", tag_count, tempObj.count ) );
			tempStr += string.Join( ",", tempList.ToArray() );
			tempStr += "}";

			objStrList.Add( tempStr );
		}

		retStr += string.Join( ",", objStrList.ToArray() );
		retStr += "]";

		return retStr;
	}


	public override void Parse( string json )
	{
		this.response = JsonConvert.DeserializeObject<QuestResult>( json );
	}

	public override IEnumerator HandleResponse( ApiClient client )
	{
		yield break;
	}
}
