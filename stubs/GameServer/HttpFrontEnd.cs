// Stand-in for the game's server: a small HTTP/1.1 front end on a TcpListener bound to 127.0.0.1.
// Reads one request at a time per connection (keep-alive), hands the path, form fields and cookies
// to the API, and writes the JSON reply with any Set-Cookie headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal sealed class HttpRequestData
{
    public string Method;
    public string Path;
    public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Form = new Dictionary<string, string>();
    public Dictionary<string, string> Cookies = new Dictionary<string, string>();
}

internal sealed class HttpReply
{
    public int Status = 200;
    public string Body = "{}";
    public string ContentType = "application/json; charset=utf-8";
    public List<string> SetCookies = new List<string>();
}

internal sealed class HttpFrontEnd : LoopbackListener
{
    private const int MaxHeaderBytes = 64 * 1024;
    private const int MaxBodyBytes = 8 * 1024 * 1024;

    private readonly Func<HttpRequestData, HttpReply> _handler;
    private readonly List<TcpClient> _clients = new List<TcpClient>();

    public HttpFrontEnd(Func<HttpRequestData, HttpReply> handler)
        : base("http")
    {
        _handler = handler;
    }

    public void Stop()
    {
        StopListening();
        lock (_clients)
        {
            foreach (TcpClient c in _clients)
            {
                c.Close();
            }
            _clients.Clear();
        }
    }

    protected override ThreadStart Accept(TcpClient tcp)
    {
        lock (_clients)
        {
            _clients.Add(tcp);
        }
        return () => Serve(tcp);
    }

    private void Serve(TcpClient tcp)
    {
        try
        {
            using (NetworkStream stream = tcp.GetStream())
            {
                while (_running)
                {
                    bool keepAlive;
                    HttpRequestData req = ReadRequest(stream, out keepAlive);
                    if (req == null)
                    {
                        break;
                    }
                    HttpReply reply;
                    try
                    {
                        reply = _handler(req);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("GameServer: " + req.Path + ": " + e);
                        reply = new HttpReply();
                        reply.Status = 500;
                        reply.Body = "{\"success\":false,\"err\":\"server error\"}";
                    }
                    WriteReply(stream, reply, keepAlive);
                    if (!keepAlive)
                    {
                        break;
                    }
                }
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        finally
        {
            lock (_clients)
            {
                _clients.Remove(tcp);
            }
            tcp.Close();
        }
    }

    private static HttpRequestData ReadRequest(Stream stream, out bool keepAlive)
    {
        keepAlive = false;
        // Header block, byte by byte up to the blank line.
        List<byte> head = new List<byte>();
        while (true)
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                return null;
            }
            head.Add((byte)b);
            int n = head.Count;
            if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
            {
                break;
            }
            if (n > MaxHeaderBytes)
            {
                return null;
            }
        }

        string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] first = lines[0].Split(' ');
        if (first.Length < 3)
        {
            return null;
        }

        HttpRequestData req = new HttpRequestData();
        req.Method = first[0].ToUpperInvariant();
        string target = first[1];
        string query = string.Empty;
        int q = target.IndexOf('?');
        if (q >= 0)
        {
            query = target.Substring(q + 1);
            target = target.Substring(0, q);
        }
        req.Path = target;
        for (int i = 1; i < lines.Length; ++i)
        {
            int colon = lines[i].IndexOf(':');
            if (colon > 0)
            {
                req.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
        }

        string connection;
        req.Headers.TryGetValue("Connection", out connection);
        keepAlive = first[2] == "HTTP/1.1"
            ? !string.Equals(connection, "close", StringComparison.OrdinalIgnoreCase)
            : string.Equals(connection, "keep-alive", StringComparison.OrdinalIgnoreCase);

        string expect;
        if (req.Headers.TryGetValue("Expect", out expect) && string.Equals(expect, "100-continue", StringComparison.OrdinalIgnoreCase))
        {
            byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
            stream.Write(cont, 0, cont.Length);
        }

        string lengthText;
        int length = 0;
        if (req.Headers.TryGetValue("Content-Length", out lengthText))
        {
            int.TryParse(lengthText, out length);
        }
        if (length < 0 || length > MaxBodyBytes)
        {
            return null;
        }
        byte[] body = new byte[length];
        stream.ReadExactly(body);

        ParseForm(query, req.Form);
        string contentType;
        req.Headers.TryGetValue("Content-Type", out contentType);
        if (length > 0 && (contentType == null || contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)))
        {
            ParseForm(Encoding.UTF8.GetString(body), req.Form);
        }

        string cookieHeader;
        if (req.Headers.TryGetValue("Cookie", out cookieHeader))
        {
            foreach (string part in cookieHeader.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0)
                {
                    req.Cookies[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
                }
            }
        }
        return req;
    }

    private static void ParseForm(string text, Dictionary<string, string> form)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int eq = pair.IndexOf('=');
            string key = eq >= 0 ? pair.Substring(0, eq) : pair;
            string value = eq >= 0 ? pair.Substring(eq + 1) : string.Empty;
            form[Unescape(key)] = Unescape(value);
        }
    }

    private static string Unescape(string s)
    {
        return Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    private static void WriteReply(Stream stream, HttpReply reply, bool keepAlive)
    {
        byte[] body = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
        StringBuilder sb = new StringBuilder();
        sb.Append("HTTP/1.1 ").Append(reply.Status).Append(reply.Status == 200 ? " OK" : " Error").Append("\r\n");
        sb.Append("Content-Type: ").Append(reply.ContentType).Append("\r\n");
        sb.Append("Content-Length: ").Append(body.Length).Append("\r\n");
        foreach (string cookie in reply.SetCookies)
        {
            sb.Append("Set-Cookie: ").Append(cookie).Append("\r\n");
        }
        sb.Append(keepAlive ? "Connection: keep-alive\r\n" : "Connection: close\r\n");
        sb.Append("\r\n");
        byte[] head = Encoding.ASCII.GetBytes(sb.ToString());
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
        stream.Flush();
    }
}
