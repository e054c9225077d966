using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
    // The service's smaller parts: the end of service, support inquiries, the full-screen ad, the options.
    public class ServiceTests : VillageTest
    {
        [Fact]
        public void NoAdFillsOptionsAreKeptAndAnInquiryIsSent()
        {
            const string Options = "Screen2D/WindowList/WindowOption/";
            const string Form = Options + "Inquiry/";
            _s.ToVillage();

            // The ad table's ads run for years: the village's login chain shows one; its "not today" box closes it, and
            // none is offered again that day.
            Assert.True(GameManager.instance.villageController.FirstLogin_TryToShowAdvertisement());
            _s.Tap("Screen2D/WindowList/WindowAdvertisement/Window/ChackBox");
            Assert.Null(Player.Program.Find("Screen2D/WindowList/WindowAdvertisement"));
            Assert.False(WindowFullScreenAd.CanShowAdvertisement());

            // Low graphics and no music, kept in PlayerPrefs and shown when the options open again.
            _s.Tap("Screen2D/VillageHud/VillageHud/LeftButton/ButtonOption");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Options + "Window/Graphics/Choice2") != null, 300), StartSession.Tree());
            _s.Tap(Options + "Window/Graphics/Choice2");
            _s.Tap(Options + "Window/Bgm/Choice0");
            _s.Tap(Options + "Window/BtnClose");
            Assert.Equal(OptionManager.GraphicsOption.LOW, PlayerPrefs.GetInt(OptionManager.KEY_OPTION_GRAPHICS, 0));
            Assert.Equal(0, PlayerPrefs.GetInt(SoundManager.KEY_ON_BGM, 1));
            _s.Tap("Screen2D/VillageHud/VillageHud/LeftButton/ButtonOption");
            Assert.NotNull(Player.Program.Find(Options + "Window/Graphics/Choice2/Select"));
            Assert.NotNull(Player.Program.Find(Options + "Window/Bgm/Choice0/Select"));

            // An inquiry without text is refused by the form; one with text goes to the server, which keeps it.
            _s.Tap(Options + "Window/BtnInquiry");
            _s.Frames(2);
            _s.Tap(Form + "needReplyButton");
            _s.Tap(Form + "inquiryTypeButton");
            _s.Tap(Form + "inquiryTypeListObj/Type4");
            _s.Tap(Form + "BtnOk");
            Assert.Contains("[Toast] Empty Inquiry Text", _s.Log.ToString());
            Player.Program.Run("type " + Form + "inquiryTextInput The village gate does not open", TextWriter.Null);
            _s.Tap(Form + "BtnOk");
            _s.Tap(Options + "InquiryCheck/BtnOk");
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("\"InquiryCount\":1") && !StartSession.RequestOut(), 300), StartSession.Tree());
            Assert.Contains("\"Category\":\"Error\"", _s.ServerLog.ToString());
            Assert.Equal("empty inquiry", (string)new OtherPlayer(_s.Server.Port, "other", "Borin").Call("/customer/support", "Content", " ")["err"]);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AClosedServiceShowsTheClosingNoticeOnTheTitleAndSignsNobodyIn()
        {
            // The server's state, from its command line in a run (--service-closed), before the title asks /version.
            _s.Server.ServiceClosed = true;
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopEndMsg/Window/ButtonOk") != null, 900),
                StartSession.Tree());
            _s.Frames(300);
            Assert.Contains("\"server_state\":2", _s.ServerLog.ToString());
            Assert.DoesNotContain("/gauth/register", _s.ServerLog.ToString());
            Assert.DoesNotContain("/login", _s.ServerLog.ToString());
            Assert.NotNull(Player.Program.Find("Screen2D/PopupList/PopEndMsg"));
            // Its OK quits the app (Application.Quit), which ends the start program as `quit` does; this test process
            // goes on, so the game's quitting mark (GameManager.OnApplicationQuit) is taken back for the next test.
            bool goesOn = Player.Program.Run("tap Screen2D/PopupList/PopEndMsg/Window/ButtonOk", TextWriter.Null);
            GameManager.isShuttingDown = false;
            Assert.False(goesOn);
        }
    }
}
