using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Job 21's key shop (/shop/keyshop): after a stage has spent energy, the village HUD's energy box offers a recharge for
    // GeneralSetting's key_shop_price (10 diamonds); without them the game offers the diamond shop and sends nothing; with
    // them the energy is filled to its cap and the diamonds taken; at full energy the game's toast, nothing sent.
    public class KeyShopTests : IDisposable
    {
        private const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        private const string Chapter = "Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
        private const string EnergyBox = "Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/EnergyBox";
        private const string YesNo = "Screen2D/PopupList/PopupYesNo/";
        private readonly StartSession _s = new StartSession();

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        private int Sent()
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: /shop/keyshop "));
        }

        [Fact]
        public void EnergyIsRechargedForDiamondsInTheKeyShop()
        {
            _s.ToVillage();
            ItemsSteps.CreateCharacter(_s, "Brann");
            PlayerData player = GameManager.instance.playerData;

            // Stage 1-1 spends 5 of the 55 energy.
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stage window");
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/1");
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window");
            _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null && Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            _s.Frames(100);
            _s.Tap("Screen2D/Screen_Auto");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "Background") != null, 20000), "the result window");
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                _s.Tap(Result + "Background");
                _s.Frames(100);
            }
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            _s.Frames(300);
            Assert.Equal(50, player.adventurePoint);

            // No diamonds: the game offers the diamond shop instead, nothing sent.
            _s.Tap(EnergyBox);
            _s.Frames(5);
            Assert.Equal("Key Recharge", ItemsSteps.Label(YesNo + "messageLabel"));
            _s.Tap(YesNo + "button1");
            _s.Frames(5);
            Assert.Equal("Gacha Buy Dia", ItemsSteps.Label(YesNo + "messageLabel"));
            _s.Tap(YesNo + "button2");
            Assert.Equal(0, Sent());

            _s.GiveDia(25);
            _s.Tap(EnergyBox);
            _s.Frames(5);
            _s.Tap(YesNo + "button1");
            Assert.True(ItemsSteps.Answered(_s, "/shop/keyshop", 1));
            Assert.Equal(55, player.adventurePoint);
            Assert.Equal(15, player.cash);
            Assert.NotNull(Player.Program.Find("Screen2D/PopupList/PopupWindow0"));
            Assert.True(_s.FramesUntil(() => ItemsSteps.Label(EnergyBox + "/LabelEnergyCount") == "55/55", 60), "the HUD shows the energy");

            // Full energy: the game's toast, nothing sent.
            _s.Tap(EnergyBox);
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.Equal(1, Sent());
            Assert.Empty(EngineLoop.Exceptions);
        }
    
        // The server's own refusal, in the reply's terms (the game shows any non-zero _status as the "Max Ap" toast): at
        // full energy nothing is bought and nothing taken, with diamonds or with a ticket.
        [Fact]
        public void TheServerRefusesARechargeAtFullEnergy()
        {
            var dana = new OtherPlayer(_s.ServerPort, "dana", "Dana");
            JObject dia = dana.Call("/shop/keyshop", "type", "dia");
            Assert.Equal(1, (int)dia["_status"]);
            Assert.Equal(0, (int)dia["_free_cash"]);
            Assert.Equal(1, (int)dana.Call("/shop/keyshop", "type", "item")["_status"]);
            Assert.Equal((int)dana.Call("/player/ap")["AdventurePointMax"], (int)dia["_advpoint"]);
        }
    }
}
