// Stand-in for the game's server: the start chain (version and server addresses, device-account
// sign-in, login, player load/create, nickname, mini-game, character creation, tutorial save)
// and the calls the game makes right after /player/load and on arriving in the village.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddStartRoutes()
    {
        On("/version", Version);
        On("/svrstatus/channel", ChannelStatus);
        On("/svrstatus/relay", RelayStatus);

        On("/gauth/udid", GAuthUdid);
        On("/gauth/register", GAuthRegister);
        On("/gauth/access_token", GAuthAccessToken);
        On("/access_token", FakeAccessToken);
        On("/gauth/email/register", EmailRegister);
        On("/gauth/email/registered_email", EmailRegistered);
        On("/gauth/email/migrate", EmailMigrate);
        On("/login", Login);

        OnPlayer("/player/create", CreatePlayer);
        OnPlayer("/player/load", ctx =>
        {
            RegenAdventurePoint(ctx.Player); // the energy's cool time (ApiStageExtras)
            return AddAdventurePointTimes(ctx.Player, ctx.Player.MyDataJson());
        });
        OnPlayer("/player/updatenickname", UpdateNickname);
        OnPlayer("/player/changenickname", ChangeNickname);
        OnPlayer("/player/getminigamestate", ctx =>
        {
            JObject o = Ok();
            o["CompleteMiniGame"] = ctx.Player.MiniGameComplete;
            o["RewardedMiniGame"] = ctx.Player.MiniGameRewarded;
            return o;
        });
        OnPlayer("/player/completeminigame", ctx =>
        {
            // The waves killed (CompleteStep) and whether one was (SuccessMiniGame); a success gives once the
            // rewards of MiniGameSetting's first CompleteStep rows, each of its Category (Gold, Cash, AdventurePoint).
            PlayerState p = ctx.Player;
            p.MiniGameComplete = true;
            int.TryParse(ctx.Form("CompleteStep"), out p.MiniGameStep);
            if (ctx.Form("SuccessMiniGame") == "True" && !p.MiniGameRewarded)
            {
                p.MiniGameRewarded = true;
                List<DataTables.Row> steps = _tables.Rows("MiniGameSetting", "MiniGameSettingData");
                foreach (DataTables.Row r in steps.GetRange(0, Math.Min(p.MiniGameStep, steps.Count)))
                {
                    GiveReward(p, "Etc", Array.IndexOf(new[] { null, "Gold", "Cash", "AdventurePoint" }, r.Str("Category")), r.Int("Value"), null, null);
                }
            }
            return Ok();
        });
        OnPlayer("/character/create", CreateCharacter);
        OnPlayer("/player/savetutorial", ctx =>
        {
            ctx.Player.TutorialSteps = ctx.Form("TutorialSteps");
            JObject o = Ok();
            o["TutorialSteps"] = ctx.Player.TutorialSteps;
            return o;
        });

        // Follow-up calls after /player/load.
        OnPlayer("/quest/cleardata", QuestClearData);
        OnPlayer("/quest/hardmode/effectlist", ctx =>
        {
            JObject o = Ok();
            o["EffectList"] = new JArray();
            o["LastResetTime"] = Time(DateTime.UtcNow.Date);
            o["NextResetTime"] = Time(DateTime.UtcNow.Date.AddDays(1));
            return o;
        });
        OnPlayer("/shop/periodshopinfo", ctx =>
        {
            JObject o = Ok();
            o["PriceItemId"] = 0;
            o["StartTime"] = Time(DateTime.UtcNow.Date);
            o["EndTime"] = Time(DateTime.UtcNow.Date.AddDays(7));
            o["PeriodShopList"] = new JArray();
            return o;
        });
        OnPlayer("/guild/getmyguild", ctx =>
        {
            JObject o = Ok();
            o["IsInGuild"] = false;
            return o;
        });

        // Village arrival: the other players with a character, as the village's neighbors (the game keeps as many as
        // its option allows).
        OnPlayer("/new/neighbor/load", ctx =>
        {
            JArray a = new JArray();
            foreach (PlayerState q in _players.Values)
            {
                if (q != ctx.Player && q.Created && MainCharacter(q) != null) a.Add(NeighborJson(q));
            }
            JObject o = Ok();
            o["NeighborDataList"] = a;
            return o;
        });
        OnPlayer("/player/ap", ctx =>
        {
            PlayerState p = ctx.Player;
            RegenAdventurePoint(p); // the story stage's energy cool time (ApiStageExtras)
            JObject o = Ok();
            o["AdventurePoint"] = p.AdventurePoint;
            o["AdventurePointMax"] = p.AdventurePointMax;
            return AddAdventurePointTimes(p, o);
        });
    }

    private string BaseUrl
    {
        get { return "http://127.0.0.1:" + _server.Port; }
    }

    private JObject Version(Ctx ctx)
    {
        JObject o = Ok();
        // 1 open (GameManager.OnGetCDNConfigFile: 0 down, -1 config error); 2 the service has ended (EServerState.Closed).
        o["server_state"] = _server.ServiceClosed ? 2 : 1;
        o["service_message"] = string.Empty;
        o["version_min"] = 1;
        o["version_current"] = 1;
        o["version_review"] = 0;
        JObject patch = new JObject();
        patch["version"] = 1;
        patch["revision"] = BaseUrl + "/patch/~PLATFORM~/";
        o["patch_url"] = new JArray(patch);
        o["game_server"] = BaseUrl;
        // The chat client takes a bare host and adds its own port; the relay address comes
        // from /svrstatus/relay.
        o["chat_server"] = "127.0.0.1";
        o["relay_server"] = "127.0.0.1";
        o["notice_url"] = BaseUrl + "/notice";
        o["faq_url"] = BaseUrl + "/faq";
        o["site_url"] = BaseUrl + "/site";
        o["player_url"] = BaseUrl + "/players";
        o["android_store_url"] = BaseUrl + "/store/android";
        o["apple_store_url"] = BaseUrl + "/store/ios";
        return o;
    }

    private JObject ChannelStatus(Ctx ctx)
    {
        JObject o = Ok();
        o["ChannelUserMax"] = 100;
        JObject status = new JObject();
        JArray counts = new JArray();
        int total = 0;
        for (uint ch = 1; ch <= RelayServer.ChatChannelCount; ++ch)
        {
            int n = _server.Relay.CountInChannel(ch);
            counts.Add(n);
            total += n;
        }
        status["USER_COUNT"] = total;
        status["CHANNEL_USER_COUNT"] = counts;
        o["ChannelStatus"] = status;
        return o;
    }

    private JObject RelayStatus(Ctx ctx)
    {
        JObject relay = new JObject();
        relay["ID"] = 1;
        relay["IP"] = "127.0.0.1";
        relay["PORT"] = _server.RelayPort;
        relay["USER_COUNT"] = _server.Relay.ConnectionCount;
        relay["CHANNEL_COUNT"] = RelayServer.ChatChannelCount;
        relay["LATEST_ACTIVE_TIME"] = Time(DateTime.UtcNow);
        JObject o = Ok();
        o["RelayStatus"] = new JArray(relay);
        return o;
    }

    // ---- device-account sign-in -----------------------------------------------------------

    private JObject GAuthUdid(Ctx ctx)
    {
        string device;
        if (!_devicesByVendorId.TryGetValue(ctx.Form("udid"), out device))
        {
            return Error("Missing UDID");
        }
        JObject o = new JObject();
        o["device_id"] = device;
        o["secret_key"] = "sk-" + device;
        o["platform"] = "android";
        return o;
    }

    private JObject GAuthRegister(Ctx ctx)
    {
        string idfv = ctx.Form("idfv");
        string device = "D" + Guid.NewGuid().ToString("N").Substring(0, 16);
        if (!string.IsNullOrEmpty(idfv))
        {
            _devicesByVendorId[idfv] = device;
        }
        JObject o = new JObject();
        o["device_id"] = device;
        return o;
    }

    private JObject GAuthAccessToken(Ctx ctx)
    {
        // A device account made on this machine is accepted as it is; an empty one is refused, and so
        // is a moved account's old device (EmailMigrate).
        string device = ctx.Form("device_id");
        string key;
        if (string.IsNullOrEmpty(device) || (_movedAccountKeys.TryGetValue(device, out key) && key != ctx.Form("secret_key")))
        {
            return Error("Reject authentication");
        }
        JObject o = new JObject();
        o["access_token"] = "at-" + Guid.NewGuid().ToString("N");
        o["expires_in"] = "3600";
        return o;
    }

    // ---- account migration by e-mail --------------------------------------------------------

    // A migrated device account's id, with the secret key of the device it moved to.
    private readonly Dictionary<string, string> _movedAccountKeys = new Dictionary<string, string>();

    private static JObject EmailError(string code, string message)
    {
        JObject o = Error(message);
        o["error_code"] = code;
        o["error_message"] = message;
        return o;
    }

    /// <summary>Links an e-mail and password to the device account, for a later migration.</summary>
    private JObject EmailRegister(Ctx ctx)
    {
        string device = ctx.Form("device_id");
        string email = ctx.Form("email").Trim();
        string password = ctx.Form("password");
        if (string.IsNullOrEmpty(device) || email.IndexOf('@') <= 0 || password.Length == 0)
        {
            return EmailError("400", "Invalid e-mail or password");
        }
        string[] owner;
        if (_emails.TryGetValue(email, out owner) && owner[0] != device)
        {
            return EmailError("409", "E-mail already registered");
        }
        _emails[email] = new[] { device, password };
        JObject o = Ok();
        o["error_code"] = string.Empty;
        o["error_message"] = string.Empty;
        return o;
    }

    private JObject EmailRegistered(Ctx ctx)
    {
        string device = ctx.Form("device_id");
        foreach (KeyValuePair<string, string[]> e in _emails)
        {
            if (e.Value[0] == device)
            {
                JObject o = Ok();
                o["email"] = e.Key;
                return o;
            }
        }
        // None registered: an empty address, not an error (an error would drop the requests the
        // game queued behind this one).
        JObject none = Ok();
        none["email"] = string.Empty;
        return none;
    }

    /// <summary>
    /// The device takes over the account registered under that e-mail and password: the reply
    /// names the account's device id, which the game then signs in with. The account moves: from
    /// then on only this device's secret key signs in with that id, so the old device's next
    /// sign-in is refused (/gauth/access_token "Reject authentication") and is no longer that account.
    /// </summary>
    private JObject EmailMigrate(Ctx ctx)
    {
        string[] owner;
        if (!_emails.TryGetValue(ctx.Form("email").Trim(), out owner) || owner[1] != ctx.Form("password"))
        {
            JObject err = EmailError("401", "Wrong e-mail or password");
            err["trial_counter"] = 1;
            err["expires_in"] = 0;
            return err;
        }
        _movedAccountKeys[owner[0]] = ctx.Form("secret_key");
        JObject o = Ok();
        o["old_device_id"] = owner[0];
        o["trial_counter"] = 0;
        o["expires_in"] = 0;
        return o;
    }

    private JObject FakeAccessToken(Ctx ctx)
    {
        if (string.IsNullOrEmpty(ctx.Form("UserID")))
        {
            return Error("Reject authentication");
        }
        JObject o = new JObject();
        o["access_token"] = "at-" + Guid.NewGuid().ToString("N");
        o["expires_in"] = "3600";
        return o;
    }

    /// <summary>
    /// The encrypted Payload is not read: the plain UserID field (the device account) is taken as
    /// the identity, as a device-account sign-in stand-in.
    /// </summary>
    private JObject Login(Ctx ctx)
    {
        string userId = ctx.Form("UserID");
        if (string.IsNullOrEmpty(userId))
        {
            return Error("Invalid account");
        }
        PlayerState p = GetOrAddPlayer(userId);
        StartSession(ctx, p);

        JObject o = Ok();
        o["GUID"] = p.Guid;
        o["UserID"] = p.UserId;
        o["AccountName"] = p.AccountName;
        o["CurrentServerTime"] = Time(DateTime.UtcNow);
        o["GameServerUrl"] = BaseUrl;
        o["Tracking"] = false;
        o["TrackingQuestIDs"] = new JArray();
        return o;
    }

    // ---- player ----------------------------------------------------------------------------

    private JObject CreatePlayer(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        if (!p.Created)
        {
            p.Created = true;
            p.Gold = 10000;
            // A new account starts with full energy, capped as its level's AccountLvTable row says.
            int maxAp;
            if (_tables.MaxApByLevel.TryGetValue(p.AccountLevel, out maxAp))
            {
                p.AdventurePointMax = maxAp;
            }
            // shop: a new account starts with crystals and period medals to buy with (diamonds come from the QA popup).
            p.Crystal = 300;
            p.AddItem(PeriodShopPriceItem, 10);
            p.AdventurePoint = p.AdventurePointMax;
            // No tutorial record yet: the game's own EventManager reads "[NONE]" as that.
            p.TutorialSteps = "[NONE]";
            // A new account finds one welcome mail waiting (1000 gold).
            AddMail(p, "Gold", 0, 1000);
            // skills: a new account starts with one skill reset ticket.
            p.AddItem(SkillResetItemId, 1);
            // crafting: steel ingots and Mether to make and compose with.
            AddCraftingStart(p);
        }
        return p.MyDataJson();
    }

    private string CheckNickname(PlayerState p, string name)
    {
        if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
        {
            return "Invalid nickname";
        }
        if (name.Length > 12)
        {
            return "Nickname too long";
        }
        foreach (PlayerState other in _players.Values)
        {
            if (other != p && string.Equals(other.AccountName, name, StringComparison.OrdinalIgnoreCase))
            {
                return "Duplicate nickname";
            }
        }
        return null;
    }

    /// <summary>
    /// With UseItem "True" (the inventory's rename popup) one rename ticket (an etc item of use type
    /// AccountReNameTicket) is spent, and its stack comes back in ItemData; without a ticket the change is refused.
    /// </summary>
    private JObject UpdateNickname(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string name = ctx.Form("AccountName");
        string err = CheckNickname(p, name);
        if (err != null)
        {
            return Error(err);
        }
        JArray items = new JArray();
        if (ctx.Form("UseItem") == "True")
        {
            PlayerState.Item ticket = p.Items.Find(it => it.Count > 0 && IsRenameTicket(it.ItemId));
            if (ticket == null)
            {
                return Error("No rename ticket");
            }
            ticket.Count--;
            items.Add(PlayerState.ItemJson(ticket));
            p.Items.RemoveAll(it => it.Count <= 0);
        }
        p.AccountName = name;
        JObject o = Ok();
        o["ItemData"] = items;
        return o;
    }

    private bool IsRenameTicket(int itemId)
    {
        DataTables.Row row;
        return _tables.EtcItems.TryGetValue(itemId, out row) && row.Str("UseType") == "AccountReNameTicket";
    }

    /// <summary>
    /// The first name is free; a later change waits the GeneralSetting cool time, answered as the game reads it
    /// (success, err "change cool time" and the last change's time).
    /// </summary>
    private JObject ChangeNickname(Ctx ctx)
    {
        string name = ctx.Form("AccountName");
        string err = CheckNickname(ctx.Player, name);
        if (err != null)
        {
            return Error(err);
        }
        JObject o;
        if (ctx.Player.LastNicknameChange != DateTime.MinValue
            && DateTime.UtcNow < ctx.Player.LastNicknameChange.AddDays(_tables.NicknameCoolDays))
        {
            o = Ok();
            o["err"] = "change cool time";
            o["LastChangedAt"] = Time(ctx.Player.LastNicknameChange);
            return o;
        }
        ctx.Player.AccountName = name;
        ctx.Player.LastNicknameChange = DateTime.UtcNow;
        o = Ok();
        o["LastChangedAt"] = Time(ctx.Player.LastNicknameChange);
        return o;
    }

    private static int NormalizeClass(int cls)
    {
        // The game may send a class family (1..6) or a class (101, 201, ...).
        return cls > 0 && cls < 100 ? cls * 100 + 1 : cls;
    }

    private JObject CreateCharacter(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        if (ctx.Form("CharacterName").Trim().Length == 0)
        {
            return Error("Invalid character name");
        }
        if (c == null)
        {
            int cls = NormalizeClass(ctx.FormInt("Class"));
            // One character of each class (the game finds a player's character by its class).
            if (p.Characters.Exists(other => other.Class == cls))
            {
                return Error("Class already created");
            }
            if (!_tables.DefaultParts.ContainsKey(cls) && _tables.DefaultParts.Count > 0)
            {
                return Error("Invalid class");
            }
            c = new PlayerState.Character();
            c.Guid = p.NewKey();
            c.Class = cls;
            c.PartyPos = p.Characters.Count == 0 ? 0 : -1;
            p.Characters.Add(c);
            GiveBaseSkills(c); // skills: the class's base skills

            List<int> parts;
            if (_tables.DefaultParts.TryGetValue(cls, out parts))
            {
                foreach (int id in parts)
                {
                    PlayerState.Equipment e = p.AddEquipment(id);
                    e.CharacterGuid = c.Guid;
                    c.EquipSets[0][_tables.SlotOf(id)] = e.Guid;
                }
            }
            GiveStartingCostumes(p, c); // costumes
        }

        c.Name = ctx.Form("CharacterName");
        SetIfGiven(ctx, "EyeColor", ref c.EyeColor);
        SetIfGiven(ctx, "HairColor1", ref c.HairColor1);
        SetIfGiven(ctx, "HairColor2", ref c.HairColor2);
        SetIfGiven(ctx, "HairColor3", ref c.HairColor3);
        SetIfGiven(ctx, "FaceType", ref c.FaceType);
        SetIfGiven(ctx, "HairType", ref c.HairType);
        float f;
        if (float.TryParse(ctx.Form("HairShininess"), out f))
        {
            c.HairShininess = f;
        }
        if (float.TryParse(ctx.Form("HairIntensity"), out f))
        {
            c.HairIntensity = f;
        }

        JObject o = p.CharacterJson(c);
        o["success"] = true;
        o["err"] = string.Empty;
        return o;
    }

    private static void SetIfGiven(Ctx ctx, string name, ref string field)
    {
        string v = ctx.Form(name);
        if (!string.IsNullOrEmpty(v))
        {
            field = v;
        }
    }

    private JObject QuestClearData(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (PlayerState.ClearedQuest q in ctx.Player.ClearedQuests.Values)
        {
            JObject e = new JObject();
            e["ChapterID"] = q.ChapterId;
            e["QuestID"] = q.QuestId;
            e["QuestScore"] = new JArray(q.Score);
            list.Add(e);
        }
        JObject o = Ok();
        o["QuestClearData"] = list;
        o["StarRewardData"] = StarRewardList(ctx.Player);
        return o;
    }
}
