// Stand-in for the game's server: one object serving the HTTP API and the realtime relay/chat
// socket on 127.0.0.1. Used by the console program (Program.cs) and, in-process, by tests.
using System;

public class GameServer
{
    private HttpFrontEnd _http;
    private RelayServer _relay;

    /// <summary>The HTTP port (http://127.0.0.1:Port/).</summary>
    public int Port { get; private set; }

    /// <summary>The relay/chat socket port.</summary>
    public int RelayPort { get; private set; }

    /// <summary>Prints every request and reply to the console.</summary>
    public bool Verbose { get; set; }

    /// <summary>The service has ended: /version says so (set from the command line, never by the game).</summary>
    public bool ServiceClosed { get; set; }

    internal RelayServer Relay
    {
        get { return _relay; }
    }

    /// <summary>
    /// Starts on 127.0.0.1: HTTP on <paramref name="port"/> (0 = a free port), the relay on port+1
    /// (a free one when port is 0). <paramref name="dataFolder"/> is the game's Resources folder
    /// whose Xmls/Tables seed the players.
    /// </summary>
    public void Start(int port, string dataFolder)
    {
        Start(port, dataFolder, port == 0 ? 0 : port + 1);
    }

    public void Start(int port, string dataFolder, int relayPort)
    {
        if (_http != null)
        {
            throw new InvalidOperationException("GameServer already started");
        }
        DataTables tables = new DataTables(dataFolder);
        _relay = new RelayServer();
        _relay.Verbose = Verbose;
        _relay.Start(relayPort);
        RelayPort = _relay.Port;
        _http = new HttpFrontEnd(new Api(this, tables).Handle);
        _http.Start(port);
        Port = _http.Port;
    }

    public void Stop()
    {
        if (_http != null)
        {
            _http.Stop();
            _http = null;
        }
        if (_relay != null)
        {
            _relay.Stop();
            _relay = null;
        }
    }
}
