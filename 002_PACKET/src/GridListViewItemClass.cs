/*
 * Declares data records for list rows. Each ItemData class pairs the row index from ListItemData
 * with one record: an invited friend, a room, a nest board entry, a guild board entry or a random
 * box entry. The constructors store both values as given, with no checks.
 */
using UnityEngine;

public class GridListViewItemClass  {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

public class NestInviteFriendItemData : ListItemData
{
	public FriendManager.FriendInfo info;

	public NestInviteFriendItemData (int _index, FriendManager.FriendInfo _info)
	{
		index = _index;
		info = _info;
	}
}

public class NestRoomItemData : ListItemData
{
	public room_data info;
	
	public NestRoomItemData (int _index, room_data _data)
	{
		index = _index;
		info = _data;
	}
}

public class NestBoardItemData : ListItemData
{
	public NestBoardInfo info;
	
	public NestBoardItemData (int _index, NestBoardInfo _data)
	{
		index = _index;
		info = _data;
	}
}

public class GuildBoardItemData : ListItemData
{
	public GuildBoardInfo info;
	
	public GuildBoardItemData (int _index, GuildBoardInfo _data)
	{
		index = _index;
		info = _data;
	}
}

public class GachaListItemData : ListItemData
{
	public RandomBoxItemData info;
	
	public GachaListItemData (int _index, RandomBoxItemData _data)
	{
		index = _index;
		info = _data;
	}
}
