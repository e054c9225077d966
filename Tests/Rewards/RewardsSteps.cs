using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Tests.Start;
using UnityEngine;

namespace Tests.Rewards
{
    // The steps the rewards jobs share after the README's start.
    internal static class RewardsSteps
    {
        public const string RequestJob = "Screen2D/WindowList/WindowRequestJob/Window/";

        // The attendance window shows once per run of the game (a static that an earlier session in this process left
        // at "shown"): back to a fresh start's value.
        public static void ResetAttendance()
        {
            typeof(WindowAttendance).GetField("_showedState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        }

        // A label's text, null where it is not shown.
        public static string Text(string path)
        {
            GameObject o = Player.Program.Find(path);
            return o == null ? null : o.GetComponent<UILabel>().text;
        }

        // How many times the server has answered the call.
        public static int Calls(StartSession s, string uri)
        {
            return Regex.Matches(s.ServerLog.ToString(), "GameServer: " + Regex.Escape(uri) + " ").Count;
        }

        // Frames until the server has answered the call count times, the game has the replies and its loading indicator is off.
        public static bool Answered(StartSession s, string uri, int count)
        {
            return s.FramesUntil(() => Calls(s, uri) >= count && !StartSession.RequestOut() && !Overlay.instance.IsActiveLoadingIndicator(), 600);
        }

        // The titles of the request jobs listed in the grid.
        public static IEnumerable<string> Jobs(string grid)
        {
            return Player.Program.Find(RequestJob + grid).GetComponentsInChildren<UIRequestJobItem>()
                .Select(o => o.transform.Find("TextBox/Title").GetComponent<UILabel>().text).ToList();
        }
    }
}
