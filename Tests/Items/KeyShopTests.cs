using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // The key shop (/shop/keyshop): after a stage has spent energy, the village HUD's energy box offers a recharge for
    // GeneralSetting's key_shop_price (10 diamonds); without them the game offers the diamond shop and sends nothing; with
    // them the energy is filled to its cap and the diamonds taken; at full energy the game's toast, nothing sent.
    public class KeyShopTests : VillageTest
    {
        private const string EnergyBox = "Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/EnergyBox";
        private const string YesNo = "Screen2D/PopupList/PopupYesNo/";

        // The energy box's recharge question, taken once its popup's open delay (0.2 s, PopupManager) has passed.
        private void AskRecharge()
        {
            _s.Tap(EnergyBox);
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(YesNo + "messageLabel") == "Recharge the keys for 10 diamonds?", 300), "the recharge is asked");
            _s.Frames(30);
        }

        private int Sent()
        {
            return QuestSteps.Count(_s, "/shop/keyshop");
        }

        [Fact]
        public void EnergyIsRechargedForDiamondsInTheKeyShop()
        {
            ToVillageWithWarrior();
            PlayerData player = GameManager.instance.playerData;

            // Stage 1-1 spends 5 of the 55 energy.
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            QuestSteps.Play(_s, true);
            QuestSteps.ExitResult(_s);
            _s.Frames(300);
            Assert.Equal(50, player.adventurePoint);

            // No diamonds: the game offers the diamond shop instead, nothing sent.
            AskRecharge();
            _s.Tap(YesNo + "button1");
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(YesNo + "messageLabel") == "Gacha Buy Dia", 300), "the diamond shop is offered");
            _s.Tap(YesNo + "button2");
            Assert.Equal(0, Sent());

            _s.GiveDia(25);
            AskRecharge();
            _s.Tap(YesNo + "button1");
            Assert.True(ItemsSteps.Answered(_s, "/shop/keyshop", 1));
            Assert.Equal(55, player.adventurePoint);
            Assert.Equal(15, player.cash);
            Assert.NotNull(Player.Program.Find("Screen2D/PopupList/PopupWindow0"));
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(EnergyBox + "/LabelEnergyCount") == "55/55", 60), "the HUD shows the energy");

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
