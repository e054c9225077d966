using System;
using System.Linq;
using Tests.Items;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Crafting
{
    // Crafting and compose: equipment made from EquipMake's recipes in the item menu's make window, Mether
    // composed by ComposeTable in its compose window. A new account holds 4 steel ingots (8601) and 6 Mether I (8611).
    public class CraftingTests : VillageTest
    {
        private const string MakeList = "Screen2D/WindowList/WindowEquipMakeList/";
        private const string Recipes = MakeList + "ItemListBox/Scroll View/Grid/";
        private const string Compose = "Screen2D/WindowList/WindowCompose/";

        private void OpenItemMenu(string button)
        {
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Frames(10);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonItem");
            _s.Frames(10);
            _s.Tap("Screen2D/WindowList/WindowItemMenu/ButtonList/" + button);
            _s.Frames(10);
        }

        // The item menu's make window, then the recipes of its first boss row.
        private void OpenRecipes()
        {
            OpenItemMenu("ButtonItemMake");
            _s.Tap("Screen2D/WindowList/WindowEquipMakeBossSelect/Window/ListView/EquipMakeBossBox_0/BtnSelect");
            _s.Frames(10);
        }

        // A recipe row shown in the info panel, its make button, the question's yes; then the reward window closed.
        private void Make(string row, int n)
        {
            _s.Tap(Recipes + row + "/BtnOk");
            _s.Tap(MakeList + "InfoBox/makeBtn");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/make", n));
            Assert.True(WindowManager.instance.GetWindow<WindowRewardOne>().gameObject.activeSelf, "the reward window shows");
            _s.Tap("Screen2D/WindowList/WindowReward_EA/Window/BtnOk");
            _s.Frames(5);
        }

        [Fact]
        public void TwoItemsAreMadeAndMetherComposed()
        {
            _s.ToVillage();
            PlayerData player = GameManager.instance.playerData;
            OpenRecipes();
            Assert.Equal("Warrior Helmet", QuestSteps.Label(Recipes + "ItemMakeBox(Clone)/view1NameLabel"));
            Make("ItemMakeBox(Clone)", 1);
            Make("ItemMakeBox(Clone)#2", 2);
            Assert.Equal(new[] { 101001, 101002 }, player.inventoryEquipItemList.Select(e => e.equipmentId).OrderBy(i => i));
            Assert.Null(player.GetEtcItemData(8601));
            Assert.Equal(10000 - 300 - 500, player.gold);

            OpenItemMenu("ButtonSocketMix");
            _s.Tap(Compose + "ComposeListBox/CategoryBox/Mether");
            _s.Tap(Compose + "ComposeListBox/Scroll View/Grid/ComposItemList(Clone)/Box1/EtcIcon");
            Assert.Equal("Mether II", QuestSteps.Label(Compose + "ComposeReward/RewardItem/TitleBox/ItemName"));
            _s.Tap(Compose + "BottomBox/ButtonCompose");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(ItemsSteps.Answered(_s, "/new/item/compose", 1));
            Assert.Equal(3, player.GetEtcItemData(8611).itemCount);
            Assert.Equal(1, player.GetEtcItemData(8612).itemCount);
            Assert.Equal("1", QuestSteps.Label(Compose + "ComposeListBox/Scroll View/Grid/ComposItemList(Clone)/Box2/EtcIcon/itemCountLabel"));
            Assert.Equal(10000 - 800 - 100, player.gold);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void MakingWithoutTheMaterialsIsRefused()
        {
            _s.ToVillage();
            OpenRecipes();
            Make("ItemMakeBox(Clone)", 1);
            Make("ItemMakeBox(Clone)", 2);
            // The ingots are spent: the game's own check shows its toast and sends nothing.
            _s.Tap(MakeList + "InfoBox/makeBtn");
            _s.Frames(5);
            Assert.Equal("Not Enough Material", QuestSteps.Label("Overlay/Toast"));
            Assert.False(ItemsSteps.Answered(_s, "/new/equipment/make", 3));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
