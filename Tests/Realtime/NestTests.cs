using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Realtime
{
    // Job 15: nest raids.
    public class NestTests : IDisposable
    {
        private const string Menu = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/";
        private readonly StartSession _session = new StartSession();
        private readonly ITestOutputHelper _out;
        public NestTests(ITestOutputHelper o) { _out = o; }
        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void Explore()
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Brann");
            TableManager.instance.GetTable<QuestTable>().GetQuestInfo(1001).questProcess = QuestProcess.CLEARED;
            VillageHud.instance.GetComponentInChildren<MainMenuScrollView>().UpdateButtonState();
            _session.Tap(Menu + "Button_Nest/ButtonOn");
            _session.Frames(100);
            _session.Tap("Screen2D/WindowList/WindowChallenge/NestBox/Window/Scroll View/Grid/ButtonNestMission(Clone)/ButtonImg");
            _session.Frames(100);
            _session.Tap("Screen2D/WindowList/WindowNestQuest/QuestBox/QuestListBox/Scroll View/Grid/2");
            _session.Frames(30);
            _session.Tap("Screen2D/WindowList/WindowNestQuest/QuestInfoBox/ButtonMakeRoom");
            _session.Frames(100);
            _session.Tap("Screen2D/PopupList/WindowMergedWaitingRoom/Window/ScrollBox/ScrollNormalNest/BtnCreate");
            _session.Frames(30);
            _session.Tap("Screen2D/PopupList/WindowMergedWaitingRoom/Window/ScrollBox/ScrollNormalNest/WaitRoomPublicSetting/BtnPublic");
            _session.Frames(600);
            _out.WriteLine("MODE " + GameManager.instance.currentGameMode);
            _out.WriteLine(StartSession.Tree());
            _out.WriteLine(_session.Log.ToString());
            _out.WriteLine(_session.ServerLog.ToString());
            _out.WriteLine(string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString())));
        }
    }
}
