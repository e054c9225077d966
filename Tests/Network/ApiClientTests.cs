/*
 * Runs the client's request path against a local HttpListener served on a background thread. The
 * listener records each request as method, path and body, and answers with whatever _reply and
 * _status return for the path. Each test swaps those two functions to shape the replies and pumps
 * engine frames with RunUntil until a callback fires. It then compares the recorded requests and
 * what reached the success or error handler. The constructor starts the listener before the engine
 * is initialised from a fresh temp data folder whose settings point the base host at it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
    // Requests go out through MetaNetworkManager and ApiClient to a listener the test starts on 127.0.0.1, named by
    // the BuildSettings data asset of the test's own data folder (and then by the /version reply).
    public class ApiClientTests : IDisposable
    {
        /// <summary>
        /// Closed in Dispose, which also ends the Serve thread.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Holds the requests seen, as "METHOD path body"; the server thread writes them under a
        /// lock and the tests read them.
        /// </summary>
        private readonly List<string> _seen = new List<string>();
        private readonly int _port;
        /// <summary>
        /// Both functions are read on the server thread for every request, so a test can change the
        /// replies between sends.
        /// </summary>
        private Func<string, int> _status = path => 200;
        private Func<string, string> _reply = path => "{\"success\":true}";

        public ApiClientTests()
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once so the
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            _listener.Start();
            // A background thread, so a GetContext that is still blocked does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();

            // A folder unique to this instance, so tests share neither settings nor save data.
            string data = Path.Combine(Path.GetTempPath(), "t1-net-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Settings"));
            File.WriteAllText(Path.Combine(data, "Settings", "BuildSettings.txt"), "baseHost: http://127.0.0.1:" + _port + "\n");
            File.WriteAllText(Path.Combine(data, "Settings", "CDNSettings.txt"), "CDNConfigServerSelection: Default\n");
            EngineLoop.Reset();
            EngineLoop.Init(data, Path.Combine(data, "save"));
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = _listener.GetContext();
                    // The body is read in full before replying, so it can be recorded with the
                    // request.
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    string path = ctx.Request.Url.AbsolutePath;
                    lock (_seen) _seen.Add(ctx.Request.HttpMethod + " " + path + " " + body);
                    byte[] reply = Encoding.UTF8.GetBytes(_reply(path));
                    // The status is set before the body is written, since HttpListener sends the
                    // headers with the first write.
                    ctx.Response.StatusCode = _status(path);
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        /// <summary>
        /// Pumps engine frames until done holds or 5 seconds pass, sleeping 5 ms between frames so
        /// the server thread can answer. If done still does not hold, the test fails.
        /// </summary>
        private static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 5)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(5);
            }
            Assert.True(done(), "no reply within 5 s");
        }

        [Fact]
        public void VersionReplyNamesTheGameHostAndTheMailListFromThereReachesItsHandler()
        {
            // /version names a game server under /game on the same listener, and every other path
            // gets a mail list. That list's MailTotalCount of 2 is read as sent, even though only
            // one mail is listed.
            _reply = path => path == "/version"
                ? "{\"server_state\":1,\"version_min\":0,\"version_current\":0,\"patch_url\":[],\"game_server\":\"http://127.0.0.1:" + _port + "/game\"}"
                : "{\"success\":true,\"MailTotalCount\":2,\"MailData\":[{\"GUID\":\"m-1\",\"EndTime\":\"2030-01-01 00:00:00\",\"Opened\":0,\"Gold\":150}]}";
            new GameObject("GameManager").AddComponent<GameManager>().enabled = false; // Awake only, no title mode

            PatchManager.Instance.SendVersionInfo("http://127.0.0.1:" + _port, "live");
            // Waits until the version reply has been handled: one request has been seen and the
            // client's game host has switched to the /game address.
            RunUntil(() => _seen.Count == 1 && ApiClient.instance.gameHost.EndsWith("/game"));
            PktMailList got = null;
            MetaNetworkManager.SendMailList((req, client) => got = (PktMailList)req, false);
            RunUntil(() => got != null);

            // The mail list went to the game host from the version reply, not to the base host,
            // and was sent with an empty body.
            Assert.Equal(new[] { "POST /version server=live", "POST /game/mail/list " }, _seen);
            Assert.False(got.IsError());
            Assert.Equal(2, got.response.MailTotalCount);
            Assert.Equal("m-1", got.response.MailData[0].GUID);
            Assert.Equal(150, got.response.MailData[0].Gold);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ServerErrorAndHttpFailureReachOnErrorAndDropTheRequestsBehind()
        {
            _reply = path => "{\"success\":false,\"err\":\"banned device\"}";
            var errors = new List<APIRequest>();
            int replies = 0;

            // Every path gets the same reply, so the auth call fails with the server's err text
            // and the mail list queued behind it is never sent.
            MetaNetworkManager.Send_gAuthUDID((req, client) => replies++, (req, client) => errors.Add((APIRequest)req), "device-7", false);
            MetaNetworkManager.SendMailList((req, client) => replies++, false);
            RunUntil(() => errors.Count == 1);
            EngineLoop.RunFrames(5); // the mail list queued behind the failed request is dropped, never sent

            Assert.Equal(new[] { "POST /gauth/udid udid=device-7" }, _seen);
            Assert.Equal("banned device", errors[0].responseErrorText);
            Assert.Equal(0, replies);

            // An HTTP failure is an error even when its body reads as a reply.
            _reply = path => "{}";
            // The body is valid JSON, so only the status makes this an error.
            _status = path => 500;
            MetaNetworkManager.Send_gAuthUDID((req, client) => replies++, (req, client) => errors.Add((APIRequest)req), "device-8", false);
            RunUntil(() => errors.Count == 2);

            Assert.Equal("HTTP 500", errors[1].responseErrorText);

            // No server at all.
            _listener.Close();
            // With the listener closed, the connection itself fails, and the error text is Network
            // Error rather than an HTTP status.
            MetaNetworkManager.Send_gAuthUDID((req, client) => replies++, (req, client) => errors.Add((APIRequest)req), "device-9", false);
            RunUntil(() => errors.Count == 3);

            Assert.Equal("Network Error", errors[2].responseErrorText);
            // No success handler ran across the three failures and the dropped mail list.
            Assert.Equal(0, replies);
            Assert.Empty(EngineLoop.Exceptions); // the toast for a failed connection included
        }
    }
}
