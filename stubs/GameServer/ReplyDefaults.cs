// Stand-in for the game's server: the API paths of the game's request classes (each uri and the
// Json* class its Parse deserializes) with an empty but well-formed reply: success, no error, and
// every list field present and empty so the game's loops run. Only the read-only paths (lists,
// infos, searches) answer it; a path that would change the player's state and is not served by
// hand (Api*.cs) answers "not available" instead of a success that changed nothing. Cheat (/test,
// /simulate), account (/gauth), billing (/payment) and age/limit (/gacct) paths are not listed here.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal static class ReplyDefaults
{
    private static readonly Dictionary<string, string> Replies = new Dictionary<string, string>
    {
        { "/access_token", "{\"success\":true,\"err\":\"\"}" }, // JsonGAuthAccessToken
        { "/achievement/clear", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[]}" }, // JsonDailyMissionClearData
        { "/achievement/clear/mail", "{\"success\":true,\"err\":\"\",\"AchievementData\":[]}" }, // JsonTutorialRewardMail
        { "/avatar/multisell", "{\"success\":true,\"err\":\"\",\"AvatarData\":[]}" }, // JsonMultiAvatarItem
        { "/blacklist/add", "{\"success\":true,\"err\":\"\"}" }, // JsonBlackListAddedInfo
        { "/blacklist/del", "{\"success\":true,\"err\":\"\"}" }, // Response
        { "/blacklist/list", "{\"success\":true,\"err\":\"\",\"Blacklist\":[]}" }, // JsonBlackListInfoList
        { "/character/create", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[],\"AvatarData\":[],\"AvatarShowFlags\":[],\"EquipShowFlags\":[],\"BaseSkillData\":[],\"PassiveSkillData\":[],\"OpenCustomizeIDs\":[]}" }, // JsonCharacter
        { "/customer/support", "{\"success\":true,\"err\":\"\"}" }, // PacketBase
        { "/dailymission/clear", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[]}" }, // JsonDailyMissionClearData
        { "/dailymission/finalclear", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"ClearedFinalMissionIDs\":[]}" }, // JsonDailyFinalMissionClearData
        { "/equipment/equipitem", "{\"success\":true,\"err\":\"\"}" }, // JsonEquipItem
        { "/event/darklairquest/open", "{\"success\":true,\"err\":\"\",\"DarkLairQuest\":[]}" }, // JsonDarkLairOpen
        { "/event/darklairquest/receiveclearreward", "{\"success\":true,\"err\":\"\",\"ItemData\":[],\"EquipmentData\":[],\"AvatarData\":[]}" }, // JsonDarkLairReceiveClearReward
        { "/event/darklairquest/reset", "{\"success\":true,\"err\":\"\",\"DarkLairQuest\":[]}" }, // JsonDarkLairReset
        { "/event/darklairquest/savefloor", "{\"success\":true,\"err\":\"\",\"DarkLairQuest\":[]}" }, // JsonDarkLairSaveFloor
        { "/event/eventinfo/clear", "{\"success\":true,\"err\":\"\",\"ItemData\":[],\"EquipmentData\":[],\"AvatarData\":[],\"EventData\":[]}" }, // JsonEventReceiveClearReward
        { "/event/eventquest/list", "{\"success\":true,\"err\":\"\",\"EventQuest\":[]}" }, // JsonEventQuestData
        { "/event/nestquest/charge", "{\"success\":true,\"err\":\"\"}" }, // Response
        { "/event/nestquest/list", "{\"success\":true,\"err\":\"\",\"NestQuest\":[]}" }, // JsonNestQuestData
        { "/event/nestquest/play", "{\"success\":true,\"err\":\"\"}" }, // Response
        { "/event/weeklyquest/open", "{\"success\":true,\"err\":\"\",\"WeeklyQuest\":[]}" }, // PktOpenWeeklyQuest.Response
        { "/friend/fellowrecord", "{\"success\":true,\"err\":\"\",\"FellowRecord\":[]}" }, // JsonFellowRecord
        { "/friend/fellowupdate", "{\"success\":true,\"err\":\"\",\"FellowRecord\":[]}" }, // JsonFellowRecord
        { "/friend/list", "{\"success\":true,\"err\":\"\",\"FriendList\":[]}" }, // JsonFriendList
        { "/friend/one", "{\"success\":true,\"err\":\"\",\"FriendList\":[]}" }, // JsonFriendList
        { "/friend/recommendlist", "{\"success\":true,\"err\":\"\",\"RecommendList\":[]}" }, // JsonRecommandFriendList
        { "/friend/request/cancelfriend", "{\"success\":true,\"err\":\"\"}" }, // JsonFriendCancel
        { "/friend/request/joinfriend", "{\"success\":true,\"err\":\"\"}" }, // JsonFriendRequest
        { "/friend/request/joinfriend/confirm", "{\"success\":true,\"err\":\"\"}" }, // JsonMyFriendInfo
        { "/friend/request/joinfriend/reject", "{\"success\":true,\"err\":\"\"}" }, // JsonFriendID
        { "/friend/waitingrequest/inbound", "{\"success\":true,\"err\":\"\",\"InboundRequestList\":[]}" }, // JsonInboundFriendRequest
        { "/friend/waitingrequest/outbound", "{\"success\":true,\"err\":\"\",\"OutboundRequestList\":[]}" }, // JsonOutboundFriendRequest
        { "/gacha/cash", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"RandomBoxData\":[]}" }, // JsonPandoraBoxData
        { "/gacha/exchangeticket", "{\"success\":true,\"err\":\"\",\"ItemData\":[]}" }, // JsonExchangeTicketGacha
        { "/gacha/info", "{\"success\":true,\"err\":\"\",\"GachaData\":[]}" }, // JsonGachaInfo
        { "/gacha/ticket", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"RandomBoxData\":[]}" }, // JsonPandoraBoxData
        { "/guild/board/delete", "{\"success\":true,\"err\":\"\",\"notice\":[],\"messages\":[]}" }, // JsonGuildBoardDelete
        { "/guild/board/list", "{\"success\":true,\"err\":\"\",\"notice\":[],\"messages\":[]}" }, // JsonGuildBoardList
        { "/guild/board/notice/copy", "{\"success\":true,\"err\":\"\",\"notice\":[],\"messages\":[]}" }, // JsonGuildBoardNoticeCopy
        { "/guild/board/notice/write", "{\"success\":true,\"err\":\"\",\"notice\":[],\"messages\":[]}" }, // JsonGuildBoardNoticeWrite
        { "/guild/board/write", "{\"success\":true,\"err\":\"\",\"notice\":[],\"messages\":[]}" }, // JsonGuildBoardWrite
        { "/guild/create", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildCreate
        { "/guild/donate", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildDonate
        { "/guild/getmyguild", "{\"success\":true,\"err\":\"\"}" }, // JsonMyGuildData
        { "/guild/guildbox", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"ReceivedGuildBox\":[]}" }, // JsonGuildBox
        { "/guild/join/cancel", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildJoinRequestCancel
        { "/guild/join/request", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildJoinRequest
        { "/guild/join/requestlist", "{\"success\":true,\"err\":\"\",\"GuildData\":[]}" }, // JsonGuildJoinRequestList_Player
        { "/guild/leftguild", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildLeftGuild
        { "/guild/list", "{\"success\":true,\"err\":\"\",\"GuildData\":[]}" }, // JsonGuildList
        { "/guild/master/appointmaster", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildChangeMaster
        { "/guild/master/appointvicemaster", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildChangeViceMaster
        { "/guild/master/destroy", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildDestroy
        { "/guild/master/dismissvicemaster", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildDismissViceMaster
        { "/guild/master/join/accept", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildJoinAccept
        { "/guild/master/join/reject", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildJoinReject
        { "/guild/master/join/requestlist", "{\"success\":true,\"err\":\"\",\"RequestData\":[]}" }, // JsonGuildJoinRequestList_Master
        { "/guild/master/kickmember", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildKickMember
        { "/guild/master/update/nameandemblem", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildUpdate_Name_Emblem
        { "/guild/master/update/setting", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildUpdate_Setting
        { "/guild/member", "{\"success\":true,\"err\":\"\"}" }, // JsonGuildMember
        { "/guild/member/list", "{\"success\":true,\"err\":\"\",\"GuildMemberData\":[]}" }, // JsonGuildMemberList
        { "/guild/shop/buy", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"ShopList\":[]}" }, // JsonBuyGuildShopItem
        { "/guild/shop/list", "{\"success\":true,\"err\":\"\",\"ShopList\":[]}" }, // JsonGuildShopList
        { "/guild/shop/renew", "{\"success\":true,\"err\":\"\",\"ShopList\":[]}" }, // JsonRenewGuildShopList
        { "/item/create", "{\"success\":true,\"err\":\"\",\"UpdateItemList\":[]}" }, // JsonMakeStorageItem
        { "/item/multisell", "{\"success\":true,\"err\":\"\",\"UpdateItemList\":[]}" }, // JsonMultiStorageItem
        { "/login", "{\"success\":true,\"err\":\"\",\"TrackingQuestIDs\":[]}" }, // Response
        { "/mail/list", "{\"success\":true,\"err\":\"\",\"MailData\":[]}" }, // JsonMailList
        { "/mail/receive", "{\"success\":true,\"err\":\"\",\"ItemData\":[],\"EquipmentData\":[],\"AvatarData\":[]}" }, // JsonMailReceive
        { "/mail/receive/all", "{\"success\":true,\"err\":\"\",\"ItemData\":[],\"EquipmentData\":[],\"AvatarData\":[]}" }, // JsonMailAllReceive
        { "/meta/check", "{\"success\":true,\"err\":\"\",\"AssetVersionData\":[]}" }, // Response
        { "/nestboard/delete", "{\"success\":true,\"err\":\"\"}" }, // JsonNestBoardDelect
        { "/nestboard/list", "{\"success\":true,\"err\":\"\",\"top\":[],\"messages\":[]}" }, // JsonNestBoardList
        { "/nestboard/thumb", "{\"success\":true,\"err\":\"\"}" }, // JsonNestBoardThumb
        { "/nestboard/write", "{\"success\":true,\"err\":\"\"}" }, // JsonNestBoardWrite
        { "/new/avatar/lock", "{\"success\":true,\"err\":\"\",\"AvatarData\":[]}" }, // JsonSetAvatarLock
        { "/new/character/avatar", "{\"success\":true,\"err\":\"\",\"AvatarData\":[],\"ShowFlags\":[],\"UnavatarAvatarSet\":[]}" }, // JsonAvatarSet
        { "/new/character/avatarshowflags", "{\"success\":true,\"err\":\"\",\"AvatarData\":[],\"ShowFlags\":[],\"UnavatarAvatarSet\":[]}" }, // JsonAvatarSet
        { "/new/character/changepromotionlevel", "{\"success\":true,\"err\":\"\"}" }, // JsonChangePromotionLevel
        { "/new/character/customize/buy", "{\"success\":true,\"err\":\"\",\"OpenCustomizeIDs\":[]}" }, // JsonBuyCustomize
        { "/new/character/decorate", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[],\"AvatarData\":[],\"AvatarShowFlags\":[],\"EquipShowFlags\":[],\"BaseSkillData\":[],\"PassiveSkillData\":[],\"OpenCustomizeIDs\":[]}" }, // JsonCharacter
        { "/new/character/equip", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[],\"UnequipEquipmentSet\":[]}" }, // JsonEquipSet
        { "/new/character/equipset", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[],\"UnequipEquipmentSet\":[]}" }, // JsonEquipSet
        { "/new/character/equipshowflags", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[],\"ShowFlags\":[]}" }, // JsonEquipShowFlagChanged
        { "/new/character/search", "{\"success\":true,\"err\":\"\",\"PlayerDataList\":[]}" }, // PktSearchCharacter.Response
        { "/new/character/selectavatarset", "{\"success\":true,\"err\":\"\",\"AvatarData\":[],\"ShowFlags\":[]}" }, // JsonSelectAvatarSet
        { "/new/character/selectequipset", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[]}" }, // JsonSelectEquipSet
        { "/new/character/selectleader", "{\"success\":true,\"err\":\"\"}" }, // JsonMainCharacter
        { "/new/character/selectsetindex", "{\"success\":true,\"err\":\"\"}" }, // JsonSelectSetIndex
        { "/new/character/unavatar", "{\"success\":true,\"err\":\"\",\"AvatarData\":[],\"ShowFlags\":[],\"UnavatarAvatarSet\":[]}" }, // JsonAvatarSet
        { "/new/character/unequip", "{\"success\":true,\"err\":\"\",\"EquipItemData\":[],\"UnequipEquipmentSet\":[]}" }, // JsonEquipSet
        { "/new/equipment/break", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"UpdateItemList\":[]}" }, // JsonBreakEquipment
        { "/new/equipment/gradeup", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"UpdateItemList\":[]}" }, // JsonGradeUP
        { "/new/equipment/levelup", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[]}" }, // JsonLevelUP
        { "/new/equipment/lock", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[]}" }, // JsonSetEquipmentLock
        { "/new/equipment/make", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"UpdateItemList\":[]}" }, // JsonEquipMake
        { "/new/equipment/multisell", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[]}" }, // JsonMultiEquipItem
        { "/new/equipment/promotion", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"UpdateItemList\":[]}" }, // JsonEquipPromotionUP
        { "/new/equipment/rarityup", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"UpdateItemList\":[]}" }, // JsonRarityUP
        { "/new/equipment/stone/remove", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"UpdateItemList\":[]}" }, // JsonRemoveStone
        { "/new/equipment/stone/set", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"UpdateItemList\":[]}" }, // JsonSetStone
        { "/new/equipment/tierup", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[]}" }, // JsonTierUP
        { "/new/item/compose", "{\"success\":true,\"err\":\"\",\"UpdateItemList\":[]}" }, // JsonComposeItem
        { "/new/item/speaker", "{\"success\":true,\"err\":\"\",\"ItemData\":[]}" }, // JsonLoudSpeaker
        { "/new/item/stone/composite", "{\"success\":true,\"err\":\"\",\"UpdateItemList\":[]}" }, // JsonJewelComposite
        { "/new/item/useticket", "{\"success\":true,\"err\":\"\",\"ItemData\":[],\"DailyMissionData\":[],\"AchievementData\":[],\"EventData\":[],\"ReceivedJobData\":[]}" }, // JsonUseTicket
        { "/new/neighbor/load", "{\"success\":true,\"err\":\"\",\"NeighborDataList\":[]}" }, // PktNeighborLoad.Response
        { "/player/ap", "{\"success\":true,\"err\":\"\"}" }, // JsonPlayerAP
        { "/player/changenickname", "{\"success\":true,\"err\":\"\"}" }, // JsonChangeNickname
        { "/player/completeminigame", "{\"success\":true,\"err\":\"\"}" }, // JsonCompleteMiniGame
        { "/player/create", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"CharacterData\":[],\"DailyMissionData\":[],\"AchievementData\":[],\"WeeklyQuest\":[],\"EventQuest\":[],\"NestQuest\":[],\"EventBuff\":[],\"DarkLairQuest\":[],\"EventData\":[],\"ReceivedJobData\":[],\"CountdownAttendance\":[]}" }, // MyData
        { "/player/equipmentlock", "{\"success\":true,\"err\":\"\"}" }, // JsonSetPlayerEquipmentLock
        { "/player/getminigamestate", "{\"success\":true,\"err\":\"\"}" }, // JsonMiniGameState
        { "/player/load", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"CharacterData\":[],\"DailyMissionData\":[],\"AchievementData\":[],\"WeeklyQuest\":[],\"EventQuest\":[],\"NestQuest\":[],\"EventBuff\":[],\"DarkLairQuest\":[],\"EventData\":[],\"ReceivedJobData\":[],\"CountdownAttendance\":[]}" }, // MyData
        { "/player/savedarklairstate", "{\"success\":true,\"err\":\"\"}" }, // JsonDarkLairState
        { "/player/savetutorial", "{\"success\":true,\"err\":\"\"}" }, // JsonSaveTutorial
        { "/player/showroom", "{\"success\":true,\"err\":\"\",\"EquipmentIDList\":[],\"AvatarIDList\":[]}" }, // JsonMyShowRoomList
        { "/player/updatenickname", "{\"success\":true,\"err\":\"\",\"ItemData\":[]}" }, // JsonUpdateNickname
        { "/pvp/end", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"CharacterData\":[],\"DailyMissionData\":[],\"AchievementData\":[],\"WeeklyQuest\":[],\"EventQuest\":[],\"NestQuest\":[],\"EventBuff\":[],\"DarkLairQuest\":[],\"EventData\":[],\"ReceivedJobData\":[],\"CountdownAttendance\":[],\"RewardData\":[],\"RewardRawData\":[]}" }, // JsonPvpEnd
        { "/pvp/getmyinfo", "{\"success\":true,\"err\":\"\",\"LastHIstory\":[],\"TargetPlayerData\":[]}" }, // JsonPvpGetMyInfo
        { "/pvp/ranking/top", "{\"success\":true,\"err\":\"\",\"RankingData\":[]}" }, // JsonPvpRankingTop100
        { "/pvp/start", "{\"success\":true,\"err\":\"\"}" }, // JsonPvpStart
        { "/pvp/status", "{\"success\":true,\"err\":\"\"}" }, // JsonPvpState
        { "/pvp/target/renew", "{\"success\":true,\"err\":\"\",\"TargetPlayerData\":[]}" }, // JsonPvpTargetRenew
        { "/pvp/tiertest/clear", "{\"success\":true,\"err\":\"\"}" }, // PacketBase
        { "/pvp/tiertest/info", "{\"success\":true,\"err\":\"\",\"BattleHistory\":[]}" }, // JsonPvpTierTestInfo
        { "/pvp/tiertest/start", "{\"success\":true,\"err\":\"\"}" }, // JsonPvpTierTestStart
        { "/quest/cleardata", "{\"success\":true,\"err\":\"\",\"QuestClearData\":[],\"StarRewardData\":[]}" }, // JsonQuestClearData
        { "/quest/hardmode/effectlist", "{\"success\":true,\"err\":\"\",\"EffectList\":[]}" }, // JsonHardModeEffectList
        { "/quest/hardmode/state", "{\"success\":true,\"err\":\"\"}" }, // JsonHardModeState
        { "/quest/revivecharacter", "{\"success\":true,\"err\":\"\",\"ItemData\":[]}" }, // JsonQuestRevival
        { "/quest/start", "{\"success\":true,\"err\":\"\",\"ItemData\":[],\"TreasureData\":[],\"BossPartsData\":[],\"EventMonsterData\":[]}" }, // JsonQuestStart
        { "/quest/useitem", "{\"success\":true,\"err\":\"\",\"ItemData\":[]}" }, // JsonUseItem
        { "/ranking/list", "{\"success\":true,\"err\":\"\"}" }, // Response
        { "/ranking/top/class", "{\"success\":true,\"err\":\"\",\"RankingData\":[]}" }, // JsonRankingTopClass
        { "/ranking/top/classes", "{\"success\":true,\"err\":\"\",\"RankingData\":[]}" }, // JsonRankingTopClasses
        { "/ranking/update/classes", "{\"success\":true,\"err\":\"\"}" }, // JsonRankingUpdateClasses
        { "/relay/broadcastfriends", "{\"success\":true,\"err\":\"\"}" }, // JsonFriendRequest
        { "/requestjob/cancel", "{\"success\":true,\"err\":\"\",\"RequestJobData\":[],\"ReceivedJobData\":[]}" }, // JsonRequestJobList
        { "/requestjob/clear", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"RequestJobData\":[],\"ReceivedJobData\":[]}" }, // JsonRequestJobClear
        { "/requestjob/list", "{\"success\":true,\"err\":\"\",\"RequestJobData\":[],\"ReceivedJobData\":[]}" }, // JsonRequestJobList
        { "/requestjob/renew", "{\"success\":true,\"err\":\"\",\"RequestJobData\":[],\"ReceivedJobData\":[]}" }, // JsonRequestJobList
        { "/requestjob/start", "{\"success\":true,\"err\":\"\",\"RequestJobData\":[],\"ReceivedJobData\":[]}" }, // JsonRequestJobList
        { "/requestjob/update", "{\"success\":true,\"err\":\"\",\"ReceivedJobData\":[]}" }, // JsonRequestJobUpdateReponse
        { "/search/character", "{\"success\":true,\"err\":\"\",\"NeighborDataList\":[]}" }, // PktCharacterSearchDistributed.Response
        { "/search/character/main", "{\"success\":true,\"err\":\"\",\"NeighborDataList\":[]}" }, // PktMainCharacterSearchDistributed.Response
        { "/search/characterlist", "{\"success\":true,\"err\":\"\",\"NeighborDataList\":[]}" }, // PktMainCharacterListSearchDistributed.Response
        { "/search/friend", "{\"success\":true,\"err\":\"\",\"NeighborDataList\":[]}" }, // PktFriendSearchDistributed.Response
        { "/shop/colosseumshop", "{\"success\":true,\"err\":\"\",\"PermanentData\":[]}" }, // JsonBuyColosseumShopItem
        { "/shop/colosseumshopinfo", "{\"success\":true,\"err\":\"\",\"ColosseumShopData\":[]}" }, // JsonColosseumShopInfo
        { "/shop/crystalshop", "{\"success\":true,\"err\":\"\"}" }, // JsonBuyCrystalShop
        { "/shop/crystalshopinfo", "{\"success\":true,\"err\":\"\",\"CrystalShopList\":[]}" }, // JsonCrystalShopInfo
        { "/shop/diashopinfo", "{\"success\":true,\"err\":\"\",\"DiaShopList\":[]}" }, // JsonDiaShopInfo
        { "/shop/eventshop", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[]}" }, // JsonStarRewardData
        { "/shop/eventshopinfo", "{\"success\":true,\"err\":\"\",\"EventShopData\":[]}" }, // JsonEventShopInfo
        { "/shop/inventoryshop", "{\"success\":true,\"err\":\"\",\"ItemDataList\":[]}" }, // JsonInventoryShop
        { "/shop/inventoryshopinfo", "{\"success\":true,\"err\":\"\",\"InventoryShopList\":[]}" }, // JsonInventoryShopInfo
        { "/shop/keyshop", "{\"success\":true,\"err\":\"\",\"ItemDataList\":[]}" }, // JsonBuykeyShop
        { "/shop/levelpackagesend", "{\"success\":true,\"err\":\"\",\"Reward\":[]}" }, // JsonLevelUpReward
        { "/shop/packageshopinfo", "{\"success\":true,\"err\":\"\",\"PackageShopList\":[]}" }, // JsonPackageShopInfo
        { "/shop/periodshop", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[],\"PermanentData\":[],\"CharacterData\":[]}" }, // JsonBuyPeriodShopItem
        { "/shop/periodshopinfo", "{\"success\":true,\"err\":\"\",\"PeriodShopList\":[]}" }, // JsonPeriodShopInfo
        { "/shop/permanent", "{\"success\":true,\"err\":\"\",\"PermanentData\":[]}" }, // JsonGetPermanentItem
        { "/shop/shopversion", "{\"success\":true,\"err\":\"\"}" }, // JsonShopVersion
        { "/skill/buy", "{\"success\":true,\"err\":\"\"}" }, // JsonBuySkill
        { "/skill/reset", "{\"success\":true,\"err\":\"\",\"SkillData\":[]}" }, // JsonSkillReset
        { "/skill/training/clear", "{\"success\":true,\"err\":\"\"}" }, // JsonSkillTrainingInfo
        { "/skill/training/list", "{\"success\":true,\"err\":\"\",\"TrainingInfos\":[]}" }, // JsonSkillTrainingList
        { "/skill/training/update", "{\"success\":true,\"err\":\"\"}" }, // JsonSkillTrainingInfo
        { "/starreward/clear", "{\"success\":true,\"err\":\"\",\"EquipmentData\":[],\"AvatarData\":[],\"ItemData\":[]}" }, // JsonStarRewardData
        { "/svrstatus/channel", "{\"success\":true,\"err\":\"\"}" }, // JsonChannelStatus
        { "/svrstatus/relay", "{\"success\":true,\"err\":\"\",\"RelayStatus\":[]}" }, // JsonRelayStatus
        { "/version", "{\"success\":true,\"err\":\"\",\"patch_url\":[]}" }, // JsonVersionInfo
    };

    // Paths that only read: an empty reply is a true answer for a player with nothing there.
    private static readonly HashSet<string> ReadOnly = new HashSet<string>
    {
        "/blacklist/list",
        "/customer/support",
        "/event/eventquest/list",
        "/event/nestquest/list",
        "/friend/fellowrecord",
        "/friend/list",
        "/friend/one",
        "/friend/recommendlist",
        "/friend/waitingrequest/inbound",
        "/friend/waitingrequest/outbound",
        "/gacha/info",
        "/guild/board/list",
        "/guild/getmyguild",
        "/guild/join/requestlist",
        "/guild/list",
        "/guild/master/join/requestlist",
        "/guild/member",
        "/guild/member/list",
        "/guild/shop/list",
        "/meta/check",
        "/nestboard/list",
        "/new/character/search",
        "/pvp/getmyinfo",
        "/pvp/ranking/top",
        "/pvp/status",
        "/pvp/tiertest/info",
        "/quest/hardmode/state",
        "/ranking/list",
        "/ranking/top/class",
        "/ranking/top/classes",
        "/relay/broadcastfriends",
        "/requestjob/list",
        "/search/character",
        "/search/character/main",
        "/search/characterlist",
        "/search/friend",
        "/shop/colosseumshopinfo",
        "/shop/crystalshopinfo",
        "/shop/diashopinfo",
        "/shop/eventshopinfo",
        "/shop/inventoryshopinfo",
        "/shop/packageshopinfo",
        "/shop/periodshopinfo",
        "/shop/permanent",
        "/shop/shopversion",
        "/skill/training/list",
        "/player/showroom"
    };

    /// <summary>True for any API path the game has (served or not).</summary>
    public static bool IsKnown(string path)
    {
        return Replies.ContainsKey(path);
    }

    /// <summary>The empty reply of a read-only path.</summary>
    public static bool TryGet(string path, out JObject reply)
    {
        string json;
        if (ReadOnly.Contains(path) && Replies.TryGetValue(path, out json))
        {
            reply = JObject.Parse(json);
            return true;
        }
        reply = null;
        return false;
    }
}
