using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
    // Job 35's smaller parts: the end of service, support inquiries, the full-screen ad, the options.
    public class ServiceTests : IDisposable
    {
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void NoAdFillsOptionsAreKeptAndAnInquiryIsSent()
        {
            const string Options = "Screen2D/WindowList/WindowOption/";
            const string Form = Options + "Inquiry/";
            _session.ToVillage();

            // No full-screen ad is running (the ad table has none), and the village went on without one.
            Assert.False(WindowFullScreenAd.CanShowAdvertisement());
            Assert.Null(Player.Program.Find("Screen2D/WindowList/WindowFullScreenAd"));

            // Low graphics and no music, kept in PlayerPrefs and shown when the options open again.
            _session.Tap("Screen2D/VillageHud/VillageHud/LeftButton/ButtonOption");
            Assert.True(_session.FramesUntil(() => Player.Program.Find(Options + "Window/Graphics/Choice2") != null, 300), StartSession.Tree());
            _session.Tap(Options + "Window/Graphics/Choice2");
            _session.Tap(Options + "Window/Bgm/Choice0");
            _session.Tap(Options + "Window/BtnClose");
            Assert.Equal(OptionManager.GraphicsOption.LOW, PlayerPrefs.GetInt(OptionManager.KEY_OPTION_GRAPHICS, 0));
            Assert.Equal(0, PlayerPrefs.GetInt(SoundManager.KEY_ON_BGM, 1));
            _session.Tap("Screen2D/VillageHud/VillageHud/LeftButton/ButtonOption");
            Assert.NotNull(Player.Program.Find(Options + "Window/Graphics/Choice2/Select"));
            Assert.NotNull(Player.Program.Find(Options + "Window/Bgm/Choice0/Select"));

            // An inquiry without text is refused by the form; one with text goes to the server, which keeps it.
            _session.Tap(Options + "Window/BtnInquiry");
            _session.Frames(2);
            _session.Tap(Form + "needReplyButton");
            _session.Tap(Form + "inquiryTypeButton");
            _session.Tap(Form + "inquiryTypeListObj/Type4");
            _session.Tap(Form + "BtnOk");
            Assert.Contains("[Toast] Empty Inquiry Text", _session.Log.ToString());
            Player.Program.Run("type " + Form + "inquiryTextInput The village gate does not open", TextWriter.Null);
            _session.Tap(Form + "BtnOk");
            _session.Tap(Options + "InquiryCheck/BtnOk");
            Assert.True(_session.FramesUntil(() => _session.ServerLog.ToString().Contains("\"InquiryCount\":1"), 300), StartSession.Tree());
            Assert.Contains("\"Category\":\"Error\"", _session.ServerLog.ToString());
            Assert.Equal("empty inquiry", (string)new OtherPlayer(_session.Server.Port, "other", "Borin").Call("/customer/support", "Content", " ")["err"]);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AClosedServiceShowsTheClosingNoticeOnTheTitleAndSignsNobodyIn()
        {
            // The server's state, from its command line in a run (--service-closed), before the title asks /version.
            _session.Server.ServiceClosed = true;
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopEndMsg/Window/ButtonOk") != null, 900),
                StartSession.Tree());
            _session.Frames(300);
            Assert.Contains("\"server_state\":2", _session.ServerLog.ToString());
            Assert.DoesNotContain("/gauth/register", _session.ServerLog.ToString());
            Assert.DoesNotContain("/login", _session.ServerLog.ToString());
            Assert.NotNull(Player.Program.Find("Screen2D/PopupList/PopEndMsg"));
        }
    }
}
