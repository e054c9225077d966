/// <summary>
/// Fills one row of a gacha reward list from its GachaListItemData: OnItemUpdate hides every icon,
/// picks the matching icon and name text by reward type, and toggles a pick-up badge. Each
/// type-specific setter looks up the item, shows its icon, writes "name x count" into nameLabel,
/// and writes the rate to four decimals into pickuprateLabel. Only the icon for the current reward
/// type is reactivated.
/// </summary>
public class GachaListItem : ListItem
{
	public UILabel nameLabel;
	public UILabel pickuprateLabel;

	public UIEquipIcon equipIcon;
	public UIAvatarIcon avatarIcon;
	public UIEtcItemIcon etcItemIcon;
	public UIEtcIcon etcIcon;

	public UISprite pickupSprite;


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public override void OnItemUpdate(ListItemData _data)
	{
		// All four icons are hidden first, so a row reused for a different reward type does not
		// keep the previous reward's icon visible.
		if( equipIcon != null )
		{
			equipIcon.gameObject.SetActive( false );
		}

		if( avatarIcon != null )
		{
			avatarIcon.gameObject.SetActive( false );
		}

		if( etcItemIcon != null )
		{
			etcItemIcon.gameObject.SetActive( false );
		}
		
		if( etcIcon != null )
		{
			etcIcon.gameObject.SetActive( false );
		}

		base.OnItemUpdate( _data );
		
		// Casts the inherited data member, not _data, so data of any other type throws
		// InvalidCastException here.
		var info = ( ( GachaListItemData )data ).info;

		// A reward type not listed leaves every icon hidden and both labels holding their earlier
		// text.
		switch( info.RewardType )
		{
		case ( PandoraChestRewardType.AvatarItem ):
			this.SetAvatarItem( info.RewardID, info.Count, info.Rate );
			break;
		case ( PandoraChestRewardType.EquipItem ):
			this.SetEquipItem( info.RewardID, info.Count, info.Rate );
			break;
		case ( PandoraChestRewardType.EtcItem ):
			this.SetEtcItem( info.RewardID, info.Count, info.Rate );
			break;
		case ( PandoraChestRewardType.Etc ):
			this.SetEtc( info.RewardID, info.Count, info.Rate );
			break;
		}

		if( pickupSprite != null )
		{
			if( info.pickUpType != PickUpType.none )
			{
				// The sprite name is built from the enum member's name, so an atlas sprite named
				// "icon_" plus that name must exist for each pick-up type.
				pickupSprite.spriteName = string.Format( "icon_{0}", info.pickUpType.ToString() );
				pickupSprite.gameObject.SetActive( true );
			}
			else
			{
				pickupSprite.gameObject.SetActive( false );
			}
		}
	}

	private void SetEquipItem( int itemID, int count, float rate )
	{
		var equipTable = TableManager.instance.GetTable<ItemTableList>().GetEquipBase( itemID );
		// With no equip entry, the method returns before touching the icon or labels, so the row
		// shows no icon and stale text.
		if( equipTable == null )
			return;

		EquipData equipData = new EquipData( itemID );
		equipIcon.UpdateEquipData( equipData, IconDisplayType.RARITY );
		equipIcon.gameObject.SetActive( true );
		var name = TableManager.instance.GetTable<String2Table>().GetItemStringData( equipTable.nameStringId );
		// Only the first string returned for the name id is shown; the tag key is the id followed
		// by "(name)".
		nameLabel.SetTextTag( equipTable.nameStringId + "(name)", string.Format( "{0} x {1}", name[0], count ) );

		// Subtracting half of the last shown digit makes N4's rounding act like truncation, e.g.
		// 0.12349 becomes 0.12344 and shows "0.1234" instead of "0.1235".
		rate -= 0.00005f;
		pickuprateLabel.SetTextByLocalizedString( "GameUI_WindowGacha_Ratio", string.Format( "{0:N4}", rate ) );
	}

	private void SetAvatarItem( int itemID, int count, float rate )
	{
		var avatarTable = TableManager.instance.GetTable<ItemTableList>().GetAvatar( itemID );

		AvatarData avatarData = new AvatarData( itemID );
		avatarIcon.UpdateAvatarData( avatarData );
		avatarIcon.gameObject.SetActive( true );
		var name = TableManager.instance.GetTable<String2Table>().GetItemStringData( avatarTable.nameStringId );
		nameLabel.SetTextTag( avatarTable.nameStringId + "(name)", string.Format( "{0} x {1}", name[0], count ) );

		rate -= 0.00005f;
		pickuprateLabel.SetTextByLocalizedString( "GameUI_WindowGacha_Ratio", string.Format( "{0:N4}", rate ) );
	}

	private void SetEtcItem( int itemID, int count, float rate )
	{
		var etcTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem( itemID );
		if( etcTable == null )
			return;

		// The count goes into ItemData as well as the name text, unlike the equip and avatar
		// setters.
		ItemData itemData = new ItemData( itemID, count );
		etcItemIcon.UpdateItemData( itemData );
		etcItemIcon.gameObject.SetActive( true );
		var name = TableManager.instance.GetTable<String2Table>().GetItemStringData( etcTable.nameStringID );
		nameLabel.SetTextTag( etcTable.nameStringID + "(name)", string.Format( "{0} x {1}", name[0], count ) );

		rate -= 0.00005f;
		pickuprateLabel.SetTextByLocalizedString( "GameUI_WindowGacha_Ratio", string.Format( "{0:N4}", rate ) );
	}

	private void SetEtc( int id, int count, float rate )
	{
		etcIcon.SetEtc( id, count, true );
		etcIcon.gameObject.SetActive( true );

		// The name and count text comes from the shared UIHelper formatter rather than a table
		// lookup here.
		UIHelper.instance.FormatRewardEtcTypeNameCount_DailyMission( nameLabel, id, count);

		rate -= 0.00005f;
		pickuprateLabel.SetTextByLocalizedString( "GameUI_WindowGacha_Ratio", string.Format( "{0:N4}", rate ) );
	}
}
