using System.Text.RegularExpressions;
using Tests.Quest;
using Tests.Start;
using Xunit;

namespace Tests.Shop
{
    // The steps the shop jobs share after the README's start.
    internal static class ShopSteps
    {
        // How many times the server has answered the call.
        public static int Calls(StartSession s, string uri)
        {
            return Regex.Matches(s.ServerLog.ToString(), "GameServer: " + uri + " ").Count;
        }

        // The HUD's folded menu, then its button.
        public static void OpenMenuButton(StartSession s, string button)
        {
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/" + button);
        }

        // A shop item tapped that the game refuses before it sends anything: its popup's message, then the popup closed.
        public static void Refused(StartSession s, string item, string message)
        {
            s.Tap(item);
            Assert.Equal(message, QuestSteps.Label("Screen2D/PopupList/PopupWindow0/Window/LabelMessage"));
            s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            s.Frames(30);
        }

        // A shop window's item bought from its buy popup (the call answered once more), and the done popup closed.
        public static void Buy(StartSession s, string shop, string item, string uri)
        {
            int bought = Calls(s, uri);
            s.Tap(item);
            s.Tap(shop + "PopupBuyInfo(Clone)/Window/BtnYes");
            // An earlier done or refusal popup may still show (an OK tapped before the popup took taps): the reply too.
            Assert.True(s.FramesUntil(() => Calls(s, uri) > bought && !StartSession.RequestOut()
                && Player.Program.Find("Screen2D/PopupList/PopupWindow0/Window/BtnOk") != null, 300), item);
            Assert.Equal(bought + 1, Calls(s, uri));
            s.Frames(5);
            s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            s.Frames(30);
        }
    }
}
