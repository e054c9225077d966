using Newtonsoft.Json;

/// <summary>
/// One stack of an etc item (material, ticket, potion...): key, item ID and count. The server
/// sends it as GUID, ItemID and ItemCount, the same shape as JsonItem.
/// </summary>
public class ItemData
{
	public ItemKeyType GUID = ItemKeyType.DefaultValue;
	public int ItemID;
	public int ItemCount;

	private bool _isNewItem;
	private int _itemSelectedCount;
	private EtcItemTable _itemTable;

	#region properties

	[JsonIgnore]
	public ItemKeyType guid
	{
		get { return GUID; }
		set { GUID = value; }
	}

	[JsonIgnore]
	public int itemId
	{
		get { return ItemID; }
		set
		{
			if( ItemID != value )
			{
				_itemTable = null;
			}
			ItemID = value;
		}
	}

	[JsonIgnore]
	public int itemCount
	{
		get { return ItemCount; }
		set { ItemCount = value; }
	}

	/// <summary>
	/// How many of the stack the player picked for selling, composing or using.
	/// </summary>
	[JsonIgnore]
	public int itemSelectedCount
	{
		get { return _itemSelectedCount; }
		set { _itemSelectedCount = value; }
	}

	[JsonIgnore]
	public bool isNewItem
	{
		get { return _isNewItem; }
		set { _isNewItem = value; }
	}

	#endregion

	#region public method

	public ItemData()
	{
	}

	public ItemData( int itemId )
	{
		this.ItemID = itemId;
	}

	public ItemData( int itemId, int itemCount )
	{
		this.ItemID = itemId;
		this.ItemCount = itemCount;
	}

	public ItemData( ItemData other )
	{
		this.GUID = other.GUID;
		this.ItemID = other.ItemID;
		this.ItemCount = other.ItemCount;
		this._isNewItem = other._isNewItem;
	}

	public ItemData( JsonItem item )
	{
		this.GUID = item.GUID;
		this.ItemID = item.ItemID;
		this.ItemCount = item.ItemCount;
	}

	/// <summary>
	/// The item's row of the etc item table, or null when the ID has none.
	/// </summary>
	public EtcItemTable GetItemTable()
	{
		if( _itemTable == null )
		{
			_itemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem( ItemID );
		}
		return _itemTable;
	}

	/// <summary>
	/// Null when the ID has no table entry.
	/// </summary>
	public string GetNameString()
	{
		EtcItemTable table = GetItemTable();
		if( table == null )
		{
			return null;
		}
		return TableManager.instance.GetItemStringData( table.nameStringID );
	}

	#endregion
}
