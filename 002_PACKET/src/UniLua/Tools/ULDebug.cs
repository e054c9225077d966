/*
 * Gives UniLua replaceable Log and LogError delegates, which the static constructor sets to
 * Unity's Debug.Log and Debug.LogError.
 */
namespace UniLua.Tools
{
    public class ULDebug
    {
        public static System.Action<object> Log;
        public static System.Action<object> LogError;

        static void NoAction(object msg)
        {

        }

        /// <summary>
        /// The no-op assignments are overwritten at once, so both delegates end up on Unity's
        /// logger. Being public fields, either delegate can be replaced later.
        /// </summary>
        static ULDebug()
        {
            ULDebug.Log = ULDebug.NoAction;
            ULDebug.LogError = ULDebug.NoAction;
            ULDebug.Log = UnityEngine.Debug.Log;
            ULDebug.LogError = UnityEngine.Debug.LogError;
        }
    }
}
