using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Tests.Start
{
    // A second player on the same server stand-in, sending the HTTP calls its own game client sends: sign-in, the
    // account, a name, characters and the points its village reports for them.
    internal sealed class OtherPlayer
    {
        private readonly HttpClient _http;
        public readonly string UserId;
        public readonly string UserCode;

        public OtherPlayer(int port, string userId, string name)
        {
            _http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            _http.BaseAddress = new System.Uri("http://127.0.0.1:" + port);
            UserId = userId;
            Call("/login", "UserID", userId);
            UserCode = (string)Call("/player/create")["UserCode"];
            Call("/player/changenickname", "AccountName", name);
        }

        public JObject Call(string uri, params string[] fields)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            HttpResponseMessage reply = _http.PostAsync(uri, new FormUrlEncodedContent(form)).Result;
            return JObject.Parse(reply.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Creates a character of the class and reports its attack and defence points; its GUID.</summary>
        public string AddCharacter(int classType, string name, long attack, long defence)
        {
            string guid = (string)Call("/character/create", "Class", classType.ToString(), "CharacterName", name)["GUID"];
            var points = new JArray(new JObject { ["CharacterGUID"] = guid, ["OffensivePoint"] = attack, ["DefensivePoint"] = defence });
            Call("/ranking/update/classes", "ClassPointList", points.ToString());
            return guid;
        }
    }
}
