// Stand-in for the game's server: one player's account kept in memory (characters, equipment,
// items, currencies, cleared quests, mail), written out in the JSON shapes the game's reply
// classes read (MyData, JsonCharacter, EquipData, ItemData, ...).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed class PlayerState
{
    public const int SlotCount = 7;
    public const int EquipSetCount = 3;
    public const int AvatarSetCount = 3;

    public sealed class Character
    {
        public string Guid;
        public string Name = string.Empty;
        public int Class;
        public int Level = 1;
        public int Exp;
        public int SkillPoint;
        public int PromotionLevel = 1;
        public int PartyPos = -1;
        public int EquipSetIndex = 0;
        public string[][] EquipSets;
        public int AvatarSetIndex = 0;
        public string EyeColor = "#FFFFFFFF";
        public string HairColor1 = "#FFFFFFFF";
        public string HairColor2 = "#FFFFFFFF";
        public string HairColor3 = "#FFFFFFFF";
        public float HairShininess;
        public float HairIntensity;
        public string FaceType = string.Empty;
        public string HairType = string.Empty;
        // ---- skills ----
        /// <summary>The base skills known (BaseSkill Skill_ID), each with its two attribute slots: the attribute
        /// skill level's id learned in the slot, 0 for none.</summary>
        public readonly SortedDictionary<int, int[]> Skills = new SortedDictionary<int, int[]>();
        // ---- costumes: the avatar sets (avatar GUIDs by slot), each set's show flags, the open customise choices ----
        public string[][] AvatarSets;
        public int[][] AvatarShowFlags;
        public int[][] EquipShowFlags;
        public readonly List<int> OpenCustomizeIds = new List<int>();
        // ---- end costumes ----

        public Character()
        {
            EquipSets = new string[EquipSetCount][];
            for (int i = 0; i < EquipSetCount; ++i)
            {
                EquipSets[i] = new string[SlotCount];
                for (int s = 0; s < SlotCount; ++s)
                {
                    EquipSets[i][s] = "0";
                }
            }
            // costumes
            AvatarSets = new string[AvatarSetCount][];
            AvatarShowFlags = new int[AvatarSetCount][];
            EquipShowFlags = new int[EquipSetCount][];
            for (int i = 0; i < AvatarSetCount; ++i)
            {
                AvatarSets[i] = new string[SlotCount];
                AvatarShowFlags[i] = new int[SlotCount];
                for (int s = 0; s < SlotCount; ++s)
                {
                    AvatarSets[i][s] = "0";
                    AvatarShowFlags[i][s] = 1;
                }
            }
            for (int i = 0; i < EquipSetCount; ++i)
            {
                EquipShowFlags[i] = new int[SlotCount];
                for (int s = 0; s < SlotCount; ++s)
                {
                    EquipShowFlags[i][s] = 1;
                }
            }
        }
    }

    public sealed class Equipment
    {
        public string Guid;
        public int EquipmentId;
        public int Level = 1;
        public int Exp = 0;
        public int Grade = 1;
        public int Rarity = 0;
        public int Tier = 1;
        public string CharacterGuid = "0";
        public bool Lock;
        // ---- items (jewels): each socket's jewel item id, 0 empty; as many as the piece's rank gives ----
        public int[] Gems = new int[0];
    }

    // ---- items (jewels): a new piece's socket count (set by the server from EquipRankInfo) ----
    public static Func<int, int> SocketsOf = id => 0;

    // costumes: one owned avatar item (AvatarData)
    public sealed class Avatar
    {
        public string Guid;
        public int AvatarId;
        public string CharacterGuid = "0";
        public bool Lock;
    }

    public sealed class Item
    {
        public string Guid;
        public int ItemId;
        public int Count;
    }

    public sealed class Mail
    {
        public long MailId;
        public string RewardType = "Gold";   // Gold, Cash, AdventurePoint or Item
        public int RewardId;
        public int RewardCount;
        public DateTime Sent = DateTime.UtcNow;
    }

    public sealed class ClearedQuest
    {
        public int ChapterId;
        public long QuestId;
        public List<int> Score = new List<int>();
    }

    public string UserId;
    public string Guid;
    public string AccountName = string.Empty;
    public string UserCode;
    public bool Created;
    public int AccountLevel = 1;
    public int AccountExp;
    public int Gold;
    public int Cash = 0;
    public int FreeCash;
    public int Crystal;
    public int HonorMedal = 0;
    public int AdventurePoint;
    public int AdventurePointMax = 50;
    public string TutorialSteps = string.Empty;
    public bool MiniGameComplete;
    public bool MiniGameRewarded = false;
    public int MiniGameStep; // the waves killed in the prologue mini-game (/player/completeminigame)
    public DateTime LastNicknameChange = DateTime.MinValue;
    public string ActiveQuestKey;
    public long ActiveQuestId;
    public int ActiveChapterId;


    public readonly List<Character> Characters = new List<Character>();
    public readonly List<Equipment> Equipments = new List<Equipment>();
    public readonly List<Item> Items = new List<Item>();
    public readonly List<Avatar> Avatars = new List<Avatar>(); // costumes
    public readonly List<Mail> Mails = new List<Mail>();
    public readonly Dictionary<long, ClearedQuest> ClearedQuests = new Dictionary<long, ClearedQuest>();
    // Items: inventory expansions bought per bag (equipment, avatar, item, friend: INVENTORY_TYPE order) and the slots
    // they added.
    public readonly int[] BoughtSteps = new int[4];
    public readonly int[] BoughtSlots = new int[4];

    // quests: the chapter star rewards received (StarRewardTable UniqueID)
    public readonly List<int> StarRewardsReceived = new List<int>();
    // story stage extras: since when the energy below its maximum refills (one point each cool time)
    public DateTime AdventurePointRegenFrom = DateTime.UtcNow;
    // ---- realtime: rankings and PVP ----
    /// <summary>Attack and defence points per character GUID, as the village reports them (/ranking/update/classes).</summary>
    public readonly Dictionary<string, long[]> ClassPoints = new Dictionary<string, long[]>();
    /// <summary>PVP record: battle point (-1 until the first PVP call gives the starting point), battles, wins.</summary>
    public int PvpBattlePoint = -1;
    public int PvpBattleCount;
    public int PvpWinCount;
    /// <summary>The tier test's results so far (true: won), the last battles, the offered opponents (user ids).</summary>
    public readonly List<bool> TierTestResults = new List<bool>();
    public readonly List<JObject> PvpHistory = new List<JObject>();
    public readonly List<string> PvpTargets = new List<string>();
    public DateTime PvpLastRenew = DateTime.MinValue;
    public string PvpTarget;
    public string PvpKey;
    // ---- realtime: nest raids ----
    /// <summary>Nest plays left (a new account has GeneralSetting nest_ticket_max), charges bought.</summary>
    public static int NestTicketMax;
    public int NestTicketCount = NestTicketMax;
    public int NestCharge;
    /// <summary>The nests open to everyone (set by the server from NestInfoTable).</summary>
    public static JArray NestQuestJson = new JArray();

    /// <summary>JsonNestTicket: plays left, no regeneration pending (the plays come back by charging), charges bought.</summary>
    public JObject NestTicketJson()
    {
        JObject t = new JObject();
        t["Count"] = NestTicketCount;
        t["RegenTime"] = string.Empty;
        t["Charge"] = NestCharge;
        return t;
    }
    // ---- rewards: the records that the daily missions, achievements, attendance and login bonus read ----
    /// <summary>Each call the server answered with success for this player: its path and when (UTC).</summary>
    public readonly List<KeyValuePair<string, DateTime>> Served = new List<KeyValuePair<string, DateTime>>();
    /// <summary>Daily mission ids ("1", "final_1") whose reward was taken, with the day it was taken.</summary>
    public readonly Dictionary<string, DateTime> MissionsRewarded = new Dictionary<string, DateTime>();
    public readonly HashSet<int> AchievementsRewarded = new HashSet<int>();
    /// <summary>Attendance: days stamped so far and the last day stamped; the same for each login bonus event.</summary>
    public int AttendanceCount;
    public DateTime AttendanceDay = DateTime.MinValue;
    public readonly Dictionary<int, int> LoginBonusCounts = new Dictionary<int, int>();
    /// <summary>The event tasks (JsonEventClearData UniqueID) whose reward was taken.</summary>
    public readonly HashSet<int> EventTasksRewarded = new HashSet<int>();
    /// <summary>Request jobs: the offered job ids, the accepted ones (id, when, progress reported), the renewals.</summary>
    public readonly List<int> JobsOffered = new List<int>();
    public readonly List<AcceptedJob> JobsAccepted = new List<AcceptedJob>();
    public DateTime JobsRenewed = DateTime.MinValue;
    public int JobsRenewCount;
    // ---- event quests: weekly chapters opened for a price, the event chapters' clears, the Dark Lair ----
    /// <summary>Weekly chapter id -> when the paid opening ends (UTC).</summary>
    public readonly Dictionary<int, DateTime> WeeklyOpened = new Dictionary<int, DateTime>();
    /// <summary>Each clear of an event chapter's quest: the chapter and when (UTC).</summary>
    public readonly List<KeyValuePair<int, DateTime>> EventClears = new List<KeyValuePair<int, DateTime>>();
    /// <summary>Dark Lair: when the day's ticket was used, the open lair (0: none), its last saved floor (-1: none), reward taken, the game's saved state.</summary>
    public DateTime DarkLairTicketUsed = DateTime.MinValue;
    public int DarkLairOpenId;
    public int DarkLairFloor = -1;
    public bool DarkLairReceived;
    public string DarkLairState = string.Empty;
    /// <summary>Set by the Api: adds the weekly, event and Dark Lair entries to a MyData reply.</summary>
    public static Action<PlayerState, JObject> AddEventQuestsJson;

    public sealed class AcceptedJob
    {
        public int JobId;
        public DateTime Started;
        public int Reported;
    }

    // ---- skills ----
    /// <summary>Skill training state per SkillTrainingTable UniqueID: { completed, rewarded }.</summary>
    public readonly Dictionary<int, bool[]> Trainings = new Dictionary<int, bool[]>();

    /// <summary>The character's skills as BaseSkillData (the JsonCharacter BaseSkillData list).</summary>
    public static JArray SkillDataJson(Character c)
    {
        JArray a = new JArray();
        foreach (KeyValuePair<int, int[]> skill in c.Skills)
        {
            JObject o = new JObject();
            o["baseSkillId"] = skill.Key;
            o["promotionQuestID"] = 0;
            o["isPromotionQuestClear"] = true;
            JArray slots = new JArray();
            foreach (int id in skill.Value)
            {
                JObject slot = new JObject();
                slot["baseSkillId"] = skill.Key;
                slot["attributeSkillId"] = id;
                slots.Add(slot);
            }
            o["attributeSkillData"] = slots;
            a.Add(o);
        }
        return a;
    }

    private long _nextKey = 1;

    public PlayerState(string userId, long number)
    {
        UserId = userId;
        Guid = (1000000 + number).ToString();
        UserCode = "U" + (100000 + number).ToString();
        _nextKey = number * 10000000;
    }

    public string NewKey()
    {
        return (++_nextKey).ToString();
    }

    public Character FindCharacter(string guid)
    {
        return Characters.Find(c => c.Guid == guid);
    }

    public Equipment FindEquipment(string guid)
    {
        return Equipments.Find(e => e.Guid == guid);
    }

    public Item FindItem(string guid)
    {
        return Items.Find(i => i.Guid == guid);
    }

    public Equipment AddEquipment(int equipmentId)
    {
        Equipment e = new Equipment();
        e.Guid = NewKey();
        e.EquipmentId = equipmentId;
        e.Gems = new int[SocketsOf(equipmentId)]; // items (jewels)
        Equipments.Add(e);
        return e;
    }

    /// <summary>Adds to the stack of that item (a new stack if none), returns the stack.</summary>
    public Item AddItem(int itemId, int count)
    {
        Item it = Items.Find(i => i.ItemId == itemId);
        if (it == null)
        {
            it = new Item();
            it.Guid = NewKey();
            it.ItemId = itemId;
            Items.Add(it);
        }
        it.Count += count;
        return it;
    }

    // ---- JSON shapes -----------------------------------------------------------------------

    public static JObject EquipmentJson(Equipment e)
    {
        // EquipData's serialized fields.
        JObject o = new JObject();
        o["_equipmentId"] = e.EquipmentId;
        o["_guid"] = e.Guid;
        o["_level"] = e.Level;
        o["_exp"] = e.Exp;
        o["_grade"] = e.Grade;
        o["_rarity"] = e.Rarity;
        o["_tier"] = e.Tier;
        o["_equipOptions"] = new JArray();
        // items (jewels): one gem option per socket, its OptionId the jewel's item id (0: empty)
        JArray gems = new JArray();
        foreach (int gem in e.Gems)
        {
            JObject g = new JObject();
            g["OptionId"] = gem;
            g["OptionValue"] = 0;
            gems.Add(g);
        }
        o["_gemOptions"] = gems;
        o["_characterGUID"] = e.CharacterGuid;
        o["_count"] = 1;
        o["_lock"] = e.Lock;
        return o;
    }

    public static JObject ItemJson(Item i)
    {
        // ItemData / JsonItem: GUID, ItemID, ItemCount.
        JObject o = new JObject();
        o["GUID"] = i.Guid;
        o["ItemID"] = i.ItemId;
        o["ItemCount"] = i.Count;
        return o;
    }

    public JObject CharacterJson(Character c)
    {
        JObject o = new JObject();
        o["GUID"] = c.Guid;
        o["CharacterName"] = c.Name;
        o["Class"] = c.Class;
        o["Level"] = c.Level;
        o["EXP"] = c.Exp;
        o["SkillPoint"] = c.SkillPoint;
        o["PromotionLevel"] = c.PromotionLevel;
        JArray sets = new JArray();
        foreach (string[] set in c.EquipSets)
        {
            sets.Add(new JArray(set));
        }
        o["EquipItemData"] = sets;
        o["EquipmentSetIndex"] = c.EquipSetIndex;
        o["AvatarData"] = ArrayOfArrays(c.AvatarSets);
        o["AvatarShowFlags"] = ArrayOfArrays(c.AvatarShowFlags);
        o["AvatarSetIndex"] = c.AvatarSetIndex;
        o["EquipShowFlags"] = ArrayOfArrays(c.EquipShowFlags);
        o["BaseSkillData"] = SkillDataJson(c);
        o["PassiveSkillData"] = new JArray();
        o["EyeColor"] = c.EyeColor;
        o["HairColor1"] = c.HairColor1;
        o["HairColor2"] = c.HairColor2;
        o["HairColor3"] = c.HairColor3;
        o["HairShininess"] = c.HairShininess;
        o["HairIntensity"] = c.HairIntensity;
        o["FaceType"] = c.FaceType;
        o["HairType"] = c.HairType;
        o["EyesForm"] = string.Empty;
        o["Makeup"] = string.Empty;
        o["PartyPos"] = c.PartyPos;
        o["OpenCustomizeIDs"] = new JArray(c.OpenCustomizeIds);
        return o;
    }

    // ---- costumes ----
    public static JArray ArrayOfArrays<T>(T[][] sets)
    {
        JArray a = new JArray();
        foreach (T[] set in sets)
        {
            a.Add(new JArray(set));
        }
        return a;
    }

    public static JObject AvatarJson(Avatar a)
    {
        // AvatarData's serialized fields.
        JObject o = new JObject();
        o["_avatarID"] = a.AvatarId;
        o["_guid"] = a.Guid;
        o["_rank"] = 1;
        o["_equipOptions"] = new JArray();
        o["_count"] = 1;
        o["_characterGUID"] = a.CharacterGuid;
        o["_isNewItem"] = false;
        o["_lock"] = a.Lock;
        return o;
    }

    public JArray AvatarListJson()
    {
        JArray list = new JArray();
        foreach (Avatar a in Avatars)
        {
            list.Add(AvatarJson(a));
        }
        return list;
    }

    public Avatar FindAvatar(string guid)
    {
        return Avatars.Find(a => a.Guid == guid);
    }
    // ---- end costumes ----

    public JArray EquipmentListJson()
    {
        JArray a = new JArray();
        foreach (Equipment e in Equipments)
        {
            a.Add(EquipmentJson(e));
        }
        return a;
    }

    public JArray ItemListJson()
    {
        JArray a = new JArray();
        foreach (Item i in Items)
        {
            if (i.Count > 0)
            {
                a.Add(ItemJson(i));
            }
        }
        return a;
    }

    /// <summary>The account totals as the AchievementData-based replies carry them.</summary>
    // Social (guild): the hero points the guild treasure box gives and the guild shop takes, and the guild shop
    // goods bought since its last renewal (GuildShopTable id -> count).
    public int HeroPoint;
    public readonly Dictionary<int, int> GuildShopBought = new Dictionary<int, int>();

    public void AddTotalsJson(JObject o)
    {
        o["AccountLevel"] = AccountLevel;
        o["AccountExp"] = AccountExp;
        o["Gold"] = Gold;
        o["Cash"] = Cash;
        o["Free_cash"] = FreeCash;
        o["Crystal"] = Crystal;
        o["HonorMedal"] = HonorMedal;
        o["HeroPoint"] = HeroPoint;
        o["AdventurePoint"] = AdventurePoint;
    }

    /// <summary>The whole account as MyData (the /player/load and /player/create reply).</summary>
    public JObject MyDataJson()
    {
        JObject o = Api.Ok();
        o["GUID"] = Guid;
        o["UserID"] = UserId;
        o["AccountName"] = AccountName;
        o["UserCode"] = UserCode;
        AddTotalsJson(o);
        o["EquipmentData"] = EquipmentListJson();
        o["AvatarData"] = AvatarListJson();
        o["ItemData"] = ItemListJson();
        JArray chars = new JArray();
        foreach (Character c in Characters)
        {
            chars.Add(CharacterJson(c));
        }
        o["CharacterData"] = chars;
        o["DailyMissionData"] = new JArray();
        o["AchievementData"] = new JArray();
        JObject box = new JObject();
        box["FreeNormal"] = 0;
        box["CooltimeNormal"] = 0;
        box["FreePremium"] = 0;
        box["CooltimePremium"] = 0;
        o["RandomBoxInfo"] = box;
        o["WeeklyQuest"] = new JArray();
        o["EventQuest"] = new JArray();
        o["NestQuest"] = NestQuestJson; // realtime: the nests open (Api.NestQuestList)
        o["EventBuff"] = new JArray();
        o["DarkLairQuest"] = new JArray();
        JObject darkLairTicket = new JObject();
        darkLairTicket["Count"] = 0;
        darkLairTicket["RegenTime"] = Api.Time(DateTime.UtcNow);
        o["DarkLairTicket"] = darkLairTicket;
        o["NestTicket"] = NestTicketJson(); // realtime: nest plays
        o["TutorialSteps"] = TutorialSteps;
        o["DarkLairState"] = string.Empty;
        JObject slots = new JObject();
        slots["equipment"] = 0;
        slots["item"] = 0;
        slots["avatar"] = 0;
        slots["friend"] = 0;
        JObject achievement = new JObject();
        achievement["addslot"] = slots;
        o["Achievement"] = achievement;
        o["EventData"] = new JArray();
        o["ReceivedJobData"] = new JArray();
        o["CountdownAttendance"] = new JArray();
        o["GachaCount"] = new JArray();
        o["EquipmentLockRank"] = 0;
        o["Buyinventory"] = BuyinventoryJson();
        if (AddEventQuestsJson != null)
        {
            AddEventQuestsJson(this, o); // event quests
        }
        return o;
    }

    /// <summary>Items: the inventory expansions bought per bag, as JsonBuyinventory reads them.</summary>
    public JObject BuyinventoryJson()
    {
        JObject bought = new JObject();
        string[] bags = { "equipment", "avatar", "item", "friend" };
        for (int i = 0; i < bags.Length; ++i)
        {
            JObject record = new JObject();
            record["addslot"] = BoughtSlots[i];
            record["buycnt"] = BoughtSteps[i];
            bought[bags[i]] = record;
        }
        return bought;
    }
}
