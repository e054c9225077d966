// Stand-in for the publisher's account SDK (brameren.gacct): keeps the listener and the user agent; age and charge-limit checks go through the game server.
namespace brameren.gacct
{
    public static class Client
    {
        public static IGacctListener Listener { get; set; }

        public static string UserAgent { get; private set; }

        public static void SetUserAgent(string userAgent)
        {
            UserAgent = userAgent;
        }
    }
}
