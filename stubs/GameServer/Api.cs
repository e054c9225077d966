// Stand-in for the game's server: the HTTP API. Each path takes the request's form fields and
// answers JSON shaped as the game's reply class for that path reads it (PacketBase success/err,
// then the fields of the Json* class). The player is found by the session cookie that /login
// sets. Read-only paths the stand-in keeps no state for answer an empty, well-formed reply
// (ReplyDefaults); other paths of the game not served here answer "not available on this
// server"; unknown paths answer {"success":false,"err":"unknown api"}. Always HTTP 200.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private const string SessionCookie = "SID";

    internal sealed class Ctx
    {
        public DataTables.Row Fields; // the request's form fields, read as a table row
        public HttpReply Reply;
        public PlayerState Player;

        public string Form(string name)
        {
            return Fields.Str(name);
        }

        public int FormInt(string name)
        {
            return Fields.Int(name);
        }

        public long FormLong(string name)
        {
            return Fields.Long(name);
        }
    }

    private sealed class Route
    {
        public Func<Ctx, JObject> Handler;
        public bool NeedsPlayer;
    }

    private readonly GameServer _server;
    private readonly DataTables _tables;
    private readonly object _sync = new object();
    private readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>();
    private readonly Dictionary<string, PlayerState> _players = new Dictionary<string, PlayerState>();
    private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
    private readonly Dictionary<string, string> _devicesByVendorId = new Dictionary<string, string>();
    private readonly Dictionary<string, string[]> _emails = new Dictionary<string, string[]>();
    private readonly Dictionary<string, int[]> _agesByDevice = new Dictionary<string, int[]>();
    private long _nextNumber = 1;
    private long _nextMailId = 1;

    public Api(GameServer server, DataTables tables)
    {
        _server = server;
        _tables = tables;
        AddStartRoutes();
        AddJobRoutes();
        AddQuestRoutes();
        AddRealtimeRoutes();
        AddItemRoutes();
        AddShopRoutes();
        AddRewardRoutes();
        AddSocialRoutes();
        AddSkillRoutes();
        AddCostumeRoutes();
        AddEventQuestRoutes();
        AddStageExtraRoutes();
        AddCraftingRoutes();
    }

    private void On(string path, Func<Ctx, JObject> handler)
    {
        _routes[path] = new Route { Handler = handler, NeedsPlayer = false };
    }

    private void OnPlayer(string path, Func<Ctx, JObject> handler)
    {
        _routes[path] = new Route { Handler = handler, NeedsPlayer = true };
    }

    // ---- reply helpers ---------------------------------------------------------------------

    public static JObject Ok()
    {
        JObject o = new JObject();
        o["success"] = true;
        o["err"] = string.Empty;
        return o;
    }

    public static JObject Error(string err)
    {
        JObject o = new JObject();
        o["success"] = false;
        o["err"] = err;
        return o;
    }

    public static string Time(DateTime t)
    {
        return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    // ---- dispatch --------------------------------------------------------------------------

    public HttpReply Handle(HttpRequestData req)
    {
        HttpReply reply = new HttpReply();
        if (req.Path.StartsWith("/patch/", StringComparison.Ordinal))
        {
            // A movie is a blank placeholder; so is an asset bundle of the manifest, of its listed size.
            bool movie = req.Path.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase);
            long size;
            bool bundle = _tables.BundleSizes.TryGetValue(req.Path.Substring(req.Path.LastIndexOf('/') + 1), out size);
            reply.Status = movie || bundle ? 200 : 404;
            reply.ContentType = movie ? "video/mp4" : bundle ? "application/octet-stream" : "text/plain";
            reply.Body = bundle ? new string('\0', (int)size) : string.Empty;
            if (_server.Verbose)
            {
                Console.WriteLine("GameServer: " + req.Path + " -> " + reply.Status + ", " + reply.Body.Length + " bytes");
            }
            return reply;
        }
        JObject body;
        lock (_sync)
        {
            Route route;
            JObject defaults;
            if (_routes.TryGetValue(req.Path, out route))
            {
                Ctx ctx = new Ctx();
                ctx.Fields = new DataTables.Row(req.Form);
                ctx.Reply = reply;
                ctx.Player = SessionPlayer(req);
                if (route.NeedsPlayer && ctx.Player == null)
                {
                    body = Error("Session expired");
                }
                else
                {
                    body = route.Handler(ctx);
                    RecordServed(ctx, req.Path, body); // rewards: the server's record of the player's calls
                }
            }
            else if (ReplyDefaults.TryGet(req.Path, out defaults))
            {
                body = SessionPlayer(req) == null ? Error("Session expired") : defaults;
            }
            else if (ReplyDefaults.IsKnown(req.Path))
            {
                body = Error("not available on this server");
            }
            else
            {
                body = Error("unknown api");
            }
        }
        reply.Body = body.ToString(Formatting.None);
        if (_server.Verbose)
        {
            Console.WriteLine("GameServer: " + req.Path + " " + JsonConvert.SerializeObject(req.Form) + " -> " + reply.Body);
        }
        return reply;
    }

    private PlayerState SessionPlayer(HttpRequestData req)
    {
        string sid;
        string userId;
        PlayerState p;
        if (req.Cookies.TryGetValue(SessionCookie, out sid) && _sessions.TryGetValue(sid, out userId)
            && _players.TryGetValue(userId, out p))
        {
            return p;
        }
        return null;
    }

    private PlayerState GetOrAddPlayer(string userId)
    {
        PlayerState p;
        if (!_players.TryGetValue(userId, out p))
        {
            p = new PlayerState(userId, _nextNumber++);
            _players[userId] = p;
        }
        return p;
    }

    private void StartSession(Ctx ctx, PlayerState p)
    {
        string sid = Guid.NewGuid().ToString("N");
        _sessions[sid] = p.UserId;
        ctx.Player = p;
        ctx.Reply.SetCookies.Add(SessionCookie + "=" + sid + "; Path=/; HttpOnly");
    }

    private void AddMail(PlayerState p, string rewardType, int rewardId, int count)
    {
        PlayerState.Mail m = new PlayerState.Mail();
        m.MailId = _nextMailId++;
        m.RewardType = rewardType;
        m.RewardId = rewardId;
        m.RewardCount = count;
        p.Mails.Add(m);
    }
}
