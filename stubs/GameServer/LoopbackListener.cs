// Stand-in for the game's server: a TCP listener on 127.0.0.1 that gives each accepted connection
// its own background thread (shared by the HTTP front end and the relay socket).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

internal abstract class LoopbackListener
{
    private readonly string _name;
    private TcpListener _listener;
    protected volatile bool _running;

    public int Port { get; private set; }

    protected LoopbackListener(string name)
    {
        _name = name;
    }

    public void Start(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        _running = true;
        Thread t = new Thread(AcceptLoop);
        t.IsBackground = true;
        t.Name = _name + "-accept";
        t.Start();
    }

    /// <summary>Stops accepting; the caller closes its open connections.</summary>
    protected void StopListening()
    {
        _running = false;
        try
        {
            _listener.Stop();
        }
        catch (SocketException)
        {
        }
    }

    /// <summary>Takes in a new connection (on the accept thread); returns what serves it on its own thread.</summary>
    protected abstract ThreadStart Accept(TcpClient tcp);

    private void AcceptLoop()
    {
        while (_running)
        {
            TcpClient tcp;
            try
            {
                tcp = _listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            Thread t = new Thread(Accept(tcp));
            t.IsBackground = true;
            t.Name = _name + "-conn";
            t.Start();
        }
    }
}
