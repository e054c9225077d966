using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Sends the game's HTTP API requests: each request's form params are POSTed to host + uri, the
/// JSON reply is parsed by the request, its HandleResponse runs as a coroutine, then onReceive
/// (or onError) is called. Requests go out one at a time in the order they were sent; an error on
/// a request whose clearOnError is set drops the requests still buffered behind it.
/// The host is the index host from BuildSettings, replaced by the /version reply (SetIndexHost)
/// and the /login reply (gameHost); /version itself goes to the host it names.
/// </summary>
public class ApiClient : MonoBehaviour
{
    public delegate void OnRecvHandler(object req, ApiClient client);

    private static ApiClient _instance = null;

    public static ApiClient instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ApiClient");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ApiClient>();
            }
            return _instance;
        }
    }

    public bool loggedIn = false;

    // Text of the last finished request and its reply, for the handlers' logs.
    public string debugLogString = string.Empty;

    private string _gameHost = string.Empty;

    /// <summary>
    /// Host of the game API; falls back to BuildSettings.baseHost until a reply names one.
    /// </summary>
    public string gameHost
    {
        get
        {
            if (string.IsNullOrEmpty(_gameHost))
            {
                BuildSettings settings = Resources.Load("Settings/BuildSettings") as BuildSettings;
                if (settings != null)
                {
                    return settings.baseHost;
                }
            }
            return _gameHost;
        }
        set { _gameHost = value; }
    }

    private class PendingRequest
    {
        public APIRequest request;
        public bool activeIndicator;
    }

    private readonly Queue<PendingRequest> _bufferedRequests = new Queue<PendingRequest>();
    private bool _processing = false;

    private HttpClient _http;
    private CookieContainer _cookies = new CookieContainer();

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
    }

    private HttpClient http
    {
        get
        {
            if (_http == null)
            {
                HttpClientHandler handler = new HttpClientHandler();
                handler.UseCookies = false;
                handler.AllowAutoRedirect = false;
                _http = new HttpClient(handler);
                _http.Timeout = Timeout.InfiniteTimeSpan;
            }
            return _http;
        }
    }

    /// <summary>
    /// The /version reply names the game server; later requests go there.
    /// </summary>
    public void SetIndexHost(string host)
    {
        if (!string.IsNullOrEmpty(host))
        {
            gameHost = host;
        }
    }

    /// <summary>
    /// Drops the session cookies, so the next request starts a new session.
    /// </summary>
    public void ClearCookie()
    {
        _cookies = new CookieContainer();
    }

    public void SendPacket(APIRequest req, OnRecvHandler onReceive)
    {
        SendPacket(req, onReceive, null, false, false);
    }

    public void SendPacket(APIRequest req, OnRecvHandler onReceive, bool activeIndicator)
    {
        SendPacket(req, onReceive, null, activeIndicator, false);
    }

    public void SendPacket(APIRequest req, OnRecvHandler onReceive, OnRecvHandler onError, bool activeIndicator)
    {
        SendPacket(req, onReceive, onError, activeIndicator, false);
    }

    /// <summary>
    /// Queues the request. With activeIndicator the loading indicator is raised for it until its
    /// reply is in. With hideToast a failed connection shows no toast.
    /// </summary>
    public void SendPacket(APIRequest req, OnRecvHandler onReceive, OnRecvHandler onError, bool activeIndicator, bool hideToast)
    {
        if (req == null)
        {
            return;
        }

        req.onReceive = onReceive;
        req.onError = onError;
        req.activeIndicator = activeIndicator;
        req.hideToast = req.hideToast || hideToast;

        if (activeIndicator)
        {
            Overlay.instance.ActivateLoadingIndicatorReq(req);
        }

        PendingRequest pending = new PendingRequest();
        pending.request = req;
        pending.activeIndicator = activeIndicator;
        _bufferedRequests.Enqueue(pending);

        if (!_processing)
        {
            StartCoroutine(ProcessRequests());
        }
    }

    private IEnumerator ProcessRequests()
    {
        _processing = true;
        while (_bufferedRequests.Count > 0)
        {
            PendingRequest pending = _bufferedRequests.Dequeue();
            yield return StartCoroutine(Process(pending.request));
        }
        _processing = false;
    }

    private string HostOf(APIRequest req)
    {
        string host = req.host;
        if (string.IsNullOrEmpty(host))
        {
            PktVersionInfo versionInfo = req as PktVersionInfo;
            host = versionInfo != null ? versionInfo.hostURL : gameHost;
        }
        if (string.IsNullOrEmpty(host))
        {
            return string.Empty;
        }
        if (!host.StartsWith("http://") && !host.StartsWith("https://"))
        {
            host = "http://" + host;
        }
        return host.TrimEnd('/');
    }

    private IEnumerator Process(APIRequest req)
    {
        bool networkError = false;

        if (!req.Validate(this))
        {
            req.responseErrorText = "Invalid request";
        }
        else
        {
            string host = HostOf(req);
            if (string.IsNullOrEmpty(host))
            {
                networkError = true;
                req.responseErrorText = "No server address";
            }
            else
            {
                Uri url = new Uri(host + req.uri);
                HttpRequestMessage message = new HttpRequestMessage(string.Equals(req.method, "GET", StringComparison.OrdinalIgnoreCase) ? HttpMethod.Get : HttpMethod.Post, url);
                if (message.Method == HttpMethod.Post)
                {
                    message.Content = new FormUrlEncodedContent(req.param);
                }
                string cookieHeader = _cookies.GetCookieHeader(url);
                if (!string.IsNullOrEmpty(cookieHeader))
                {
                    message.Headers.Add("Cookie", cookieHeader);
                }

                CancellationTokenSource cancel = new CancellationTokenSource();
                Task<HttpResponseMessage> sendTask = http.SendAsync(message, cancel.Token);
                Stopwatch watch = Stopwatch.StartNew();
                while (!sendTask.IsCompleted && watch.Elapsed.TotalSeconds < req.timeout)
                {
                    yield return null;
                }

                if (!sendTask.IsCompleted)
                {
                    cancel.Cancel();
                    networkError = true;
                    req.responseErrorText = "Timeout";
                }
                else if (sendTask.IsFaulted || sendTask.IsCanceled)
                {
                    networkError = true;
                    req.responseErrorText = "Network Error";
                }
                else
                {
                    HttpResponseMessage response = sendTask.Result;
                    IEnumerable<string> setCookies;
                    if (response.Headers.TryGetValues("Set-Cookie", out setCookies))
                    {
                        foreach (string setCookie in setCookies)
                        {
                            try
                            {
                                _cookies.SetCookies(url, setCookie);
                            }
                            catch (CookieException)
                            {
                            }
                        }
                    }

                    Task<string> readTask = response.Content.ReadAsStringAsync();
                    while (!readTask.IsCompleted && watch.Elapsed.TotalSeconds < req.timeout)
                    {
                        yield return null;
                    }

                    if (!readTask.IsCompleted || readTask.IsFaulted || readTask.IsCanceled)
                    {
                        cancel.Cancel();
                        networkError = true;
                        req.responseErrorText = readTask.IsCompleted ? "Network Error" : "Timeout";
                    }
                    else
                    {
                        req.responseText = readTask.Result ?? string.Empty;
                        if (!response.IsSuccessStatusCode)
                        {
                            req.responseErrorText = "HTTP " + (int)response.StatusCode;
                        }
                        ReadReply(req);
                    }
                }
                watch.Stop();
            }
        }

        debugLogString = req.uri + " : " + (req.IsError() ? "error " + req.responseErrorText + " " : string.Empty) + req.responseText;

        if (req.IsError())
        {
            if (networkError && !req.hideToast)
            {
                Overlay.instance.ActivateToastMessage(req.responseErrorText);
            }
            yield return StartCoroutine(req.HandleError(this));

            if (req.clearOnError)
            {
                ClearBufferedRequests();
            }
        }
        else
        {
            yield return StartCoroutine(req.HandleResponse(this));
        }

        // The reply is in: its indicator comes down before the handler runs (handlers that lower it find it gone).
        if (req.activeIndicator)
        {
            Overlay.instance.DeactivateLoadingIndicatorReq(req);
        }

        OnRecvHandler handler = req.IsError() && req.onError != null ? req.onError : req.onReceive;
        if (handler != null)
        {
            try
            {
                handler(req, this);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("ApiClient " + req.uri + ": " + e);
            }
        }
    }

    /// <summary>
    /// Reads the common success/err fields, then lets the request parse its own reply (also on a
    /// server error, whose reply carries success and err).
    /// </summary>
    private static void ReadReply(APIRequest req)
    {
        string json = req.responseText;
        if (string.IsNullOrEmpty(json))
        {
            if (!req.IsError())
            {
                req.responseErrorText = "Empty response";
            }
            req.SetError(req.responseErrorText);
            return;
        }

        try
        {
            req.ParseBaseRecvData(json);
        }
        catch (Exception e)
        {
            req.responseErrorText = "Invalid response: " + e.Message;
            req.SetError(req.responseErrorText);
            return;
        }

        if (req.baseRecvData != null && !req.baseRecvData.success && !req.IsError())
        {
            req.responseErrorText = string.IsNullOrEmpty(req.baseRecvData.err) ? "error" : req.baseRecvData.err;
        }

        try
        {
            req.Parse(json);
        }
        catch (Exception e)
        {
            if (!req.IsError())
            {
                req.responseErrorText = "Invalid response: " + e.Message;
            }
        }

        if (req.IsError())
        {
            req.SetError(req.responseErrorText);
        }
    }

    /// <summary>
    /// Drops the requests still waiting, and their loading indicators.
    /// </summary>
    private void ClearBufferedRequests()
    {
        while (_bufferedRequests.Count > 0)
        {
            PendingRequest pending = _bufferedRequests.Dequeue();
            if (pending.activeIndicator)
            {
                Overlay.instance.DeactivateLoadingIndicatorReq(pending.request);
            }
        }
    }

    void OnDestroy()
    {
        if (_http != null)
        {
            _http.Dispose();
            _http = null;
        }
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
