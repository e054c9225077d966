/*
 * Gathers UI helper logic for a Unity/NGUI game behind one lazily created shared object. It maps
 * reward and equipment-part ids to sprite names, localization keys and texture paths. It also
 * keeps the app-rating prompt state in PlayerPrefs per player guid, and runs the buy-inventory
 * flow from popup to network request to caller callback. It computes attack and defense scores
 * from a PlayerActor's stats twice, once with and once without equipment, to show the equipment
 * bonus. It chains PvP requests that end by opening the colosseum window. The equipment stat panel
 * layout uses a shared vertical cursor that UpdateEquipStatInfo and UpdateEquipPromotionStatInfo
 * reset before adding sections in a fixed order.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// A plain class, not a MonoBehaviour, so it gets no Unity lifecycle calls. All of its state sits
/// in instance fields of the single object returned by instance, and every caller shares that
/// state.
/// </summary>
public class UIHelper
{
    #region Sprite Icon NAME
    /// <summary>
    /// Sprite names for each etc reward type, returned by
    /// GetRewardEtcTypeSpriteIconName_DailyMission. The honor coin and honor medal constants hold
    /// the same sprite name, so both resolve to one atlas entry.
    /// </summary>
    private const string REWARD_SPRITE_ICON_ETC_GOLD = "icon_gold";
    private const string REWARD_SPRITE_ICON_ETC_CASH = "icon_cash";
    private const string REWARD_SPRITE_ICON_ETC_KEY = "icon_key";
    private const string REWARD_SPRITE_ICON_ETC_CRYSTAL = "icon_crystal";
    private const string REWARD_SPRITE_ICON_ETC_SKILLPOINT = "icon_skillpoint";
    private const string REWARD_SPRITE_ICON_ETC_EXPUP = "icon_expup";
    private const string REWARD_SPRITE_ICON_ETC_EQUIPTICKET = "icon_equipticket";
    private const string REWARD_SPRITE_ICON_ETC_AVATARTICKET = "icon_avatarticket";
    private const string REWARD_SPRITE_ICON_ETC_DARKLAIRTICKET = "icon_darklairticket";
    private const string REWARD_SPRITE_ICON_ETC_NESTTICKET = "icon_nestticket";
    private const string REWARD_SPRITE_ICON_ETC_HONORCOIN = "icon_pvpcoin";
    /// <summary>
    /// These two are public so other classes can use the period-shop and honor-medal sprite names
    /// directly.
    /// </summary>
    public const string REWARD_SPRITE_ICON_ETC_PERIOD_SHOP_ITEM = "icon_perioditem";
    public const string REWARD_SPRITE_ICON_ETC_HORNOR_MEDAL = "icon_pvpcoin";
    #endregion

    /// <summary>
    /// Has the same value as DailyMissionEtcRewardType.HONORMEDAL. It is used as an int case label
    /// in the int-keyed switches, and is cast back to the enum in GetRewardIconTexturePath.
    /// </summary>
    private const int ETC_REWARD_TYPE_HONORCOIN = 12;

    /// <summary>
    /// Null until the getter first runs. After that the same object serves every caller, so pending
    /// buy-inventory state and the stat layout cursor are shared across all UI that uses it.
    /// </summary>
    private static UIHelper _instance = null;
    static public UIHelper instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIHelper();
            }
            return _instance;
        }
    }

    /// <summary>
    /// SetAppAppraisalInfo stores the member name as text with ToString, and isShowPopupAppraisal
    /// reads it back with Enum.Parse. Renaming a member therefore breaks values already saved on
    /// devices.
    /// </summary>
    public enum AppAppraisalState
    {
        NONE,
        LATER,
        DONE
    }

    /// <summary>
    /// These values are reward ids from table data. MAX sits after NESTTICKET, while HONORMEDAL
    /// (12) lies above it. AP is an alias equal to KEY (3), so a switch can hold only one of those
    /// two labels, and both ids take the same branch.
    /// </summary>
    public enum DailyMissionEtcRewardType
    {
        GOLD = 1,
        CASH = 2,
        KEY = 3,
        CRYSTAL = 4,
        SKILLPOINT = 5,
        EXPUP = 6,
        EQUIPTICKET = 7,
        AVATARTICKET = 8,
        DARKLAIRTICKET = 9,
        NESTTICKET = 10,
        MAX = 11,
        AP = KEY,
        HONORMEDAL = 12,
    }

    /// <summary>
    /// Set only inside isShowPopupAppraisalAtResultWindow on the iOS path. Nothing in this class
    /// resets it, so it keeps the last decision.
    /// </summary>
    public bool IsShowIOSAppAppraisal { get { return _isShowIOSAppAppraisal; } }
    bool _isShowIOSAppAppraisal = false;

    /// <summary>
    /// Key prefix for PlayerPrefs. The player guid is appended as "{prefix}_{guid}", so each
    /// account on the same device keeps its own rating state.
    /// </summary>
    private string Prefs_AppAppraisal_AppVersionCode = "Prefs_AppAppraisal_AppVersionCode";
    /// <summary>
    /// Zero means the stored state has not been loaded this session. isShowPopupAppraisal reloads
    /// from PlayerPrefs whenever it sees 0.
    /// </summary>
    private int appAppraisal_AppVersionCode;
    private AppAppraisalState appAppraisalState;

    public bool isPlayingDirecting = false;

    public void Initialize()
    {

    }

    /// <summary>
    /// Looks up the sprite name for an etc reward id. Any id without a case, including MAX (11) and
    /// values outside the enum, returns an empty string, so callers must treat empty as "no icon".
    /// </summary>
    public string GetRewardEtcTypeSpriteIconName_DailyMission(int etcRewardtypeId)
    {
        switch (etcRewardtypeId)
        {
            case (int)DailyMissionEtcRewardType.GOLD:           // 1;
                return REWARD_SPRITE_ICON_ETC_GOLD;         //"icon_gold";
            case (int)DailyMissionEtcRewardType.CASH:           // 2;
                return REWARD_SPRITE_ICON_ETC_CASH;         //"icon_cash";
            case (int)DailyMissionEtcRewardType.KEY:            // 3;
                return REWARD_SPRITE_ICON_ETC_KEY;          //"icon_key";
            case (int)DailyMissionEtcRewardType.CRYSTAL:        // 4;
                return REWARD_SPRITE_ICON_ETC_CRYSTAL;      //"icon_crystal";
            case (int)DailyMissionEtcRewardType.SKILLPOINT:     // 5;
                return REWARD_SPRITE_ICON_ETC_SKILLPOINT;   //"icon_skillpoint";
            case (int)DailyMissionEtcRewardType.EXPUP:          // 6;
                return REWARD_SPRITE_ICON_ETC_EXPUP;        //"icon_expup";
            case (int)DailyMissionEtcRewardType.EQUIPTICKET:    // 7;
                return REWARD_SPRITE_ICON_ETC_EQUIPTICKET;  //"icon_equipticket";
            case (int)DailyMissionEtcRewardType.AVATARTICKET:   // 8;
                return REWARD_SPRITE_ICON_ETC_AVATARTICKET; //"icon_avatarticket";
            case (int)DailyMissionEtcRewardType.DARKLAIRTICKET: // 9;
                return REWARD_SPRITE_ICON_ETC_DARKLAIRTICKET;   //"icon_darklairticket";
            case (int)DailyMissionEtcRewardType.NESTTICKET:     // 10;
                return REWARD_SPRITE_ICON_ETC_NESTTICKET;   //"icon_nestticket";
            case ETC_REWARD_TYPE_HONORCOIN:                     // 12;
                return REWARD_SPRITE_ICON_ETC_HONORCOIN;        //"icon_pvpcoin";
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns a localization key with a count placeholder, not translated text. An empty result
    /// marks an unknown id, and FormatRewardEtcTypeNameCount_DailyMission uses that as its fallback
    /// signal. KEY maps to an "Ap" key, which matches the AP alias in the enum.
    /// </summary>
    public string FormatRewardEtcTypeName(int etcRewardtypeId)
    {
        string localizedString = string.Empty;

        switch (etcRewardtypeId)
        {
            case (int)DailyMissionEtcRewardType.GOLD:                   // 1;
                localizedString = "GameUI_GiftBox_Gold";
                break;
            case (int)DailyMissionEtcRewardType.CASH:                   // 2;
                localizedString = "GameUI_GiftBox_Cash";
                break;
            case (int)DailyMissionEtcRewardType.KEY:                    // 3;
                localizedString = "GameUI_GiftBox_Ap";
                break;
            case (int)DailyMissionEtcRewardType.CRYSTAL:                // 4;
                localizedString = "GameUI_GiftBox_Crystal";
                break;
            case (int)DailyMissionEtcRewardType.SKILLPOINT:             // 5;
                localizedString = "GameUI_GiftBox_SkillPoint";
                break;
            case (int)DailyMissionEtcRewardType.EXPUP:                  // 6;
                localizedString = "GameUI_GiftBox_EXPUP";
                break;
            case (int)DailyMissionEtcRewardType.EQUIPTICKET:            // 7;
                localizedString = "GameUI_GiftBox_EquipTicket";
                break;
            case (int)DailyMissionEtcRewardType.AVATARTICKET:           // 8;
                localizedString = "GameUI_GiftBox_AvatarTicket";
                break;
            case (int)DailyMissionEtcRewardType.DARKLAIRTICKET:         //9;
                localizedString = "GameUI_GiftBox_DarkLairTicket";
                break;
            case (int)DailyMissionEtcRewardType.NESTTICKET:             // 10;
                localizedString = "GameUI_GiftBox_NestTicket";
                break;
            case ETC_REWARD_TYPE_HONORCOIN:                             // 12;
                localizedString = "GameUI_GiftBox_HonorCoin";
                break;
        }

        return localizedString;
    }

    /// <summary>
    /// Same id set as the GiftBox keys, but returns the plain item-name key. Unknown ids give an
    /// empty string.
    /// </summary>
    public string GetEtcRewardName(int etcRewardtypeId)
    {
        string localizedString = string.Empty;

        switch (etcRewardtypeId)
        {
            case (int)DailyMissionEtcRewardType.GOLD:                   // 1;
                localizedString = "GameUI_Name_Gold";
                break;
            case (int)DailyMissionEtcRewardType.CASH:                   // 2;
                localizedString = "GameUI_Name_Cash";
                break;
            case (int)DailyMissionEtcRewardType.KEY:                    // 3;
                localizedString = "GameUI_Name_Ap";
                break;
            case (int)DailyMissionEtcRewardType.CRYSTAL:                // 4;
                localizedString = "GameUI_Name_Crystal";
                break;
            case (int)DailyMissionEtcRewardType.SKILLPOINT:             // 5;
                localizedString = "GameUI_Name_SkillPoint";
                break;
            case (int)DailyMissionEtcRewardType.EXPUP:                  // 6;
                localizedString = "GameUI_Name_EXPUP";
                break;
            case (int)DailyMissionEtcRewardType.EQUIPTICKET:            // 7;
                localizedString = "GameUI_Name_EquipTicket";
                break;
            case (int)DailyMissionEtcRewardType.AVATARTICKET:           // 8;
                localizedString = "GameUI_Name_AvatarTicket";
                break;
            case (int)DailyMissionEtcRewardType.DARKLAIRTICKET:			//9;
                localizedString = "GameUI_Name_DarkLairTicket";
                break;
            case (int)DailyMissionEtcRewardType.NESTTICKET:             // 10;
                localizedString = "GameUI_Name_NestTicket";
                break;
            case ETC_REWARD_TYPE_HONORCOIN:                             // 12;
                localizedString = "GameUI_Name_HonorCoin";
                break;
        }

        return localizedString;
    }

    /// <summary>
    /// Description key for the same ids. An empty string comes back for anything not listed,
    /// including MAX.
    /// </summary>
    public string GetEtcRewardDesc(int etcRewardtypeId)
    {
        string localizedString = string.Empty;

        switch (etcRewardtypeId)
        {
            case (int)DailyMissionEtcRewardType.GOLD:                   // 1;
                localizedString = "GameUI_Desc_Gold";
                break;
            case (int)DailyMissionEtcRewardType.CASH:                   // 2;
                localizedString = "GameUI_Desc_Cash";
                break;
            case (int)DailyMissionEtcRewardType.KEY:                    // 3;
                localizedString = "GameUI_Desc_Ap";
                break;
            case (int)DailyMissionEtcRewardType.CRYSTAL:                // 4;
                localizedString = "GameUI_Desc_Crystal";
                break;
            case (int)DailyMissionEtcRewardType.SKILLPOINT:             // 5;
                localizedString = "GameUI_Desc_SkillPoint";
                break;
            case (int)DailyMissionEtcRewardType.EXPUP:                  // 6;
                localizedString = "GameUI_Desc_EXPUP";
                break;
            case (int)DailyMissionEtcRewardType.EQUIPTICKET:            // 7;
                localizedString = "GameUI_Desc_EquipTicket";
                break;
            case (int)DailyMissionEtcRewardType.AVATARTICKET:           // 8;
                localizedString = "GameUI_Desc_AvatarTicket";
                break;
            case (int)DailyMissionEtcRewardType.DARKLAIRTICKET:			//9;
                localizedString = "GameUI_Desc_DarkLairTicket";
                break;
            case (int)DailyMissionEtcRewardType.NESTTICKET:             // 10;
                localizedString = "GameUI_Desc_NestTicket";
                break;
            case ETC_REWARD_TYPE_HONORCOIN:                             // 12;
                localizedString = "GameUI_Desc_HonorCoin";
                break;
        }

        return localizedString;
    }

    /// <summary>
    /// Fills the label from the localized template, with the count as its argument. Example: id 1,
    /// count 12345 selects the gold GiftBox key and passes "12,345", formatted by "N0" under the
    /// current culture. An unknown id shows a raw diagnostic line instead.
    /// </summary>
    public void FormatRewardEtcTypeNameCount_DailyMission(UILabel label, int etcRewardtypeId, int count)
    {
        string localizedString = FormatRewardEtcTypeName(etcRewardtypeId);
        if (false == string.IsNullOrEmpty(localizedString))
        {
            label.SetTextByLocalizedString(localizedString, count.ToString("N0"));
        }
        else
        {
            label.text = string.Format("Unknown ETC Reward, id={0}, count={1}", etcRewardtypeId, count);
        }
    }

    /// <summary>
    /// Uses an explicit flag set by the default branch rather than checking for an empty key. Every
    /// listed container type sets a key, so the flag is the only way the fallback text appears.
    /// </summary>
    public void FormatRewardContainerTypeNameCount_DailyMission(UILabel label, int containerRewardtypeId, int count)
    {
        string localizedString = string.Empty;
        bool bUnknownTypeId = false;

        switch (containerRewardtypeId)
        {
            case (int)DailyMissionContainerRewardType.EquipItemContainer:           //1;
                localizedString = "GameUI_GiftBox_EquipInventory";
                break;
            case (int)DailyMissionContainerRewardType.AvatarContainer:              //2;
                localizedString = "GameUI_GiftBox_AvatarInventory";
                break;
            case (int)DailyMissionContainerRewardType.EtcContainer:                 //3;
                localizedString = "GameUI_GiftBox_EtcInventory";
                break;
            case (int)DailyMissionContainerRewardType.FriendCount:                  //4;
                localizedString = "GameUI_GiftBox_FriendMax";
                break;
            default:
                bUnknownTypeId = true;
                break;
        }

        if (false == bUnknownTypeId)
        {
            label.SetTextByLocalizedString(localizedString, count.ToString("N0"));
        }
        else
        {
            label.text = string.Format("Unknown CONTAINER Reward, id={0}, count={1}", containerRewardtypeId, count);
        }
    }

    /// <summary>
    /// Builds a resource path for a reward icon. Equip items append "_icon" to the item's 3D prefab
    /// path. Etc items put the table's 2D icon name into a fixed folder. Etc and Container rewards
    /// use fixed per-id paths. A sub-id with no case falls out of its inner switch to the final
    /// null, and so does any reward type not handled here, such as avatar items.
    /// </summary>
    public string GetRewardIconTexturePath(DailyMissionRewardType type, int rewardID)
    {
        switch (type)
        {
            case DailyMissionRewardType.EquipItem:
                {
                    // Both table branches read a field straight from the lookup result, so the
                    // reward id must exist in the item table.
                    EquipBaseTable table = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(rewardID);
                    return table.item3dPrefabPath + "_icon";
                }
            case DailyMissionRewardType.EtcItem:
                {
                    EtcItemTable table = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(rewardID);
                    return string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", table._2DIcon);
                }

            case DailyMissionRewardType.Etc:
                {
                    // The int id is cast to the enum for the switch. Ids 1–10 and 12 have paths;
                    // any other id breaks out and yields null.
                    switch ((DailyMissionEtcRewardType)rewardID)
                    {
                        case DailyMissionEtcRewardType.GOLD:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_gold";
                            }
                        case DailyMissionEtcRewardType.CASH:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_cash";
                            }
                        case DailyMissionEtcRewardType.KEY:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_key";
                            }
                        case DailyMissionEtcRewardType.CRYSTAL:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_crystal";
                            }
                        case DailyMissionEtcRewardType.SKILLPOINT:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_skillpoint";
                            }
                        case DailyMissionEtcRewardType.EXPUP:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_expup";
                            }
                        case DailyMissionEtcRewardType.EQUIPTICKET:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_equipticket";
                            }
                        case DailyMissionEtcRewardType.AVATARTICKET:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_avatarticket";
                            }
                        case DailyMissionEtcRewardType.DARKLAIRTICKET:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_darklairticket";
                            }
                        case DailyMissionEtcRewardType.NESTTICKET:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_nestticket";
                            }
                        // The constant is an int, so it must be cast to the enum type to act as a
                        // case label in this enum switch.
                        case (DailyMissionEtcRewardType)ETC_REWARD_TYPE_HONORCOIN:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_pvpcoin";
                            }
                    }
                    break;
                }
            case DailyMissionRewardType.Container:
                {
                    // Container reward ids 1–4 are switched here as
                    // DailyMissionContainerRewardType values, matching the labels used in
                    // FormatRewardContainerTypeNameCount_DailyMission.
                    switch ((DailyMissionContainerRewardType)rewardID)
                    {
                        case DailyMissionContainerRewardType.EquipItemContainer:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_equipinvenup";
                            }
                        case DailyMissionContainerRewardType.AvatarContainer:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_avatarinvenup";
                            }
                        case DailyMissionContainerRewardType.EtcContainer:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_etcinvenup";
                            }
                        case DailyMissionContainerRewardType.FriendCount:
                            {
                                return "Textures/M4_Textures/Icon_EtcItem/icon_etc_friendslotup";
                            }
                    }
                    break;
                }
        }

        return null;
    }

    /// <summary>
    /// Both accessory slots return the same icon. Any part without a case, such as a None value,
    /// returns null.
    /// </summary>
    public string GetPartsSpriteIconName(CharacterEquipParts partsType)
    {
        switch (partsType)
        {
            case CharacterEquipParts.Helmet:                    // 1
                return "icon_helmet";
            case CharacterEquipParts.Armor:                     // 2
                return "icon_upper";
            case CharacterEquipParts.Pants:                     // 3
                return "icon_lower";
            case CharacterEquipParts.Glove:                     // 4
                return "icon_glove";
            case CharacterEquipParts.Boots:                     // 5
                return "icon_boots";
            case CharacterEquipParts.MainWeapon:                // 6
                return "icon_weapon";
            case CharacterEquipParts.SubWeapon:                 // 7
                return "icon_subweapon";
            case CharacterEquipParts.Accessory:                 // 8
                return "icon_accessory";
            case CharacterEquipParts.Accessory2:                // 9
                return "icon_accessory";
        }

        return null;
    }

    /// <summary>
    /// Hat and Dress reuse the equipment helmet and upper icons. Only DecoWeapon, Wing and Tail
    /// have avatar-specific sprites.
    /// </summary>
    public string GetPartsSpriteIconName(CharacterAvatarParts partsType)
    {
        switch (partsType)
        {
            case CharacterAvatarParts.Hat:                      // 1
                return "icon_helmet";
            case CharacterAvatarParts.Dress:                    // 2
                return "icon_upper";
            case CharacterAvatarParts.DecoWeapon:               // 3
                return "icon_decoweapon";
            case CharacterAvatarParts.Wing:                     // 4
                return "icon_wing";
            case CharacterAvatarParts.Tail:                     // 5
                return "icon_tail";
        }

        return null;
    }

    #region App appraisal
    /// <summary>
    /// Updates the in-memory fields first, so the current session sees the new state without
    /// reloading. It then writes "code,State" (for example "57,LATER") under the per-guid key.
    /// isShowPopupAppraisal splits on the comma to read it back. No PlayerPrefs.Save call is made
    /// here.
    /// </summary>
    public void SetAppAppraisalInfo(int appVersionCode, AppAppraisalState appraisalState)
    {
        appAppraisal_AppVersionCode = appVersionCode;
        appAppraisalState = appraisalState;
        string guid = GameManager.instance.playerData.guid;
        string Key = string.Format("{0}_{1}", Prefs_AppAppraisal_AppVersionCode, guid);
        string appPref = string.Format("{0},{1}", appVersionCode, appAppraisalState.ToString());
        PlayerPrefs.SetString(Key, appPref);
    }

    /// <summary>
    /// Decides whether the result window should show the rating popup. On the Apple store with a
    /// new enough OS, the decision goes into _isShowIOSAppAppraisal and false is returned, so the
    /// result window never shows its own popup on that path; the outcome is only available through
    /// IsShowIOSAppAppraisal. Every other case returns isShowPopupAppraisal directly.
    /// </summary>
    public bool isShowPopupAppraisalAtResultWindow()
    {
        if(PlatformManager.Instance.GetStoreType() == PlatformManager.EStoreType.STORE_APPLE)
        {
            if(CheckAppVersionForIOSAppraisal())
            {
                _isShowIOSAppAppraisal = isShowPopupAppraisal();
                return false;
            }
            else
            {
                return isShowPopupAppraisal();
            }
        }
        return isShowPopupAppraisal();
    }

    /// <summary>
    /// Returns true only on the Apple store, and only when the OS version string has at least two
    /// dot-separated parts with major above 10, or major 10 and minor at least 3. Example: "10.3.1"
    /// splits to 10, 3, 1 and gives true; "10.2" gives false; "11" has one part and gives false.
    /// </summary>
    private bool CheckAppVersionForIOSAppraisal()
    {
        if (PlatformManager.Instance.GetStoreType() == PlatformManager.EStoreType.STORE_APPLE)
        {
            string majorVersion = PlatformManager.Instance.GetOSVersion();

            string[] strSplit = majorVersion.Split('.');
            if (strSplit.Length >= 2)
            {
                if (int.Parse(strSplit[0]) > 10 || (int.Parse(strSplit[0]) == 10 && int.Parse(strSplit[1]) >= 3))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Called by isShowPopupAppraisalAtResultWindow. It first syncs the in-memory state with
    /// PlayerPrefs, then applies the state rules. Its only side effect besides loading is deleting
    /// a stored value that fails to parse.
    /// </summary>
    private bool isShowPopupAppraisal()
    {
        //튜토리얼 플레이 중이라면 수행하지 않습니다. 
        if (GameManager.instance.IsTutorialWidgetActive() == true)
        {
            return false;
        }

        // A stored code of 0 would never move past this check, so it would be reloaded on every
        // call.
        if (appAppraisal_AppVersionCode == 0)        
        {
            string guid = (string)GameManager.instance.playerData.guid;
            // Builds the same "{prefix}_{guid}" key that SetAppAppraisalInfo writes, so a read
            // finds the value stored for this player.
            string Key = string.Format("{0}_{1}", instance.Prefs_AppAppraisal_AppVersionCode, guid);

            string appPref = PlayerPrefs.GetString(Key, null);
            if (!appPref.IsNoneOrEmpty())
            {
                //pref 파싱해서 값 설정 
                string[] prefData = appPref.Split(',');
                // A value without a comma makes prefData[1] go out of range, and a bad number or
                // state name fails to parse. Every such exception lands in the catch, which logs
                // it and deletes the key. The fields keep whatever they held before.
                try
                {
                    appAppraisal_AppVersionCode = int.Parse(prefData[0]);
                    appAppraisalState = (AppAppraisalState)Enum.Parse(typeof(AppAppraisalState), prefData[1]);
                }
                catch (System.Exception ex)
                {
                    GLog.Debug.LogError(ex.Message);
                    PlayerPrefs.DeleteKey(Key);
                }
            }
        }

        // DONE suppresses the popup for good for this player, whatever the app version is.
        if (appAppraisalState == AppAppraisalState.DONE)
        {
            return false;
        }

        bool showAppraisal = false;
        // Both the NONE and LATER paths also require this main quest, looked up by a fixed id, to
        // be CLEARED. Until then the popup never shows.
        bool cleared_MainQuest_1_10 =
            TableManager.instance.GetTable<QuestTable>().GetMainQuestProcess(10101090) == QuestProcess.CLEARED;

        switch (appAppraisalState)
        {
            case AppAppraisalState.NONE:
                if (cleared_MainQuest_1_10)
                {
                    showAppraisal = true;
                }
                break;
            // LATER shows the popup again only after the app version code changes from the one
            // recorded with LATER. Example: stored 57 and current 58 means it can show; current 57
            // means it cannot.
            case AppAppraisalState.LATER:
                if (appAppraisal_AppVersionCode != PlatformManager.Instance.GetAppVersionCode())
                {
                    if (cleared_MainQuest_1_10)
                    {
                        showAppraisal = true;
                    }
                }
                break;
        }
        return showAppraisal;
    }
    #endregion

    #region Show
    /// <summary>
    /// Pending purchase state shared by ShowPopupBuyInventory, OnBuyInventory and
    /// OnRecvBuyInventory. A second ShowPopupBuyInventory call before the first response arrives
    /// overwrites both fields.
    /// </summary>
    INVENTORY_TYPE _inventoryType = INVENTORY_TYPE.NONE;
    EventDelegate.Callback _buyInventoryCallBack = null;

    /// <summary>
    /// Opens the buy-inventory popup for the given inventory type. It records the type and callback
    /// for the confirm and response handlers, and marks the data as ticket mode when the player
    /// holds at least one matching ticket item.
    /// </summary>
    public void ShowPopupBuyInventory(INVENTORY_TYPE type, EventDelegate.Callback callBack)
    {
        _inventoryType = type;
        _buyInventoryCallBack = callBack;

        BuyinventoryData inventoryData = GameManager.instance.playerData.buyInventoryData.GetData(_inventoryType);

        bool ticketType = false;
        // The ticket item id is fixed per inventory type. EQUIP uses one id and every other type
        // uses the other. OnBuyInventory repeats this choice.
        int itemID = (INVENTORY_TYPE.EQUIP == _inventoryType) ? 11021 : 11023;
        ItemData equipTicket = GameManager.instance.playerData.GetEtcItemData(itemID);
        if (null != equipTicket && 0 < equipTicket.itemCount)
        {
            ticketType = true;
        }
        // Set on the player's stored buy-inventory data object before it is handed to the popup,
        // so the popup can show the ticket option.
        inventoryData.ticketType = ticketType;
        PopupManager.instance.ShowPopupBuyInventory(string.Empty, inventoryData, () => { OnBuyInventory(); }, null);
    }

    /// <summary>
    /// Confirm handler for the popup. It looks up the next shop entry from the current buy count
    /// and returns silently when there is none or the shop id is -1. Ticket availability is read
    /// again here instead of reusing the popup's flag.
    /// </summary>
    void OnBuyInventory()
    {
        ItemTableList itemTable = TableManager.instance.GetTable<ItemTableList>();
        InventoryShopInfo nextShopInfo = itemTable.GetInventoryNextShopInfo(_inventoryType, GameManager.instance.playerData.buyInventoryData.GetData(_inventoryType).buycnt);
        if (null == nextShopInfo)
        {
            return;
        }
        int nextShopID = itemTable.GetInventoryNextShopID(_inventoryType, GameManager.instance.playerData.buyInventoryData.GetData(_inventoryType).buycnt);
        if (-1 == nextShopID)
        {
            return;
        }
        bool ticketType = false;
        int itemID = (INVENTORY_TYPE.EQUIP == _inventoryType) ? 11021 : 11023;
        ItemData equipTicket = GameManager.instance.playerData.GetEtcItemData(itemID);
        if (null != equipTicket && 0 < equipTicket.itemCount)
        {
            ticketType = true;
        }
        // With a ticket the currency checks are skipped entirely, and the request is sent with
        // ticketType true.
        if (false == ticketType)
        {
            int amount = nextShopInfo.CostAmount;
            // CostID is read as an etc reward id. Only cash, gold and crystal costs can be paid
            // here; any other cost type returns without sending a request. A false result from a
            // Check function also stops the purchase.
            switch ((DailyMissionEtcRewardType)nextShopInfo.CostID)
            {
                case DailyMissionEtcRewardType.CASH:
                    {
                        if (false == StaticFunction.CheckCash(amount))
                        {
                            return;
                        }
                    }
                    break;
                case DailyMissionEtcRewardType.GOLD:
                    {
                        if (false == StaticFunction.CheckGold(amount))
                        {
                            return;
                        }
                    }
                    break;
                case DailyMissionEtcRewardType.CRYSTAL:
                    {
                        if (false == StaticFunction.CheckCrystal(amount))
                        {
                            return;
                        }
                    }
                    break;
                default:
                    return;
            }
        }
        // The response goes to OnRecvBuyInventory, which completes the flow started by
        // ShowPopupBuyInventory.
        MetaNetworkManager.SendBuyInventory(OnRecvBuyInventory, itemTable.inventoryShopInfoType, nextShopID, ticketType);
    }

    /// <summary>
    /// Runs the shared response handling first, then invokes the caller's callback once. The
    /// callback is cleared after the call, so a later response with no new request will not fire it
    /// again.
    /// </summary>
    void OnRecvBuyInventory(System.Object req, ApiClient client)
    {
        StaticFunction.OnRecvBuyInventory(req, client);
        if (null != _buyInventoryCallBack)
        {
			_buyInventoryCallBack();
            _buyInventoryCallBack = null;
        }
    }
    #endregion

    #region etc
    /// <summary>
    /// Hides the level-up package button once every level reward is marked received. Each link in
    /// the chain and the village HUD are checked for null first. An empty reward list leaves result
    /// true, so the button is disabled as well.
    /// </summary>
    public void CheckAllReceiveLevelupPackage()
    {
        if (GameManager.instance.playerData.packageReward == null)
        {
            return;
        }
        if (GameManager.instance.playerData.packageReward.LevelReward == null)
        {
            return;
        }
        if (GameManager.instance.playerData.packageReward.LevelReward.Reward == null)
        {
            return;
        }
        if (VillageHud.instance == null)
        {
            return;
        }
        bool result = true;
        JsonLevelUpReward levelReward = GameManager.instance.playerData.packageReward.LevelReward;
        for (int i = 0; i < levelReward.Reward.Count; i++)
        {
            if (levelReward.Reward[i].Receipt == 0)
            {
                result = false;
                break;
            }
        }

        if (result)
        {
            VillageHud.instance.GetVillageHudUI().DisableLevelUpPackageBtnObj();
        }
    }

    /// <summary>
    /// Computes a combat score as the product of S (attack), C (stamina), D1–D6 (modifiers) divided
    /// by 1.1, and writes it to totalLabel. It then computes the same score from no-equip stats and
    /// shows the positive difference in equipLabel. The caller's StringBuilder is cleared and
    /// reused for both labels. The return value is the equipped score.
    /// </summary>
    public int RefreshTotalAtk(PlayerActor playerActor, UILabel totalLabel, UILabel equipLabel, StringBuilder cachedString)
    {
        // A and B scale physical and magical attack by their matching penetrate rates. S adds them
        // and scales the sum by attack speed. Example: 1000 physical with 0.2 penetrate and 0
        // magical with 0 speed gives S = 1200.
        float A = playerActor.GetIntStat(IntStatType.Attack_Physical) * (1f + playerActor.GetFloatStat(FloatStatType.DefensePhysicalPenetrate));
        float B = playerActor.GetIntStat(IntStatType.Attack_Magical) * (1f + playerActor.GetFloatStat(FloatStatType.DefenseMagicalPenetrate));
        float S = (A + B) * (1f + playerActor.GetFloatStat(FloatStatType.NormalAttackSpeedAddRate));
        // StaminaUse is capped at 0.99 so 1 − C never goes below 0.01 and the division stays
        // finite. Example: MAX_STA 2000 with StaminaUse 0.2 gives 2000 / 0.8 = 2500, then (2500 −
        // 1000) × 3 = 4500, before the regen terms and the division by 4000.
        float C = Mathf.Min(playerActor.GetFloatStat(FloatStatType.StaminaUse), 0.99f);
        C = ((playerActor.GetIntStat(IntStatType.MAX_STA) / (1 - C)) - 1000) * 3f;
        C += (playerActor.GetIntStat(IntStatType.PerSecond_Stamina_Regen) * 120) + (playerActor.GetIntStat(IntStatType.PerSuccessfulAttack_Stamina_Regen) * 240) + (playerActor.GetIntStat(IntStatType.PerMobKill_Stamina_Regen) * 20);
        C /= 4000f;

        // D1 is stun attack scaled by its rate and divided by 100. Because the score is a plain
        // product, a zero StunAttack makes the whole score zero.
        float D1 = playerActor.GetIntStat(IntStatType.StunAttack) * (1 + playerActor.GetFloatStat(FloatStatType.StunAttack_Rate)) / 100f;
        // D2 is the expected crit multiplier. Example: crit rate 0.3 with crit damage 1.5 gives
        // 0.45 + 0.7 = 1.15; with zero crit rate D2 is 1.
        float D2 = (playerActor.GetFloatStat(FloatStatType.CriticalApplyRate) * playerActor.GetFloatStat(FloatStatType.CriticalDamageAddRate)) + (1f - playerActor.GetFloatStat(FloatStatType.CriticalApplyRate));
        // D3 averages the five elemental attack stats (× 0.2), scales them by the all-elemental
        // bonus, then adds 1. With no elemental stats it is exactly 1.
        float D3 = (playerActor.GetFloatStat(FloatStatType.Attack_ElementalFire)
                  + playerActor.GetFloatStat(FloatStatType.Attack_ElementalIce)
                  + playerActor.GetFloatStat(FloatStatType.Attack_ElementalWind)
                  + playerActor.GetFloatStat(FloatStatType.Attack_ElementalLight)
                  + playerActor.GetFloatStat(FloatStatType.Attack_ElementalDark)) * 0.2f;
        D3 *= 1f + playerActor.GetFloatStat(FloatStatType.Attack_AllElementalDamage);
        D3 += 1;
        // D4 is 1 plus the average of the eight race attack bonuses. D5 multiplies the
        // strong-monster bonus by half the parts-HP bonus, each as 1 + value.
        float D4 = 1f + (playerActor.GetFloatStat(FloatStatType.Attack_Beast)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Golem)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Devil)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Undead)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Dragon)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Human)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Spirit)
                   + playerActor.GetFloatStat(FloatStatType.Attack_Machine)
                   ) / 8f;
        float D5 = (1f + playerActor.GetFloatStat(FloatStatType.Attack_StrongMonster)) * (1f + (playerActor.GetFloatStat(FloatStatType.PartsHPAttackBonus) * 0.5f));
        // The level term steps every 7.5 levels, truncated by the int cast. Example: level 30
        // gives (int)4 × 0.1 = 0.4; with SkillDamageRate 0 that gives D6 = 1 + 0.4 × 0.75 = 1.3
        // before the SP terms.
        float D6 = 1f + (((int)(playerActor.GetLevel() / 7.5f) * 0.1f) + playerActor.GetFloatStat(FloatStatType.SkillDamageRate)) * 0.75f;
        D6 += (playerActor.GetFloatStat(FloatStatType.SpecialAttackDamageRate) + playerActor.GetFloatStat(FloatStatType.Add_SP_Rate) + (playerActor.GetIntStat(IntStatType.PerSuccessfulAttack_SP_Regen) * 0.01f)) * 0.2f;

        // The float product is divided by 1.1 and truncated toward zero by the int cast, so
        // fractions are dropped.
        int totalValue = (int)(S * C * D1 * D2 * D3 * D4 * D5 * D6 / 1.1f);

        cachedString.Clear();
        cachedString.AppendFormat("{0:N0}", totalValue);

        if (totalLabel != null)
        {
            totalLabel.text = cachedString.ToString();
        }

        // Second pass over the no-equip stats. A, B, S and C are reused because the equipped total
        // is already stored. Level still comes from playerActor.GetLevel in both passes, so D6's
        // level term is identical.
        A = playerActor.characterData.GetNoEquipIntStat(IntStatType.Attack_Physical) * (1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.DefensePhysicalPenetrate));
        B = playerActor.characterData.GetNoEquipIntStat(IntStatType.Attack_Magical) * (1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.DefenseMagicalPenetrate));
        S = (A + B) * (1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.NormalAttackSpeedAddRate));
        C = Mathf.Min(playerActor.characterData.GetNoEquipFloatStat(FloatStatType.StaminaUse), 0.99f);
        C = ((playerActor.characterData.GetNoEquipIntStat(IntStatType.MAX_STA) / (1 - C)) - 1000) * 3f;
        C += (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerSecond_Stamina_Regen) * 120) + (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerSuccessfulAttack_Stamina_Regen) * 240) + (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerMobKill_Stamina_Regen) * 20);
        C /= 4000f;
        float D1_noEquip = playerActor.characterData.GetNoEquipIntStat(IntStatType.StunAttack) * (1 + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.StunAttack_Rate)) / 100f;
        float D2_noEquip = (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.CriticalApplyRate) * playerActor.characterData.GetNoEquipFloatStat(FloatStatType.CriticalDamageAddRate)) + (1f - playerActor.characterData.GetNoEquipFloatStat(FloatStatType.CriticalApplyRate));
        float D3_noEquip = (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_ElementalFire)
                         + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_ElementalIce)
                         + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_ElementalWind)
                         + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_ElementalLight)
                         + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_ElementalDark)) * 0.2f;
        D3_noEquip *= 1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_AllElementalDamage);
        D3_noEquip += 1;
        float D4_noEquip = 1f + (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Beast)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Golem)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Devil)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Undead)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Dragon)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Human)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Spirit)
                          + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_Machine)
                          ) / 8f;
        float D5_noEquip = (1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Attack_StrongMonster)) * (1f + (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.PartsHPAttackBonus) * 0.5f));
        float D6_noEquip = 1f + (((int)(playerActor.GetLevel() / 7.5f) * 0.1f) + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.SkillDamageRate)) * 0.75f;
        D6_noEquip += (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.SpecialAttackDamageRate)
                    + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Add_SP_Rate)
                    + (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerSuccessfulAttack_SP_Regen) * 0.01f)) * 0.2f;
        int independenceValue = (int)(S * C * D1_noEquip * D2_noEquip * D3_noEquip * D4_noEquip * D5_noEquip * D6_noEquip / 1.1f);

        // Only a positive gain is shown, as "▲ n". A zero or negative difference leaves the
        // builder empty, which clears equipLabel.
        int diffValue = totalValue - independenceValue;

        cachedString.Clear();
        if (diffValue > 0)
        {
            cachedString.AppendFormat("▲ {0:N0}", diffValue);
        }

        if (equipLabel != null)
        {
            equipLabel.text = cachedString.ToString();
        }
        return totalValue;
    }

    /// <summary>
    /// Defense counterpart of RefreshTotalAtk. It builds effective HP, multiplies it by elemental,
    /// race, strong-monster and debuff-resist factors, halves the product, and writes the equipped
    /// total and the positive equipment gain to the two labels. It returns the equipped total.
    /// </summary>
    public int RefreshTotalDef(PlayerActor playerActor, UILabel totalLabel, UILabel equipLabel, StringBuilder cachedString)
    {
        // Summed physical and magical defense adds A × 0.8 (0.5 × 1.6) to effective HP, along with
        // the HP regen terms. Move speed rate then scales the whole amount.
        float A = playerActor.GetIntStat(IntStatType.Defense_Physical) + playerActor.GetIntStat(IntStatType.Defense_Magical);
        float B = playerActor.GetIntStat(IntStatType.MAX_HP) + (A * 0.5f * 1.6f) + (playerActor.GetIntStat(IntStatType.PerSecond_HP_Regen) * 120) + (playerActor.GetIntStat(IntStatType.PerSuccessfulAttack_HP_Regen) * 240) + (playerActor.GetIntStat(IntStatType.PerMobKill_HP_Regen) * 20);
        B *= (1f + playerActor.GetFloatStat(FloatStatType.Move_SpeedRate));
        float E1 = (playerActor.GetFloatStat(FloatStatType.Defense_ElementalFire)
                  + playerActor.GetFloatStat(FloatStatType.Defense_ElementalIce)
                  + playerActor.GetFloatStat(FloatStatType.Defense_ElementalWind)
                  + playerActor.GetFloatStat(FloatStatType.Defense_ElementalLight)
                  + playerActor.GetFloatStat(FloatStatType.Defense_ElementalDark)) * 0.2f;
        E1 *= 1f + playerActor.GetFloatStat(FloatStatType.Defense_AllElementalDamage);
        // Capping at 0.99 keeps 1 − E1 positive. The reciprocal turns a reduction rate into an HP
        // multiplier: 0.2 becomes 1.25, and the cap gives at most 100. E2 and E3 use the same cap
        // and reciprocal.
        E1 = Mathf.Min(E1, 0.99f);
        E1 = 1f / (1f - E1);
        float E2 = (playerActor.GetFloatStat(FloatStatType.Defense_Beast)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Golem)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Devil)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Undead)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Dragon)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Human)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Spirit)
                   + playerActor.GetFloatStat(FloatStatType.Defense_Machine)
                   ) / 8f;
        E2 = Mathf.Min(E2, 0.99f);
        E2 = 1f / (1f - E2);
        float E3 = Mathf.Min(playerActor.GetFloatStat(FloatStatType.Defense_StrongMonster), 0.99f);
        E3 = 1f / (1f - E3);
        float E4 = (playerActor.GetFloatStat(FloatStatType.Resist_Bleeding)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Burn)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Prost)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Shock)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Poison)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Cyclone)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Paralyze)
                  + playerActor.GetFloatStat(FloatStatType.Resist_Silent)) / 8f;
        // E4 is 1 plus the average of eight resist stats plus the all-debuff resist, times 1 + 5%
        // of the debuff time reduction.
        E4 = (1f + E4 + playerActor.GetFloatStat(FloatStatType.Resist_AllDebuff)) * (1f + (playerActor.GetFloatStat(FloatStatType.DebuffTimeReduce) * 0.05f));

        // Truncated to int after halving. The int cast drops any fraction.
        int totalValue = (int)(B * E1 * E2 * E3 * E4 * 0.5f);

        cachedString.Clear();
        cachedString.AppendFormat("{0:N0}", totalValue);

        if (totalLabel != null)
        {
            totalLabel.text = cachedString.ToString();
        }

        // Recomputes B, E1, E2, E3 and the resist average from the character's no-equip stats,
        // reusing the same variables now that the equipped total is stored.
        A = playerActor.characterData.GetNoEquipIntStat(IntStatType.Defense_Physical) + playerActor.characterData.GetNoEquipIntStat(IntStatType.Defense_Magical);
        B = playerActor.characterData.GetNoEquipIntStat(IntStatType.MAX_HP) + (A * 0.5f * 1.6f) + (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerSecond_HP_Regen) * 120) + (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerSuccessfulAttack_HP_Regen) * 240) + (playerActor.characterData.GetNoEquipIntStat(IntStatType.PerMobKill_HP_Regen) * 20);
        B *= 1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Move_SpeedRate);
        E1 = (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_ElementalFire)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_ElementalIce)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_ElementalWind)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_ElementalLight)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_ElementalDark)) * 0.2f;
        E1 *= 1f + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_AllElementalDamage);
        E1 = Mathf.Min(E1, 0.99f);
        E1 = 1f / (1f - E1);
        E2 = (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Beast)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Golem)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Devil)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Undead)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Dragon)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Human)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Spirit)
            + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_Machine)
            ) / 8f;
        E2 = Mathf.Min(E2, 0.99f);
        E2 = 1f / (1f - E2);
        E3 = Mathf.Min(playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Defense_StrongMonster), 0.99f);
        E3 = 1f / (1f - E3);
        E4 = (playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Bleeding)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Burn)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Prost)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Shock)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Poison)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Cyclone)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Paralyze)
              + playerActor.characterData.GetNoEquipFloatStat(FloatStatType.Resist_Silent)) / 8f;
        E4 = (1f + E4 + playerActor.GetFloatStat(FloatStatType.Resist_AllDebuff)) * (1f + (playerActor.GetFloatStat(FloatStatType.DebuffTimeReduce) * 0.05f));

        int indpendenceValue = (int)(B * E1 * E2 * E3 * E4 * 0.5f);

        // As in RefreshTotalAtk, equipLabel gets "▲ n" only for a positive gain and is cleared
        // otherwise.
        int diffValue = totalValue - indpendenceValue;

        cachedString.Clear();
        if (diffValue > 0)
        {
            cachedString.AppendFormat("▲ {0:N0}", diffValue);
        }

        if (equipLabel != null)
        {
            equipLabel.text = cachedString.ToString();
        }
        return totalValue;
    }

    public int RefreshTotalRegen(PlayerActor playerActor, UILabel totalLabel, UILabel equipLabel, StringBuilder cachedString)
    {
        int totalValue = 0;

        cachedString.Clear();
        cachedString.AppendFormat("{0:N0}", totalValue);
        totalLabel.text = cachedString.ToString();

        int diffValue = 0;
        diffValue = totalValue - diffValue;

        cachedString.Clear();
        if (diffValue > 0)
        {
            cachedString.AppendFormat("▲ {0:N0}", diffValue);
        }

        if (equipLabel != null)
        {
            equipLabel.text = cachedString.ToString();
        }
        return totalValue;
    }

    /// <summary>
    /// Rebuilds a vertical text list under gridObj. Old children are removed, then one row is added
    /// for each positive skill option value and one for each trust description string id. Rows are
    /// placed by hand: each starts at yPos, and yPos then drops by the row label's height plus 15.
    /// </summary>
    public void RefreshSkillTrustOptionList(PlayerActor playerActor, GameObject gridObj, GameObject gridItemPrefab)
    {
        Transform trans = gridObj.transform;
        // Children are destroyed from the last index down, so the indices still to visit stay
        // valid as children are removed.
        for (int i = trans.childCount - 1; i >= 0; --i)
        {
            Transform child = trans.GetChild(i);
            NGUITools.Destroy(child.gameObject);
        }

        int yPos = 0;

        Dictionary<int, CachedSkillOptionData> skillOptionList = playerActor.characterData.GetCachedSkillOptionList();
        if (null != skillOptionList)
        {
            // Rows follow the dictionary's enumeration order. The key is a skill id, looked up in
            // the skill table for the character's class.
            var enumerator = skillOptionList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                CachedSkillOptionData optionData = enumerator.Current.Value;

                string optionText = string.Empty;

                string skillName = string.Empty;
                BaseSkillTableData skillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(playerActor.characterData.classType, enumerator.Current.Key);
                if (skillData != null)
                {
                    skillName = TableManager.instance.GetStringData(skillData.skillName);
                }
                else
                {
                    // When the skill is not in the character's own class, classes mainClass × 100
                    // + 1 through + 3 are tried, skipping the character's own class. Example: main
                    // class 3 tries 301, 302 and 303, minus the current one. The first match
                    // supplies the name; with no match the name stays empty.
                    CharacterClassType mainClassType = StaticFunction.GetMainClassType(playerActor.characterData.classType);
                    CharacterClassType classType = (CharacterClassType)(((int)mainClassType) * 100 + 1);
                    for (int i = (int)classType; i < (int)classType + 3; ++i)
                    {
                        if (i == (int)playerActor.characterData.classType)
                        {
                            continue;
                        }
                        skillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData((CharacterClassType)i, enumerator.Current.Key);
                        if (skillData != null)
                        {
                            skillName = TableManager.instance.GetStringData(skillData.skillName);
                            break;
                        }
                    }
                }

                // Every "Ⅰ" in the skill name is replaced by a space and the localized series
                // word, so a numbered skill name reads as its series.
                string strSeries = string.Format(" {0}", TableManager.instance.GetStringData("GameUI_Common_Series"));
                skillName = skillName.Replace("Ⅰ", strSeries);

                string optionValue = string.Empty;
                // The array index is the SkillOptionType, and its enum name forms the string key
                // "Option_Skill{name}". Values are stored as fractions and shown ×100, so 0.15 is
                // formatted as 15 in the localized template. Zero or negative values get no row.
                for (int j = 0; j < optionData._skillOptionValue.Length; j++)
                {
                    if (0 >= optionData._skillOptionValue[j])
                    {
                        continue;
                    }
                    string strOption = string.Format("Option_Skill{0}", ((SkillOptionType)j).ToString());
                    optionValue = string.Format(TableManager.instance.GetStringData(strOption), optionData._skillOptionValue[j] * 100);

                    // Wrapped in an NGUI color tag, "[00CCFF]...[-]", so the skill option rows
                    // render in that color.
                    optionText = string.Format("[00CCFF]{0} {1}[-]", skillName, optionValue);
                    GameObject optionItem = AddSkillTrustOptionItem(gridObj, gridItemPrefab, optionText);
                    optionItem.transform.localPosition = new Vector3(0, yPos);
                    if (optionItem != null)
                    {
                        UILabel optionLabel = optionItem.GetComponent<UILabel>();
                        yPos -= optionLabel.height + 15;
                    }
                }
            }
        }

        // Trust descriptions come as string ids, localized one by one and appended below the skill
        // rows. yPos carries over, so they continue the same column.
        List<string> itrustdescList = playerActor.characterData.GetCachedTrustDescriptionStringIdList();
        if (null != itrustdescList)
        {
            for (int i = 0; i < itrustdescList.Count; i++)
            {
                GameObject optionItem = AddSkillTrustOptionItem(gridObj, gridItemPrefab, TableManager.instance.GetStringData(itrustdescList[i]));
                optionItem.transform.localPosition = new Vector3(0, yPos);
                if (optionItem != null)
                {
                    UILabel optionLabel = optionItem.GetComponent<UILabel>();
                    yPos -= optionLabel.height + 15;
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the row prefab under the grid and sets its text through SetTextTag. The label's
    /// font is initialized first if it has none. The row is activated explicitly, so the prefab may
    /// be stored inactive.
    /// </summary>
    GameObject AddSkillTrustOptionItem(GameObject gridObj, GameObject gridItemPrefab, string text)
    {
        GameObject itemActive = NGUITools.AddChild(gridObj, gridItemPrefab);
        if (itemActive != null)
        {
            UILabel label = itemActive.GetComponent<UILabel>();

            if (label.trueTypeFont == null)
                label.InitializeFont();

            label.SetTextTag("multiple combined: SkillTrustOption", text);

            itemActive.SetActive(true);
        }
        return itemActive;
    }

    /// <summary>
    /// Fills a grid with reward icons for a PvP reward id. The grid is emptied first, so a null
    /// lookup leaves it empty. Each icon is built according to its reward type, then the grid is
    /// laid out once after all are added.
    /// </summary>
    public void SetPvpRewardData(UIGrid rewardItemGrid, string strRewardID)
    {
        rewardItemGrid.DeleteAllChild();

        List<PvpRewardData> pvpRewardList = TableManager.instance.GetTable<PvpRewardTable>().GetPvpRankListData(strRewardID);
        if (pvpRewardList == null)
            return;

        for (int i = 0; i < pvpRewardList.Count; ++i)
        {
            PvpRewardData rewardData = pvpRewardList[i];
            GameObject goItemState = null;
            switch (rewardData.RewardType)
            {
                case (DailyMissionRewardType.EquipItem):
                    {
                        EquipData equipData = new EquipData(rewardData.RewardID);
                        equipData.count = rewardData.RewardCount;
                        goItemState = StaticFunction.AddEquipIcon(rewardItemGrid.gameObject, equipData);
                    }
                    break;
                case (DailyMissionRewardType.EtcItem):
                    {
                        ItemData rewardItemData = new ItemData(rewardData.RewardID, rewardData.RewardCount);
                        goItemState = StaticFunction.AddEtcIcon(rewardItemGrid.gameObject, rewardItemData);
                    }
                    break;
                case (DailyMissionRewardType.Etc):
                    {
                        goItemState = StaticFunction.AddMoneyIcon(rewardItemGrid.gameObject, rewardData.RewardID, rewardData.RewardCount);
                    }
                    break;
                case (DailyMissionRewardType.AvatarItem):
                    {
                        AvatarData avatarData = new AvatarData(rewardData.RewardID);
                        avatarData.count = rewardData.RewardCount;
                        goItemState = StaticFunction.AddAvatarIcon(rewardItemGrid.gameObject, avatarData);
                    }
                    break;
            }
            // A UIDragScrollView is added only when missing, so dragging on an icon moves the
            // enclosing NGUI scroll view.
            UIDragScrollView scrollView = goItemState.GetComponent<UIDragScrollView>();
            if (scrollView == null)
            {
                goItemState.AddComponent<UIDragScrollView>();
            }
        }
        rewardItemGrid.Reposition();
    }

    /// <summary>
    /// Remembered from PushColosseumWindow until a response handler opens WindowColosseum. true
    /// pushes the window onto the stack; false uses GotoWindow.
    /// </summary>
    bool _isPushWindow = false;

    /// <summary>
    /// Starts an async chain: the PvP status request, then a state-specific request in
    /// OnRecvColosseumState, and finally the colosseum window opened from that second response.
    /// </summary>
    public void PushColosseumWindow(bool isGoto)
    {
        _isPushWindow = isGoto;
        MetaNetworkManager.SendPvpStatus(OnRecvColosseumState);
    }

    private void OnRecvColosseumState(System.Object req, ApiClient client)
    {
        // The loading indicator is cleared before the error check, so it also goes away when the
        // request fails.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPvpStatus packet = (PktPvpStatus)req;
        if (packet.IsError())
        {
            GLog.Debug.LogError(packet.responseErrorText);
            WindowColosseum.CheckToRemoveLoadingScene(true);
            return;
        }

        // The status text is parsed into ColosseumState ignoring case. Season dates and
        // previous-season info are stored on WindowColosseum before the window opens.
        ColosseumManager.Instance.currColosseumState = (ColosseumState)Enum.Parse(typeof(ColosseumState), packet.response.PvPStatus, true);

        WindowColosseum.SetPreInfo(packet.response.PrevInfo, packet.response.NextSeasonOffDate, packet.response.CalculateStart, packet.response.CalculateEnd);

        InitColosseumWindowState();
    }

    /// <summary>
    /// Batch requests tier test info; Match and SeasonOff both request the player's info. Any other
    /// state starts no request, so no window opens.
    /// </summary>
    private void InitColosseumWindowState()
    {
        switch (ColosseumManager.Instance.currColosseumState)
        {
            case ColosseumState.Batch:
                {
                    InitBatch();
                    break;
                }
            case ColosseumState.Match:
                {
                    InitMatch();
                    break;
                }
            case ColosseumState.SeasonOff:
                {
                    InitSeasonOff();
                    break;
                }
        }
    }

    private void InitBatch()
    {
        MetaNetworkManager.SendPvpTierTestInfo(OnRecvPvpTierTestInfo);
    }

    /// <summary>
    /// Saves the next tier-test target on ColosseumManager, opens the window according to
    /// _isPushWindow, then hands it the whole packet.
    /// </summary>
    private void OnRecvPvpTierTestInfo(System.Object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPvpTierTestInfo packet = (PktPvpTierTestInfo)req;
        if (packet.IsError())
        {
            GLog.Debug.LogError(packet.responseErrorText);
            WindowColosseum.CheckToRemoveLoadingScene(true);
            return;
        }

        ColosseumManager.Instance.selectTargetPlayerData = packet.response.NextTarget;

        WindowColosseum window = null;
        if (_isPushWindow == true)
        {
            window = WindowManager.instance.PushWindow<WindowColosseum>();
        }
        else
        {
            window = WindowManager.instance.GotoWindow<WindowColosseum>();
        }
        window.UpdateBatchInfo(packet);
    }

    private void InitMatch()
    {
        MetaNetworkManager.SendPvpGetMyInfo(OnRecvPvpGetMyInfo);
    }

    /// <summary>
    /// Shared response for Match and SeasonOff. It branches on the current state to choose the
    /// update call. On error it switches the state to Batch and restarts through InitBatch, so the
    /// window can still open in the batch view.
    /// </summary>
    private void OnRecvPvpGetMyInfo(System.Object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktPvpGetMyInfo packet = (PktPvpGetMyInfo)req;
        if (packet.IsError())
        {
            GLog.Debug.LogError(packet.responseErrorText);
            ColosseumManager.Instance.currColosseumState = ColosseumState.Batch;
            InitBatch();
            return;
        }

        WindowColosseum window = null;
        if (_isPushWindow == true)
        {
            window = WindowManager.instance.PushWindow<WindowColosseum>();
        }
        else
        {
            window = WindowManager.instance.GotoWindow<WindowColosseum>();
        }

        if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match)
        {
            window.UpdateMatchInfo(packet);
        }
        else
        {
            window.UpdateSeasonOffInfo(packet);
        }
    }

    /// <summary>
    /// Sends the same request as InitMatch. OnRecvPvpGetMyInfo tells the two apart by
    /// currColosseumState.
    /// </summary>
    private void InitSeasonOff()
    {
        MetaNetworkManager.SendPvpGetMyInfo(OnRecvPvpGetMyInfo);
    }
    #endregion

    #region 능력치 상세 표시 정보
    /// <summary>
    /// Each stat-panel prefab property loads its asset through jRes on first access and caches it
    /// in a field. Later reads return the cached object for the lifetime of the shared instance.
    /// </summary>
    GameObject _randomOptionPrefab = null;
    public GameObject randomOptionPrefab
    {
        get
        {
            if (_randomOptionPrefab == null)
            {
                _randomOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/RandomOption");
            }

            return _randomOptionPrefab;
        }
    }

    GameObject _statMainPrefab = null;
    public GameObject statMainPrefab
    {
        get
        {
            if (_statMainPrefab == null)
            {
                _statMainPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Main");
            }

            return _statMainPrefab;
        }
    }

    GameObject _statBasePrefab = null;
    public GameObject statBasePrefab
    {
        get
        {
            if (_statBasePrefab == null)
            {
                _statBasePrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Base");
            }

            return _statBasePrefab;
        }
    }

    GameObject _statOptionPrefab = null;
    public GameObject statOptionPrefab
    {
        get
        {
            if (_statOptionPrefab == null)
            {
                _statOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Option");
            }

            return _statOptionPrefab;
        }
    }

    GameObject _statDescPrefab = null;
    public GameObject statDescPrefab
    {
        get
        {
            if (_statDescPrefab == null)
            {
                _statDescPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Desc");
            }

            return _statDescPrefab;
        }
    }

    GameObject _statLegendPrefab = null;
    public GameObject statLegendPrefab
    {
        get
        {
            if (_statLegendPrefab == null)
            {
                _statLegendPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Legend");
            }

            return _statLegendPrefab;
        }
    }

    GameObject _statSocketPrefab = null;
    public GameObject statSocketPrefab
    {
        get
        {
            if (_statSocketPrefab == null)
            {
                _statSocketPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Socket");
            }

            return _statSocketPrefab;
        }
    }

    GameObject _statEquipClassPrefab = null;
    public GameObject statEquipClassPrefab
    {
        get
        {
            if (_statEquipClassPrefab == null)
            {
                _statEquipClassPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_EquipClass");
            }

            return _statEquipClassPrefab;
        }
    }

    GameObject _statTitlePrefab = null;
    public GameObject statTitlePrefab
    {
        get
        {
            if (_statTitlePrefab == null)
            {
                _statTitlePrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ItemStatInfo/Stat_Title");
            }

            return _statTitlePrefab;
        }
    }

    /// <summary>
    /// Layout cursor for stat panel items. _statInfoPos holds the last item's centre position and
    /// moves downward. _preStatInfoHeight holds the previous item's height. Items are separated by
    /// a 15-unit gap. Both must be reset before a new layout.
    /// </summary>
    private int _addGapStatInfoPosY = 15;
    private float _preStatInfoHeight = 0;
    private Vector3 _statInfoPos = Vector3.zero;

    /// <summary>
    /// Returns the centre position for the next item of the given height. The first call (previous
    /// height 0) returns the cursor unchanged. Later calls move down by half the previous height,
    /// half the current height and the gap. Example: heights 40, 20, 30 give y = 0, −45 (20 + 10 +
    /// 15), and −85 (10 + 15 + 15).
    /// </summary>
    private Vector3 GetStatInfoPos(int height)
    {
        if (_preStatInfoHeight != 0)
        {
            // The field is halved in place here and then overwritten with the new height below, so
            // the halved value never outlives this call. An item of height 0 makes the next call
            // behave like a first call and skip the move.
            _preStatInfoHeight = _preStatInfoHeight * 0.5f;
            float currHeight = height * 0.5f;

            _statInfoPos.y = _statInfoPos.y - (_preStatInfoHeight + currHeight + _addGapStatInfoPosY);
        }

        _preStatInfoHeight = height;

        return _statInfoPos;
    }

    /// <summary>
    /// Rebuilds the equipment stat panel. It resets the cursor, clears the scroll view, fills base
    /// stats, then adds random option, legend option, description and class sections in that order,
    /// since each takes its position from the cursor. afterData, when given, drives every section
    /// after base stats; otherwise beforeData does.
    /// </summary>
    public void UpdateEquipStatInfo(GameObject parentObj, EquipData beforeData, EquipData afterData = null)
    {
        UIScrollView scrollView = parentObj.transform.Find("Scroll View").GetComponent<UIScrollView>();
        UISprite dragBoxSprite = parentObj.transform.Find("DragBox").GetComponent<UISprite>();
        // Anchors are refreshed before the width is read, so every row is sized to the drag box's
        // current width.
        dragBoxSprite.ResetAndUpdateAnchors();
        int statInfoGridBoxWidth = dragBoxSprite.width;

        _preStatInfoHeight = 0;
        _statInfoPos = Vector3.zero;
        for (int i = scrollView.transform.childCount - 1; i >= 0; --i)
        {
            Transform child = scrollView.transform.GetChild(i);
            NGUITools.Destroy(child.gameObject);
        }

        SetBaseStat(parentObj, statInfoGridBoxWidth, beforeData, afterData);
        EquipData randomOptionData = afterData != null ? afterData : beforeData;
        SetRandomOptionStat(scrollView.gameObject, statInfoGridBoxWidth, randomOptionData);
        SetLegendOptionStat(scrollView.gameObject, statInfoGridBoxWidth, randomOptionData);
        SetItemDescInfo(scrollView.gameObject, statInfoGridBoxWidth, randomOptionData);
        SetEquipClassInfo(scrollView.gameObject, statInfoGridBoxWidth, randomOptionData);

        // Called after all rows are added, so the scroll view starts at the top of the rebuilt
        // content.
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Same rebuild for a promotion preview, but afterData is required because it drives every
    /// section after base stats. When its max rarity is 4 or 6, an extra localized note row is
    /// added after the random options.
    /// </summary>
    public void UpdateEquipPromotionStatInfo(GameObject parentObj, EquipData beforeData, EquipData afterData)
    {
        UIScrollView scrollView = parentObj.transform.Find("Scroll View").GetComponent<UIScrollView>();
        UISprite dragBoxSprite = parentObj.transform.Find("DragBox").GetComponent<UISprite>();
        dragBoxSprite.ResetAndUpdateAnchors();
        int statInfoGridBoxWidth = dragBoxSprite.width;

        _preStatInfoHeight = 0;
        _statInfoPos = Vector3.zero;
        for (int i = scrollView.transform.childCount - 1; i >= 0; --i)
        {
            Transform child = scrollView.transform.GetChild(i);
            NGUITools.Destroy(child.gameObject);
        }

        SetBaseStat(parentObj, statInfoGridBoxWidth, beforeData, afterData);

        bool addRandomDesc = false;
        switch (afterData.GetMaxRarity())
        {
            case 4:
            case 6:
                {
                    addRandomDesc = true;
                    break;
                }
        }

        SetRandomOptionStat(scrollView.gameObject, statInfoGridBoxWidth, afterData, addRandomDesc);
        SetLegendOptionStat(scrollView.gameObject, statInfoGridBoxWidth, afterData);
        SetItemDescInfo(scrollView.gameObject, statInfoGridBoxWidth, afterData);
        SetEquipClassInfo(scrollView.gameObject, statInfoGridBoxWidth, afterData);

        scrollView.ResetPosition();
    }

    /// <summary>
    /// Lists base stats in before-versus-after form. The first non-zero stat fills the fixed Stat01
    /// label outside the scroll view, and every later one becomes a row inside it. A first loop
    /// covers the before item's stat types; a second loop adds after-item stats not already listed,
    /// shown with a before value of 0. The shared count decides which stat lands in Stat01.
    /// </summary>
    void SetBaseStat(GameObject parentObj, int statInfoGridBoxWidth, EquipData beforeData, EquipData afterData = null)
    {
        UIScrollView scrollView = parentObj.transform.Find("Scroll View").GetComponent<UIScrollView>();

        UILabel label01 = parentObj.transform.Find("Stat01").GetComponent<UILabel>();
        UILabel stat01Value = parentObj.transform.Find("Stat01/Value").GetComponent<UILabel>();
        UILabel stat01AfterValue = null;
        // The AfterStat child may be absent in some panels. In that case the arrow and after value
        // for Stat01 are never shown.
        var afterStat01 = parentObj.transform.Find("Stat01/AfterStat");
        if(afterStat01 != null)
        {
            stat01AfterValue = afterStat01.GetComponent<UILabel>();
        }        

        int count = 0;
        int version_1_BeforeValue = 0;
        int version_1_AfterValue = 0;

        float version_1_BeforeValue_float = 0f;
        float version_1_AfterValue_float = 0f;
        float version_2_diffValue_float = 0f;

        List<IntStatType> addedIntStatList = new List<IntStatType>();
        List<FloatStatType> addedFloatStatList = new List<FloatStatType>();

        for (int i = 0; i < beforeData.equipBaseTable.statType.addTypeList.Count; ++i)
        {
            IntStatType intStat = IntStatType.None;
            FloatStatType floatStat = FloatStatType.None;
            // Each table stat type converts to either an int stat or a float stat, and the unused
            // out value stays None. That decides which branch formats it.
            StatTypeHelper.ConvertStatType(beforeData.equipBaseTable.statType.addTypeList[i], out intStat, out floatStat);

            version_1_BeforeValue = 0;
            version_1_AfterValue = 0;

            version_1_BeforeValue_float = 0f;
            version_1_AfterValue_float = 0f;

            if (intStat != IntStatType.None)
            {
                int beforeValue = beforeData.GetIntStat(intStat);
                // Only stats with a non-zero before value are shown in this loop. A stat that is
                // zero before but non-zero after is picked up by the second loop.
                if (beforeValue != 0)
                {
                    version_1_BeforeValue = beforeValue;
                    if (afterData != null)
                    {
                        version_1_AfterValue = afterData.GetIntStat(intStat);
                    }                        
                    if (version_1_BeforeValue == 0 && version_1_AfterValue == 0)
                    {
                        continue;
                    }
                    addedIntStatList.Add(intStat);

                    if (count == 0)
                    {
                        label01.SetTextByLocalizedString(StaticFunction.GetStatStringID(intStat));
                        stat01Value.SetText("{0:N0}", version_1_BeforeValue);

                        if (stat01AfterValue != null)
                        {
                            // The after value is hidden when it is 0, which includes having no
                            // afterData, or when it equals the before value. A decrease is shown
                            // in red (FF0000FF) and an increase in green (5DFF00FF) after "▶".
                            if (version_1_AfterValue == 0 || version_1_BeforeValue == version_1_AfterValue)
                            {
                                stat01AfterValue.SetText(string.Empty);
                            }
                            else if (version_1_BeforeValue > version_1_AfterValue)
                            {
                                stat01AfterValue.SetText("[{0}]▶{1:N0}", "FF0000FF", version_1_AfterValue);
                            }
                            else
                            {
                                stat01AfterValue.SetText("[{0}]▶{1:N0}", "5DFF00FF", version_1_AfterValue);
                            }
                        }                        
                    }
                    else
                    {
                        AddBaseStat(scrollView.gameObject, statInfoGridBoxWidth, intStat, version_1_BeforeValue, version_1_AfterValue);
                    }
                    ++count;
                }
            }
            else if (floatStat != FloatStatType.None)
            {
                float beforeValue = beforeData.GetFloatStat(floatStat);
                if (beforeValue != 0)
                {
                    version_1_BeforeValue_float = beforeValue;
                    if (afterData != null)
                    {
                        version_1_AfterValue_float = afterData.GetFloatStat(floatStat);
                    }

                    if (version_1_BeforeValue_float == 0 && version_1_AfterValue_float == 0)
                    {
                        continue;
                    }
                    addedFloatStatList.Add(floatStat);

                    if (count == 0)
                    {
                        label01.SetTextByLocalizedString(StaticFunction.GetStatStringID(floatStat));
                        // Float stats are stored as fractions and shown as percent with one
                        // decimal. Example: 0.125 shows as "12.5%".
                        stat01Value.SetText("{0:0.0}%", version_1_BeforeValue_float * 100f);

                        if (stat01AfterValue != null)
                        {
                            if (version_1_AfterValue_float == 0 || version_1_BeforeValue_float == version_1_AfterValue_float)
                            {
                                stat01AfterValue.SetText(string.Empty);
                            }
                            else if (version_1_BeforeValue_float > version_1_AfterValue_float)
                            {
                                stat01AfterValue.SetText("[{0}]▶{1:0.0}%", "FF0000FF", version_1_AfterValue_float * 100f);
                            }
                            else
                            {
                                stat01AfterValue.SetText("[{0}]▶{1:0.0}%", "5DFF00FF", version_1_AfterValue_float * 100f);
                            }
                        }
                    }
                    else
                    {
                        AddBaseStat(scrollView.gameObject, statInfoGridBoxWidth, floatStat, version_1_BeforeValue_float, version_1_AfterValue_float);
                    }
                    ++count;
                }
            }
        }

        if (afterData != null)
        {
            for (int i = 0; i < afterData.equipBaseTable.statType.addTypeList.Count; ++i)
            {
                IntStatType intStat = IntStatType.None;
                FloatStatType floatStat = FloatStatType.None;
                StatTypeHelper.ConvertStatType(afterData.equipBaseTable.statType.addTypeList[i], out intStat, out floatStat);

                version_1_AfterValue = 0;
                version_2_diffValue_float = 0f;

                if (intStat != IntStatType.None)
                {
                    // The lists filled in the first loop stop a stat from being listed twice when
                    // both items share it.
                    if (addedIntStatList.Contains(intStat))
                    {
                        continue;
                    }
                    int afterValue = afterData.GetIntStat(intStat);
                    if (afterValue != 0)
                    {
                        version_1_AfterValue = afterValue;

                        if (count == 0)
                        {
                            label01.SetTextByLocalizedString(StaticFunction.GetStatStringID(intStat));
                            stat01Value.SetText("{0:N0}", version_1_AfterValue);
                        }
                        else
                        {
                            AddBaseStat(scrollView.gameObject, statInfoGridBoxWidth, intStat, 0, version_1_AfterValue);
                        }
                        ++count;
                    }
                }
                else if (floatStat != FloatStatType.None)
                {
                    if (addedFloatStatList.Contains(floatStat))
                    {
                        continue;
                    }

                    float afterValue = afterData.GetFloatStat(floatStat);
                    if (afterValue != 0)
                    {
                        version_2_diffValue_float = afterValue;

                        if (count == 0)
                        {
                            label01.SetTextByLocalizedString(StaticFunction.GetStatStringID(floatStat));
                            stat01Value.SetText("{0:0.0}%", version_2_diffValue_float * 100f);
                        }
                        else
                        {
                            AddBaseStat(scrollView.gameObject, statInfoGridBoxWidth, floatStat, 0, version_2_diffValue_float);
                        }
                        ++count;
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Adds one base-stat row to the scroll view and positions it through the layout cursor. The
    /// color is red when before exceeds after and green otherwise, so new stats from the second
    /// loop (before 0) are always green.
    /// </summary>
    void AddBaseStat(GameObject parentObj, int gridBoxWidth, IntStatType intStatType, int beforeValue, int afterValue = 0)
    {
        GameObject itemGo = NGUITools.AddChild(parentObj, statBasePrefab);
        ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();
        if(beforeValue > afterValue)
        {
            statInfoItem.SetDiffBaseStatInfo(intStatType, beforeValue, afterValue, "FF0000FF");
        }
        else
        {
            statInfoItem.SetDiffBaseStatInfo(intStatType, beforeValue, afterValue, "5DFF00FF");
        }        
        itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
        statInfoItem.SetStatInfoPos(gridBoxWidth);
    }

    /// <summary>
    /// Float version of the same row. The same red/green rule applies, and the row is placed with
    /// the same cursor and width.
    /// </summary>
    void AddBaseStat(GameObject parentObj, int gridBoxWidth, FloatStatType floatStatType, float beforeValue, float afterValue = 0)
    {
        GameObject itemGo = NGUITools.AddChild(parentObj, statBasePrefab);
        ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();
        if (beforeValue > afterValue)
        {
            statInfoItem.SetDiffBaseStatInfo(floatStatType, beforeValue, afterValue, "FF0000FF");
        }
        else
        {
            statInfoItem.SetDiffBaseStatInfo(floatStatType, beforeValue, afterValue, "5DFF00FF");
        }
        itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
        statInfoItem.SetStatInfoPos(gridBoxWidth);
    }

    /// <summary>
    /// Adds a random-option title and one row per option with a non-zero id. An empty option list
    /// adds nothing, not even the title. The same StringBuilder is passed to every GetOptionString
    /// call. The loop index also serves as the burning-option index for isMaxBurningOption.
    /// </summary>
    void SetRandomOptionStat(GameObject parentObj, int statInfoGridBoxWidth, EquipData equipData, bool addRandomText = false)
    {
        List<JsonEquipOptions> options = equipData._equipOptions;
        if (options.Count == 0)
        {
            return;
        }

        GameObject randomTitleObj = NGUITools.AddChild(parentObj, statTitlePrefab);
        ItemStatTitleListItem statRandomTitle = randomTitleObj.GetComponent<ItemStatTitleListItem>();

        statRandomTitle.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.RANDOM_OPTION);
        statRandomTitle.SetRandomOptionObj(null);

        randomTitleObj.transform.localPosition = GetStatInfoPos(statRandomTitle.GetItemHeight());
        statRandomTitle.SetTitlePos(statInfoGridBoxWidth);

        CharacterClassType itemClassType = equipData.equipBaseTable.equipClass;
        string optionText = string.Empty;
        System.Text.StringBuilder checkChangedColor = new System.Text.StringBuilder();
        for (int i = 0; i < options.Count; ++i)
        {
            if (options[i].OptionId == 0)
            {
                continue;
            }

            GameObject itemGo = NGUITools.AddChild(parentObj, statOptionPrefab);
            ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();
            optionText = StaticFunction.GetOptionString(checkChangedColor, options[i].OptionId, options[i].OptionValue, itemClassType, options[i].Burning, options[i].BurningValue, equipData.isMaxBurningOption(i));
            statInfoItem.SetOptionStatInfo(optionText, true, true, equipData._equipOptions[i].Burning);
            itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
            statInfoItem.SetStatInfoPos(statInfoGridBoxWidth);
        }

        // 재연성 텍스트 아래에 붙일 텍스트 표기
        if(addRandomText)
        {
            // The note row uses the option prefab but only plain localized text. It is placed at
            // the next cursor position, directly below the last option.
            GameObject itemGo = NGUITools.AddChild(parentObj, statOptionPrefab);
            ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();
            optionText = TableManager.instance.GetStringData("GameUI_EquipPromotion_AddRandomOption");
            statInfoItem.SetTextInfo(optionText);
            itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
            statInfoItem.SetStatInfoPos(statInfoGridBoxWidth);
        }
    }

    /// <summary>
    /// Adds a legend title and one legend row only when the legendary option id is non-zero;
    /// otherwise the section is skipped entirely.
    /// </summary>
    void SetLegendOptionStat(GameObject parentObj, int statInfoGridBoxWidth, EquipData equipData)
    {
        if (equipData._legendaryOption.OptionId == 0)
        {
            return;
        }

        GameObject legendTitleObj = NGUITools.AddChild(parentObj, statTitlePrefab);
        ItemStatTitleListItem statLegendTitle = legendTitleObj.GetComponent<ItemStatTitleListItem>();
        statLegendTitle.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.LEGEND);

        legendTitleObj.transform.localPosition = GetStatInfoPos(statLegendTitle.GetItemHeight());
        statLegendTitle.SetTitlePos(statInfoGridBoxWidth);

        GameObject itemGo = NGUITools.AddChild(parentObj, statLegendPrefab);
        ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();
        statInfoItem.SetStatLegendInfo("multiple combined: legendOption", StaticFunction.GetLegendaryOptionGroupString(equipData._legendaryOption.OptionId));
        itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
        statInfoItem.SetStatInfoPos(statInfoGridBoxWidth);
    }

    /// <summary>
    /// Always adds a description title and row. The text comes from the desc field of the item's
    /// string entry in String2Table, keyed by the equip base name string id. The equipment id must
    /// exist in the item table.
    /// </summary>
    void SetItemDescInfo(GameObject parentObj, int statInfoGridBoxWidth, EquipData equipData)
    {
        GameObject descTitleObj = NGUITools.AddChild(parentObj, statTitlePrefab);
        ItemStatTitleListItem statDescTitle = descTitleObj.GetComponent<ItemStatTitleListItem>();
        statDescTitle.SetTitleType(ItemStatTitleListItem.TITLE_TYPE.DESC);

        descTitleObj.transform.localPosition = GetStatInfoPos(statDescTitle.GetItemHeight());
        statDescTitle.SetTitlePos(statInfoGridBoxWidth);

        GameObject itemGo = NGUITools.AddChild(parentObj, statDescPrefab);
        ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();

        EquipBaseTable itemData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipData.equipmentId);
        statInfoItem.SetDescInfo(itemData.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(itemData.nameStringId)[(int)String2Table.ItemField.desc]);
        itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
        statInfoItem.SetStatInfoPos(statInfoGridBoxWidth);
    }

    /// <summary>
    /// Final section, with no title row. It shows the item's equip class info from the equip base
    /// table and moves the cursor like every other row.
    /// </summary>
    void SetEquipClassInfo(GameObject parentObj, int statInfoGridBoxWidth, EquipData equipData)
    {
        GameObject itemGo = NGUITools.AddChild(parentObj, statEquipClassPrefab);
        ItemStatInfoListItem statInfoItem = itemGo.GetComponent<ItemStatInfoListItem>();

        EquipBaseTable itemData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipData.equipmentId);
        statInfoItem.SetEquipClassTypeInfo(itemData);
        itemGo.transform.localPosition = GetStatInfoPos(statInfoItem.GetItemHeight(false));
        statInfoItem.SetStatInfoPos(statInfoGridBoxWidth);
    }

    /// <summary>
    /// Re-applies the drag box width to every title and info row already in the scroll view,
    /// without rebuilding content or changing vertical positions. It reads the width as it is,
    /// without refreshing anchors first, and ignores children with neither component.
    /// </summary>
    public void UpdateEquipStatPos(GameObject parentObj)
    {
        UISprite dragBoxSprite = parentObj.transform.Find("DragBox").GetComponent<UISprite>();
        int statInfoGridBoxWidth = dragBoxSprite.width;

        Transform scrollView = parentObj.transform.Find("Scroll View");
        for (int i = 0; i < scrollView.childCount; ++i)
        {
            ItemStatTitleListItem statTitle = scrollView.GetChild(i).GetComponent<ItemStatTitleListItem>();
            if (statTitle != null)
            {
                statTitle.SetTitlePos(statInfoGridBoxWidth);
            }

            ItemStatInfoListItem statInfoItem = scrollView.GetChild(i).GetComponent<ItemStatInfoListItem>();
            if (statInfoItem != null)
            {
                statInfoItem.SetStatInfoPos(statInfoGridBoxWidth);
            }
        }
    }
    #endregion
}
