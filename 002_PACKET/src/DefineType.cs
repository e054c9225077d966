/*
 * Holds the data shapes this program uses for players, characters, gear, quests, mail, gacha and
 * rewards, mostly as classes of public fields with no behavior. Four structs each wrap one string
 * key, so character, equipment, avatar and item keys are distinct types; C# applies at most one
 * user-defined conversion, so one key type never converts silently into another, though each
 * converts to and from string. The few methods derive or look up values from those fields: key
 * validity, error text, splitting a two-token string, quest condition completion, slot-purchase
 * lookup, roster searches and reward-type parsing. The only static state is one shared regex and
 * each key struct's read-only default key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Wraps a character key string. As a struct, its default value holds a null string, which IsValid
/// rejects and which converts back to a null string. EquipmentKeyType, AvatarKeyType and
/// ItemKeyType repeat this exact pattern, so a change to one usually belongs in all four.
/// </summary>
public struct CharacterKeyType
{
	/// <summary>
	/// Stores the value exactly as given, with no trimming or null check, so a null key can be
	/// built here.
	/// </summary>
	public CharacterKeyType(string value)
	{
		realValue = value;	
	}
	
	/// <summary>
	/// The only field; every operator and IsValid read it, so two keys are equal exactly when these
	/// strings are equal.
	/// </summary>
	private string realValue;

    /// <summary>
    /// Sentinel key "0", shared through a static readonly field; IsValid treats it as "no key".
    /// </summary>
    public static readonly CharacterKeyType DefaultValue = new CharacterKeyType("0");
	
	/// <summary>
	/// Returns false for null, empty or exactly "0", and true otherwise. For example, "0" is
	/// invalid, but "00" and " 0" are valid, because the check is exact string equality rather than
	/// numeric.
	/// </summary>
	public bool IsValid()
	{
        if (string.IsNullOrEmpty(realValue))
        {
            return false;
        }

        // The cast wraps realValue through the implicit operator below, and == then compares the
        // two strings, so this reduces to realValue == "0".
        if ((CharacterKeyType)realValue == CharacterKeyType.DefaultValue)
        {
            return false;
        }

        return true;
	}
	
	/// <summary>
	/// Does no parsing or validation; it only wraps s through the implicit conversion. Parse(null)
	/// therefore returns a key that IsValid rejects instead of throwing.
	/// </summary>
	public static CharacterKeyType Parse (string s)
	{
		return s;
	}
	
	/// <summary>
	/// Returns the wrapped string unchanged; for default(CharacterKeyType) this is null.
	/// </summary>
	public static implicit operator string (CharacterKeyType value)
	{
		return value.realValue;
	}
	
	/// <summary>
	/// Lets string values be assigned directly to key fields and passed where a key is expected.
	/// </summary>
	public static implicit operator CharacterKeyType (string value)
	{
		return new CharacterKeyType(value);
	}
	
	/// <summary>
	/// Uses string ==, which is ordinal and case-sensitive. Two null-backed keys compare equal. A
	/// null-backed key and DefaultValue compare unequal, even though both fail IsValid.
	/// </summary>
	public static bool operator == (CharacterKeyType value1, CharacterKeyType value2)
	{
		return value1.realValue == value2.realValue;
	}
	
	/// <summary>
	/// Exact negation of the string comparison in ==.
	/// </summary>
	public static bool operator != (CharacterKeyType value1, CharacterKeyType value2)
	{
		return value1.realValue != value2.realValue;
	}
}

/// <summary>
/// Same construction, sentinel, validity rule and string-based equality as CharacterKeyType,
/// applied to equipment keys.
/// </summary>
public struct EquipmentKeyType
{
    public EquipmentKeyType(string value)
    {
        realValue = value;
    }

    private string realValue;

    public static readonly EquipmentKeyType DefaultValue = new EquipmentKeyType("0");

    public bool IsValid()
    {
        if (string.IsNullOrEmpty(realValue))
        {
            return false;
        }

        if ((EquipmentKeyType)realValue == EquipmentKeyType.DefaultValue)
        {
            return false;
        }

        return true;
    }

    public static EquipmentKeyType Parse(string s)
    {
        return s;
    }

    public static implicit operator string(EquipmentKeyType value)
    {
        return value.realValue;
    }

    public static implicit operator EquipmentKeyType(string value)
    {
        return new EquipmentKeyType(value);
    }

    public static bool operator ==(EquipmentKeyType value1, EquipmentKeyType value2)
    {
        return value1.realValue == value2.realValue;
    }

    public static bool operator !=(EquipmentKeyType value1, EquipmentKeyType value2)
    {
        return value1.realValue != value2.realValue;
    }
}

/// <summary>
/// Same construction, sentinel, validity rule and string-based equality as CharacterKeyType,
/// applied to avatar keys.
/// </summary>
public struct AvatarKeyType
{
    public AvatarKeyType(string value)
    {
        realValue = value;
    }

    private string realValue;

    public static readonly AvatarKeyType DefaultValue = new AvatarKeyType("0");

    public bool IsValid()
    {
        if (string.IsNullOrEmpty(realValue))
        {
            return false;
        }

        if ((AvatarKeyType)realValue == AvatarKeyType.DefaultValue)
        {
            return false;
        }

        return true;
    }

    public static AvatarKeyType Parse(string s)
    {
        return s;
    }

    public static implicit operator string(AvatarKeyType value)
    {
        return value.realValue;
    }

    public static implicit operator AvatarKeyType(string value)
    {
        return new AvatarKeyType(value);
    }

    public static bool operator ==(AvatarKeyType value1, AvatarKeyType value2)
    {
        return value1.realValue == value2.realValue;
    }

    public static bool operator !=(AvatarKeyType value1, AvatarKeyType value2)
    {
        return value1.realValue != value2.realValue;
    }
}

/// <summary>
/// Same construction, sentinel, validity rule and string-based equality as CharacterKeyType,
/// applied to item keys.
/// </summary>
public struct ItemKeyType
{
    public ItemKeyType(string value)
    {
        realValue = value;
    }

    private string realValue;

    public static readonly ItemKeyType DefaultValue = new ItemKeyType("0");

    public bool IsValid()
    {
        if (string.IsNullOrEmpty(realValue))
        {
            return false;
        }

        if ((ItemKeyType)realValue == ItemKeyType.DefaultValue)
        {
            return false;
        }

        return true;
    }

    public static ItemKeyType Parse(string s)
    {
        return s;
    }

    public static implicit operator string(ItemKeyType value)
    {
        return value.realValue;
    }

    public static implicit operator ItemKeyType(string value)
    {
        return new ItemKeyType(value);
    }

    public static bool operator ==(ItemKeyType value1, ItemKeyType value2)
    {
        return value1.realValue == value2.realValue;
    }

    public static bool operator !=(ItemKeyType value1, ItemKeyType value2)
    {
        return value1.realValue != value2.realValue;
    }
}



/// <summary>
/// Error record with a type, a message and a numeric code. The two-argument constructor leaves code
/// at 0, and no constructor sets redirect.
/// </summary>
public class JsonError
{
    public JsonError() { }

    public JsonError(string type, string message)
    {
        this.type = type;
        this.message = message;
    }

    public JsonError(string type, string message, int code)
    {
        this.type = type;
        this.message = message;
        this.code = code;
    }

    public string type;
    public string message;
    public int code;

    public string redirect;

    /// <summary>
    /// Example: type "auth", message "expired" and code 5 give "auth: expired(error 5)", with no
    /// space before the parenthesis. A null type or message concatenates as empty text.
    /// </summary>
    public override string ToString()
    {
        return type + ": " + message + "(error " + code + ")";
    }
}

/// <summary>
/// A kind and id pair taken from one whitespace-separated string by Parse.
/// </summary>
public class JsonGenericType
{
    public string id;
    public string kind;

    /// <summary>
    /// kind is the first run of non-whitespace, followed by at least one whitespace character; id
    /// is the next run. The pattern is unanchored, so leading whitespace is skipped and any tokens
    /// after id are ignored. One instance is shared by every Parse call.
    /// </summary>
    private static System.Text.RegularExpressions.Regex _re = new System.Text.RegularExpressions.Regex(@"(?<kind>[^\s]+)\s+(?<id>[^\s]+)");

    /// <summary>
    /// "item 1001" yields kind "item" and id "1001". "a b c" yields "a" and "b". A single token or
    /// an empty string has no second token, so it returns null. A null argument makes Regex.Match
    /// throw ArgumentNullException.
    /// </summary>
    public static JsonGenericType Parse(string value)
    {
        var m = _re.Match(value);
        if (m.Success)
        {
            var result = new JsonGenericType();

            result.kind = m.Groups["kind"].Value;
            result.id = m.Groups["id"].Value;

            return result;
        }

        return null;
    }
}

/// <summary>
/// Three arrays of parsed kind/id pairs; each stays null unless it is assigned.
/// </summary>
public class JsonGenericItems
{
    public JsonGenericType[] items;
    public JsonGenericType[] characters;
    public JsonGenericType[] maps;
}

public class JsonSlots
{
    public int slot_1;
    public int slot_2;
    public int slot_3;
    public int slot_4;
    public int slot_5;
}


public class JsonQuestCondition
{
    public JsonQuestCondition() { }


    public int current;
    public int max;

    /// <summary>
    /// Computed on every read and never stored. Current 3 with max 5 gives false, and 5 with 5
    /// gives true. With max 0, any current of 0 or more counts as completed.
    /// </summary>
    public bool is_completed { get { return current >= max; } }
}

/// <summary>
/// is_completed here is a stored field, separate from the derived is_completed on each condition;
/// nothing in this class keeps the two in step.
/// </summary>
public class JsonQuest
{
    public JsonQuest() { }


    public string id;
    public string kind;
    public bool is_completed;
    public bool is_checked;
    public bool is_rewarded;
    public JsonQuestCondition[] conditions;
}

public class JsonCustomizeInfo
{
    public JsonCustomizeInfo() { }


    public string HairPrefab;
    public string FacePrefab;
    public string HairColor3;
    public string HairColor2;
    public string HairColor1;
    public string EyeColor;
}

public class JsonParts
{
    public JsonParts() { }

    public string Helmet;
    public string Armor;
    public string Pants;
    public string Glove;
    public string Boots;
    public string MainWeapon;
    public string SubWeapon;
}

/// <summary>
/// unlocks reuses JsonGenericItems, so its entries are kind/id pairs rather than typed keys.
/// </summary>
public class JsonPlayer
{
    public JsonPlayer() { }


    public string id;
    public string userID;
    public string accountID;
    public string nickname;
    public int exp;
    public int expMax;
    public int level;
    public int gold;
    public int goldMax;
    public int cash;
    public int adventurePoint;
    public JsonGenericItems unlocks;
    public string mainCharacter;
    public string prodessQuest;
}

public class JsonAccount
{
    public JsonAccount() { }


    public string id;
    public string userID;
    public int blockedUntil;
    public string blockedReason;
    public Boolean allowPush;
}


// 일일 미션 완료 정보
public class JsonDailyFinalMissionClearData : AchievementData
{
	/// <summary>
	/// Adds a list of cleared IDs to the AchievementData base; the list is null until it is
	/// assigned.
	/// </summary>
	public JsonDailyFinalMissionClearData() { }

    public List<string> ClearedFinalMissionIDs;

}


// 일일 미션 완료 정보
public class JsonDailyMissionClearData : AchievementData
{
    public JsonDailyMissionClearData() { }

    public string ClearedDailyMissionID;

}

/// <summary>
/// Its field named AchievementData is a list of JsonAchievementInfo, not the AchievementData base
/// class that other types here extend.
/// </summary>
public class JsonTutorialRewardMail
{
	public JsonTutorialRewardMail() { }

	public List<JsonAchievementInfo> AchievementData;
}

// 스타 리워드 완료 정보
public class JsonStarRewardData : AchievementData
{
    public JsonStarRewardData() { }

    public string ClearedStarRewardID;

}

// 카운트다운 출석 보상
public class JsonCountdownAttendanceData
{
    public JsonCountdownAttendanceData() { }

    public int UniqueID;			// UserDB의 DB 고유번호
    public int AttendanceCount;		// 수령횟수
}

// 슬롯 구매
public class BuyinventoryData
{
    /// <summary>
    /// One purchase record per inventory kind; JsonBuyinventory holds one of these for each kind.
    /// </summary>
    public BuyinventoryData() { }
    public INVENTORY_TYPE type;
	public int addslot;
    public int buycnt;
    public bool ticketType;
}

// 슬롯 구매 리스트
public class JsonBuyinventory
{
    /// <summary>
    /// Four purchase records, reached by field or through the two GetData overloads below.
    /// </summary>
    public JsonBuyinventory() { }
    public BuyinventoryData equipment;
    public BuyinventoryData item;
    public BuyinventoryData avatar;
    public BuyinventoryData friend;



    /// <summary>
    /// Maps EQUIP to equipment, AVATAR to avatar, ETC to item and FRIEND to friend. Any other enum
    /// value returns null, and so does a matched field that was never set, so callers must check
    /// the result.
    /// </summary>
    public BuyinventoryData GetData(INVENTORY_TYPE type)
    {
        switch (type)
        {
            case INVENTORY_TYPE.EQUIP:
                return equipment;
            case INVENTORY_TYPE.AVATAR:
                return avatar;
            case INVENTORY_TYPE.ETC:
                return item;
            case INVENTORY_TYPE.FRIEND:
                return friend;
        }
        return null;
    }

    /// <summary>
    /// Recognizes only three numeric IDs, mapping them in order to equipment, item and avatar; any
    /// other ID returns null. The friend record is reachable only through the enum overload.
    /// </summary>
    public BuyinventoryData GetData(int itemID)
    {
        switch(itemID)
        {
            case 11021:
                return equipment;
            case 11022:
                return item;
            case 11023:
                return avatar;
        }

        return null;
    }
}

// 업적 슬롯 구매 횟수
public class AchievementinventoryData
{
    /// <summary>
    /// Per-kind counts as plain ints, matching the four kinds held by JsonBuyinventory.
    /// </summary>
    public AchievementinventoryData() { }

    public int equipment;
    public int item;
    public int avatar;
    public int friend;
}


/// <summary>
/// Wraps a single AchievementinventoryData under the field name addslot.
/// </summary>
public class JsonAchievementinventory
{
    public JsonAchievementinventory() { }

    //모든 업적 중에서 인벤토리 구매 관련 횟수
    public AchievementinventoryData addslot;
}


/// <summary>
/// A broad snapshot that extends AchievementData. Its dark lair fields reuse the types nested in
/// JsonDarkLairOpen. Any list left unset stays null rather than empty.
/// </summary>
public class MyData : AchievementData
{
    public string UserCode;
    public List<JsonCharacter> CharacterData;
    public List<JsonDailyMissionInfo> DailyMissionData;
    public List<JsonAchievementInfo> AchievementData;
    public JsonRandomBoxInfo RandomBoxInfo;
    public List<JsonWeeklyQuest> WeeklyQuest;
    public List<JsonEventQuest> EventQuest;
    public List<JsonNestQuest> NestQuest;
    public List<JsonEventBuff> EventBuff;
    public List<JsonDarkLairOpen.JsonDarkLairQuest> DarkLairQuest;
    public JsonDarkLairOpen.JsonDarkLairTicket DarkLairTicket;
    public JsonNestTicket NestTicket;
    public JsonPackageReward PackageReward;
    public string TutorialSteps;
    public string DarkLairState;		// 다크레어 잠금여부 상태
    public JsonAchievementinventory Achievement;
    public JsonBuyinventory Buyinventory;
    public List<JsonEventData> EventData;
    public List<JsonRequestJobData> ReceivedJobData;			//	받은 일거리 목록
    public List<JsonCountdownAttendanceData> CountdownAttendance;	// 카운트다운 출석 보상
    public string AttendanceType;	// the attendance reward set (DailyRewardTable RewardSet)
    public int AttendanceCount;		// its days stamped, today's included
    public bool NewAttendance;		// this load stamped today's attendance
	public int EquipmentLockRank;
}

/// <summary>
/// Carries every MyData field plus RewardData, so code that accepts MyData also accepts this type.
/// </summary>
public class QuestResult : MyData
{
    public List<JsonRewardItem> RewardData;
}

/// <summary>
/// The nested equipment and avatar lists hold typed keys, so each entry can be tested with IsValid;
/// an entry holding "0" or null fails that test. GUID left unset is a null-backed key.
/// </summary>
public class JsonCharacter
{
    public CharacterKeyType GUID;
    public string CharacterName;
    public int Class;
    public int Level;
    public int EXP;
    public int SkillPoint;
    public int PromotionLevel;
    public List<List<EquipmentKeyType>> EquipItemData;
    public int EquipmentSetIndex;	// 착용하고 있는 장비 세트 인덱스
    public List<List<AvatarKeyType>> AvatarData;
    public List<List<int>> AvatarShowFlags;	// 0 = 감추기, 1 = 보여주기
    public int AvatarSetIndex;	// 착용하고 있는 아바타 세트 인덱스
    public List<List<int>> EquipShowFlags;
    public List<BaseSkillData> BaseSkillData;
    public List<PassiveSkillData> PassiveSkillData;
    public string EyeColor;
    public string HairColor1;
    public string HairColor2;
    public string HairColor3;
    public float HairShininess;
    public float HairIntensity;
    public string FaceType;
    public string HairType;
    public string EyesForm;
    public string Makeup;
    public int PartyPos;
    public List<int> OpenCustomizeIDs;
}

public class JsonBuyCustomize
{
    public CharacterKeyType GUID;
    public int Gold;
    public int Free_cash;
    public int Cash;
    public List<int> OpenCustomizeIDs;
}

/// <summary>
/// Pairs a typed item key with a numeric item ID and count; the key and the ID are separate values.
/// </summary>
public class JsonItem
{
    public ItemKeyType GUID;
    public int ItemID;
    public int ItemCount;
}

public class JsonRewardItem
{
    public int ItemID;
    public int ItemCount;
}

/// <summary>
/// Adds no fields, but it is a separate type so that JsonQuestRevival.ItemData is typed apart from
/// plain items.
/// </summary>
public class JsonRevivedItem : JsonItem
{
}

public class JsonRewardEquipment
{
    public int EquipmentID;
    public int Level;
    public int Rarity;
    public int Grade;
}

public class JsonZoneReward
{
    public int SpawnID;
    public bool IsTreasureBox;
    public string MonsterID;
    public string MonsterGrade;
    public JsonQuestRewardData RewardData;
}

public class JsonLevelUP
{
    public List<EquipData> EquipmentData;
    public int Gold;
    public int SuccessType;
}

public class JsonRarityUP 
{
    public List<EquipData> EquipmentData;
    public List<ItemData> UpdateItemList;
    public int Gold;
    public int Protect;
}

public class JsonGradeUP
{
    public List<EquipData> EquipmentData;
    public List<ItemData> UpdateItemList;
    public int Gold;
}

public class JsonTierUP
{
    public List<EquipData> EquipmentData;
    public int Gold;
}

public class JsonEquipPromotionUP
{
    public List<EquipData> EquipmentData;
    public List<ItemData> UpdateItemList;
    public int Gold;
}

public class JsonEquipItem
{
    public int EquipmentID;
    public int SlotIndex;
    public int ItemID;
    public int ItemCount;
}

/// <summary>
/// Each key field left unset is a null-backed key that fails IsValid, so this is the way to tell
/// whether, for example, PreEquipItemID or UnequipCharacterGUID was filled.
/// </summary>
public class JsonEquipSet
{
    public CharacterKeyType GUID;
    public EquipmentKeyType EquipItemID;
    public EquipmentKeyType PreEquipItemID;
    public int EquipmentSetIndex;
    public List<List<EquipmentKeyType>> EquipItemData;
    public CharacterKeyType UnequipCharacterGUID;
    public List<List<EquipmentKeyType>> UnequipEquipmentSet;
}

public class JsonSelectEquipSet
{
    public int CurrentIndex;
    public List<List<EquipmentKeyType>> EquipItemData;
}

public class JsonSelectSetIndex
{
    public int EquipmentSetIndex;
    public int AvatarSetIndex;
}

public class JsonEquipShowFlagChanged
{
    public CharacterKeyType GUID;
    public int EquipSetIndex;
    public List<List<EquipmentKeyType>> EquipItemData;
    public List<List<int>> ShowFlags;
}

/// <summary>
/// Follows the same layout as JsonEquipSet, using avatar keys plus ShowFlags lists.
/// </summary>
public class JsonAvatarSet
{
    public CharacterKeyType GUID;
    public int AvatarSetIndex;
    public List<List<AvatarKeyType>> AvatarData;
    public List<List<int>> ShowFlags;
    public AvatarKeyType AvatarID;
    public AvatarKeyType PreAvatarID;
    public CharacterKeyType UnavatarCharacterGUID;
    public List<List<AvatarKeyType>> UnavatarAvatarSet;
}

public class JsonSelectAvatarSet
{
    public int CurrentIndex;
    public List<List<AvatarKeyType>> AvatarData;
    public List<List<int>> ShowFlags;
}

public class JsonEquipMake
{
    public List<EquipData> EquipmentData;
    public List<AvatarData> AvatarData;
    public List<ItemData> UpdateItemList;
    public int Gold;
}

/// <summary>
/// GUID is a long here rather than an ItemKeyType, so it cannot be compared with item keys without
/// a conversion.
/// </summary>
public class JsonMakeStorageItem
{
    public long GUID;
    public int MakeItemID;
    public int MakeItemCount;
    public List<JsonItem> UpdateItemList;
    public int Gold;
}

public class JsonMultiEquipItem
{
    public List<EquipData> EquipmentData;
    public int Gold;
    public int Crystal;
}

public class JsonMultiAvatarItem
{
    public List<AvatarData> AvatarData;
    public int Gold;
    public int Crystal;
}


public class JsonMultiStorageItem
{
    public List<JsonItem> UpdateItemList;
    public int Gold;
}

public class QuestClearData
{
    public int ChapterID;
    public long QuestID;
    public List<int> QuestScore;
}

public class StarRewardData
{
    public int StarRewardID;
    public string Category;
    public int ChapterID;
    public Boolean Complated;
    public Boolean Rewarded;
}

public class JsonQuestClearData
{
    public List<QuestClearData> QuestClearData;
    public List<StarRewardData> StarRewardData;
}

/// <summary>
/// Has the same layout as JsonQuestBoostRewardData and JsonQuestRewardData, but each nests its own
/// player class, so values of one cannot be assigned to another.
/// </summary>
public class JsonQuestFirstClearRewardData
{
	public class JsonQuestFirstClearRewardDataPlayer
	{
		public JsonQuestFirstClearRewardDataPlayer() { }

		public int Gold;
		public int Cash;
		public int AccountExp;
		public int CharacterExp;
		public int CharacterSP;
	}

	public JsonQuestFirstClearRewardData() { }
	
	public JsonQuestFirstClearRewardDataPlayer Player;
	public List<JsonRewardItem> ItemData;
	public List<JsonRewardEquipment> EquipmentData;
}

public class JsonQuestBoostRewardData
{
	public class JsonQuestBoostRewardDataPlayer
	{
		public JsonQuestBoostRewardDataPlayer() { }

		public int Gold;
		public int Cash;
		public int AccountExp;
		public int CharacterExp;
		public int CharacterSP;
	}

	public JsonQuestBoostRewardData() { }
	
	public JsonQuestBoostRewardDataPlayer Player;
	public List<JsonRewardItem> ItemData;
	public List<JsonRewardEquipment> EquipmentData;
}

/// <summary>
/// Also used as JsonZoneReward.RewardData, so a change here affects both per-zone rewards and
/// quest-start rewards.
/// </summary>
public class JsonQuestRewardData
{
    public class JsonQuestRewardDataPlayer
    {
		public JsonQuestRewardDataPlayer() { }

        public int Gold;
        public int Cash;
        public int AccountExp;
        public int CharacterExp;
        public int CharacterSP;
    }

	public JsonQuestRewardData() { }

    public JsonQuestRewardDataPlayer Player;
    public List<JsonRewardItem> ItemData;
    public List<JsonRewardEquipment> EquipmentData;
}

public class JsonQuestTreasureData
{
	public JsonQuestTreasureData() { }

	public string ZoneID;
	public List<JsonZoneReward> ZoneReward;
}

public class JsonBossPartsRewardData
{
	public JsonBossPartsRewardData() { }
	
	public string ZoneID;
	public List<JsonZoneReward> ZoneBossReward;
}

public class JsonEventMonsterData
{
	public JsonEventMonsterData() { }
	
	public string ZoneID;
	public List<JsonZoneReward> ZoneReward;
}

/// <summary>
/// Gathers the base, boost and first-clear rewards alongside per-zone treasure, boss-part and
/// event-monster lists; each list holds one entry per zone ID.
/// </summary>
public class JsonQuestStart
{
    public string QuestKey;
    public List<JsonItem> ItemData;
    public JsonQuestRewardData RewardData;
	public JsonQuestBoostRewardData BoostRewardData;
	public JsonQuestFirstClearRewardData FirstClearRewardData;
	// Zone treasureBox Reward
	public List<JsonQuestTreasureData> TreasureData;
	// BossParts Reward
	public List<JsonBossPartsRewardData> BossPartsData;
	// EventMonster
	public List<JsonEventMonsterData> EventMonsterData;
}

public class JsonQuestRevival
{						// 부활보상 캐쉬로 결재가 아닌 일반 결재 되는 문제로 추가
    public int Cash;		// 기존 캐쉬 정보
    public int Free_cash;	// 무료캐쉬 정보
    public int ReviveCount;	// 부활보상 회수
    public List<JsonRevivedItem> ItemData;
}

/// <summary>
/// Its nested quest and ticket types are reused by MyData, JsonDarkLairReset and
/// JsonDarkLairSaveFloor, so changing them changes all four shapes.
/// </summary>
public class JsonDarkLairOpen
{
    public List<JsonDarkLairQuest> DarkLairQuest;
    public JsonDarkLairTicket DarkLairTicket;

    public class JsonDarkLairQuest
    {
        public int DarkLairID;
        public int GroupID;
        public Boolean Cleared;
        public JsonDarkLairOpened Opened;
    }
    public class JsonDarkLairOpened
    {
        public int Floor;
        public Boolean Received;
    }
    public class JsonDarkLairTicket
    {
        public int Count;
        public string RegenTime;
    }
}

public class JsonDarkLairReset
{
    public List<JsonDarkLairOpen.JsonDarkLairQuest> DarkLairQuest;
}

public class JsonDarkLairSaveFloor
{
    public List<JsonDarkLairOpen.JsonDarkLairQuest> DarkLairQuest;
}

public class JsonDarkLairState
{
    public string DarkLairState;
}


public class JsonNestTicket
{
    public int Count;
    public string RegenTime;
    public int Charge;
}


public class JsonPackageReward
{
    public JsonLoginReward LoginReward;
    public JsonLevelUpReward LevelReward;
}

public class JsonLoginReward
{
    public string ID;
    public string GUID;
    public string StartDate;
    public string EndDate;
    public int NowDay;
    public int RewardView;
    public List<LoginRewardItem> Reward;
}

public class LoginRewardItem
{
    public int Day;
    public string ItemType;
    public int ItemId;
    public int RewardCount;
    public int Receipt;
}

public class JsonLevelUpReward
{
    public string ID;
    public string GUID;
    public List<LevelUpRewardItem> Reward;
	public int _cash;
	public int _free_cash;
}

public class LevelUpRewardItem
{
    public int SequenceID;
    public string LevelPackageNameID;
    public string TermsType;
    public int TermsValue;
    public string ItemType;
    public int ItemId;
    public int RewardAmount;
    public int Receipt;
    public int RewardOn;
}

public class JsonDailyMissionInfo
{
    public string DailyMissionID;
    public int CurrentValue;
    public Boolean Complated;
    public Boolean Rewarded;
}

public class JsonAchievementInfo
{
    public string AchievementID;
    public int CurrentValue;
    public Boolean Complated;
    public Boolean Rewarded;
}

public class JsonBuySkill
{
    public CharacterKeyType GUID;
    public int SkillID;
    public int Gold;
    public int SP;
}

public class JsonAttributeSkillData
{
    public int AttributeSkillID;
    public int AttributeSkillLevel;
}

public class JsonSkillData
{
    public int BaseSkillID;
    public List<JsonAttributeSkillData> AttributeSkillData;
}

public class JsonSkillReset
{
    public CharacterKeyType GUID;
    public int NewSkillPoint;
    public JsonItem UpdatedItem;
    public List<JsonSkillData> SkillData;
}

public class JsonRandomBoxInfo
{
    public int FreeNormal;
    public int CooltimeNormal;
    public int FreePremium;
    public int CooltimePremium;
}

/// <summary>
/// RewardType is typed as the enum here, whereas PandoraBoxData keeps it as a string and parses it
/// on demand.
/// </summary>
public class RandomBoxItemData
{
    public PandoraChestRewardType RewardType;
    public int RewardID;
    public int Count;
    public int Ratio;
    public Boolean IsPreview;
    public PickUpType pickUpType;
    public float Rate;
}

// 가챠별 하루 사용 횟수
public class GachaCount
{
    public int GachaID;
    public int Gacha1EA; 
    public int Gacha10EA;
}

public class GachaBoxInfo
{
    public int GachaID;
    public string GachaType;
    public string GachaTable;
    public string IllustName;
    public int UseTicketID;
    public int DiaPrice1EA;
    public int DiaPrice10EA;
    public string StartDate;
    public string EndDate;
    public List<RandomBoxItemData> PreviewItemData;
}

/// <summary>
/// Extends PacketBase and adds the list of gacha boxes.
/// </summary>
public class JsonGachaInfo : PacketBase
{
    public List<GachaBoxInfo> GachaData;
}

public class JsonRandomBoxData : AchievementData
{
    public List<JsonItem> RandomBoxData;
    public JsonRandomBoxInfo RandomBoxInfo;
}

public class PandoraBoxData
{
    public string RewardType;
    public int RewardID;
    public int RewardCount;

    /// <summary>
    /// Parses the string on every call, ignoring letter case. An unknown name throws
    /// ArgumentException and a null string throws ArgumentNullException. A numeric string is
    /// accepted as a value even if the enum does not define it.
    /// </summary>
    public PandoraChestRewardType rewardType()
    {
        return (PandoraChestRewardType)Enum.Parse(typeof(PandoraChestRewardType), RewardType, true);
    }
}

public class JsonPandoraBoxData : AchievementData
{
    public List<PandoraBoxData> RandomBoxData;
    public JsonRandomBoxInfo RandomBoxInfo;
}

public class JsonExchangeTicketGacha : PacketBase
{
    public List<JsonItem> ItemData;
}

public class JsonSetStone
{
    public List<EquipData> EquipmentData;
    public List<ItemData> UpdateItemList;
    public int Gold;
}

public class JsonRemoveStone
{
    public List<EquipData> EquipmentData;
    public List<ItemData> UpdateItemList;
    public int Index;
}

public class JsonJewelComposite
{
    public List<ItemData> UpdateItemList;
    public int Gold;
}

public class JsonMailItem
{
    public int ItemID;
    public int ItemCount;
}

public class JsonMailEquipment
{
    public int EquipmentID;
    public int Level;
    public int Grade;
    public int Rarity;
}

public class JsonMailAvatar
{
    public int base_type;
}

public class JsonMailList
{
    public int MailTotalCount;
    public List<MailData> MailData;
}

/// <summary>
/// Carries currency totals plus item, equipment and avatar lists, on top of PacketBase.
/// </summary>
public class JsonMailReceive : PacketBase
{
    public int Gold;
    public int Cash;
    public int Free_cash;
    public int AdventurePoint;
    public int Crystal;
    public int HonorMedal;
    public List<JsonItem> ItemData;
    public List<EquipData> EquipmentData;
    public List<AvatarData> AvatarData;
}

public class JsonMailIDList
{
    public List<long> MailList;
}

/// <summary>
/// Holds the same totals as JsonMailReceive plus MailID, but it does not derive from it, so neither
/// type can stand in for the other.
/// </summary>
public class JsonMailAllReceive : PacketBase
{
    public JsonMailIDList MailID;

    public int Gold;
    public int Cash;
    public int Free_cash;
    public int AdventurePoint;
    public int Crystal;
    public int HonorMedal;
    public List<JsonItem> ItemData;
    public List<EquipData> EquipmentData;
    public List<AvatarData> AvatarData;
}

/// <summary>
/// Adds nothing to JsonMailReceive; it is a separate type for the same fields.
/// </summary>
public class JsonDarkLairReceiveClearReward : JsonMailReceive
{
}

/// <summary>
/// One character of another player, with that player's equipment and avatar lists for the lookups
/// below.
/// </summary>
public class JsonNeighbor
{
    public PlayerData PlayerData;
    public JsonCharacter CharacterData;
    public List<EquipData> EquipmentData;
    public List<AvatarData> AvatarData;

    /// <summary>
    /// Scans the list in order and returns the first entry whose equipmentId equals itemId, or null
    /// if none matches. If two entries share an ID, the later one is never returned. EquipmentData
    /// must be non-null, or reading Count throws.
    /// </summary>
    public EquipData GetEquipData(int itemId)
    {
        for (int i = 0; i < EquipmentData.Count; i++)
        {
            if (EquipmentData[i].equipmentId == itemId)
            {
                return EquipmentData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Scans the list in order and returns the first entry whose guid equals the given key, or null
    /// if none matches. AvatarData must be non-null.
    /// </summary>
    public AvatarData GetAvatarData(AvatarKeyType guid)
    {
        for (int i = 0; i < AvatarData.Count; i++)
        {
            if (AvatarData[i].guid == guid)
            {
                return AvatarData[i];
            }
        }
        return null;
    }
}

/// <summary>
/// Same lookups as JsonNeighbor, but CharacterData is a list, so one equipment and avatar list is
/// shared by the whole roster.
/// </summary>
public class JsonPVPPlayer
{
    public PlayerData PlayerData;
    public List<JsonCharacter> CharacterData;
    public List<EquipData> EquipmentData;
    public List<AvatarData> AvatarData;

    /// <summary>
    /// Searches in order, returning the first match on equipmentId or null; EquipmentData must be
    /// non-null.
    /// </summary>
    public EquipData GetEquipData(int itemId)
    {
        for (int i = 0; i < EquipmentData.Count; i++)
        {
            if (EquipmentData[i].equipmentId == itemId)
            {
                return EquipmentData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches in order, returning the first match on guid or null; AvatarData must be non-null.
    /// </summary>
    public AvatarData GetAvatarData(AvatarKeyType guid)
    {
        for (int i = 0; i < AvatarData.Count; i++)
        {
            if (AvatarData[i].guid == guid)
            {
                return AvatarData[i];
            }
        }
        return null;
    }
}

public class JsonMainCharacter
{
    public long GUID;
    public string MainCharacterType;
}

/// <summary>
/// Schedule fields plus PlayCount and PlayMax; JsonNestQuest shares the schedule fields without the
/// play counts.
/// </summary>
public class JsonEventQuest
{
    public int ChapterID;
    public string Start;
    public string End;
    public List<int> WeekDays;
    public List<JsonOpened> OpenCondition;
    public int PlayCount;
    public int PlayMax;
}

public class JsonEventQuestData : PacketBase
{
    public List<JsonEventQuest> EventQuest;
}

public class JsonNestQuest
{
    public int NestID;
    public string Start;
    public string End;
    public List<int> WeekDays;
    public List<JsonOpened> OpenCondition;
}
