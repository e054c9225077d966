using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Costumes
{
    // Costumes and customising, from the README's start; a created warrior owns its class's costumes
    // (AvatarTable 4901 hat, 4902 coat).
    public class CostumeTests : VillageTest
    {
        private const string Window = "Screen2D/WindowList/WindowCharacterEquip_New/";
        private const string Box = Window + "EquipInventoryBox/";
        private const string Popup = Box + "PopEquipInfoR/Window/BottomBtnBox/";

        [Fact]
        public void TwoCostumesArePutOnOneTakenOffAndASlotHiddenAndShown()
        {
            ToVillageWithWarrior();
            OpenCostumeTab();
            CharacterData brann = GameManager.instance.playerData.GetSelectedCharacterData();

            // Both costumes put on from the item popup: each in its slot of the avatar set.
            TapCostume(4901, "BtnEquip", "/new/character/avatar", 1);
            TapCostume(4902, "BtnEquip", "/new/character/avatar", 2);
            Assert.Equal(new[] { 4901, 4902 }, Worn(brann));

            // The hat taken off again.
            TapCostume(4901, "BtnEquipClear", "/new/character/avatar", 3);
            Assert.Equal(new[] { 4902 }, Worn(brann));
            Assert.Contains("\"AvatarID\":\"0\",\"AvatarPartIndex\":\"0\"", _s.ServerLog.ToString());

            // The coat's slot hidden, then shown again: its switch's check follows the server's flags.
            _s.Command("tap " + Window + "AvatarShow/Dress");
            Assert.True(Answered("/new/character/avatarshowflags", 4));
            Assert.Equal(0, brann.GetSelectAvatarShowFlagSet().flagList[1]);
            Assert.False(Player.Program.Find(Window + "AvatarShow/Dress/Check") != null);
            _s.Command("tap " + Window + "AvatarShow/Dress");
            Assert.True(Answered("/new/character/avatarshowflags", 5));
            Assert.Equal(1, brann.GetSelectAvatarShowFlagSet().flagList[1]);
            Assert.NotNull(Player.Program.Find(Window + "AvatarShow/Dress/Check"));

            // A costume's icon held (the hold handler an inventory list's long press calls) shows its tool tip; the
            // hat is of no set (SetOptionTable has no row for it), so no set option is listed.
            UIAvatarIcon hat = Player.Program.Find(Box + "Scroll View").GetComponentsInChildren<InventoryAvatarListItem>()
                .First(i => i.avatarIcon.GetAvatarData() != null && i.avatarIcon.GetAvatarData().avatartId == 4901).avatarIcon;
            hat.OnHoldBtn(hat.gameObject);
            PopupItemToolTip tip = UnityEngine.Object.FindObjectOfType<PopupItemToolTip>();
            Assert.Contains("Festival Hat", tip.transform.Find("AvatarItem/ItemName").GetComponent<UILabel>().text);
            Assert.False(tip.transform.Find("AvatarItem/StatusBox/SetOption_Title").gameObject.activeSelf);
        }

        [Fact]
        public void TheHairColourIsChangedInThePowderRoomAndALockedOneRefused()
        {
            const string Room = "Screen2D/WindowList/WindowPowderRoom/";
            ToVillageWithWarrior();
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            _s.Frames(10);
            _s.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonCustomize");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/SalonHud/MenuBox/ButtonPowderRoom") != null, 3000), "the salon\n" + StartSession.Tree());
            _s.Frames(30);
            _s.Command("tap Screen2D/SalonHud/MenuBox/ButtonPowderRoom");
            _s.Frames(10);
            CharacterData brann = GameManager.instance.playerData.GetSelectedCharacterData();

            // Created with the second hair colour (index 1): the first is taken back.
            Assert.NotNull(Player.Program.Find(Room + "HairColor/Choice1/Select"));
            _s.Command("tap " + Room + "HairColor/Choice0");
            Assert.True(Answered("/new/character/decorate", 1));
            Assert.NotNull(Player.Program.Find(Room + "HairColor/Choice0/Select"));
            Assert.Null(Player.Program.Find(Room + "HairColor/Choice1/Select"));
            Assert.Equal(new Color(0x40 / 255f, 0x20 / 255f, 0x10 / 255f, 1f).ToString(), brann.hairColor1.ToString());

            // The priced third colour is locked: a toast, nothing sent.
            Assert.NotNull(Player.Program.Find(Room + "HairColor/Choice2/Lock"));
            _s.Command("tap " + Room + "HairColor/Choice2");
            _s.Frames(5);
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.Single(_s.ServerLog.ToString().Split('\n'), l => l.StartsWith("GameServer: /new/character/decorate "));
            Assert.NotNull(Player.Program.Find(Room + "HairColor/Choice0/Select"));

            // The dress room lists DressRoomTable's warrior set; the salon is left by its home button, and its HUD goes.
            _s.Command("back"); // the toast
            _s.Command("back"); // the powder room
            _s.Frames(10);
            _s.Command("tap Screen2D/SalonHud/MenuBox/ButtonDressRoom");
            _s.Frames(10);
            Assert.NotNull(Player.Program.Find("Screen2D/WindowList/WindowDressRoom/RightBox/EquipScrollBox/Scroll View/DressRoomListItem_0"));
            // A shown part switched off in the set's details is shown again, its check on, by the reset (the reset
            // button's inspector wiring).
            string part = "Screen2D/WindowList/WindowDressRoom/RightBox/InfoScrollBox/Scroll View/Child0(Clone)/BtnPreview";
            _s.Command("tap Screen2D/WindowList/WindowDressRoom/RightBox/EquipScrollBox/Scroll View/DressRoomListItem_0/BtnItemInfo");
            _s.Command("tap " + part);
            Assert.Null(Player.Program.Find(part + "/IconChack"));
            WindowManager.instance.GetWindow<WindowDressRoom>().OnClickReset();
            Assert.NotNull(Player.Program.Find(part + "/IconChack"));
            _s.Command("tap Screen2D/SalonHud/Home");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 3000), "the village\n" + StartSession.Tree());
            Assert.Null(SalonHud.instance);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The customise window (no button of the game opens it: pushed by its type) starts on the character's look and
        // sends the chosen one.
        [Fact]
        public void TheCustomiseWindowStartsOnTheLookAndSendsTheChosenOne()
        {
            const string Window = "Screen2D/WindowList/WindowCustomize/";
            ToVillageWithWarrior();
            WindowManager.instance.PushWindow<WindowCustomize>();
            _s.Frames(10);

            // Created with the second hair colour and eye colour (index 1): their toggles are on.
            Assert.True(Player.Program.Find(Window + "hairColorToggleButton1").GetComponent<UIToggle>().value);
            Assert.False(Player.Program.Find(Window + "hairColorToggleButton0").GetComponent<UIToggle>().value);
            Assert.True(Player.Program.Find(Window + "eyeColorToggleButton1").GetComponent<UIToggle>().value);

            // The priced third hair colour is refused by the server: not worn, no success shown.
            CharacterData brann = GameManager.instance.playerData.GetSelectedCharacterData();
            string hair = brann.hairColor1.ToString();
            _s.Tap(Window + "hairColorToggleButton2");
            _s.Tap(Window + "customizeOKButton");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(Answered("/new/character/decorate", 1));
            Assert.Contains("\"CustomizeIDs\":\"1,4901,102,0,0\"", _s.ServerLog.ToString());
            Assert.Equal(hair, brann.hairColor1.ToString());
            Assert.Null(Player.Program.Find("Screen2D/PopupList/PopupWindow0"));

            // The first hair colour chosen and confirmed: sent by its table id, and its success shown.
            _s.Tap(Window + "hairColorToggleButton0");
            _s.Tap(Window + "customizeOKButton");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(Answered("/new/character/decorate", 2));
            Assert.Contains("\"CustomizeIDs\":\"1,2,102,0,0\"", _s.ServerLog.ToString());
            Assert.NotNull(Player.Program.Find("Screen2D/PopupList/PopupWindow0"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The server's own refusals (no screen that a button opens sends these): a locked look, a costume on a slot not its own.
        [Fact]
        public void TheServerRefusesALockedLookAndACostumeOnAnotherSlot()
        {
            ToVillageWithWarrior();
            PlayerData player = GameManager.instance.playerData;
            CharacterData brann = player.characterDataList.Single();
            string hair = brann.hairColor1.ToString();
            AvatarData hat = player.inventoryAvatarItemList.Single(a => a.avatartId == 4901);

            // (an error reply drops the requests queued behind it: the second is sent once the first is handled)
            bool handled = false;
            ApiClient.instance.SendPacket(new PktDecorateCharacter(brann, 0, 4901, 0, 0, 0), (r, c) => handled = true, false);
            Assert.True(_s.FramesUntil(() => handled, 600));
            MetaNetworkManager.SendAvatarSet(null, brann.guid, 0, hat.guid, (int)CharacterAvatarParts.Dress - 1);
            Assert.True(Answered("/new/character/avatar", 1));
            Assert.Contains("\"err\":\"Customize Locked\"", _s.ServerLog.ToString());
            Assert.Contains("\"err\":\"Invalid avatar\"", _s.ServerLog.ToString());
            Assert.Equal(hair, brann.hairColor1.ToString());
            Assert.DoesNotContain(brann.GetSelectAvatarItemSet().partsList, g => g.IsValid());
        }

        // The HUD menu's character button, the equipment button, the first card, then the window's costume tab.
        private void OpenCostumeTab()
        {
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            _s.Frames(10);
            _s.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonCharacter");
            _s.Command("tap Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001");
            _s.Frames(10);
            _s.Command("tap " + Window + "TabBox/BtnAvatar");
            _s.Frames(5);
        }

        // Taps the list's icon of that costume (the list's cells are AvatarIcon_N), then the popup's button, until the server answered the call n times.
        private void TapCostume(int avatarId, string button, string uri, int n)
        {
            foreach (Transform t in Player.Program.Find(Box + "Scroll View").transform)
            {
                InventoryAvatarListItem item = t.GetComponent<InventoryAvatarListItem>();
                if (t.name.StartsWith("AvatarIcon_") && item != null && item.avatarIcon != null && item.avatarIcon.GetAvatarData() != null
                    && item.avatarIcon.GetAvatarData().avatartId == avatarId)
                {
                    UICamera.Tap(t.gameObject);
                    _s.Frames(2);
                    _s.Tap(Popup + button);
                    Assert.True(Answered(uri, n), uri + " answered " + n + " times\n" + _s.ServerLog);
                    return;
                }
            }
            throw new Xunit.Sdk.XunitException("no icon of " + avatarId + "\n" + StartSession.Tree());
        }

        private bool Answered(string uri, int n)
        {
            string needle = "GameServer: " + uri + " ";
            bool done = _s.FramesUntil(() => _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith(needle)) >= n, 600);
            _s.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator(), 600);
            _s.Frames(5);
            return done;
        }

        private static int[] Worn(CharacterData c)
        {
            PlayerData player = GameManager.instance.playerData;
            return c.GetSelectAvatarItemSet().partsList.Where(g => g.IsValid()).Select(g => player.GetAvatarData(g).avatartId).ToArray();
        }
    }
}
