using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Tests.Social
{
    // A second player beside the game under test: signs in to the same server stand-in over HTTP, as another device
    // would, and makes its calls by their paths and form fields.
    internal sealed class OtherPlayer
    {
        private readonly HttpClient _http;
        private readonly string _base;

        public string UserId;
        public string UserCode;

        public OtherPlayer(int port, string userId, string name)
        {
            _http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            _base = "http://127.0.0.1:" + port;
            UserId = userId;
            Call("/login", "UserID", userId);
            UserCode = (string)Call("/player/create")["UserCode"];
            Call("/player/changenickname", "AccountName", name);
        }

        public JObject Call(string path, params string[] fields)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            HttpResponseMessage reply = _http.PostAsync(_base + path, new FormUrlEncodedContent(form)).Result;
            return JObject.Parse(reply.Content.ReadAsStringAsync().Result);
        }
    }
}
