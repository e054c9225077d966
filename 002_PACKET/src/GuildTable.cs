/*
 * Holds guild emblem, guild level and guild box reward rows loaded from three tab-separated
 * tables, and serves lookups over them. Both load paths hand each row to a per-table callback. The
 * callback fills a data object through ParseLine and adds it only when ParseLine returns true.
 * Lookups scan the lists with Find, so they return the first matching row or null, and the wrapper
 * getters turn a miss into 0 or an empty string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildEmblemData
{
	public int 		id;
	public string 	iconName;
	public string	startTime;
	public string	endTime;
	public bool		isEvent;
}

public class GuildExpData
{
	public int 		level;
	public string	levelText;
	public int 		exp;
	public int 		memberMaxCount;
	public string	guildBoxReward;
	public long		guildBoxCoolTime;
}

public class GuildBoxRewardData
{
	public int 					id;
	public string				rewardGroup;
	public DailyMissionRewardType rewardType;
	public int					rewardID;
	public int					rewardCount;
}

public class GuildTable : Table
{
	private List<GuildEmblemData>		guildEmblemTable = new List<GuildEmblemData>();
	private List<GuildExpData>			guildExpTable = new List<GuildExpData>();
	private List<GuildBoxRewardData>	guildBoxRewardTable = new List<GuildBoxRewardData>();

	public override void LoadTable()
	{
		TextAsset ta = Resources.Load( "Xmls/Tables/GuildEmblemTable" ) as TextAsset;
		// Each callback writes only to its own list, so the three tables do not depend on one
		// another; the async path loads them in the same order.
		ParseTableNew( ta, new FunctionParseLineAndAddTableData( ParseGuildEmblemTable ) );

		ta = Resources.Load( "Xmls/Tables/GuildExpTable" ) as TextAsset;
		ParseTableNew( ta, new FunctionParseLineAndAddTableData( ParseGuildExpTable ) );

		ta = Resources.Load( "Xmls/Tables/GuildBoxRewardTable" ) as TextAsset;
		ParseTableNew( ta, new FunctionParseLineAndAddTableData( ParseGuildBoxRewardTable ) );
	}
	
	public override IEnumerator LoadTableAsync()
	{
		yield return LoadAsyncAndParse( "Xmls/Tables/GuildEmblemTable", ParseGuildEmblemTable );
		yield return LoadAsyncAndParse( "Xmls/Tables/GuildExpTable", ParseGuildExpTable );
		yield return LoadAsyncAndParse( "Xmls/Tables/GuildBoxRewardTable", ParseGuildBoxRewardTable );
	}
	
	private void ParseGuildEmblemTable( string[] data )
	{
		GuildEmblemData guildEmblemData = new GuildEmblemData();
		if( ParseLine( data, guildEmblemData,
						new DataFieldDesc("id"),
						new DataFieldDesc("iconName"),
						new DataFieldDesc("startTime"),
						new DataFieldDesc("endTime"),
						new DataFieldDesc("isEvent") ) == true )
		{
			guildEmblemTable.Add( guildEmblemData );
		}

		// The list is re-sorted after every row, so it stays ordered by event flag and then by id
		// even while loading is still in progress.
		guildEmblemTable.Sort( SortGuildEmblemData );
	}

	private int SortGuildEmblemData(GuildEmblemData emblemDataA, GuildEmblemData emblemDataB )
	{
		// Booleans are mapped to 1 and 0 so the event flag can be compared like an index. The id
		// decides only when both rows share the flag, and the two keys are passed to SortIndex
		// with different final arguments.
		int cmpRet = StaticFunction.SortIndex( emblemDataA.isEvent == true ? 1 : 0, emblemDataB.isEvent == true ? 1 : 0, true );
		if( cmpRet != 0 )
			return cmpRet;
		
		return StaticFunction.SortIndex( emblemDataA.id , emblemDataB.id , false );
	}
	
	private void ParseGuildExpTable( string[] data )
	{
		GuildExpData guildExpData = new GuildExpData();
		if( ParseLine( data, guildExpData,
						new DataFieldDesc("level"),
						new DataFieldDesc("levelText"),
						new DataFieldDesc("exp"),
						new DataFieldDesc("memberMaxCount"),
						new DataFieldDesc("guildBoxReward"),
						new DataFieldDesc("guildBoxCoolTime") ) == true )
		{
			guildExpTable.Add( guildExpData );
		}
	}
	
	private void ParseGuildBoxRewardTable( string[] data )
	{
		GuildBoxRewardData guildBoxRewardData = new GuildBoxRewardData();
		if( ParseLine( data, guildBoxRewardData,
						new DataFieldDesc("id"),
						new DataFieldDesc("rewardGroup"),
						new DataFieldDesc("rewardType"),
						new DataFieldDesc("rewardID"),
						new DataFieldDesc("rewardCount") ) == true )
		{
			guildBoxRewardTable.Add( guildBoxRewardData );
		}
	}
	
	public GuildExpData GetExpData( int guildLevel )
	{
		// Find returns the first row with this level, so an earlier row shadows any duplicate
		// level in the table; the result is null when none matches.
		return guildExpTable.Find( x => (x.level == guildLevel) );
	}
	
	public int GetMemberMaxCount( int guildLevel )
	{
		GuildExpData guildExpData = GetExpData( guildLevel );
		if( guildExpData != null )
			return guildExpData.memberMaxCount;
			
		return 0;
	}
	
	public string GetRankText( int guildLevel )
	{
		GuildExpData guildExpData = GetExpData( guildLevel );
		if( guildExpData != null )
			return guildExpData.levelText;
			
		return string.Empty;
	}

	public GuildEmblemData	GetEmblemData( int index )
	{
		return guildEmblemTable.Find( x => (x.id == index) );
	}
	
	public int		GetEmblemCount()
	{
		return guildEmblemTable.Count;
	}

	public List<GuildEmblemData>	GetEmbleDataList()
	{
		// Returns the table's own list, not a copy, so changes made by the caller alter the stored
		// emblems and their sort order.
		return guildEmblemTable;
	}

	public string	GetEmblemIconName( int index )
	{
		GuildEmblemData data = GetEmblemData( index );
		if( data != null )
			return data.iconName;
			
		return string.Empty;
	}
	
	public string	GetLevelIconName( int level )
	{
		// Reads the same levelText field as GetRankText, using a direct Find rather than going
		// through GetExpData.
		GuildExpData data = guildExpTable.Find( x => (x.level == level) );
		if( data != null )
			return data.levelText;
			
		return string.Empty;
	}

	public GuildBoxRewardData GetGuildBoxRewardData( int id )
	{
		// Returns null when no reward row has this id.
		return guildBoxRewardTable.Find( x => (x.id == id) );		
	}

}
