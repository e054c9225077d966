// Stand-in for the publisher's device SDK (brameren.Device): device facts made on this machine.
namespace brameren.Device
{
    public static class System
    {
        /// <summary>A browser-style user agent naming this machine's system.</summary>
        public static string GetUserAgent()
        {
            return "Mozilla/5.0 (" + global::System.Runtime.InteropServices.RuntimeInformation.OSDescription.Trim() + ")";
        }
    }
}
