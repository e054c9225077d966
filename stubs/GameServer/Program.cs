// Stand-in for the game's server: the console program.
//   dotnet run --project stubs/GameServer -- --port 5055 --data 002_PACKET/Resources [--relay-port N] [--verbose] [--service-closed]
// The relay/chat socket listens on 1997 unless told otherwise: the port the game's chat client connects to (RelayClient).
// Serves until standard input closes or Ctrl+C.
using System;
using System.Threading;

internal static class Program
{
    private static int Main(string[] args)
    {
        int port = 5055;
        int relayPort = 1997;
        string data = "002_PACKET/Resources";
        bool verbose = false;
        bool closed = false;
        for (int i = 0; i < args.Length; ++i)
        {
            string a = args[i];
            string next = i + 1 < args.Length ? args[i + 1] : null;
            if (a == "--port" && next != null && int.TryParse(next, out port))
            {
                ++i;
            }
            else if ((a == "--relay-port" || a == "--chat-port") && next != null && int.TryParse(next, out relayPort))
            {
                ++i;
            }
            else if (a == "--data" && next != null)
            {
                data = next;
                ++i;
            }
            else if (a == "--verbose")
            {
                verbose = true;
            }
            else if (a == "--service-closed")
            {
                closed = true;
            }
            else
            {
                Console.Error.WriteLine("usage: GameServer [--port N] [--relay-port N] [--data RESOURCES_FOLDER] [--verbose] [--service-closed]");
                return 2;
            }
        }

        GameServer server = new GameServer();
        server.Verbose = verbose;
        server.ServiceClosed = closed;
        server.Start(port, data, relayPort);
        Console.WriteLine("GameServer: http://127.0.0.1:" + server.Port + "/  relay/chat 127.0.0.1:" + server.RelayPort + "  data " + data);

        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        Thread stdin = new Thread(() =>
        {
            // Ends when standard input closes (or on "quit"); a detached run keeps serving.
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
            }
            if (!Console.IsInputRedirected || line != null)
            {
                stop.Set();
            }
        });
        stdin.IsBackground = true;
        stdin.Start();
        stop.WaitOne();
        server.Stop();
        return 0;
    }
}
