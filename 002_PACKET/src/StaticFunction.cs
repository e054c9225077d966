/*
 * Static helpers shared by UI and gameplay code. They turn levels, grades, classes, elements,
 * stats and item options into localized text through TableManager's string tables, and create NGUI
 * icon prefabs under a parent. They check inventory space and currency, then run the
 * inventory-expansion and AP-recharge flows: confirmation popup, network request, and a response
 * callback that writes the results into GameManager.instance.playerData. They also route the back
 * key through overlays, popups and windows, and offer class-type arithmetic, touch, layer,
 * event-schedule and reward-list utilities. The expansion flow keeps its state in static fields:
 * CheckInventoryRemain sets inventoryState, buyInventoryData and nextItemInfo, which
 * ArrangementInventory and BuyInventory read later, so those two depend on an earlier
 * CheckInventoryRemain call that found a full bag.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public static class StaticFunction
{
    #region Static Variables
    /// <summary>
    /// Resource paths passed to jRes.LoadData and instantiated with NGUITools.AddChild; the
    /// Add*Icon helpers and SetRewardItem use the equip, etc-item, avatar, money and parts icon
    /// paths.
    /// </summary>
    public const string EQUIP_ICON_PREFAB_PATH = "UI/M4_UI/ItemUI/EquipIcon";
    public const string EQUIP_CARD_PREFAB_PATH = "UI/M4_UI/ItemUI/EquipCard";
    public const string EQUIP_MID_CARD_PREFAB_PATH = "UI/M4_UI/ItemUI/EquipMidCard";
    public const string ETCITEM_PREFAB_PATH = "UI/M4_UI/ItemUI/EtcIcon";
    public const string CHANNEL_PREFAB_PATH = "UI/M4_UI/ItemUI/Channel";
    public const string PARTS_ICON_PREFAB_PATH = "UI/M4_UI/ItemUI/PartsIcon";
    public const string AVATAR_ICON_PREFAB_PATH = "UI/M4_UI/ItemUI/AvatarIcon";
    public const string AVATAR_CARD_PREFAB_PATH = "UI/M4_UI/ItemUI/AvatarCard";
    public const string ETC_ICON_PREFAB_PATH = "UI/M4_UI/ItemUI/MoneyIcon";
    public const string CHARACTERBOX_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/CharcterBox";
    public const string FRIENDBOX_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/FriendBox";
    public const string EQUIPBOX_PREFAB_PATH = "UI/M4_UI/EquipSet";
    public const string SHOP_DIAITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/ShopDiaItem";
    public const string SHOP_CRYSTALITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/ShopCrystalItem";
    public const string SHOP_EVENTITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/EventShopItem";
    public const string EQUIP_STAT_PREFAB_PATH = "UI/M4_UI/ItemUI/EquipStatLabel";
    public const string GUILDSHOPITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/GuildShopItem";
    public const string DAILY_REWARD_PREFAB_PATH = "UI/M4_UI/ItemUI/DailyRewardItem";
    public const string LOGIN_BONUS_REWARD_ITEM_PREFAB_PATH = "UI/M4_UI/ItemUI/LoginBonusRewardItem";
    public const string PROMOTE_REWARDITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/PromoteRewardIcon";

    /// <summary>
    /// Text constants; MULTIPLE_COMBINED is the prefix of the SetTextTag tags used by SetSocket,
    /// SetRandomOptionInfo and GetEquipStatString.
    /// </summary>
    public const string NOT_USE_STRING_ID = "Not Use StringID";
    public const string MULTIPLE_COMBINED = "multiple combined: ";
    public const string EQUIP_NAME = "Equip_Name";
    public const string ITEM_INGREDIANT = "Item_Ingrediant";
    public const string ITEM_POTION = "Item_Potion";
    /// <summary>
    /// Etc-item ids looked up in the player's etc items; the three inventory ticket ids are checked
    /// by the expansion flow and KeyRechargeTicket by the AP recharge flow.
    /// </summary>
    public const int WeaponGachaTicketId = 11002;
    public const int ArmorGachaTicketId = 11003;
    public const int PandoraGachaTicketId = 11004;
    public const int WeaponInventoryTicketId = 11021;
    public const int EtcInventoryTicketId = 11022;
    public const int AvatarInventoryTicketId = 11023;
    public const int LoudSpeakerTicketId = 11003;
    public const int ImmuneItem = 11201;
    public const int KeyRechargeTicket = 11002;
    public const int SkillResetTicket = 15291;
    #endregion

    #region Static Item Value
    /// <summary>
    /// Returns the count as plain decimal text, e.g. 1500 gives "1500", with no separators or
    /// abbreviation.
    /// </summary>
    public static string ItemCountString( int count, bool showRealNumber = false )
    {
        return count.ToString();
    }
    /// <summary>
    /// Fills the localized "GameUI_Common_Lv" pattern with the level as its {0} argument.
    /// </summary>
    public static string GetLevelString( int level )
    {
        return string.Format( TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Lv" ), level );
    }
    /// <summary>
    /// Level 60 or higher shows the localized Max text instead of a number; e.g. 59 gives the Lv
    /// pattern with 59, while 60 or 75 both give Max. The cap is a literal here, not read from a
    /// table.
    /// </summary>
    public static string CharacterLevelToString( int level )
    {
        if( level >= 60 )
            return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Max" );
        else
            return string.Format( TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Lv" ), level );
    }
    /// <summary>
    /// Same rule as the string overload, but the key and level go to label.SetTextByLocalizedString
    /// instead of being formatted here.
    /// </summary>
    public static void CharacterLevelToString( UILabel label, int level )
    {
        if( level >= 60 )
            label.SetTextByLocalizedString( "GameUI_Common_Max" );
        else
            label.SetTextByLocalizedString( "GameUI_Common_Lv", level );
    }
    /// <summary>
    /// Unlike the character overload, the cap comes from data.IsMaxLevel() rather than a fixed
    /// level, and data.level is the number shown below the cap.
    /// </summary>
    public static string LevelToString( EquipData data )
    {
        if( data.IsMaxLevel() )
            return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Max" );
        else
            return string.Format( TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Lv" ), data.level );
    }
    /// <summary>
    /// Label variant of LevelToString; same max check, text set through the label's localization
    /// call.
    /// </summary>
    public static void LevelToString( UILabel label, EquipData data )
    {
        if( data.IsMaxLevel() )
            label.SetTextByLocalizedString( "GameUI_Common_Max" );
        else
            label.SetTextByLocalizedString( "GameUI_Common_Lv", data.level );
    }
    /// <summary>
    /// Below the max grade the grade is shown as "+N", e.g. grade 3 gives "+3"; the plus format is
    /// fixed text, only the Max word is localized.
    /// </summary>
    public static string GradeToString( EquipData data )
    {
        if( data.IsMaxGrade() )
            return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Max" );
        else
            return string.Format( "+{0}", data.grade );
    }
    /// <summary>
    /// Label variant of GradeToString; the "+{0}" pattern and grade go to label.SetText as format
    /// arguments.
    /// </summary>
    public static void GradeToString( UILabel label, EquipData data )
    {
        if( data.IsMaxGrade() )
            label.SetTextByLocalizedString( "GameUI_Common_Max" );
        else
            label.SetText( "+{0}", data.grade );
    }
    /// <summary>
    /// Localized names exist for the five combat elements only; any other value, such as VOID or
    /// NONE, yields an empty string.
    /// </summary>
    public static string ElementalToString( ElementalType type )
    {
        switch( type )
        {
            case ElementalType.FIRE: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Fire" );
            case ElementalType.ICE: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Ice" );
            case ElementalType.WIND: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Wind" );
            case ElementalType.LIGHT: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Light" );
            case ElementalType.DARK: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Dark" );
            default: return string.Empty;
        }
    }
    /// <summary>
    /// Resolution order: ALL_CLASS first, then any value of 101 or more is treated as a concrete
    /// class whose name key comes from the character create table, and only smaller values reach
    /// the switch of *_ALL groups. Unmatched values give an empty string.
    /// </summary>
    public static string CharacterClassToString( CharacterClassType classType )
    {
        if( classType == CharacterClassType.ALL_CLASS )
            return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_allclass" );

        if( (int)classType >= 101 )
        {
            CharacterCreateData creatdData = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData( classType );
            // The className from CharacterCreateData is lowercased and used directly as the
            // String2Table key.
            return TableManager.instance.GetTable<String2Table>().GetStringData( creatdData.className.ToLower() );
        }
        switch( classType )
        {
            case CharacterClassType.WARRIOR_ALL: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_warrior" );
            case CharacterClassType.ARCHER_ALL: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_archer" );
            case CharacterClassType.CLERIC_ALL: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_cleric" );
            case CharacterClassType.SORCERESS_ALL: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_sorceress" );
            case CharacterClassType.ACADEMIC_ALL: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_academic" );
            case CharacterClassType.ASSASSIN_ALL: return TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Category_assassin" );
            default: return string.Empty;
        }
    }
    /// <summary>
    /// Label variant with the same decision order as the string overload; an unmatched class clears
    /// the label with empty text.
    /// </summary>
    public static void CharacterClassToString( UILabel label, CharacterClassType classType )
    {
        if( classType == CharacterClassType.ALL_CLASS )
        {
            label.SetTextByLocalizedString( "GameUI_Common_Category_allclass" );
            return;
        }
        if( (int)classType >= 101 )
        {
            CharacterCreateData creatdData = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData( classType );
            label.SetTextByLocalizedString( creatdData.className.ToLower() );
            return;
        }

        switch( classType )
        {
            case CharacterClassType.WARRIOR_ALL: label.SetTextByLocalizedString( "GameUI_Common_Category_warrior" ); break;
            case CharacterClassType.ARCHER_ALL: label.SetTextByLocalizedString( "GameUI_Common_Category_archer" ); break;
            case CharacterClassType.CLERIC_ALL: label.SetTextByLocalizedString( "GameUI_Common_Category_cleric" ); break;
            case CharacterClassType.SORCERESS_ALL: label.SetTextByLocalizedString( "GameUI_Common_Category_sorceress" ); break;
            case CharacterClassType.ACADEMIC_ALL: label.SetTextByLocalizedString( "GameUI_Common_Category_academic" ); break;
            case CharacterClassType.ASSASSIN_ALL: label.SetTextByLocalizedString( "GameUI_Common_Category_assassin" ); break;
            default: label.SetText( string.Empty ); break;
        }
    }
    /// <summary>
    /// Instantiates the equip icon prefab under parent and hands the data to UIEquipIcon. The
    /// object is renamed "EquipIcon" plus equipmentId only when data is given; with null data it
    /// keeps the prefab's name but null is still passed to UpdateEquipData.
    /// </summary>
    public static GameObject AddEquipIcon( GameObject parent, EquipData equipData, IconDisplayType displayType = IconDisplayType.RARITY )
    {
        GameObject resultObject = NGUITools.AddChild( parent, jRes.LoadData<GameObject>( EQUIP_ICON_PREFAB_PATH, "None" ) );
        if( equipData != null )
            resultObject.name = string.Format( "EquipIcon{0}", equipData.equipmentId );
        resultObject.GetComponent<UIEquipIcon>().UpdateEquipData( equipData, displayType );
        return resultObject;
    }
    /// <summary>
    /// Same pattern as AddEquipIcon for etc items: renamed "EtcIcon" plus itemId when itemData is
    /// present, then UIEtcItemIcon.UpdateItemData receives the data.
    /// </summary>
    public static GameObject AddEtcIcon( GameObject parent, ItemData itemData, IconDisplayType displayType = IconDisplayType.RARITY )
    {
        GameObject resultObject = NGUITools.AddChild( parent, jRes.LoadData<GameObject>( ETCITEM_PREFAB_PATH, "None" ) );
        if( itemData != null )
            resultObject.name = string.Format( "EtcIcon{0}", itemData.itemId );
        resultObject.GetComponent<UIEtcItemIcon>().UpdateItemData( itemData );
        return resultObject;
    }
    /// <summary>
    /// Same pattern for avatars: renamed "AvatarIcon" plus the avatar id when data is present, then
    /// filled through UIAvatarIcon.UpdateAvatarData.
    /// </summary>
    public static GameObject AddAvatarIcon( GameObject parent, AvatarData avatarData, IconDisplayType displayType = IconDisplayType.RARITY )
    {
        GameObject resultObject = NGUITools.AddChild( parent, jRes.LoadData<GameObject>( AVATAR_ICON_PREFAB_PATH, "None" ) );
        if( avatarData != null )
            resultObject.name = string.Format( "AvatarIcon{0}", avatarData.avatartId );
        resultObject.GetComponent<UIAvatarIcon>().UpdateAvatarData( avatarData );
        return resultObject;
    }
    /// <summary>
    /// Money icons take a plain id and count, so the object is always renamed "MoneyIcon" plus the
    /// id; combineCount is forwarded unchanged to UIEtcIcon.SetEtc.
    /// </summary>
    public static GameObject AddMoneyIcon( GameObject parent, int id, int count , bool combineCount = true)
    {
        GameObject resultObject = NGUITools.AddChild( parent, jRes.LoadData<GameObject>( ETC_ICON_PREFAB_PATH, "None" ) );
        resultObject.name = string.Format( "MoneyIcon{0}", id );
        resultObject.GetComponent<UIEtcIcon>().SetEtc( id, count, combineCount );
        return resultObject;
    }

    /// <summary>
    /// Builds one reward icon from a reward type, id and count by creating fresh data objects
    /// (EquipData, ItemData or AvatarData) from the id, then toggles the icon's count display with
    /// showItemCount. The result stays null for any type whose branch creates no icon, so callers
    /// must handle null.
    /// </summary>
    public static GameObject AddDailyMissionRewardItem( GameObject parent, DailyMissionRewardType rewardType, int rewardID, int rewardCount, bool showItemCount )
    {
        GameObject returnObj = null;
        switch( rewardType )
        {
		case DailyMissionRewardType.EquipItem:
            {	// 장비 아이템인 경우.
                // Equipment rewards are built from the id alone, so rewardCount and showItemCount
                // do not affect this branch.
                EquipData equipData = new EquipData( rewardID );
                returnObj = AddEquipIcon( parent, equipData, IconDisplayType.RARITY );
            }    
            break;
		case DailyMissionRewardType.EtcItem:
            {	// 기타 아이템인 경우.
                ItemData itemData = new ItemData( rewardID, rewardCount );
                returnObj = AddEtcIcon( parent, itemData, IconDisplayType.RARITY );
                UIEtcItemIcon etcItemIcon = returnObj.GetComponent<UIEtcItemIcon>();
                // Both checks skip the toggle when the prefab lacks the component or its count
                // label is unassigned.
                if( (null != etcItemIcon) && (null != etcItemIcon.itemSingleCountLabel) )
                    etcItemIcon.itemSingleCountLabel.gameObject.SetActive( showItemCount );
            }    
            break;
		case DailyMissionRewardType.Etc:
            {// 기타 보상 아이템인 경우.
                // combineCount is passed as false, and the count label's visibility is then
                // overridden by showItemCount.
                returnObj = AddMoneyIcon( parent, rewardID, rewardCount ,false);
                UIEtcIcon etcIcon = returnObj.GetComponent<UIEtcIcon>();
                if( (null != etcIcon) && (null != etcIcon.itemCountLabel) )
                    etcIcon.itemCountLabel.gameObject.SetActive( showItemCount );
            }    
            break;
		case DailyMissionRewardType.Container:
            {
            }
            break;
        case DailyMissionRewardType.AvatarItem:
            {	// 코스튬 아이템인 경우.
                // Avatar rewards are built from the id alone; only the visibility of countObj
                // follows showItemCount.
                AvatarData avatarData = new AvatarData( rewardID );
                returnObj = AddAvatarIcon( parent, avatarData, IconDisplayType.RARITY );
                UIAvatarIcon avatarIcon = returnObj.GetComponent<UIAvatarIcon>();
                if( null != avatarIcon && null != avatarIcon.countObj )
                    avatarIcon.countObj.SetActive( showItemCount );
            }    
            break;
        }
        return returnObj;
    }
    #endregion

    #region Common Functions
    /// <summary>
    /// Option id 0 means no option: both widgets are hidden and false is returned. Any other id
    /// shows both widgets and returns true, even when the option row is missing; the sprite name is
    /// set only when the row exists, and the label text is left to the caller.
    /// </summary>
    public static bool SetOption( UILabel label, UISprite sprite, int option, int grade )
    {
        if( option == 0 )
        {
            if( label ) label.gameObject.SetActive( false );
            if( sprite ) sprite.gameObject.SetActive( false );
            return false;
        }
        ItemOptionTable optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption( option );
        if( optionTable != null )
        {
            if( sprite )
            {
                sprite.spriteName = "icon_option";
            }
        }
        if( label ) label.gameObject.SetActive( true );
        if( sprite ) sprite.gameObject.SetActive( true );
        return true;
    }
    /// <summary>
    /// Fixed English element names, not localized; SetSocket and GetPrefabNameByElementalType build
    /// string ids, sprite names and prefab names from them, and any value outside the six cases
    /// gives an empty string.
    /// </summary>
    public static string GetTypeString( ElementalType inType )
    {
        switch( inType )
        {
        case ElementalType.VOID: return "Void";
        case ElementalType.DARK: return "Dark";
        case ElementalType.FIRE: return "Fire";
        case ElementalType.ICE: return "Ice";
        case ElementalType.LIGHT: return "Light";
        case ElementalType.WIND: return "Wind";
        default: return string.Empty;
        }
    }
    //============================================================================================
    static InventoryShopInfo nextItemInfo = null;
    /// <summary>
    /// Cached ItemTableList, filled on first use by BuyInventory.
    /// </summary>
    static ItemTableList itemTableList = null;
    /// <summary>
    /// Purchase record of the inventory that CheckInventoryRemain found full; the popup's OK
    /// handler and BuyInventory read its type and buycnt later.
    /// </summary>
    static BuyinventoryData buyInventoryData = null;
    /// <summary>
    /// Written by CheckInventoryRemain and read later by ArrangementInventory; it keeps its last
    /// value between calls.
    /// </summary>
    static int inventoryState = 0;
    /// <summary>
    /// Shared scratch builder for SetSocket and GetPrefabNameByElementalType; each clears it first
    /// and returns or applies its ToString result before the next use.
    /// </summary>
    static StringBuilder strBuilder = new StringBuilder();
    //inventoryState 0 : default, 1 : equip, 2 : avatar, 3 : etc
    public static bool CheckInventoryRemain( ItemType type, int checkType = 0, bool isArrangement = true )
    {
        // Returns true when there is room; on a full bag outside the tutorial it opens a popup or
        // toast and returns false. checkType 0 checks by item type, 1 checks equip then etc, 2
        // checks avatar then etc, and any other value leaves the state at 0 and returns true. The
        // reset keeps the previous call's state from carrying over.
        inventoryState = 0;

        if( checkType == 0 )
        {
            inventoryState = GetRemainInventoryState( type );
        }
        else if( checkType == 1 )
        {
            inventoryState = GetRemainInventoryStateForMission();
        }
        else if( checkType == 2 )       // GetRemainInventoryStateForBuyPandora
        {
            inventoryState = GetRemainInventoryStateForBuyPandora();
        }

        // While the tutorial widget is active a full bag is not reported: no popup is shown and
        // the method returns true.
        bool isTuto = GameManager.instance.IsTutorialWidgetActive( false );
        if( 0 < inventoryState && !isTuto )
        {
            string popupDescription = string.Empty;
            string toastMessage = string.Empty;
            // Cleared before the switch; each of the states 1 to 3 assigns the matching record
            // from playerData.buyInventoryData.
            buyInventoryData = null;
            switch( inventoryState )
            {
            case 1:     // Equip
                popupDescription = TableManager.instance.GetStringData( "GameUI_Popup_YesNo_ExpandEquipInventory" );
                toastMessage = TableManager.instance.GetStringData( "GameUI_Popup_Toast_EquipInventoryFull" );
                buyInventoryData = GameManager.instance.playerData.buyInventoryData.equipment;
                break;
            case 2:     // Avatar
                popupDescription = TableManager.instance.GetStringData( "GameUI_Popup_YesNo_ExpandAvartarInventory" );
                toastMessage = TableManager.instance.GetStringData( "GameUI_Popup_Toast_AvatarInventoryFull" );
                buyInventoryData = GameManager.instance.playerData.buyInventoryData.avatar;
                break;
            case 3:     // Etc
                popupDescription = TableManager.instance.GetStringData( "GameUI_Popup_YesNo_ExpandEtcInventory" );
                toastMessage = TableManager.instance.GetStringData( "GameUI_Popup_Toast_EtcInventoryFull" );
                buyInventoryData = GameManager.instance.playerData.buyInventoryData.item;
                break;
            }

            // The next expansion step is looked up from the inventory type and buycnt, the number
            // of expansions already bought. A null result means no further expansion exists, which
            // leads to the arrangement or toast path below; the non-null result stays in
            // nextItemInfo for BuyInventory.
            nextItemInfo = TableManager.instance.GetTable<ItemTableList>().GetInventoryNextShopInfo( buyInventoryData.type, buyInventoryData.buycnt );
            if( nextItemInfo != null )
            {
                // The OK handler runs later, when the player confirms. It maps the inventory type
                // to its expansion ticket and then opens the purchase popup, which calls
                // BuyInventory on confirm.
                PopupManager.instance.ShowTwobuttonPopup( popupDescription, 
                                                          TableManager.instance.GetStringData( "GameUI_Common_Ok" ),
                                                          () =>
                                                          {
                                                              int ticketId = 0;
                                                              switch( buyInventoryData.type )
                                                              {
                                                              case INVENTORY_TYPE.EQUIP:   ticketId = WeaponInventoryTicketId;  break;
                                                              case INVENTORY_TYPE.AVATAR:  ticketId = AvatarInventoryTicketId; break;
                                                              case INVENTORY_TYPE.ETC:     ticketId = EtcInventoryTicketId; break;
                                                              }

                                                              ItemData itemData = GameManager.instance.playerData.GetEtcItemData( ticketId );
                                                              if( itemData != null && 0 < itemData.itemCount )
                                                              {
                                                                  // Owning at least one matching expansion ticket
                                                                  // marks the record to pay with a ticket.
                                                                  buyInventoryData.ticketType = true;
                                                              }
                                                              PopupManager.instance.ShowPopupBuyInventory( string.Empty, buyInventoryData, BuyInventory );
                                                          },
                                                          TableManager.instance.GetStringData( "GameUI_Common_Cancel" )
                                                        );
            }
            else
            {
                // isArrangement chooses between offering to open the character menu so the player
                // can make room and showing only the "inventory full" toast.
                if( isArrangement )
                {
                    ArrangementInventory();
                }
                else
                {
                    Overlay.instance.ActivateToastMessage( toastMessage );
                }
                
            }
            // Any full-bag result outside the tutorial returns false, whichever popup was shown,
            // because the popups complete asynchronously and the caller must not continue its
            // action.
            return false;
        }
        return true;
    }
    static void ArrangementInventory()
    {
        // Uses inventoryState from the last CheckInventoryRemain; a state of 0 leaves the
        // description empty.
        string description = string.Empty;
        switch( inventoryState )
        {
        case 1:     // Equip
            description = TableManager.instance.GetStringData( "GameUI_Popup_YesNo_EquipInventory" );
            break;
        case 2:     // Avatar
            description = TableManager.instance.GetStringData( "GameUI_Popup_YesNo_AvartarInventory" );
            break;
        case 3:     // Etc
            description = TableManager.instance.GetStringData( "GameUI_Popup_YesNo_EtcInventory" );
            break;
        }

        // The window reference is taken now, while IsWindowActive is checked again inside the OK
        // handler when the player presses it.
        WindowEtcInventory etcInventory = WindowManager.instance.PeekWindow<WindowEtcInventory>();

        // If the etc inventory window is already open and the etc bag is the full one, only a
        // toast is shown and no popup opens.
        if( etcInventory != null && etcInventory.IsWindowActive() && inventoryState == 3 )
        {
            Overlay.instance.ActivateToastMessageLocalized( "GameUI_Popup_Ok_FullInventory" );
            return;
        }

        // OK first leaves the merged waiting room through its back button when that window is
        // active. It then either closes an open etc inventory window and re-activates the existing
        // character menu, or pushes a new WindowCharacterMenu.
        PopupManager.instance.ShowTwobuttonPopup( description,
                                                  TableManager.instance.GetStringData( "GameUI_Common_Ok" ),
                                                  () =>
                                                  {
                                                      if ( PopupManager.instance.IsActiveWindowMergedWaitingRoom() )
                                                      {
                                                          PopupManager.instance.windowMergedWaitingRoom.OnClickBackButton();
                                                      }

                                                      if( etcInventory != null && etcInventory.IsWindowActive() )
                                                      {
                                                          etcInventory.SetWindowActive( false );
                                                          var characterMenu = WindowManager.instance.PeekWindow<WindowCharacterMenu>();
                                                          if( characterMenu != null )
                                                          {
                                                              characterMenu.SetWindowActive( true );
                                                          }
                                                          return;
                                                      }

                                                      WindowManager.instance.PushWindow<WindowCharacterMenu>();
                                                  },
                                                  TableManager.instance.GetStringData( "GameUI_Common_Cancel" )
                                                );
    }

    /// <summary>
    /// Confirm callback of the purchase popup; it depends on nextItemInfo and buyInventoryData from
    /// CheckInventoryRemain and returns silently when no next step or shop id exists. The ticket
    /// check runs again at send time, and currency is checked only when no ticket is held. The
    /// request result arrives in OnRecvBuyInventory.
    /// </summary>
    public static void BuyInventory()
    {
        if( nextItemInfo == null )
            return;
        if( itemTableList == null )
            itemTableList = TableManager.instance.GetTable<ItemTableList>();
        // The shop id is computed from the current playerData buycnt for this type rather than the
        // cached record's count, so it reflects the latest purchase count.
        int shopIndex = itemTableList.GetInventoryNextShopID( buyInventoryData.type, GameManager.instance.playerData.buyInventoryData.GetData( buyInventoryData.type ).buycnt );
        if( shopIndex == -1 )
            return;

        bool isTicketOn = false;
        int ticketId = 0;
        switch( buyInventoryData.type )
        {
        case INVENTORY_TYPE.EQUIP:   ticketId = WeaponInventoryTicketId;  break;
        case INVENTORY_TYPE.AVATAR:  ticketId = AvatarInventoryTicketId; break;
        case INVENTORY_TYPE.ETC:     ticketId = EtcInventoryTicketId; break;
        }

        ItemData itemData = GameManager.instance.playerData.GetEtcItemData( ticketId );
        if( itemData != null && 0 < itemData.itemCount )
        {
            isTicketOn = true;
        }

        if( !isTicketOn )
        {
            int costAmount = nextItemInfo.CostAmount;
            // CostID is read as a DailyMissionEtcRewardType, the same currency ids used for mail
            // rewards; each Check* call shows its own "not enough" toast before returning false.
            switch( (UIHelper.DailyMissionEtcRewardType)nextItemInfo.CostID )
            {
            case UIHelper.DailyMissionEtcRewardType.CASH:
                if(!CheckCash( costAmount ) )
                    return;
                break;
            case UIHelper.DailyMissionEtcRewardType.GOLD:
                if(!CheckGold( costAmount ) )
                    return;
                break;
            case UIHelper.DailyMissionEtcRewardType.CRYSTAL:
                if(!CheckCrystal( costAmount ) )
                    return;
                break;
            // Any other cost type cancels the purchase without a message.
            default:
                return;
            }
        }

        // isTicketOn tells the server whether to consume a ticket instead of the listed cost.
        MetaNetworkManager.SendBuyInventory( OnRecvBuyInventory, itemTableList.inventoryShopInfoType, shopIndex, isTicketOn );
    }
    /// <summary>
    /// Server response for an inventory expansion: it closes the loading indicator and stores the
    /// new gold, cash, free cash and crystal, then replaces the whole purchase record set with the
    /// server's. It adds any returned etc items, shows the completion popup, and refreshes the etc
    /// inventory window if it is open.
    /// </summary>
    public static void OnRecvBuyInventory( object req, ApiClient client )
    {
        MetaNetworkManager.Log( client.debugLogString );
        Overlay.instance.DeactivateLoadingIndicatorReq( req );
        PktInventoryShop packet = (PktInventoryShop)req;

        GameManager.instance.playerData.UpdateGold( packet.response._gold );
        GameManager.instance.playerData.UpdatePayCash( packet.response._cash );
        GameManager.instance.playerData.UpdateFreeCash( packet.response._free_cash );
        GameManager.instance.playerData.UpdateCrystal( packet.response._crystal );
        GameManager.instance.playerData.needToUpdate = true;

        // After replacing the records, each one's type is set here so the later switches on record
        // type in BuyInventory and the popup handler see the right category.
        GameManager.instance.playerData.buyInventoryData = packet.response.Buyinventory;
        GameManager.instance.playerData.buyInventoryData.equipment.type = INVENTORY_TYPE.EQUIP;
        GameManager.instance.playerData.buyInventoryData.avatar.type = INVENTORY_TYPE.AVATAR;
        GameManager.instance.playerData.buyInventoryData.item.type = INVENTORY_TYPE.ETC;
        GameManager.instance.playerData.buyInventoryData.friend.type = INVENTORY_TYPE.FRIEND;

        // ItemDataList may be null, in which case no items are added and the window refresh below
        // receives null.
        if( packet.response.ItemDataList != null )
        {
            for( int i = 0; i < packet.response.ItemDataList.Count; ++i )
            {
                GameManager.instance.playerData.AddEtcItemData( new ItemData( packet.response.ItemDataList[i] ) );
            }
        }

        ItemTableList itemTable = TableManager.instance.GetTable<ItemTableList>();
        // The inventory type name from the response is parsed case-insensitively; Enum.Parse
        // throws if the name matches no INVENTORY_TYPE member.
        INVENTORY_TYPE responseType = (INVENTORY_TYPE)Enum.Parse( typeof( INVENTORY_TYPE ), packet.response._inventoryType, true );
        if( itemTable.inventoryShopInfoTable.ContainsKey( responseType ) )
        {
            // ExpandCount comes from the shop step at the new buycnt and fills the "expand
            // complete" pattern.
            var inventoryShopInfo = itemTable.GetInventoryShopInfo( responseType, GameManager.instance.playerData.buyInventoryData.GetData( responseType ).buycnt );
            PopupManager.instance.ShowOnebuttonPopup( string.Empty,
                                                      string.Format( TableManager.instance.GetStringData( "GameUI_Popup_Ok_ExpandComplete" ), inventoryShopInfo.ExpandCount ),
                                                      TableManager.instance.GetStringData( "GameUI_Common_Ok" ) );
        }

        WindowEtcInventory windowEtcInventory = WindowManager.instance.PeekWindow<WindowEtcInventory>();
        if( windowEtcInventory != null && windowEtcInventory.IsWindowActive() )
        {
            windowEtcInventory.OnUpdateInventory( packet.response.ItemDataList );
        }
    }
    //=============================================================
    public static bool CheckKeyItem( int needKey )
    {
        // Returns true when adventure points cover needKey. If even the maximum cannot reach
        // needKey, only a toast is shown; otherwise the recharge flow opens with the not-enough
        // message as a prefix. Example: AP 5, max 50: need 10 opens the recharge popup, need 60
        // only toasts, and both return false.
        if( GameManager.instance.playerData.adventurePoint >= needKey )
            return true;

        if( GameManager.instance.playerData.adventurePointMax < needKey )
        {
            Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_NotEnoughAP" ) );
            return false;
        }

        BuyKeyItem( TableManager.instance.GetStringData( "GameUI_Popup_Toast_NotEnoughAP" ) );

        return false;
    }
    public static void BuyKeyItem( string prefixString = "" )
    {
        // At the AP cap a recharge cannot help, so only the max-AP toast is shown.
        if( GameManager.instance.playerData.IsMaxAdventurePoint() )
        {
            Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_MaxAp" ) );
            return;
        }

        // The cash price comes from GeneralSetting.key_shop_price and fills the cash recharge
        // text.
        int price = TableManager.instance.GetTable<GeneralSetting>().key_shop_price;
        ItemData findItem = GameManager.instance.playerData.GetEtcItemData( KeyRechargeTicket );
        // Owning at least one recharge ticket offers the ticket path, which takes precedence over
        // paying cash.
        if( ( findItem != null ) && ( 0 < findItem.itemCount ) )
        {
            // The first entry of the ticket's name strings is inserted into the ticket recharge
            // pattern.
            string buyDescription = string.Format( TableManager.instance.GetStringData( "GameUI_Popup_YesNo_KeyRechargeTicket" ), findItem.GetNameString()[0] );
            // A non-empty prefix is placed before the question, separated by one space.
            if( !string.IsNullOrEmpty( prefixString ) )
                buyDescription = string.Format("{0} {1}", prefixString, buyDescription );
            PopupManager.instance.ShowTwobuttonPopup( buyDescription,
                                                      TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Yes" ),
                                                      OnBuyTicketKeyConfirm,
                                                      TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_No" ) );
        }
        else if( !GameManager.instance.playerData.IsMaxAdventurePoint() )
        {
            string buyDescription = string.Format( TableManager.instance.GetStringData( "GameUI_Popup_YesNo_KeyRecharge" ), price );
            if( !string.IsNullOrEmpty( prefixString ) )
                buyDescription = string.Format("{0} {1}", prefixString, buyDescription );
            PopupManager.instance.ShowTwobuttonPopup( buyDescription,
                                                      TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_Yes" ),
                                                      OnBuyKeyConfirm,
                                                      TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_No" ) );
        }
    }
    /// <summary>
    /// Ticket ownership is checked again at confirm time; if the ticket is gone nothing happens.
    /// The true argument requests the ticket-based recharge.
    /// </summary>
    public static void OnBuyTicketKeyConfirm()
    {
        ItemData findItem = GameManager.instance.playerData.GetEtcItemData( KeyRechargeTicket );
        if( ( findItem != null ) && ( 0 < findItem.itemCount ) )
        {
            MetaNetworkManager.SendBuykeyShop( RecvBuykeyShop, true );
        }
    }
    /// <summary>
    /// The price is read again at confirm time. Enough cash sends a cash recharge (false argument);
    /// otherwise the player is offered the cash shop through VillageHud.instance.OnCashShop.
    /// </summary>
    public static void OnBuyKeyConfirm()
    {
        int price = TableManager.instance.GetTable<GeneralSetting>().key_shop_price;
        if( GameManager.instance.playerData.cash >= price )
            MetaNetworkManager.SendBuykeyShop( RecvBuykeyShop, false );
        else
            PopupManager.instance.ShowTwobuttonPopup(
                        TableManager.instance.GetStringData( "GameUI_Popup_YesNo_Gacha_BuyDia" ),
                        TableManager.instance.GetStringData( "GameUI_Common_Ok" ),
                        VillageHud.instance.OnCashShop,
                        TableManager.instance.GetStringData( "GameUI_Common_Cancel" ) );
    }
    /// <summary>
    /// Status 0 means success: cash, free cash and AP are stored, returned etc items are added, a
    /// popup confirms, and daily mission progress for AP charging is raised by 1. Any other status
    /// shows the max-AP toast.
    /// </summary>
    public static void RecvBuykeyShop( object req, ApiClient client )
    {
        MetaNetworkManager.Log( client.debugLogString );
        Overlay.instance.DeactivateLoadingIndicatorReq( req );
        PktBuykeyShop packet = (PktBuykeyShop)req;

        if( packet.response._status == 0 )
        {
            GameManager.instance.playerData.UpdatePayCash( packet.response._cash );
            GameManager.instance.playerData.UpdateFreeCash( packet.response._free_cash );
            GameManager.instance.playerData.UpdateAdventurePoint( packet.response._advpoint );
            GameManager.instance.playerData.needToUpdate = true;
            if( packet.response.ItemDataList != null )
            {
                for( int i = 0; i < packet.response.ItemDataList.Count; ++i )
                {
                    GameManager.instance.playerData.AddEtcItemData( new ItemData( packet.response.ItemDataList[i] ) );
                }
            }
            // The button label here is the literal "OK", not a localized string.
            PopupManager.instance.ShowOnebuttonPopup( string.Empty,
                                           TableManager.instance.GetStringData( "GameUI_Popup_Ok_KeyRecharge" ),
                                           "OK" );
            // 일일 미션 [AP 충전] 달성도 업데이트.
            GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType( DailyMissionType.AdventurePoint_Charge, 1 );
            // The daily mission badge is refreshed only when the village HUD exists.
            if( null != VillageHud.instance )
            {
                VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();
            }
        }
        else
        {
            //불가능하다는 패킷이 왓는
            Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_MaxAp" ) );
        }
    }

    /// <summary>
    /// Returns 1, 2 or 3 for a full equip, avatar or etc bag and 0 otherwise. "Full" means fewer
    /// than one free slot: max 100 with 100 items gives 0 free and counts as full, and 101 items
    /// gives -1 and also counts. With ItemType.All the bags are checked in the order equip, avatar,
    /// etc and the first full one wins; unlisted types give 0.
    /// </summary>
    public static int GetRemainInventoryState( ItemType type )
    {
        if( ItemType.All == type )
        {
            if( 1 > GameManager.instance.playerData.GetMaxEquipInventoryCnt() - GameManager.instance.playerData.inventoryEquipItemList.Count )
            {
                return 1;
            }

            if( 1 > GameManager.instance.playerData.GetMaxAvatarInventoryCnt() - GameManager.instance.playerData.inventoryAvatarItemList.Count )
            {
                return 2;
            }

            if( 1 > GameManager.instance.playerData.GetMaxEtcInventoryCnt() - GameManager.instance.playerData.itemDataList.Count )
            {
                return 3;
            }
        }
        else
        {
            switch( type )
            {
            case ItemType.Equip:
                if( 1 > GameManager.instance.playerData.GetMaxEquipInventoryCnt() - GameManager.instance.playerData.inventoryEquipItemList.Count )
                {
                    return 1;
                }
                break;
            case ItemType.Avatar:
                if( 1 > GameManager.instance.playerData.GetMaxAvatarInventoryCnt() - GameManager.instance.playerData.inventoryAvatarItemList.Count )
                {
                    return 2;
                }
                break;
            case ItemType.Etc:
                if( 1 > GameManager.instance.playerData.GetMaxEtcInventoryCnt() - GameManager.instance.playerData.itemDataList.Count )
                {
                    return 3;
                }
                break;
            }        
        }

        return 0;
    }

    /// <summary>
    /// Variant that checks only the equip and etc bags, in that order; the avatar bag is not
    /// considered.
    /// </summary>
    public static int GetRemainInventoryStateForMission()
    {
        if( 1 > GameManager.instance.playerData.GetMaxEquipInventoryCnt() - GameManager.instance.playerData.inventoryEquipItemList.Count )
        {
            return 1;
        }

        if( 1 > GameManager.instance.playerData.GetMaxEtcInventoryCnt() - GameManager.instance.playerData.itemDataList.Count )
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Variant that checks only the avatar and etc bags, in that order; the equip bag is not
    /// considered.
    /// </summary>
    public static int GetRemainInventoryStateForBuyPandora( )
    {
        if( 1 > GameManager.instance.playerData.GetMaxAvatarInventoryCnt() - GameManager.instance.playerData.inventoryAvatarItemList.Count )
        {
            return 2;
        }

        if( 1 > GameManager.instance.playerData.GetMaxEtcInventoryCnt() - GameManager.instance.playerData.itemDataList.Count )
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Etc items compare the stacked itemCount with needCount; a missing etc item returns false
    /// even for needCount 0. Equipment counts inventory entries whose equipmentId matches, so
    /// needCount 0 is always met. Other types return false.
    /// </summary>
    public static bool CheckInventoryItem( ItemType type, int itemId, int needCount )
    {
        if( type == ItemType.Etc )
        {
            ItemData item = GameManager.instance.playerData.GetEtcItemData( itemId );
            if( item != null )
                return item.itemCount >= needCount;
        }
        else if( type == ItemType.Equip )
        {
            List<EquipData> itemList = GameManager.instance.playerData.inventoryEquipItemList;
            int count = 0;
            for( int i = 0; i < itemList.Count; ++i )
            {
                if( itemList[i].equipmentId == itemId )
                    count++;
            }
            return count >= needCount;
        }
        return false;
    }
    /// <summary>
    /// Builds the socket label text and icon from a jewel's options. etcItemId -1 hides both
    /// widgets, but the text and sprite are still computed and assigned. With jewel data the weapon
    /// or armor option list is chosen and the first entry's element picks the sprite and the text
    /// pattern; without jewel data the generic "Option_Socket" text and plain socket icon are used.
    /// </summary>
    public static void SetSocket( UILabel label, UISprite sprite, int etcItemId, bool isInsertedWeapon )
    {
        bool enabledLabel = true;
        bool enabledSprite = true;

        string spriteName = "icon_socket";

        if( etcItemId == -1 )
        {
            enabledLabel = false;
            enabledSprite = false;
        }

        // Clears the shared builder, which may still hold text from another helper.
        strBuilder.Remove( 0, strBuilder.Length );

        JewelOptionData jewelOptionData = TableManager.instance.GetTable<JewelOptionTable>().GetJewelOptionData( etcItemId );
        if( jewelOptionData != null )
        {
            List<JewelOption> jewelOptionList;
            string statStringID = "Option_";

            if( isInsertedWeapon )
            {
                jewelOptionList = jewelOptionData.weaponOptionList;
                statStringID += "Attack_";
            }
            else
            {
                jewelOptionList = jewelOptionData.armorOptionList;
                statStringID += "Defense_";
            }

            // The first option decides the element, so the list must not be empty. Example: armor
            // with ICE first gives sprite "icon_socket_ice" and string id "Option_Defense_Ice".
            spriteName = spriteName + "_" + GetTypeString( jewelOptionList[0].elementalType ).ToLower();
            statStringID += GetTypeString( jewelOptionList[0].elementalType );

            string optionString = TableManager.instance.GetTable<String2Table>().GetStringData( statStringID );

            for( int i = 0; i < jewelOptionList.Count; ++i )
            {
                // Entries without an element or with a zero value add no text.
                if( jewelOptionList[i].elementalType == ElementalType.NONE || jewelOptionList[i].value == 0 )
                    continue;

                // A line break goes before every kept entry past index 0.
                if( i > 0 )
                {
                    strBuilder.AppendLine();
                }

                // The pattern receives the element's English name as {0} and the option value as
                // {1}.
                strBuilder.Append( string.Format( optionString, GetTypeString( jewelOptionList[i].elementalType ), jewelOptionList[i].value ) );
            }
        }
        else
        {
            strBuilder.Append( TableManager.instance.GetTable<String2Table>().GetStringData( "Option_Socket" ) );
        }

        if( label )
        {
            label.gameObject.SetActive( enabledLabel );
            label.SetTextTag( StaticFunction.MULTIPLE_COMBINED + "socketOption", strBuilder.ToString() );
        }
        if( sprite )
        {
            sprite.gameObject.SetActive( enabledSprite );
            sprite.spriteName = spriteName;
        }
    }
    /// <summary>
    /// Replaces the last underscore-separated segment of a name with the element name:
    /// "Effect_Hit_Fire" with ICE gives "Effect_Hit_Ice". A name without underscores gains a
    /// suffix, "Boss" gives "Boss_Ice". Null or empty input gives "", and an element without a name
    /// leaves a trailing underscore.
    /// </summary>
    public static string GetPrefabNameByElementalType( string inTargetName, ElementalType inElementalType )
    {
        strBuilder.Remove( 0, strBuilder.Length );

        if( string.IsNullOrEmpty( inTargetName ) )
            return strBuilder.ToString();

        string[] splitNames = inTargetName.Split( '_' );
        strBuilder.Append( splitNames[0] );
        for( int i = 1; i < splitNames.Length - 1; ++i )
            strBuilder.AppendFormat( "_{0}", splitNames[i] );
        strBuilder.AppendFormat( "_{0}", GetTypeString( inElementalType ) );

        return strBuilder.ToString();
    }
    public static void SetRandomOptionInfo( EquipData data, UIGrid randomOptionGrid, GameObject randomOptionPrefab )
    {
        // Old rows are removed first so each call rebuilds the grid from scratch.
        randomOptionGrid.DeleteAllChild();

        // The equipment's optionType selects the list of option ids it can roll; each non-zero id
        // adds one row showing its possible range, and an id that is neither a stat nor a skill
        // option still adds a row with empty text.
        ItemOptionTypeTable itemOptionTypeData = TableManager.instance.GetTable<ItemTableList>().GetItemOptionType( data.equipBaseTable.optionType );
        if( itemOptionTypeData != null )
        {
            for( int i = 0; i < itemOptionTypeData.optionIdList.Count; ++i )
            {
                int currentOptionId = itemOptionTypeData.optionIdList[i];

                if( currentOptionId == 0 )
                    continue;

                string optionValueString = string.Empty;

                if( ItemOptionTable.IsStatOption( currentOptionId ) )
                {
                    ItemOptionTable optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption( currentOptionId );
                    if( optionTable == null )
                        return;

                    string valueString = string.Empty;
                    if( optionTable.optionAsIntStatType != IntStatType.None )
                    {
                        // Integer stats show the table's min and max strings unchanged, joined by
                        // a full-width tilde.
                        valueString = string.Format( "{0}～{1}", optionTable.minValue, optionTable.maxValue );
                    }
                    else if( optionTable.optionAsFloatStatType != FloatStatType.None )
                    {
                        // Float stats are parsed with the invariant culture and shown as percent
                        // with one decimal, e.g. "0.05" and "0.1" give "5.0～10.0".
                        valueString = string.Format( "{0:0.0}～{1:0.0}", float.Parse( optionTable.minValue, System.Globalization.CultureInfo.InvariantCulture ) * 100f, float.Parse( optionTable.maxValue, System.Globalization.CultureInfo.InvariantCulture ) * 100f );
                    }

                    string formattingText = TableManager.instance.GetStringData( optionTable.optionNameId );
                    optionValueString = string.Format( formattingText, valueString );
                }
                else if( ItemOptionTable.IsSkillOption( currentOptionId ) )
                {
                    SkillOptionData skillOptionData = TableManager.instance.GetTable<SkillOptionTable>().GetSkillOptionData( currentOptionId );
                    if( skillOptionData == null )
                        return;

                    string skillName = string.Empty;
                    // The skill name is looked up for the equipment's own class first.
                    BaseSkillTableData skillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData( data.equipBaseTable.equipClass, skillOptionData.baseSkillId );
                    if( skillData != null )
                    {
                        skillName = TableManager.instance.GetStringData( skillData.skillName );
                    }
                    else
                    {
                        // Fallback search through sibling classes: the main class is the value
                        // divided by 100, and the candidates are main*100+1 to main*100+3,
                        // skipping the equipment's own class. Example: class 203 gives main 2, so
                        // 201 and 202 are tried. A group value such as 2 tries 201, 202 and 203.
                        CharacterClassType mainClassType = StaticFunction.GetMainClassType( data.equipBaseTable.equipClass );
                        CharacterClassType startClassType = (CharacterClassType)( (int)mainClassType * 100 + 1);
                        for(int lI = (int)startClassType; lI < (int)startClassType + 3; ++lI )
                        {
                            if( lI == (int)data.equipBaseTable.equipClass ) continue;

                            skillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData( (CharacterClassType)lI, skillOptionData.baseSkillId );
                            if( skillData != null )
                            {
                                skillName = TableManager.instance.GetStringData( skillData.skillName );
                                break;
                            }
                        }
                    }

                    string seriesString = string.Format( " {0}", TableManager.instance.GetStringData( "GameUI_Common_Series" ) );
                    // Each "Ⅰ" character in the skill name is replaced by a space followed by the
                    // localized series word.
                    skillName = skillName.Replace( "Ⅰ", seriesString );

                    string valueString = string.Empty;
                    // Skill option bounds are shown as percent with one decimal, e.g. 0.1 gives
                    // "10.0".
                    valueString = string.Format( "{0:0.0}～{1:0.0}", (float)skillOptionData.minValue * 100f, (float)skillOptionData.maxValue * 100f );

                    // The value pattern's string id is "Option_Skill" plus the option type's enum
                    // name.
                    string baseStatStringId = string.Format( "Option_Skill{0}", skillOptionData.optionType.ToString() );
                    string formattingText = string.Format( TableManager.instance.GetStringData( baseStatStringId ), valueString );

                    // NGUI color markup; [-] ends the [00CCFF] color.
                    string baseStatString = string.Format( "[00CCFF]{0} {1}[-]", skillName, formattingText );

                    optionValueString = baseStatString;
                }
                    
                GameObject obj = NGUITools.AddChild( randomOptionGrid.gameObject, randomOptionPrefab );
                // Each row is a new instance of the given prefab and must carry a UILabel on its
                // root.
                obj.GetComponent<UILabel>().SetTextTag( StaticFunction.MULTIPLE_COMBINED + "randomOption", optionValueString );
            }
        }

        randomOptionGrid.Reposition();
    }
    /// <summary>
    /// Builds one option line in the caller's StringBuilder and returns its text, so callers can
    /// reuse a builder without extra allocations. Stat options show the value, skill options show a
    /// colored skill name and value, trust options show their description, and unknown or missing
    /// ids give "". burning appends a yellow bonus when burningValue is positive;
    /// isBurningOptionItem shows the table's growStep instead of optionValue.
    /// </summary>
    public static string GetOptionString( StringBuilder cachedString, int optionId, float optionValue, CharacterClassType classType, bool burning = false, float burningValue = 0f, bool buringValueMax = false, bool isBurningOptionItem = false )
    {
        cachedString.Remove( 0, cachedString.Length );

        if( optionValue != 0f )
        {
            // Rounding to five decimals removes float noise before display: 0.123456789 becomes
            // 0.12346.
            optionValue = Mathf.Round( optionValue * 100000.0f ) / 100000.0f;
        }

        if( burningValue != 0f )
        {
            burningValue = Mathf.Round( burningValue * 100000.0f ) / 100000.0f;
        }

        if( ItemOptionTable.IsStatOption( optionId ) )
        {
            ItemOptionTable optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption( optionId );
            if( optionTable == null )
                return string.Empty;

            string valueString = string.Empty;
            if( optionTable.optionAsIntStatType != IntStatType.None )
            {
                if( isBurningOptionItem )
                {
                    // For burning option items the int stat shows growStep, parsed with the
                    // invariant culture, in default number format.
                    valueString = string.Format( "{0}", float.Parse( optionTable.growStep, System.Globalization.CultureInfo.InvariantCulture ) );
                }
                else
                {
                    valueString = string.Format( "{0}", optionValue );
                }
            }
            else if( optionTable.optionAsFloatStatType != FloatStatType.None )
            {
                if( isBurningOptionItem )
                {
                    // Float growStep is shown as percent in default format, e.g. "0.02" gives 2,
                    // not "2.0".
                    float floatValue = float.Parse( optionTable.growStep, System.Globalization.CultureInfo.InvariantCulture ) * 100f;
                    valueString = string.Format( "{0}", floatValue );
                }
                else
                {
                    // Regular float values are shown as percent with one decimal: 0.05 gives
                    // "5.0".
                    optionValue = optionValue * 100f;
                    valueString = string.Format( "{0:0.0}", optionValue );
                }
            }

            // The bonus is appended only when burning is set and the bonus is positive. Int stats
            // show it raw, float stats as percent; e.g. a float value 0.05 with bonus 0.01 not at
            // max gives "5.0[FFFF00FF](+1)[-]", and at max the bonus reads "(+1 : MAX)".
            if( burning && 0f < burningValue )
            {
                if( optionTable.optionAsIntStatType != IntStatType.None )
                {
                    if( buringValueMax )
                    {
                        cachedString.AppendFormat( "{0}[FFFF00FF](+{1} : MAX)[-]", valueString, burningValue );
                    }
                    else
                    {
                        cachedString.AppendFormat( "{0}[FFFF00FF](+{1})[-]", valueString, burningValue );
                    }

                    // The combined text is copied out and the builder cleared so it can hold the
                    // final localized sentence.
                    valueString = cachedString.ToString();
                    cachedString.Remove( 0, cachedString.Length );
                }
                else if( optionTable.optionAsFloatStatType != FloatStatType.None )
                {
                    burningValue = burningValue * 100f;
                    if( buringValueMax )
                    {
                        cachedString.AppendFormat( "{0}[FFFF00FF](+{1} : MAX)[-]", valueString, burningValue );
                    }
                    else
                    {
                        cachedString.AppendFormat( "{0}[FFFF00FF](+{1})[-]", valueString, burningValue );
                    }

                    valueString = cachedString.ToString();
                    cachedString.Remove( 0, cachedString.Length );
                }
            }

            // The option's localized name pattern receives the value string, with any bonus
            // markup, as {0}.
            cachedString.AppendFormat( TableManager.instance.GetStringData( optionTable.optionNameId ), valueString );
        }
        else if( ItemOptionTable.IsSkillOption( optionId ) )
        {
            SkillOptionData skillOptionData = TableManager.instance.GetTable<SkillOptionTable>().GetSkillOptionData( optionId );
            if( skillOptionData == null )
                return string.Empty;

            string skillName = string.Empty;
            // Same skill name lookup as SetRandomOptionInfo, using classType: own class first,
            // then sibling classes of the same main class.
            BaseSkillTableData skillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData( classType, skillOptionData.baseSkillId );
            if( skillData != null )
            {
                skillName = TableManager.instance.GetStringData( skillData.skillName );
            }
            else
            {
                CharacterClassType mainClassType = StaticFunction.GetMainClassType( classType );
                CharacterClassType startClassType = (CharacterClassType)( (int)mainClassType * 100 + 1);
                for(int i = (int)startClassType; i < (int)startClassType + 3; ++i )
                {
                    if( i == (int)classType ) continue;

                    skillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData( (CharacterClassType)i, skillOptionData.baseSkillId );
                    if( skillData != null )
                    {
                        skillName = TableManager.instance.GetStringData( skillData.skillName );
                        break;
                    }
                }
            }

            string seriesString = string.Format( " {0}", TableManager.instance.GetStringData( "GameUI_Common_Series" ) );
            skillName = skillName.Replace( "Ⅰ", seriesString );

            string valueString = string.Empty;
            // Skill option values are always shown as percent with one decimal.
            optionValue = optionValue * 100f;
            valueString = string.Format( "{0:0.0}", optionValue );

            if( burning  && 0f < burningValue )
            {
                burningValue = burningValue * 100f;
                if( buringValueMax )
                {
                    cachedString.AppendFormat( "{0}[FFFF00FF](+{1} : MAX)[-]", valueString, burningValue );
                }
                else
                {
                    cachedString.AppendFormat( "{0}[FFFF00FF](+{1})[-]", valueString, burningValue );
                }

                valueString = cachedString.ToString();
                cachedString.Remove( 0, cachedString.Length );
            }

            string baseStatStringId = string.Format( "Option_Skill{0}", skillOptionData.optionType.ToString() );
            // Two-stage build: the skill value pattern is filled and copied out, then the builder
            // is cleared and the line wrapped with the skill name in NGUI cyan markup.
            cachedString.AppendFormat( TableManager.instance.GetStringData( baseStatStringId ), valueString );
            valueString = cachedString.ToString();
            cachedString.Remove( 0, cachedString.Length );
            cachedString.AppendFormat( "[00CCFF]{0} {1}[-]", skillName, valueString );
        }
        else if( ItemOptionTable.IsTrustOption( optionId ) )
        {
            TrustOptionData trustOptionData = TableManager.instance.GetTable<TrustOptionTable>().GetTrustOptionData( optionId );
            if( trustOptionData == null )
                return string.Empty;

            if( !string.IsNullOrEmpty( trustOptionData.trustDescriptionId ) )
            {
                // Trust options show only their localized description; no value is inserted.
                cachedString.AppendFormat( TableManager.instance.GetStringData( trustOptionData.trustDescriptionId ) );
            }
        }

        return cachedString.ToString();
    }

    /// <summary>
    /// Fills stat labels for an equipment item and toggles its option sections; nothing is
    /// returned. The first five labels are hidden, then non-zero base stats fill them in order, so
    /// statLabel needs at least five entries and at least as many as the number of non-zero stats.
    /// The random option count and legendary option rows are shown or hidden through their labels'
    /// parent objects.
    /// </summary>
    public static void GetEquipStatString(EquipData equipData, EquipStatLabel[] statLabel, UILabel randomOptionCountLabel, UILabel legendOptionLabel )
    {
        int statIndex = 0;
        StringBuilder statString = new StringBuilder();

		ItemTableList itemTable = TableManager.instance.GetTable<ItemTableList>();
        for( int i = 0; i < 5; ++i )
        {
            statLabel[i].gameObject.SetActive( false );
        }
        for( int i = 0; i < equipData.equipBaseTable.statType.addTypeList.Count; ++i )
        {
            IntStatType intStatType = IntStatType.None;
            FloatStatType floatStatType = FloatStatType.None;
            // Each add-type resolves to either an int or a float stat; statIndex advances only for
            // shown values, so visible labels stay packed from the top. Example: with HP and a
            // fire bonus of 0, only label 0 is used.
            StatTypeHelper.ConvertStatType( equipData.equipBaseTable.statType.addTypeList[i], out intStatType, out floatStatType );

            if( intStatType != IntStatType.None )
            {
                int statValue = equipData.GetIntStat( intStatType, true );

                if( statValue != 0 )
                {
					statLabel[statIndex].SetData( GetStatStringID( intStatType ), statValue, 0 );
                    statLabel[statIndex].gameObject.SetActive( true ); 
                    statIndex++;
                }
            }
            else if( floatStatType != FloatStatType.None )
            {
                float statValue = equipData.GetFloatStat( floatStatType, true );
                if( statValue != 0 )
                {
					statLabel[statIndex].SetData( GetStatStringID( floatStatType ), statValue, 0f );
                    statLabel[statIndex].gameObject.SetActive( true );
                    statIndex++;
                }
            }
        }

        if( randomOptionCountLabel != null )
        {
            // A positive optionCount shows the localized count in the random option row; zero
            // hides the whole row through the label's parent.
            if( equipData.equipBaseTable.optionCount > 0 )
            {
                randomOptionCountLabel.SetTextByLocalizedString( "GameUI_Common_Count", equipData.equipBaseTable.optionCount );
                randomOptionCountLabel.transform.parent.gameObject.SetActive( true );
            }
            else
            {
                randomOptionCountLabel.transform.parent.gameObject.SetActive( false );
            }
        }
        if( legendOptionLabel != null )
        {
            // Legendary option id 0 means none and hides the row; any other id shows the localized
            // group text.
            if( equipData._legendaryOption.OptionId == 0 )
            {
                legendOptionLabel.transform.parent.gameObject.SetActive( false );
            }
            else
            {
                legendOptionLabel.transform.parent.gameObject.SetActive( true );
                legendOptionLabel.SetTextTag( StaticFunction.MULTIPLE_COMBINED + "legendOption", GetLegendaryOptionGroupString( equipData._legendaryOption.OptionId ) );
            }
        }
    }

    /// <summary>
    /// Returns the group's string id, or "" when the group is not in the table;
    /// GetLegendaryOptionGroupString passes that id to GetStringData.
    /// </summary>
    public static string GetLegendaryOptionGroupStringId( int legendaryOptionGroupId )
    {
        LegendaryOptionGroupData data = TableManager.instance.GetTable<LegendaryOptionGroupTable>().GetLegendaryOptionGroupData( legendaryOptionGroupId );
        if( data == null )
            return string.Empty;
        return data.legendaryOptionStringId;
    }
    public static string GetLegendaryOptionGroupString( int legendaryOptionGroupId )
    {
        return TableManager.instance.GetStringData( GetLegendaryOptionGroupStringId( legendaryOptionGroupId ) );
    }
    /// <summary>
    /// Maps a legendary group and class to a trust option id; a missing group or a class without an
    /// entry gives 0. The class must match a key exactly; there is no fallback to the main class.
    /// </summary>
    public static int LegendaryOptionGroup2TrustOption( int legendaryOptionGroupId, CharacterClassType classType )
    {
        LegendaryOptionGroupData data = TableManager.instance.GetTable<LegendaryOptionGroupTable>().GetLegendaryOptionGroupData( legendaryOptionGroupId );
        if( data == null )
            return 0;
        if( !data.dicTrustOption.ContainsKey( classType ) )
            return 0;
        return data.dicTrustOption[classType];
    }
    public static bool ProcessBackButton_IgnoreTutorialWidget()
    {
        // Returns true when a back press was consumed or must be ignored, checking in this order:
        // touch lock, loading indicator, web view, help tutorial window, tutorial-script popup,
        // movie popup, Lua script. False lets the caller continue its normal back handling.
        if( GameUtility.LockTouchState )
        {
            return true;
        }
        if( Overlay.instance.IsActiveLoadingIndicator() )
        {
            return true;
        }
        // A regulation web view is declined instead of merely closed; either way the press is
        // consumed.
        if( Overlay.instance.IsActiveWebView() )
        {
            if( WebViewManager.Instance.IsRegulationWebView() )
            {
                WebViewManager.Instance.OnClickDenyRegulation();
            }
            else
            {
                WebViewManager.Instance.OnClickClose();
            }
            return true;
        }

        WindowHelpTuto windowHelpTuto = WindowManager.instance.PeekWindow<WindowHelpTuto>();
        if( null != windowHelpTuto && windowHelpTuto.IsWindowActive() )
        {
            windowHelpTuto.SetWindowActive( false );
            return true;
        }
        // Popups handle the press here only while a "Tutorial" event script is active; the &&
        // prevents PopupManager from seeing the press otherwise.
        if( EventManager.Instance.IsExistActiveEventScript( "Tutorial" ) && PopupManager.instance.ProcessBackButton() )
        {
            return true;
        }
        // During movie playback the popup layer handles the press only when the video popup is
        // shown.
        if( LuaScriptInterface.bPlayMovie && LuaScriptInterface.bIsShowVideoPopup && PopupManager.instance.ProcessBackButton() )
        {
            return true;
        }
        if( LuaScriptManager.Instance.ProcessBackButton() )
        {
            return true;
        }
        return false;
    }
    public static void ProcessBackButton()
    {
        // The item tooltip is hidden on every back press, before any of the blocking checks below.
        if( null != PopupManager.instance )
        {
            PopupManager.instance.TryToHidePopupItemToolTip();
        }

        if( GameUtility.LockTouchState )
        {
            return;
        }
        if( Overlay.instance.IsActiveLoadingIndicator() )
        {
            return;
        }
        // Each step that handles the press returns, so later layers react only when every earlier
        // one ignored it: toast, popup, scenario, equip info, guild menu, guild shop, then the
        // window stack.
        if( Overlay.instance.TryCloseToastMessage() )
        {
            return;
        }

        if( PopupManager.instance.ProcessBackButton() )
        {
            return;
        }

        // In the login, title, character creation, guild room and salon modes an active scenario
        // does not block the back press.
        if( GameManager.instance.currentGameMode != GameManager.GameMode.LOGIN
            && GameManager.instance.currentGameMode != GameManager.GameMode.TITLE
            && GameManager.instance.currentGameMode != GameManager.GameMode.CREATE_CHARACTER
            && GameManager.instance.currentGameMode != GameManager.GameMode.GUILD_ROOM
            && GameManager.instance.currentGameMode != GameManager.GameMode.SALON )
        {
            if( null != ScenarioUIMgr.Instance && ScenarioUIMgr.Instance.IsActiveScenario() )
            {
                return;
            }
        }

        // The equip info window is closed directly, ahead of the window manager's own back
        // handling.
        WindowEquipInfo windowEquipInfo = WindowManager.instance.PeekWindow<WindowEquipInfo>();
        if( windowEquipInfo != null && windowEquipInfo.IsWindowActive() )
        {
            windowEquipInfo.SetWindowActive( false );
            return;
        }


        WindowGuildMenu windowGuildMenu = WindowManager.instance.PeekWindow<WindowGuildMenu>();
        if( null != windowGuildMenu && windowGuildMenu.IsWindowActive() )
        {
            windowGuildMenu.OnClickBackButton();
            return;
        }

        WindowGuildShop windowGuildShop = WindowManager.instance.PeekWindow<WindowGuildShop>();
        if( null != windowGuildShop && windowGuildShop.IsWindowActive() )
        {
            windowGuildShop.OnClickBackButton();
            return;
        }

        WindowManager.instance.ProcessBackButton();
    }
    public static void OnBackButton( Transform trans )
    {
        // "OnBack" is sent before the parent is deactivated; with DontRequireReceiver a parent
        // without a handler is not an error.
        trans.parent.gameObject.SendMessage( "OnBack", SendMessageOptions.DontRequireReceiver );
        trans.parent.gameObject.SetActive( false );
        GLog.Debug.Log( "######## OnBackButton!" );
    }
    public static void ToggleMainMenuButtonGroup()
    {
    }

    public static void SetMainMenuButtonGroup( bool state )
    {
        // Only the village has the main menu button group; in other modes the call does nothing.
        if( GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE )
        {
            MainMenuButtonGroup mainMenuButtonGroup = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
            mainMenuButtonGroup.SetWindowActive( state );
        }
    }
    public static bool CheckGold( int cost )
    {
        // Returns true when gold covers cost; otherwise shows the not-enough-gold toast and
        // returns false.
        if( GameManager.instance.playerData.gold < cost )
        {
            Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_NotEnoughGold" ) );
            return false;
        }
        return true;
    }
    public static bool CheckCash( int cost )
    {
        // Same check as CheckGold for cash, with the not-enough-diamond toast.
        if( GameManager.instance.playerData.cash < cost )
        {
            Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_NotEnoughDia" ) );
            return false;
        }
        return true;
    }
    public static bool CheckCrystal( int cost )
    {
        // Same check as CheckGold for crystal, with its own toast.
        if( GameManager.instance.playerData.crystal < cost )
        {
            Overlay.instance.ActivateToastMessage( TableManager.instance.GetStringData( "GameUI_Popup_Toast_NotEnoughCrystal" ) );
            return false;
        }
        return true;
    }

    public static CharacterClassType GetMainClassType( CharacterClassType type )
    {
        // Values below 100 are already main classes and returned unchanged; larger values are
        // divided by 100, e.g. 203 gives 2 and 100 gives 1.
        if( (int)type < 100 )
        {
            return type;
        }

        int mainTypeValue = (int)type / 100;
        return (CharacterClassType)mainTypeValue;
    }

    public static bool CompareCharacterClassType( CharacterClassType typeA, CharacterClassType typeB )
    {
        // Asymmetric match: a main class in typeA accepts typeB equal to it or any job under it (2
        // matches 2 and 203), but a job in typeA matches only the same job (203 does not match 2).
        if( (int)typeA < 100 )
        {
            return typeA == GetMainClassType( typeB );
        }

        return typeA == typeB;
    }

    public static bool CompareCharacterClassJobType( CharacterClassType typeA, CharacterClassType typeB )
    {
        // Symmetric match: values above 100 are reduced to their main class first, so 201 and 203
        // both become 2 and compare equal.
        if( (int)typeA > 100 )
        {
            typeA = GetMainClassType(typeA);
        }

        if( (int)typeB > 100 )
        {
            typeB = GetMainClassType(typeB);
        }

        return typeA == typeB;
    }

    public static bool IsOppositeElemental( ElementalType attackerType, ElementalType defenderType )
    {
        // Strength runs one way: fire beats wind, wind beats ice, ice beats fire, and light and
        // dark beat each other. Example: FIRE attacking WIND gives true, WIND attacking FIRE gives
        // false; other elements give false.
        switch( attackerType )
        {
        case ElementalType.FIRE:
            if( defenderType == ElementalType.WIND )
                return true;
            break;
        case ElementalType.ICE:
            if( defenderType == ElementalType.FIRE )
                return true;
            break;
        case ElementalType.WIND:
            if( defenderType == ElementalType.ICE )
                return true;
            break;
        case ElementalType.LIGHT:
            if( defenderType == ElementalType.DARK )
                return true;
            break;
        case ElementalType.DARK:
            if( defenderType == ElementalType.LIGHT )
                return true;
            break;
        }

        return false;
    }

    public static ElementalType GetOppositeElemental( ElementalType attackerType )
    {
        // Same table as IsOppositeElemental, returning the element the attacker beats; others give
        // NONE, so IsOppositeElemental(a, GetOppositeElemental(a)) is true for the five combat
        // elements.
        switch( attackerType )
        {
        case ElementalType.FIRE: return ElementalType.WIND;
        case ElementalType.ICE: return ElementalType.FIRE;
        case ElementalType.WIND: return ElementalType.ICE;
        case ElementalType.LIGHT: return ElementalType.DARK;
        case ElementalType.DARK: return ElementalType.LIGHT;
        }

        return ElementalType.NONE;
    }


    //====================SOUND========================================================
    public static void PlayHitSound( ActorController atk, ActorController def, bool critical, float soundVolume, Transform playTarget = null )
    {
        // The defender's actor type picks the clip set: ARMY defenders get the monster-hit clips,
        // MONSTER defenders the normal hit clips, and other types play nothing. critical selects
        // the critical clip, and the sound plays at playTarget or else the defender's transform.
        switch( def.actor.actorType )
        {
        case ActorType.ARMY:
            SoundManager.instance.PlayClipAtTransform( !critical ? "Sound/Hit/Hit_Monster_Normal" : "Sound/Hit/Hit_Monster_Critical", ( playTarget != null ) ? playTarget : def.transform, soundVolume, atk.actor.controllerType, def.actor.controllerType, false, false );
            break;
        case ActorType.MONSTER:
            SoundManager.instance.PlayClipAtTransform( !critical ? "Sound/Hit/Hit_Normal" : "Sound/Hit/Hit_Critical", ( playTarget != null ) ? playTarget : def.transform, soundVolume, atk.actor.controllerType, def.actor.controllerType, false, false );
            break;
        }
    }

    public static void ChangeAlpha( Transform target, float alpha, bool applySprite = true, bool applyLabel = true, bool applyTexture = true )
    {
        // The target's own component is set first; GetComponentsInChildren also returns the
        // target's own component, and components on inactive children are skipped.
        if( true == applySprite )
        {
            UISprite sprite = target.GetComponent<UISprite>();
            if( null != sprite ) sprite.alpha = alpha;
            foreach( UISprite component in target.GetComponentsInChildren<UISprite>() )
                component.alpha = alpha;
        }

        if( true == applyLabel )
        {
            UILabel label = target.GetComponent<UILabel>();
            if( null != label ) label.alpha = alpha;
            foreach( UILabel component in target.GetComponentsInChildren<UILabel>() )
                component.alpha = alpha;
        }
        if( true == applyTexture )
        {
            UITexture texture = target.GetComponent<UITexture>();
            if( null != texture ) texture.alpha = alpha;
            foreach( UITexture component in target.GetComponentsInChildren<UITexture>() )
                component.alpha = alpha;
        }
    }

    public static void EnableCollider( Transform target, bool isEnable )
    {
        // Same pattern as ChangeAlpha: the target's collider and those on active descendants are
        // enabled or disabled.
        Collider collider = target.GetComponent<Collider>();
        if( null != collider ) collider.enabled = isEnable;
        foreach( Collider component in target.GetComponentsInChildren<Collider>() )
            component.enabled = isEnable;
    }

    public static void SetLayerRecursively( GameObject gameObject, int theLayer )
    {
        // Depth-first over every child transform, active or inactive, since iterating a Transform
        // includes inactive children.
        gameObject.layer = theLayer;
        foreach( Transform child in gameObject.transform )
        {
            GameObject go = child.gameObject;
            SetLayerRecursively( go, theLayer );
        }
    }
    public static void SetRenderQueue( GameObject gameObject, int targetQ )
    {
        // sharedMaterials are the material assets themselves, so the new render queue also applies
        // to every other renderer using the same materials.
        Renderer render = gameObject.GetComponent<Renderer>();
        if( null != render )
        {
            for( int i = 0; i < render.sharedMaterials.Length; ++i )
                render.sharedMaterials[i].renderQueue = targetQ;
        }
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        for( int i = 0; i < renders.Length; ++i )
        {
            for(int lII = 0; lII < renders[i].sharedMaterials.Length; ++lII)
            {
                if(null != renders[i].sharedMaterials[lII])
                {
                    renders[i].sharedMaterials[lII].renderQueue = targetQ;
                }
            }
        }
    }

    public static bool TouchDown( int _touchIndex = 0 )
    {
        // True only in the frame where the touch at this index begins; a missing index gives
        // false.
        if( Input.touchCount > _touchIndex )
            if( Input.GetTouch( _touchIndex ).phase == TouchPhase.Began )
            {
                return true;
            }

        return false;
    }
    public static bool TouchUp( int _touchIndex = 0 )
    {
        // Both Ended and Canceled count as release, so an interrupted touch also reads as a touch
        // up.
        if( Input.touchCount > _touchIndex )
        {
            TouchPhase phase = Input.GetTouch( _touchIndex ).phase;
            if( phase == TouchPhase.Ended || phase == TouchPhase.Canceled )
            {
                return true;
            }
        }

        return false;
    }
    public static Vector3 TouchPosition( int _touchIndex = 0 )
    {
        // Input.GetTouch throws for an index beyond touchCount, so call this only after TouchDown
        // or TouchUp confirmed the touch; the 2D position gains z = 0.
        return Input.GetTouch( _touchIndex ).position;
    }

    /// <summary>
    /// Static flag held in an auto-property; it starts false.
    /// </summary>
    public static bool IgnoreBackButton
    {
        get;
        set;
    }

    public static void ShowQuitGame()
    {
        // Yes calls Application.Quit; No only closes the popup.
        PopupManager.instance.ShowTwobuttonPopup(
                TableManager.instance.GetStringData( "GameUI_Popup_YesNo_GameEnd" ),
                TableManager.instance.GetStringData( "GameUI_Common_Yes" ),
                () =>
                {
                    Application.Quit();
                },
                TableManager.instance.GetStringData( "GameUI_Common_No" ) );
    }

    public static string GetStatText( IntStatType intStatType )
    {
        // Localizes the string id chosen by GetStatStringID.
        return TableManager.instance.GetStringData( GetStatStringID( intStatType ) );
    }
    public static string GetStatStringID( IntStatType intStatType )
    {
        // Only MAX_HP and MAX_STA get shortened ids; every other listed case gives the same text
        // as the fallback, which prefixes "Status_" to the enum member name.
        switch( intStatType )
        {
        case IntStatType.MAX_HP:            return "Status_HP";
        case IntStatType.MAX_STA:           return "Status_STA";

        case IntStatType.Attack_Physical:   return "Status_Attack_Physical";
        case IntStatType.Attack_Magical:    return "Status_Attack_Magical";
        case IntStatType.Defense_Physical:  return "Status_Defense_Physical";
        case IntStatType.Defense_Magical:   return "Status_Defense_Magical";
        case IntStatType.StunAttack:        return "Status_StunAttack";

        case IntStatType.PerSecond_HP_Regen:                return "Status_PerSecond_HP_Regen";
        case IntStatType.PerSecond_Stamina_Regen:           return "Status_PerSecond_Stamina_Regen";
        case IntStatType.PerSuccessfulAttack_SP_Regen:      return "Status_PerSuccessfulAttack_SP_Regen";
        case IntStatType.PerMobKill_HP_Regen:               return "Status_PerMobKill_HP_Regen";
        case IntStatType.PerMobKill_Stamina_Regen:          return "Status_PerMobKill_Stamina_Regen";
        }

        return string.Format( "Status_{0}", intStatType.ToString() );
    }
    public static string GetStatText( FloatStatType floatStatType )
    {
        return TableManager.instance.GetStringData( GetStatStringID( floatStatType ) );
    }
    public static string GetStatStringID( FloatStatType floatStatType )
    {
        // Every listed case returns "Status_" plus the member's own name, exactly what the
        // fallback produces.
        switch( floatStatType )
        {
        case FloatStatType.Attack_AllElementalDamage:   return "Status_Attack_AllElementalDamage";
        case FloatStatType.Attack_ElementalFire:        return "Status_Attack_ElementalFire";
        case FloatStatType.Attack_ElementalIce:         return "Status_Attack_ElementalIce";
        case FloatStatType.Attack_ElementalWind:        return "Status_Attack_ElementalWind";
        case FloatStatType.Attack_ElementalLight:       return "Status_Attack_ElementalLight";
        case FloatStatType.Attack_ElementalDark:        return "Status_Attack_ElementalDark";
        case FloatStatType.Attack_StrongMonster:        return "Status_Attack_StrongMonster";

        case FloatStatType.Defense_AllElementalDamage:  return "Status_Defense_AllElementalDamage";
        case FloatStatType.Defense_ElementalFire:       return "Status_Defense_ElementalFire";
        case FloatStatType.Defense_ElementalIce:        return "Status_Defense_ElementalIce";
        case FloatStatType.Defense_ElementalWind:       return "Status_Defense_ElementalWind";
        case FloatStatType.Defense_ElementalLight:      return "Status_Defense_ElementalLight";
        case FloatStatType.Defense_ElementalDark:       return "Status_Defense_ElementalDark";
        case FloatStatType.Defense_StrongMonster:       return "Status_Defense_StrongMonster";

        case FloatStatType.Resist_AllDebuff:            return "Status_Resist_AllDebuff";

        case FloatStatType.DebuffTimeReduce:            return "Status_DebuffTimeReduce";
        case FloatStatType.PartsHPAttackBonus:          return "Status_PartsHPAttackBonus";
        case FloatStatType.StaminaUse:                  return "Status_StaminaUse";

        case FloatStatType.Move_SpeedRate:              return "Status_Move_SpeedRate";

        case FloatStatType.DefensePhysicalPenetrate:    return "Status_DefensePhysicalPenetrate";
        case FloatStatType.DefenseMagicalPenetrate:     return "Status_DefenseMagicalPenetrate";

        case FloatStatType.CriticalApplyRate:           return "Status_CriticalApplyRate";
        case FloatStatType.CriticalDamageAddRate:       return "Status_CriticalDamageAddRate";

        case FloatStatType.SpecialAttackDamageRate:     return "Status_SpecialAttackDamageRate";
        case FloatStatType.SkillDamageRate:             return "Status_SkillDamageRate";
        case FloatStatType.NormalAttackSpeedAddRate:    return "Status_NormalAttackSpeedAddRate";

        case FloatStatType.Add_SP_Rate:                 return "Status_Add_SP_Rate";

        case FloatStatType.GoldBonusRate:               return "Status_GoldBonusRate";
        case FloatStatType.ItemBonusRate:               return "Status_ItemBonusRate";
        case FloatStatType.ExpBonusRate:                return "Status_ExpBonusRate";
        }

        return string.Format( "Status_{0}", floatStatType.ToString() );
    }

    public static bool GetActorHasAction( Actor actor, string actionName, out ActionKind getActionKind )
    {
        // The out value is IDLE whenever the method returns false.
        getActionKind = ActionKind.IDLE;

        // Each enum member name is compared with actionName ignoring case; a match counts only if
        // the actor's controller has that action. Example: "idle" or "IDLE" both match IDLE.
        ActionKind[] actionKind = (ActionKind[])Enum.GetValues( typeof( ActionKind ) );

        foreach( ActionKind action in actionKind )
        {
            if( action.ToString().ToLower() == actionName.ToLower() )
            {
                if( actor.actorController.GetAction( action ) != null )
                {
                    getActionKind = action;
                    return true;
                }
            }
        }

        return false;
    }

    public static bool IsPossibleUnlimitedNestPlay()
    {
        // A nest_ticket_max of 0 in GeneralSetting means nest play has no ticket limit.
        return TableManager.instance.GetTable<GeneralSetting>().nest_ticket_max == 0;
    }

    public static WindowChat InitChattingWindow()
    {
        // Init runs on every call, not only the first.
        WindowChat windowChat = WindowManager.instance.GetWindow<WindowChat>();
        windowChat.Init();
        return windowChat;
    }

    public static string GetElapseTimeFromNowString( DateTime pTime )
    {
        // Shows elapsed time since pTime in its largest whole unit. Example: 1 day 5 hours gives
        // the day pattern with 1, 3 h 20 min gives the hour pattern with 3, and under a minute
        // gives the minute pattern with 1. Spans that are negative or under one minute also fall
        // to the "1 minute" result.
        TimeSpan timeSpanConversionTime = TimerManager.instance.GetServerTime() - pTime;

        if( timeSpanConversionTime.Days >= 1 )
            return string.Format( TableManager.instance.GetStringData( "GameUI_WindowFriend_Day" ), timeSpanConversionTime.Days );
        else if( timeSpanConversionTime.Hours >= 1 )
            return string.Format( TableManager.instance.GetStringData( "GameUI_WindowFriend_Hour" ), timeSpanConversionTime.Hours );
        else if( timeSpanConversionTime.Minutes >= 1 )
            return string.Format( TableManager.instance.GetStringData( "GameUI_WindowFriend_Min" ), timeSpanConversionTime.Minutes );

        return string.Format( TableManager.instance.GetStringData( "GameUI_WindowFriend_Min" ), 1 );
    }

    public static void GetReceiveMailDataInfo( MailData mailData, out DailyMissionRewardType receiveType, out int receiveId, out int receiveCount )
    {
        // Reports only one attachment, by fixed priority: gold, cash, AP, crystal, honor medals,
        // then the first item, first equipment or first avatar. Null mail or no attachment leaves
        // None, 0, 0. Equipment and avatars report a count of 1.
        receiveType = DailyMissionRewardType.None;
        receiveId = 0;
        receiveCount = 0;

        if( null == mailData ) { return; }

        if( 0 < mailData.Gold )
        {
            receiveType = DailyMissionRewardType.Etc;
            receiveId = (int)UIHelper.DailyMissionEtcRewardType.GOLD;
            receiveCount = mailData.Gold;
        }
        else if( 0 < mailData.Cash )
        {
            receiveType = DailyMissionRewardType.Etc;
            receiveId = (int)UIHelper.DailyMissionEtcRewardType.CASH;
            receiveCount = mailData.Cash;
        }
        else if( 0 < mailData.AdventurePoint )
        {
            receiveType = DailyMissionRewardType.Etc;
            receiveId = (int)UIHelper.DailyMissionEtcRewardType.AP;
            receiveCount = mailData.AdventurePoint;
        }
        else if( 0 < mailData.Crystal )
        {
            receiveType = DailyMissionRewardType.Etc;
            receiveId = (int)UIHelper.DailyMissionEtcRewardType.CRYSTAL;
            receiveCount = mailData.Crystal;
        }
        else if( 0 < mailData.HonorMedal )
        {
            receiveType = DailyMissionRewardType.Etc;
            receiveId = (int)UIHelper.DailyMissionEtcRewardType.HONORMEDAL;
            receiveCount = mailData.HonorMedal;
        }
        else if( 0 < mailData.Items.Count )
        {
            JsonMailItem item = mailData.Items[0];
            receiveType = DailyMissionRewardType.EtcItem;
            receiveId = item.ItemID;
            receiveCount = item.ItemCount;
        }
        else if( 0 < mailData.Equipments.Count )
        {
            JsonMailEquipment equipment = mailData.Equipments[0];
            receiveType = DailyMissionRewardType.EquipItem;
            receiveId = equipment.EquipmentID;
            receiveCount = 1;
        }
        else if( 0 < mailData.Avatars.Count )
        {
            JsonMailAvatar avatar = mailData.Avatars[0];
            receiveType = DailyMissionRewardType.AvatarItem;
            receiveId = avatar.base_type;
            receiveCount = 1;
        }
    }

    public static PlayerActor CreateActorByNeighborData( JsonNeighbor inJsonNeighbor, bool isForVillage = true )
    {
        PlayerActor pActor = null;

        // The neighbor's equipment and avatars are added into its own PlayerData before
        // conversion, so the object passed in is modified.
        if( null != inJsonNeighbor.EquipmentData )
        {
            inJsonNeighbor.EquipmentData.ForEach( ( equipData ) =>
            {
                inJsonNeighbor.PlayerData.AddEquipData( equipData );
            } );
        }

        if( null != inJsonNeighbor.AvatarData )
        {
            inJsonNeighbor.AvatarData.ForEach( ( avatarData ) =>
            {
                inJsonNeighbor.PlayerData.AddAvatarData( avatarData );
            } );
        }

        // The converted actor's user id, string id and guid are then overwritten from PlayerData.
        pActor = PlayerActor.ConvertJsonNeighbor2PlayerActor( inJsonNeighbor, isForVillage );

        pActor.userID = inJsonNeighbor.PlayerData.userId;
        pActor.id = inJsonNeighbor.PlayerData.guid.ToString();
        pActor.user_guid = inJsonNeighbor.PlayerData.guid;

        return pActor;
    }

    public static PvpPlayerActor CreatePvpActorByNeighborData( JsonNeighbor inJsonNeighbor, bool isForVillage = true )
    {
        PvpPlayerActor pActor = null;

        // Same as CreateActorByNeighborData, but converts to a PVP actor; the neighbor's
        // PlayerData is modified the same way.
        if( null != inJsonNeighbor.EquipmentData )
        {
            inJsonNeighbor.EquipmentData.ForEach( ( equipData ) =>
            {
                inJsonNeighbor.PlayerData.AddEquipData( equipData );
            } );
        }

        if( null != inJsonNeighbor.AvatarData )
        {
            inJsonNeighbor.AvatarData.ForEach( ( avatarData ) =>
            {
                inJsonNeighbor.PlayerData.AddAvatarData( avatarData );
            } );
        }

        pActor = PvpPlayerActor.ConvertJsonNeighbor2PlayerActor( inJsonNeighbor, isForVillage );

        pActor.userID = inJsonNeighbor.PlayerData.userId;
        pActor.id = inJsonNeighbor.PlayerData.guid.ToString();
        pActor.user_guid = inJsonNeighbor.PlayerData.guid;

        return pActor;
    }

    public static JsonNeighbor MakeJsonNeighbor( PlayerData PlayerData, JsonCharacter CharacterData, List<EquipData> EquipmentData, List<AvatarData> AvatarData )
    {
        // The given PlayerData object itself is stored and filled. For every guid in the
        // character's nested equip and avatar lists, the matching entry is searched in the given
        // list and added; guids without a match are skipped. CharacterData must be non-null
        // whenever either list is given.
        JsonNeighbor jsonNeighbor = new JsonNeighbor();

        jsonNeighbor.PlayerData = PlayerData;
        jsonNeighbor.CharacterData = CharacterData;
        if( null != EquipmentData )
        {
            for( int i = 0; i < jsonNeighbor.CharacterData.EquipItemData.Count; i++ )
            {
                for( int j = 0; j < jsonNeighbor.CharacterData.EquipItemData[i].Count; j++ )
                {
                    EquipData p_equipData = EquipmentData.Find( x => x.guid == jsonNeighbor.CharacterData.EquipItemData[i][j] );
                    if( p_equipData != null )
                    {
                        jsonNeighbor.PlayerData.AddEquipData( p_equipData );
                    }
                }
            }
        }

        if( null != AvatarData )
        {
            for( int i = 0; i < jsonNeighbor.CharacterData.AvatarData.Count; i++ )
            {
                for( int j = 0; j < jsonNeighbor.CharacterData.AvatarData[i].Count; j++ )
                {
                    AvatarData avatarData = AvatarData.Find( x => x.guid == jsonNeighbor.CharacterData.AvatarData[i][j] );
                    if( avatarData != null )
                    {
                        jsonNeighbor.PlayerData.AddAvatarData( avatarData );
                    }
                }
            }
        }

        return jsonNeighbor;
    }


    public static int GetIntStat( Actor actor, IntStatType statType, bool noBuff )
    {
        // The last two arguments of Actor.GetIntStat are passed as null.
        return actor.GetIntStat( statType, noBuff, null, null );
    }

    public static void GetGuildBoxRewardInfo( GuildBoxRewardData guildBoxRewardData, out DailyMissionRewardType receiveType, out int receiveId, out int receiveCount )
    {
        // Only EtcItem and Etc rewards are reported, with their id and count copied; every other
        // type and a null argument leave None, 0, 0.
        receiveType = DailyMissionRewardType.None;
        receiveId = 0;
        receiveCount = 0;

        if( null == guildBoxRewardData ) { return; }

        switch( guildBoxRewardData.rewardType )
        {
        case DailyMissionRewardType.None: break;
        case DailyMissionRewardType.EquipItem: break;
        case DailyMissionRewardType.EtcItem:
            {
                receiveType = DailyMissionRewardType.EtcItem;
                receiveId = guildBoxRewardData.rewardID;
                receiveCount = guildBoxRewardData.rewardCount;
            }
            break;
        case DailyMissionRewardType.Etc:
            {
                receiveType = DailyMissionRewardType.Etc;
                receiveId = guildBoxRewardData.rewardID;
                receiveCount = guildBoxRewardData.rewardCount;
            }
            break;
        case DailyMissionRewardType.Container: break;
        case DailyMissionRewardType.MAX: break;
        }
    }

    public static void SetBackgroundSize( UITexture uiTexture )
    {
        // Only in landscape the texture takes the UI root size, truncated to int; in portrait the
        // size is left unchanged.
        if( RotationManager.Instance.isLandscape )
        {
            uiTexture.width = (int)RotationManager.Instance.uirootWidth;
            uiTexture.height = (int)RotationManager.Instance.uirootHeight;
        }
    }

    public static void SetBackgroundSizeFullHeight( UITexture uiTexture )
    {
        if( RotationManager.Instance.isLandscape )
        {
            // With a root at least 720 tall the texture keeps a 1280:720 shape at full height,
            // e.g. height 1080 gives width 1920; shorter roots fall back to SetBackgroundSize.
            if( RotationManager.Instance.uirootHeight >= 720f )
            {
                uiTexture.width = (int)( 1280f * ( RotationManager.Instance.uirootHeight / 720f ) );
                uiTexture.height = (int)RotationManager.Instance.uirootHeight;
            }
            else
            {
                SetBackgroundSize( uiTexture );
            }
        }
    }

    public static void SetModelViewCamera( Transform cameraTransform, Transform targetTransform )
    {
        // The camera's y and z offsets from the target are scaled by (1280/720) divided by the
        // screen aspect; x is unchanged. Example: a 2400x1080 screen gives 0.8, moving the camera
        // 20 percent closer, while 4:3 gives about 1.33 and moves it away. Each call scales the
        // current offset, so two calls apply the factor twice.
        float originRatio = 1280f / 720f;
        float screenRatio = (float)Screen.width / (float)Screen.height;
        float changeRatio = originRatio / screenRatio;

        Vector3 cameraPos = cameraTransform.position;
        Vector3 targetPos = targetTransform.position;

        float distanceZ = cameraPos.z - targetPos.z;
        float distanceY = cameraPos.y - targetPos.y;

        cameraPos.y = targetPos.y + distanceY * changeRatio;
        cameraPos.z = targetTransform.position.z + distanceZ * changeRatio;

        cameraTransform.position = cameraPos;
    }
    public static void SetRewardItem( UIGrid _rewardItemCommonGrid, QuestInfo questInfo, int difficultyLevel, int effectCount = 1 )
    {
        // Fills the grid with reward icons. Hard quests outside ChapterNest use
        // hardRewardID[effectCount - 1], so effectCount is 1-based and 0 leaves the grid empty;
        // other quests use repeatRewardID. Extra boss part rewards come from the mission's NEST
        // boss. Icons go in the order base equips, boss equips, base parts, boss parts, base etc
        // items, boss etc items, and then the grid is repositioned.
        _rewardItemCommonGrid.DeleteAllChild();
        RandomItemInfo randomItemInfo = null;
        if( questInfo.category == QuestCategory.HARD && questInfo.openType != QuestOpenType.ChapterNest )
        {
            if(effectCount == 0)
            {
                return;
            }
            randomItemInfo = TableManager.instance.GetTable<RandomRewardTable>().GetRandomRewardData( questInfo.hardRewardID[effectCount-1] );
        }
        else
        {
            randomItemInfo = TableManager.instance.GetTable<RandomRewardTable>().GetRandomRewardData( questInfo.repeatRewardID );
        }
        if( null == randomItemInfo )
            return;
        
        Dictionary<string, RandomItemInfo> dictRandomItemInfo = new Dictionary<string, RandomItemInfo>();
        MissionInfo missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo( questInfo.missionID );
        if( null != missionInfo )
        {
            // The boss id is always taken for the NEST category, and its level-1 stat row supplies
            // the name string id that keys the parts rewards.
            string bossMonsterId = missionInfo.GetBossMonsterID( QuestCategory.NEST );
            MonsterStat bossStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat( bossMonsterId, 1 );
            if( null != bossStat )
            {
                dictRandomItemInfo = TableManager.instance.GetTable<BossPartsTable>().GetBossPartsReward( bossStat.monsterNameStringId, difficultyLevel, questInfo, effectCount );
            }
        }


        for( int i = 0; i < randomItemInfo.equipIdList.Count; ++i )
        {
            GameObject equipIcon = NGUITools.AddChild( _rewardItemCommonGrid.gameObject, jRes.LoadData<GameObject>( EQUIP_ICON_PREFAB_PATH, "None" ) );
            EquipData currentEquipData = new EquipData( randomItemInfo.equipIdList[i] );

            equipIcon.GetComponent<UIEquipIcon>().UpdateEquipData( currentEquipData, IconDisplayType.RARITY );
            var dragScr = equipIcon.GetComponent<UIDragScrollView>();

            // Equipment icons get a UIDragScrollView when the prefab lacks one, so dragging an
            // icon scrolls the surrounding view.
            if( null == dragScr )
                equipIcon.AddComponent<UIDragScrollView>();
        }

        foreach( var elem in dictRandomItemInfo )
        {
            for( int i = 0; i < elem.Value.equipIdList.Count; ++i )
            {
                GameObject equipIcon = NGUITools.AddChild( _rewardItemCommonGrid.gameObject, jRes.LoadData<GameObject>( EQUIP_ICON_PREFAB_PATH, "None" ) );
                var pair = elem;
                EquipData currentEquipData = new EquipData( pair.Value.equipIdList[i] );

                equipIcon.GetComponent<UIEquipIcon>().UpdateEquipData( currentEquipData, IconDisplayType.RARITY );
                var dragScr = equipIcon.GetComponent<UIDragScrollView>();

                if( null == dragScr )
                    equipIcon.AddComponent<UIDragScrollView>();
            }
        }

        for( int i = 0; i < randomItemInfo.randomItemList.Count; ++i )
        {
            GameObject partsIcon = NGUITools.AddChild( _rewardItemCommonGrid.gameObject, jRes.LoadData<GameObject>( PARTS_ICON_PREFAB_PATH, "None" ) );
            partsIcon.GetComponent<UIPartsIcon>().UpdatePartsData( randomItemInfo.randomItemList[i].equipParts, randomItemInfo.randomItemList[i].rank );
        }

        foreach( var elem in dictRandomItemInfo )
        {
            for( int i = 0; i < elem.Value.randomItemList.Count; ++i )
            {
                GameObject partsIcon = NGUITools.AddChild( _rewardItemCommonGrid.gameObject, jRes.LoadData<GameObject>( PARTS_ICON_PREFAB_PATH, "None" ) );
                partsIcon.GetComponent<UIPartsIcon>().UpdatePartsData( elem.Value.randomItemList[i].equipParts, elem.Value.randomItemList[i].rank );
            }
        }

        for( int i = 0; i < randomItemInfo.etcList.Count; ++i )
        {
            GameObject etcItem = NGUITools.AddChild( _rewardItemCommonGrid.gameObject, jRes.LoadData<GameObject>( ETCITEM_PREFAB_PATH, "None" ) );
            // Etc rewards are built with a count of 0, and their count label is hidden.
            ItemData currentItemData = new ItemData( randomItemInfo.etcList[i], 0 );

            etcItem.GetComponent<UIEtcItemIcon>().UpdateItemData( currentItemData );
            etcItem.GetComponent<UIEtcItemIcon>().GetItemCountLabel().gameObject.SetActive( false );
        }

        foreach( var elem in dictRandomItemInfo )
        {
            for( int i = 0; i < elem.Value.etcList.Count; ++i )
            {
                GameObject etcItem = NGUITools.AddChild( _rewardItemCommonGrid.gameObject, jRes.LoadData<GameObject>( ETCITEM_PREFAB_PATH, "None" ) );
                var pair = elem;
                ItemData currentItemData = new ItemData( pair.Value.etcList[i], 0 );

                etcItem.GetComponent<UIEtcItemIcon>().UpdateItemData( currentItemData );
                etcItem.GetComponent<UIEtcItemIcon>().GetItemCountLabel().gameObject.SetActive( false );
            }
        }

        _rewardItemCommonGrid.Reposition();
    }

    public static int GetEventOpenStateAndTimeLeft( List<int> openDayOfWeekList, DateTime startDate, DateTime endDate, DateTime openTime, DateTime closeTime, out TimeSpan leftTime )
    {
        // Returns 0 open, 1 closed until a later window, 2 not started, or 3 expired. startDate
        // and endDate supply the date, openTime and closeTime only the time of day. With no
        // weekday list, any time inside the period counts as open and leftTime stays MinValue.
        // Otherwise leftTime is the time to the current window's close when open, or to the next
        // opening when closed.
        leftTime = TimeSpan.MinValue;
        int eventState = 0; // OPEN, CLOSED, FUTURE, EXPIRED

        DateTime now = TimerManager.instance.GetServerTime();

        DateTime eventStartDateTime = startDate + openTime.TimeOfDay;
        DateTime eventEndDateTime = endDate + closeTime.TimeOfDay;
        DateTime openDateTime = startDate + openTime.TimeOfDay;
        DateTime closeDateTime = startDate + closeTime.TimeOfDay;

        if( eventEndDateTime < now )
        {
            eventState = 3; // EXPIRED
        }
        else if( eventStartDateTime > now )
        {
            eventState = 2; // FUTURE
        }

        else if( openDayOfWeekList != null )
        {
            // Walks daily windows from the first day until one closes in the future on an enabled
            // weekday. The weekday index is shifted so Monday is 0 and Sunday 6, so the list needs
            // seven entries, with 1 for open days. Example: Mon-Fri, 10:00-22:00, now Saturday
            // 12:00: the weekend is skipped, Monday's window is closed, and leftTime is about 46
            // hours.
            while( true )
            {
                int iCloseDayOfWeek = (int)closeDateTime.DayOfWeek - 1;
                if( iCloseDayOfWeek < 0 )
                    iCloseDayOfWeek += 7;

                if( closeDateTime > now && openDayOfWeekList[iCloseDayOfWeek] == 1 )
                {
                    TimeSpan sinceOpen = now - openDateTime;
                    TimeSpan fromClose = now - closeDateTime;
                    if( sinceOpen.TotalSeconds > 0.0 && fromClose.TotalSeconds < 0.0 )
                    {
                        eventState = 0; // OPENED!
                    }
                    else
                    {
                        eventState = 1; // CLOSED
                    }

                    break;
                }

                closeDateTime = closeDateTime.AddDays( 1.0 );
                openDateTime = openDateTime.AddDays( 1.0 );

                // Walking past the event's last close time means no window is left, so the state
                // becomes expired.
                if( closeDateTime > eventEndDateTime )
                {
                    eventState = 3; // EXPIRED!
                    break;
                }
            }

            if( eventState == 0 )
            {
                leftTime = closeDateTime - now;
            }
            else if( eventState == 1 )
            {
                leftTime = openDateTime - now;
            }
        }

        return eventState;
    }

    public static bool GetIsAvailableEvent( List<int> openDayOfWeekList, DateTime startDate, DateTime endDate, DateTime openTime, DateTime closeTime )
    {
        TimeSpan leftTime = TimeSpan.MinValue;

        // Only state 0, open, counts as available.
        return GetEventOpenStateAndTimeLeft( openDayOfWeekList, startDate, endDate, openTime, closeTime, out leftTime ) == 0;
    }

    public static Dictionary<string, GameObject> GetEmptyMessageObjectForListView( GameObject parent )
    {
        Dictionary<string, GameObject> returnObj = new Dictionary<string, GameObject>();

        // Searches every descendant, inactive ones included, for objects named exactly "Empty
        // Message" and keys each by its parent's name. A repeated parent name is logged and the
        // first object is kept.
        Transform[] foundTransforms = parent.GetComponentsInChildren<Transform>( true );
        if( null != foundTransforms && foundTransforms.Length > 0 )
        {
            for( int i = 0; i < foundTransforms.Length; ++i )
            {
                if( foundTransforms[i].name == "Empty Message" )
                {
                    if( returnObj.ContainsKey( foundTransforms[i].parent.name ) )
                    {
                        GLog.Debug.LogError( "####(Empty Message) " + parent.name + " prefab alreay has group(parent) name " + foundTransforms[i].parent.name );
                    }
                    else
                    {
                        returnObj.Add( foundTransforms[i].parent.name, foundTransforms[i].gameObject );
                    }
                }
            }
        }

        return returnObj;
    }

    public static void SetEmptyMessageObjectActive( Dictionary<string, GameObject> dic, string parentName, bool bActive )
    {
        // A missing key or a destroyed object is ignored; Unity's != null check treats destroyed
        // objects as null.
        if( dic.ContainsKey( parentName ) && dic[parentName] != null )
        {
            dic[parentName].SetActive( bActive );
        }
    }

    public static T FindComponent<T>( this Transform trans ) where T : Component
    {
        // Extension that returns null for a null transform instead of throwing; otherwise it
        // behaves like GetComponent.
        T target = null;
        if( null != trans )
        {
            target = trans.GetComponent<T>();
        }
        return target;
    }
    public static GameObject FindComponent( Transform trans )
    {
        // Returns the transform's GameObject, or null for a null transform.
        GameObject target = null;
        if( null != trans )
        {
            target = trans.gameObject;
        }
        return target;
    }
    public static void SetButtonClickEvent( UIButton btn, EventDelegate handler, bool isAdd = false )
    {
        // A null button is ignored. Without isAdd every existing click handler is removed first,
        // so the new handler becomes the only one.
        if( btn == null )
        {
            return;
        }

        if( !isAdd )
        {
            btn.onClick.Clear();
        }

        btn.onClick.Add( handler );
    }
    public static void SkillTestLog( float value, int skillId, AniEffectType type, ActionKind aniKind )
    {
        // Only non-zero values are logged; the effect type appears both as its number and its
        // name.
        if( value != 0 )
        {
            GLog.Debug.Log( string.Format( "UseSkill : [ActionKind] {0}, [SkillID] {1}, [EffectType] {2}, [{3}] {4}", aniKind, skillId, (int)type, type, value ) );
        }
    }
    #endregion
    public static int CharacterSlotCnt()
    {
        // One slot is always counted; slot 2 adds one only when slot 1 is also open, so the result
        // ranges from 1 to 3.
        int slotCount = 1;
        if( StaticFunction.OpenContentsInfo( OpenContentID.OPEN_CHARACTER_SLOT_1 ) )
        {
            ++slotCount;
            if( StaticFunction.OpenContentsInfo( OpenContentID.OPEN_CHARACTER_SLOT_2 ) )
            {
                ++slotCount;
            }
        }
        return slotCount;
    }
    public static bool OpenContentsInfo( OpenContentID openContentID )
    {
        // Content counts as open when its prerequisite quest is CLEARED; a missing content row or
        // quest gives false.
        OpenContentsInfo info = TableManager.instance.GetTable<OpenContentsInfoTable>().GetOpenContentInfo( openContentID );
        if( info == null ) return false;

        QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo( info.preQuestID );

        if( questInfo != null && questInfo.questProcess == QuestProcess.CLEARED )
            return true;

        return false;
    }

    public static bool OpenContentsToastMessage( OpenContentID openContentID )
    {
        // Shows a toast naming the prerequisite quest and returns true whenever that quest exists,
        // whether or not it is cleared; a missing row or quest gives false.
        OpenContentsInfo info = TableManager.instance.GetTable<OpenContentsInfoTable>().GetOpenContentInfo( openContentID );
        if( info == null ) return false;

        QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo( info.preQuestID );

        if( questInfo != null )
        {
            string toastMessage = string.Format( TableManager.instance.GetStringData( "GameUI_Common_OpenContent" ), TableManager.instance.GetStringData(questInfo.questNameID) );
            Overlay.instance.ActivateToastMessage( toastMessage );
            return true;
        }

        return false;
    }

    public static int SortIndex( int a, int b, bool isDescending = false )
    {
        // Comparison for List.Sort: equal values give 0, ascending puts the smaller first and
        // descending the larger. Example: (3, 5) gives -1 ascending and 1 descending.
        if ( a == b ) { return 0; }

        if ( isDescending )
        {
            return ( a >= b ) ? -1 : 1;
        }
        else
        {
            return ( a <= b ) ? -1 : 1;
        }
    }

    public static string GetTermsTypeString( JsonRequestJobData requestJobData )
    {
        string strReturnValue = string.Empty;

        // The text pattern's key is "Achievement_" plus TermsType. Daily mission terms, request
        // terms whose SubTermsType is "NONE", and terms in neither enum receive only TermsValue.
        // Other request terms also receive a sub-term name as {1}: the first item-name string for
        // "Target_Item_Get", otherwise the localized TermsStringID. Enum.IsDefined on a string is
        // case-sensitive, and a name in both enums takes the daily mission branch.
        string termTypeValueText = TableManager.instance.GetStringData( string.Format( "Achievement_{0}", requestJobData.TermsType ) );

        if ( System.Enum.IsDefined( typeof( DailyMissionType ), requestJobData.TermsType ) )
        {
            strReturnValue = string.Format( termTypeValueText, requestJobData.TermsValue );
        }
        else if ( System.Enum.IsDefined( typeof( RequestJobTermsType ), requestJobData.TermsType ) )
        {
            if ( requestJobData.SubTermsType == "NONE" )
            {
                strReturnValue = string.Format( termTypeValueText, requestJobData.TermsValue );
            }
            else
            {
                string strSubTermsValue = string.Empty;

                switch ( requestJobData.TermsType )
                {
                case "Target_Item_Get":
                    {
                        strSubTermsValue = TableManager.instance.GetTable<String2Table>().GetItemStringData( requestJobData.TermsStringID )[0];
                    }
                    break;
                default:
                    {
                        strSubTermsValue = TableManager.instance.GetStringData( requestJobData.TermsStringID );
                    }
                    break;
                }

                strReturnValue = string.Format( termTypeValueText, requestJobData.TermsValue, strSubTermsValue );
            }
        }
        else
        {
            strReturnValue = string.Format( termTypeValueText, requestJobData.TermsValue );
        }

        return strReturnValue;
    }
    public static void AddRewardInfo( List<SumRewardType> listSumRewardType, DailyMissionRewardType rewardType, int rewardId, int rewardCount )
    {
        // Merges rewards by type and id: a matching entry has its count increased, otherwise a new
        // entry is appended. Example: with (EtcItem, 5, 3) in the list, adding (EtcItem, 5, 2)
        // leaves one entry with count 5.
        bool bNewAdd = false;
        for ( int i = 0; i < listSumRewardType.Count; i++ )
        {
            if ( listSumRewardType[i].rewardType == rewardType && listSumRewardType[i].rewardId == rewardId )
            {
                listSumRewardType[i].rewardCount += rewardCount;
                bNewAdd = true;
                break;
            }
        }

        if ( !bNewAdd )
        {
            SumRewardType sumReward = new SumRewardType();
            sumReward.rewardType = rewardType;
            sumReward.rewardId = rewardId;
            sumReward.rewardCount = rewardCount;

            listSumRewardType.Add( sumReward );
        }
    }

    public static int GetBattlePotionCount( ItemData data )
    {
        // Returns the held count capped at the item table's possessMaxLimit, e.g. 12 potions with
        // limit 10 gives 10; null data gives 0.
        if( data != null )
        {
            int itemCount = data.itemCount;
            var limit = data.GetItemTable().possessMaxLimit;

            return ( itemCount < limit ) ? itemCount : limit; 
        }

        return 0;
    }
}
