// Stand-in for the game's server: the calls of the jobs of friends, blacklist, guild, tutorial save, support.
// Friends: a request waits in the other player's inbound list until it is accepted (both become friends) or
// rejected; a player on someone's blacklist can neither ask nor be asked, and blacklisting ends a friendship and the
// requests between the two. The friend limit is AccountLvTable's maxFriend (4th column) for each side's level.
// Guilds: a player without a guild creates one for GeneralSetting's guild_create_gold, under a name no other guild
// has (compared without case); the creator is its master and only member. A search by name lists the guilds whose
// name holds the text; a search by tags those with the asked activity and policy (a tag left unset, 0, matches any).
// Joining: a guild with AutoAccept (the game's instant join) takes a player without a guild at once; any other keeps the
// request until its master accepts (the player becomes a member, its other requests dropped) or rejects it. A guild
// holds as many members as GuildExpTable's member count for its level.
// A member donates GeneralSetting's guild_donate_item, each worth guild_donate_point to the member and to the guild,
// whose exp is its donated points: it reaches the next level at GuildExpTable's exp for its level. The master changes
// the comment, tags and approval, and dismisses the guild (every member is then without one).
// The board: members write messages; the master sets the notice, written or copied from a message; a message is deleted
// by its writer or the master. Every board call answers the notice and the messages, newest first.
// The treasure box: a member receives it once per GuildExpTable's box cool time (seconds) for the guild's level, with
// every GuildBoxRewardTable row of that level's reward group.
// Hero points (the guild shop's currency, PlayerData.HeroPoint, which the game reads from /player/load and the box and
// shop replies): a donation earns the donor as many as the guild points it gives (no table gives an amount).
// The guild shop sells every GuildShopTable row (EtcItem goods, the stand-in's own table: ShopId, RewardType, RewardID,
// RewardCount, PriceType, BuyPrice, Buylimit) for hero points, each up to its limit until the list is renewed, which costs
// GuildShopRenewPoint hero points (no table gives the price); the list also renews itself each day.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private sealed class Social
    {
        public readonly Dictionary<string, DateTime> Friends = new Dictionary<string, DateTime>();
        public readonly Dictionary<string, DateTime> Inbound = new Dictionary<string, DateTime>();
        public readonly List<string> Blacklist = new List<string>();
    }

    private readonly Dictionary<string, Social> _social = new Dictionary<string, Social>();
    private readonly List<string> _inquiries = new List<string>();

    private sealed class Guild
    {
        public string Guid;
        public string Name;
        public string Comment;
        public int Emblem;
        public int Policy;
        public int Activity;
        public bool AutoAccept;
        public string MasterId;
        public readonly List<string> Members = new List<string>();
        public int DonatePoint;
        public readonly List<string> Requests = new List<string>();
        public readonly Dictionary<string, int> MemberPoints = new Dictionary<string, int>();
        public readonly Dictionary<string, int> Donations = new Dictionary<string, int>();
        public readonly List<JObject> Board = new List<JObject>();
        public JObject Notice;
        public readonly Dictionary<string, DateTime> BoxDates = new Dictionary<string, DateTime>();
    }

    private const int GuildShopRenewPoint = 10;

    private long _nextMessageId = 1;

    private readonly List<Guild> _guilds = new List<Guild>();
    private long _nextGuildId = 1;

    private void AddSocialRoutes()
    {
        OnPlayer("/friend/list", ctx => FriendList(ctx.Player));
        OnPlayer("/friend/one", FriendOne);
        OnPlayer("/friend/recommendlist", RecommendList);
        OnPlayer("/friend/waitingrequest/inbound", Inbound);
        OnPlayer("/friend/waitingrequest/outbound", Outbound);
        OnPlayer("/friend/request/joinfriend", FriendRequest);
        OnPlayer("/friend/request/joinfriend/confirm", FriendConfirm);
        OnPlayer("/friend/request/joinfriend/reject", FriendReject);
        OnPlayer("/friend/request/cancelfriend", FriendCancel);
        OnPlayer("/search/friend", SearchFriend);
        OnPlayer("/blacklist/list", BlackList);
        OnPlayer("/blacklist/add", BlackListAdd);
        OnPlayer("/blacklist/del", BlackListDel);
        OnPlayer("/customer/support", Inquiry);

        OnPlayer("/guild/getmyguild", MyGuild);
        OnPlayer("/guild/create", CreateGuild);
        OnPlayer("/guild/list", GuildList);
        OnPlayer("/guild/join/request", GuildJoinRequest);
        OnPlayer("/guild/join/requestlist", GuildJoinRequestList);
        OnPlayer("/guild/join/cancel", GuildJoinCancel);
        OnPlayer("/guild/master/join/requestlist", GuildMasterRequestList);
        OnPlayer("/guild/master/join/accept", ctx => GuildMasterAnswer(ctx, true));
        OnPlayer("/guild/master/join/reject", ctx => GuildMasterAnswer(ctx, false));
        OnPlayer("/guild/member/list", GuildMemberList);
        OnPlayer("/guild/member", GuildMember);
        OnPlayer("/guild/donate", GuildDonate);
        OnPlayer("/guild/master/update/setting", GuildSetting);
        OnPlayer("/guild/master/destroy", GuildDestroy);
        OnPlayer("/guild/guildbox", GuildBox);
        OnPlayer("/guild/board/list", ctx => BoardCall(ctx, null));
        OnPlayer("/guild/board/write", ctx => BoardCall(ctx, BoardWrite));
        OnPlayer("/guild/board/delete", ctx => BoardCall(ctx, BoardDelete));
        OnPlayer("/guild/board/notice/write", ctx => BoardCall(ctx, NoticeWrite));
        OnPlayer("/guild/board/notice/copy", ctx => BoardCall(ctx, NoticeCopy));
        OnPlayer("/guild/shop/list", ctx => GuildShop(ctx, null));
        OnPlayer("/guild/shop/buy", ctx => GuildShop(ctx, GuildShopBuy));
        OnPlayer("/guild/shop/renew", ctx => GuildShop(ctx, GuildShopRenew));
        OnPlayer("/search/character/main", ctx => MainCharacters(ctx.Form("UserID")));
        OnPlayer("/search/characterlist", ctx => MainCharacters(ctx.Form("UserIDList")));
    }

    // The main characters of the users of a comma-separated id list, as neighbors (the guild room's members); an unknown
    // id, or a user without a character, is left out.
    private JObject MainCharacters(string userIds)
    {
        JArray a = new JArray();
        foreach (string id in userIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            PlayerState q;
            if (_players.TryGetValue(id.Trim(), out q) && MainCharacter(q) != null) a.Add(NeighborJson(q));
        }
        JObject o = Ok();
        o["NeighborDataList"] = a;
        return o;
    }

    private Social SocialOf(PlayerState p)
    {
        Social s;
        if (!_social.TryGetValue(p.UserId, out s))
        {
            s = new Social();
            _social[p.UserId] = s;
        }
        return s;
    }

    // Another player with an account (made through /player/create), by user id; null when none.
    private PlayerState OtherPlayer(PlayerState me, string userId)
    {
        PlayerState p;
        return userId != null && userId != me.UserId && _players.TryGetValue(userId, out p) && p.Created ? p : null;
    }

    private static PlayerState.Character MainCharacter(PlayerState p)
    {
        PlayerState.Character leader = p.Characters.Find(c => c.PartyPos == 0);
        return leader ?? (p.Characters.Count > 0 ? p.Characters[0] : null);
    }

    // JsonMyFriendInfo (and JsonFriendInfo, its base) of another player.
    private static JObject FriendJson(PlayerState q, DateTime time)
    {
        PlayerState.Character c = MainCharacter(q);
        JObject o = new JObject();
        o["FriendID"] = q.UserId;
        o["UserID"] = q.UserId;
        o["FriendGUID"] = q.Guid;
        o["AccountName"] = q.AccountName;
        o["CharacterClass"] = c != null ? c.Class : 0;
        o["CharacterLevel"] = c != null ? c.Level : 0;
        o["PromotionLevel"] = c != null ? c.PromotionLevel : 0;
        o["RequestTime"] = Time(time);
        o["MainWeapon"] = 0;
        o["UserCode"] = q.UserCode;
        return o;
    }

    // JsonNeighbor: the player and its main character.
    private static JObject NeighborJson(PlayerState q)
    {
        JObject player = new JObject();
        player["guid"] = q.Guid;
        player["userId"] = q.UserId;
        player["accountName"] = q.AccountName;
        player["UserCode"] = q.UserCode;
        JObject o = new JObject();
        o["PlayerData"] = player;
        PlayerState.Character c = MainCharacter(q);
        if (c != null)
        {
            o["CharacterData"] = q.CharacterJson(c);
        }
        o["EquipmentData"] = q.EquipmentListJson();
        o["AvatarData"] = new JArray();
        return o;
    }

    private JArray FriendArray(Dictionary<string, DateTime> ids)
    {
        JArray a = new JArray();
        foreach (KeyValuePair<string, DateTime> id in ids)
        {
            PlayerState q;
            if (_players.TryGetValue(id.Key, out q))
            {
                a.Add(FriendJson(q, id.Value));
            }
        }
        return a;
    }

    private int MaxFriends(PlayerState p)
    {
        int max;
        return _tables.MaxFriends.TryGetValue(p.AccountLevel, out max) ? max : 0;
    }

    private bool Blocked(PlayerState a, PlayerState b)
    {
        return SocialOf(a).Blacklist.Contains(b.UserId) || SocialOf(b).Blacklist.Contains(a.UserId);
    }

    private JObject FriendList(PlayerState p)
    {
        JObject o = Ok();
        o["FriendList"] = FriendArray(SocialOf(p).Friends);
        return o;
    }

    private JObject FriendOne(Ctx ctx)
    {
        JObject o = Ok();
        JArray a = new JArray();
        DateTime since;
        PlayerState q = OtherPlayer(ctx.Player, ctx.Form("FriendID"));
        if (q != null && SocialOf(ctx.Player).Friends.TryGetValue(q.UserId, out since))
        {
            a.Add(FriendJson(q, since));
        }
        o["FriendList"] = a;
        return o;
    }

    // Up to 10 other players who are not friends, not asked either way, not blocked either way and not in the
    // game's FilteringList.
    private JObject RecommendList(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        Social mine = SocialOf(p);
        List<string> filter = new List<string>(ctx.Form("FilteringList").Split(','));
        JArray a = new JArray();
        foreach (PlayerState q in _players.Values)
        {
            if (a.Count >= 10)
            {
                break;
            }
            if (q == p || !q.Created || filter.Contains(q.UserId) || mine.Friends.ContainsKey(q.UserId)
                || mine.Inbound.ContainsKey(q.UserId) || SocialOf(q).Inbound.ContainsKey(p.UserId) || Blocked(p, q))
            {
                continue;
            }
            a.Add(FriendJson(q, DateTime.UtcNow));
        }
        JObject o = Ok();
        o["RecommendList"] = a;
        return o;
    }

    private JObject Inbound(Ctx ctx)
    {
        JObject o = Ok();
        o["InboundRequestList"] = FriendArray(SocialOf(ctx.Player).Inbound);
        return o;
    }

    // The requests this player has sent (waiting in others' inbound lists); a CancelFriendID other than "0" withdraws
    // the request to that player first.
    private JObject Outbound(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState cancel = OtherPlayer(p, ctx.Form("CancelFriendID"));
        if (cancel != null)
        {
            SocialOf(cancel).Inbound.Remove(p.UserId);
        }
        Dictionary<string, DateTime> sent = new Dictionary<string, DateTime>();
        foreach (KeyValuePair<string, Social> s in _social)
        {
            DateTime when;
            if (s.Value.Inbound.TryGetValue(p.UserId, out when))
            {
                sent[s.Key] = when;
            }
        }
        JObject o = Ok();
        o["OutboundRequestList"] = FriendArray(sent);
        return o;
    }

    private JObject FriendRequest(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState q = OtherPlayer(p, ctx.Form("FriendID"));
        if (q == null)
        {
            return Error("no player");
        }
        if (Blocked(p, q))
        {
            return Error("blacklisted player");
        }
        if (SocialOf(p).Friends.ContainsKey(q.UserId))
        {
            return Error("already friend");
        }
        if (SocialOf(q).Inbound.ContainsKey(p.UserId))
        {
            return Error("already requested");
        }
        if (SocialOf(p).Friends.Count >= MaxFriends(p))
        {
            return Error("friend list full");
        }
        SocialOf(q).Inbound[p.UserId] = DateTime.UtcNow;
        JObject o = Ok();
        o["FriendID"] = q.UserId;
        o["Status"] = 1;
        return o;
    }

    private JObject FriendConfirm(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState q = OtherPlayer(p, ctx.Form("FriendID"));
        if (q == null || !SocialOf(p).Inbound.ContainsKey(q.UserId))
        {
            return Error("no friend request");
        }
        if (SocialOf(p).Friends.Count >= MaxFriends(p) || SocialOf(q).Friends.Count >= MaxFriends(q))
        {
            return Error("friend list full");
        }
        DateTime now = DateTime.UtcNow;
        SocialOf(p).Inbound.Remove(q.UserId);
        SocialOf(q).Inbound.Remove(p.UserId);
        SocialOf(p).Friends[q.UserId] = now;
        SocialOf(q).Friends[p.UserId] = now;
        JObject o = FriendJson(q, now);
        o["success"] = true;
        o["err"] = string.Empty;
        return o;
    }

    private JObject FriendReject(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string id = ctx.Form("FriendID");
        if (!SocialOf(p).Inbound.Remove(id))
        {
            return Error("no friend request");
        }
        JObject o = Ok();
        o["FriendID"] = id;
        return o;
    }

    private JObject FriendCancel(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState q = OtherPlayer(p, ctx.Form("FriendID"));
        if (q == null || !SocialOf(p).Friends.Remove(q.UserId))
        {
            return Error("not friend");
        }
        SocialOf(q).Friends.Remove(p.UserId);
        JObject o = Ok();
        o["FriendID"] = q.UserId;
        return o;
    }

    // By friend code (the UserCode the friend window shows); an empty list when nobody has it.
    private JObject SearchFriend(Ctx ctx)
    {
        string code = ctx.Form("FriendCode").Trim();
        JArray a = new JArray();
        foreach (PlayerState q in _players.Values)
        {
            if (q != ctx.Player && q.Created && string.Equals(q.UserCode, code, StringComparison.OrdinalIgnoreCase))
            {
                a.Add(NeighborJson(q));
            }
        }
        JObject o = Ok();
        o["NeighborDataList"] = a;
        return o;
    }

    // JsonBlackListInfo of another player.
    private static JObject BlackJson(PlayerState q)
    {
        JObject f = FriendJson(q, DateTime.UtcNow);
        JObject o = new JObject();
        o["UserID"] = q.UserId;
        o["BlacklistID"] = q.UserId;
        o["BlacklistGUID"] = q.Guid;
        o["CharacterClass"] = f["CharacterClass"];
        o["CharacterLevel"] = f["CharacterLevel"];
        o["MainWeapon"] = 0;
        o["PromotionLevel"] = f["PromotionLevel"];
        o["AccountName"] = q.AccountName;
        o["LatestActiveTime"] = f["RequestTime"];
        return o;
    }

    private JObject BlackList(Ctx ctx)
    {
        JArray a = new JArray();
        foreach (string id in SocialOf(ctx.Player).Blacklist)
        {
            PlayerState q;
            if (_players.TryGetValue(id, out q))
            {
                a.Add(BlackJson(q));
            }
        }
        JObject o = Ok();
        o["Blacklist"] = a;
        return o;
    }

    private JObject BlackListAdd(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState q = OtherPlayer(p, ctx.Form("BlacklistID"));
        if (q == null)
        {
            return Error("no player");
        }
        Social mine = SocialOf(p);
        Social theirs = SocialOf(q);
        if (mine.Blacklist.Contains(q.UserId))
        {
            return Error("already blacklisted");
        }
        mine.Blacklist.Add(q.UserId);
        mine.Friends.Remove(q.UserId);
        theirs.Friends.Remove(p.UserId);
        mine.Inbound.Remove(q.UserId);
        theirs.Inbound.Remove(p.UserId);
        JObject o = Ok();
        o["BlacklistPlayer"] = BlackJson(q);
        return o;
    }

    private JObject BlackListDel(Ctx ctx)
    {
        string id = ctx.Form("BlacklistID");
        if (!SocialOf(ctx.Player).Blacklist.Remove(id))
        {
            return Error("not blacklisted");
        }
        JObject o = Ok();
        o["BlacklistID"] = id;
        return o;
    }

    // ---- support --------------------------------------------------------------------------

    // The inquiry is kept (the stand-in's support desk is this list); one without text is refused.
    private JObject Inquiry(Ctx ctx)
    {
        string content = ctx.Form("Content").Trim();
        if (content.Length == 0)
        {
            return Error("empty inquiry");
        }
        _inquiries.Add(ctx.Player.UserId + "\t" + ctx.Form("Category") + "\t" + ctx.Form("Email") + "\t" + content);
        JObject o = Ok();
        o["InquiryCount"] = _inquiries.Count;
        return o;
    }

    // ---- guild ----------------------------------------------------------------------------

    private Guild GuildOf(PlayerState p)
    {
        return _guilds.Find(g => g.Members.Contains(p.UserId));
    }

    // JsonGuildData.
    private int GuildLevel(Guild g)
    {
        int level = 1, need;
        while (_tables.GuildLevelExp.TryGetValue(level, out need) && need > 0 && g.DonatePoint >= need
            && _tables.GuildLevelExp.ContainsKey(level + 1))
        {
            ++level;
        }
        return level;
    }

    private JObject GuildJson(Guild g)
    {
        int level = GuildLevel(g), need;
        JObject o = new JObject();
        o["GUID"] = g.Guid;
        o["CreaterID"] = g.MasterId;
        o["Name"] = g.Name;
        o["Comment"] = g.Comment;
        o["AutoAccept"] = g.AutoAccept;
        o["Policy"] = g.Policy;
        o["Activity"] = g.Activity;
        o["Emblem"] = g.Emblem;
        o["Level"] = level;
        o["Exp"] = g.DonatePoint;
        o["MaxExp"] = _tables.GuildLevelExp.TryGetValue(level, out need) ? need : 0;
        o["DonatePoint"] = g.DonatePoint;
        o["Decoration"] = string.Empty;
        o["MemberCount"] = g.Members.Count;
        return o;
    }

    private JObject MyGuild(Ctx ctx)
    {
        Guild g = GuildOf(ctx.Player);
        JObject o = Ok();
        o["IsInGuild"] = g != null;
        if (g != null)
        {
            o["Guild"] = GuildJson(g);
        }
        return o;
    }

    private JObject CreateGuild(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string name = ctx.Form("GuildName").Trim();
        if (name.Length == 0)
        {
            return Error("no guild name");
        }
        if (GuildOf(p) != null)
        {
            return Error("already in guild");
        }
        if (_guilds.Exists(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
        {
            return Error("duplicated guild name");
        }
        if (p.Gold < _tables.GuildCreateGold)
        {
            return Error("not enough gold");
        }
        p.Gold -= _tables.GuildCreateGold;
        Guild guild = new Guild();
        guild.Guid = (9000000 + _nextGuildId++).ToString();
        guild.Name = name;
        guild.Comment = ctx.Form("GuildComment");
        guild.Emblem = ctx.FormInt("GuildEmblem");
        guild.Policy = ctx.FormInt("GuildTagPolicy");
        guild.Activity = ctx.FormInt("GuildTagActivity");
        guild.AutoAccept = string.Equals(ctx.Form("GuildAutoAccept"), "true", StringComparison.OrdinalIgnoreCase);
        guild.MasterId = p.UserId;
        guild.Members.Add(p.UserId);
        _guilds.Add(guild);

        JObject o = Ok();
        o["GuildName"] = guild.Name;
        o["GuildComment"] = guild.Comment;
        o["GuildEmblem"] = guild.Emblem;
        o["GuildTagActiviey"] = guild.Activity;
        o["GuildTagPolicy"] = guild.Policy;
        o["GuildAutoAccept"] = guild.AutoAccept;
        o["Gold"] = p.Gold;
        o["Cash"] = p.Cash;
        o["Free_cash"] = p.FreeCash;
        o["Guild"] = GuildJson(guild);
        return o;
    }

    private JObject GuildList(Ctx ctx)
    {
        bool byName = ctx.Form("SearchType") == "name";
        string text = ctx.Form("GuildName").Trim();
        int activity = ctx.FormInt("GuildTagActivity");
        int policy = ctx.FormInt("GuildTagPolicy");
        JArray a = new JArray();
        foreach (Guild g in _guilds)
        {
            bool match = byName
                ? text.Length > 0 && g.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                : (g.Activity == 0 || g.Activity == activity) && (g.Policy == 0 || g.Policy == policy);
            if (match)
            {
                a.Add(GuildJson(g));
            }
        }
        JObject o = Ok();
        o["SearchType"] = ctx.Form("SearchType");
        o["GuildID"] = ctx.Form("GuildID");
        o["GuildName"] = text;
        o["GuildTagActiviey"] = activity;
        o["GuildTagPolicy"] = policy;
        o["GuildAutoAccept"] = string.Equals(ctx.Form("GuildAutoAccept"), "true", StringComparison.OrdinalIgnoreCase);
        o["GuildData"] = a;
        return o;
    }

    private Guild GuildById(string id)
    {
        return _guilds.Find(g => g.Guid == id);
    }

    private PlayerState PlayerByGuid(string guid)
    {
        foreach (PlayerState q in _players.Values)
        {
            if (q.Guid == guid) return q;
        }
        return null;
    }

    // JSonGuildMemberData of a member (its level: the main character's, else the account's).
    private static JObject MemberJson(Guild g, PlayerState q)
    {
        PlayerState.Character c = MainCharacter(q);
        int points;
        g.MemberPoints.TryGetValue(q.UserId, out points);
        JObject o = new JObject();
        o["GUID"] = q.Guid;
        o["PlayerID"] = q.Guid;
        o["UserID"] = q.UserId;
        o["NickName"] = q.AccountName;
        o["Level"] = c != null ? c.Level : q.AccountLevel;
        o["MainCharacterType"] = c != null ? c.Class.ToString() : string.Empty;
        o["DonatePoint"] = points;
        o["Role"] = g.MasterId == q.UserId ? "master" : "member";
        DateTime box;
        o["LastBoxDate"] = g.BoxDates.TryGetValue(q.UserId, out box) ? Time(box) : string.Empty;
        o["LatestActiveTime"] = Time(DateTime.Now);
        return o;
    }

    private JObject GuildJoinRequest(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        Guild g = GuildById(ctx.Form("GuildID"));
        if (g == null)
        {
            return Error("no guild");
        }
        if (GuildOf(p) != null)
        {
            return Error("already in guild");
        }
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["ban_time"] = Time(DateTime.Now);
        if (g.AutoAccept)
        {
            if (g.Members.Count >= _tables.GuildMaxMembers(1))
            {
                return Error("guild is full");
            }
            Join(g, p);
            o["Status"] = "accepted";
        }
        else
        {
            if (!g.Requests.Contains(p.UserId)) g.Requests.Add(p.UserId);
            o["Status"] = "requested";
        }
        return o;
    }

    private void Join(Guild g, PlayerState p)
    {
        foreach (Guild other in _guilds) other.Requests.Remove(p.UserId);
        g.Members.Add(p.UserId);
    }

    private JObject GuildJoinRequestList(Ctx ctx)
    {
        JArray a = new JArray();
        foreach (Guild g in _guilds)
        {
            if (g.Requests.Contains(ctx.Player.UserId)) a.Add(GuildJson(g));
        }
        JObject o = Ok();
        o["GuildData"] = a;
        return o;
    }

    private JObject GuildJoinCancel(Ctx ctx)
    {
        Guild g = GuildById(ctx.Form("GuildID"));
        if (g == null || !g.Requests.Remove(ctx.Player.UserId))
        {
            return Error("no join request");
        }
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        return o;
    }

    // The guild of which the player is master, named by the call's GuildID; null otherwise.
    private Guild MastersGuild(Ctx ctx)
    {
        Guild g = GuildById(ctx.Form("GuildID"));
        return g != null && g.MasterId == ctx.Player.UserId ? g : null;
    }

    private JObject GuildMasterRequestList(Ctx ctx)
    {
        Guild g = MastersGuild(ctx);
        if (g == null)
        {
            return Error("not guild master");
        }
        JArray a = new JArray();
        foreach (string id in g.Requests)
        {
            PlayerState q;
            if (!_players.TryGetValue(id, out q)) continue;
            JObject r = MemberJson(g, q);
            r.Remove("UserID");
            r.Remove("DonatePoint");
            r.Remove("Role");
            r.Remove("LastBoxDate");
            r.Remove("LatestActiveTime");
            a.Add(r);
        }
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["RequestData"] = a;
        return o;
    }

    private JObject GuildMasterAnswer(Ctx ctx, bool accept)
    {
        Guild g = MastersGuild(ctx);
        if (g == null)
        {
            return Error("not guild master");
        }
        PlayerState q = PlayerByGuid(ctx.Form("PlayerID"));
        if (q == null || !g.Requests.Contains(q.UserId))
        {
            return Error("no join request");
        }
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["PlayerID"] = long.Parse(q.Guid);
        if (!accept)
        {
            g.Requests.Remove(q.UserId);
            return o;
        }
        if (GuildOf(q) != null)
        {
            g.Requests.Remove(q.UserId);
            return Error("already in guild");
        }
        if (g.Members.Count >= _tables.GuildMaxMembers(1))
        {
            return Error("guild is full");
        }
        Join(g, q);
        o["GuildMember"] = MemberJson(g, q);
        return o;
    }

    private JObject GuildMemberList(Ctx ctx)
    {
        Guild g = GuildById(ctx.Form("GuildID"));
        if (g == null)
        {
            return Error("no guild");
        }
        JArray a = new JArray();
        foreach (string id in g.Members)
        {
            PlayerState q;
            if (_players.TryGetValue(id, out q)) a.Add(MemberJson(g, q));
        }
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["GuildMemberData"] = a;
        return o;
    }

    private JObject GuildMember(Ctx ctx)
    {
        Guild g = GuildById(ctx.Form("GuildID"));
        PlayerState q = PlayerByGuid(ctx.Form("PlayerID"));
        if (g == null || q == null || !g.Members.Contains(q.UserId))
        {
            return Error("no guild member");
        }
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["GuildMemberData"] = MemberJson(g, q);
        return o;
    }

    // The guild named by the call's GuildID, when the player is its member.
    private Guild MembersGuild(Ctx ctx)
    {
        Guild g = GuildById(ctx.Form("GuildID"));
        return g != null && g.Members.Contains(ctx.Player.UserId) ? g : null;
    }

    private JObject GuildDonate(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        Guild g = MembersGuild(ctx);
        if (g == null)
        {
            return Error("not guild member");
        }
        int count = ctx.FormInt("Count");
        PlayerState.Item item = p.Items.Find(i => i.ItemId == _tables.GuildDonateItem);
        if (count <= 0 || item == null || item.Count < count)
        {
            return Error("not enough item");
        }
        item.Count -= count;
        int points = count * _tables.GuildDonatePoint;
        g.DonatePoint += points;
        int mine, times;
        g.MemberPoints.TryGetValue(p.UserId, out mine);
        g.MemberPoints[p.UserId] = mine + points;
        p.HeroPoint += points;
        g.Donations.TryGetValue(p.UserId, out times);
        g.Donations[p.UserId] = times + 1;

        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["Count"] = count;
        o["Guild"] = GuildJson(g);
        o["GuildMember"] = MemberJson(g, p);
        o["DonateCount"] = times + 1;
        JObject donated = new JObject();
        donated["GUID"] = item.Guid;
        donated["ItemID"] = item.ItemId;
        donated["ItemCount"] = item.Count;
        o["DonateItem"] = donated;
        return o;
    }

    private JObject GuildSetting(Ctx ctx)
    {
        Guild g = MastersGuild(ctx);
        if (g == null)
        {
            return Error("not guild master");
        }
        g.Comment = ctx.Form("GuildComment");
        g.Activity = ctx.FormInt("GuildTagActivity");
        g.Policy = ctx.FormInt("GuildTagPolicy");
        g.AutoAccept = string.Equals(ctx.Form("GuildAutoAccept"), "true", StringComparison.OrdinalIgnoreCase);
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        o["GuildComment"] = g.Comment;
        o["GuildTagActivity"] = g.Activity;
        o["GuildTagPolicy"] = g.Policy;
        o["GuildAutoAccept"] = g.AutoAccept ? 1 : 0;
        o["Guild"] = GuildJson(g);
        return o;
    }

    private JObject GuildDestroy(Ctx ctx)
    {
        Guild g = MastersGuild(ctx);
        if (g == null)
        {
            return Error("not guild master");
        }
        _guilds.Remove(g);
        _server.Relay.GuildDestroyed(g.Guid, ctx.Player.Guid);
        JObject o = Ok();
        o["GuildID"] = g.Guid;
        return o;
    }

    // A board call of a member: the change (null: none; it answers an error text, or null), then the whole board.
    private JObject BoardCall(Ctx ctx, Func<Ctx, Guild, string> change)
    {
        Guild g = MembersGuild(ctx);
        if (g == null)
        {
            return Error("not guild member");
        }
        string err = change != null ? change(ctx, g) : null;
        if (err != null)
        {
            return Error(err);
        }
        JObject o = Ok();
        JArray notice = new JArray();
        if (g.Notice != null) notice.Add(g.Notice);
        JArray messages = new JArray();
        for (int i = g.Board.Count - 1; i >= 0; --i) messages.Add(g.Board[i]);
        o["notice"] = notice;
        o["messages"] = messages;
        return o;
    }

    // GuildBoardInfo.
    private JObject BoardMessage(Guild g, PlayerState p, string text)
    {
        JObject m = new JObject();
        m["MessageID"] = (_nextMessageId++).ToString();
        m["GuildID"] = g.Guid;
        m["Text"] = text;
        m["Nickname"] = p.AccountName;
        m["PlayerID"] = p.Guid;
        m["CreatedAt"] = Time(DateTime.Now);
        return m;
    }

    private string BoardWrite(Ctx ctx, Guild g)
    {
        string text = ctx.Form("MessageText").Trim();
        if (text.Length == 0) return "empty message";
        g.Board.Add(BoardMessage(g, ctx.Player, text));
        return null;
    }

    private string BoardDelete(Ctx ctx, Guild g)
    {
        JObject m = g.Board.Find(x => (string)x["MessageID"] == ctx.Form("MessageID"));
        if (m == null) return "no message";
        if ((string)m["PlayerID"] != ctx.Player.Guid && g.MasterId != ctx.Player.UserId) return "not guild master";
        g.Board.Remove(m);
        return null;
    }

    private string NoticeWrite(Ctx ctx, Guild g)
    {
        if (g.MasterId != ctx.Player.UserId) return "not guild master";
        string text = ctx.Form("MessageText").Trim();
        if (text.Length == 0) return "empty message";
        g.Notice = BoardMessage(g, ctx.Player, text);
        return null;
    }

    private string NoticeCopy(Ctx ctx, Guild g)
    {
        if (g.MasterId != ctx.Player.UserId) return "not guild master";
        JObject m = g.Board.Find(x => (string)x["MessageID"] == ctx.Form("MessageID"));
        if (m == null) return "no message";
        g.Notice = (JObject)m.DeepClone();
        return null;
    }

    private JObject GuildBox(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        Guild g = MembersGuild(ctx);
        if (g == null)
        {
            return Error("not guild member");
        }
        string level = GuildLevel(g).ToString();
        string[] row = _tables.Cells("GuildExpTable").Find(r => r.Length > 5 && r[0] == level);
        DateTime last;
        if (row == null || (g.BoxDates.TryGetValue(p.UserId, out last) && DateTime.Now < last.AddSeconds(double.Parse(row[5]))))
        {
            return Error("guild box not ready");
        }
        g.BoxDates[p.UserId] = DateTime.Now;
        JArray items = new JArray();
        JArray equipments = new JArray();
        JArray received = new JArray();
        foreach (string[] reward in _tables.Cells("GuildBoxRewardTable"))
        {
            if (reward.Length > 4 && reward[1] == row[4]
                && GiveReward(p, reward[2], int.Parse(reward[3]), int.Parse(reward[4]), items, equipments))
            {
                received.Add(int.Parse(reward[0]));
            }
        }
        JObject o = Ok();
        p.AddTotalsJson(o);
        o["ItemData"] = items;
        o["EquipmentData"] = equipments;
        o["AvatarData"] = new JArray();
        o["GuildMember"] = MemberJson(g, p);
        o["ReceivedGuildBox"] = received;
        o["BonusHeroPoint"] = 0;
        return o;
    }

    // ---- guild shop ----------------------------------------------------------------------

    private DateTime _guildShopDay = DateTime.Today;

    // A guild shop call of a member: the change (null: none; it answers an error text, or null), then the list.
    private JObject GuildShop(Ctx ctx, Func<Ctx, JObject, string> change)
    {
        PlayerState p = ctx.Player;
        if (MembersGuild(ctx) == null)
        {
            return Error("not guild member");
        }
        if (DateTime.Today != _guildShopDay)
        {
            _guildShopDay = DateTime.Today;
            foreach (PlayerState q in _players.Values) q.GuildShopBought.Clear();
        }
        JObject o = Ok();
        string err = change != null ? change(ctx, o) : null;
        if (err != null)
        {
            return Error(err);
        }
        JArray list = new JArray();
        foreach (string[] r in _tables.Cells("GuildShopTable"))
        {
            if (r.Length < 7) continue;
            int id = int.Parse(r[0]), bought, limit = int.Parse(r[6]);
            p.GuildShopBought.TryGetValue(id, out bought);
            JObject item = new JObject();
            item["UniqueID"] = id;
            item["ShopId"] = id;
            item["RewardType"] = r[1];
            item["RewardID"] = int.Parse(r[2]);
            item["RewardCount"] = int.Parse(r[3]);
            item["PriceType"] = int.Parse(r[4]);
            item["BuyPrice"] = int.Parse(r[5]);
            item["Buylimit"] = limit;
            item["BuyCount"] = bought;
            item["CanBuy"] = bought < limit;
            list.Add(item);
        }
        o["ShowItemCount"] = list.Count;
        o["RenewHeroPoint"] = GuildShopRenewPoint;
        o["NextResetTime"] = Time(_guildShopDay.AddDays(1));
        o["LastResetTime"] = Time(_guildShopDay);
        o["HeroPoint"] = p.HeroPoint;
        o["ShopList"] = list;
        return o;
    }

    private string GuildShopBuy(Ctx ctx, JObject o)
    {
        PlayerState p = ctx.Player;
        string[] r = _tables.Cells("GuildShopTable").Find(x => x.Length >= 7 && x[0] == ctx.Form("UniqueID"));
        if (r == null) return "no such goods";
        int id = int.Parse(r[0]), bought, price = int.Parse(r[5]);
        p.GuildShopBought.TryGetValue(id, out bought);
        if (bought >= int.Parse(r[6])) return "sold out";
        if (p.HeroPoint < price) return "not enough hero point";
        p.HeroPoint -= price;
        p.GuildShopBought[id] = bought + 1;
        JArray items = new JArray(), equipments = new JArray();
        GiveReward(p, r[1], int.Parse(r[2]), int.Parse(r[3]), items, equipments);
        p.AddTotalsJson(o);
        o["ItemData"] = items;
        o["EquipmentData"] = equipments;
        o["AvatarData"] = new JArray();
        return null;
    }

    private string GuildShopRenew(Ctx ctx, JObject o)
    {
        PlayerState p = ctx.Player;
        if (p.HeroPoint < GuildShopRenewPoint) return "not enough hero point";
        p.HeroPoint -= GuildShopRenewPoint;
        p.GuildShopBought.Clear();
        return null;
    }
}
