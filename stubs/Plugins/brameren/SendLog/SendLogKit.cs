// Stand-in for the publisher's log-upload SDK (brameren.SendLog): keeps what it is given, uploads nothing.
namespace brameren.SendLog
{
    public static class SendLogKit
    {
        public static bool Initialized { get; private set; }
        public static string[] Settings { get; private set; }

        public static void Initialize(string arg1, string arg2, string arg3)
        {
            Initialized = true;
            Settings = new string[] { arg1, arg2, arg3 };
        }
    }
}
