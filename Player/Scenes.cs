using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    // The Unity player's part of the scenes that are not written: as a placeholder prefab carries its root script, a
    // blank scene carries the root objects whose scripts the game's code waits for or that register themselves (made
    // as placeholders carrying the scripts named after them), and the one button that the scene wired to a script.
    //   maps (the village, the quest zones, the guild room, the nest waiting room, the PVP arena Promotion_01):
    //     Screen3D/Camera3D - Camera3D, CameraController.camera3d
    //     Screen3D/Game3D   - Game3D, CameraController.game3d (actors' effects go through it)
    //   VillageHudScene: Screen2D/VillageHud - VillageHud (VillageHud.instance), whose child VillageHud carries
    //     VillageHudUI; and the root script (ScenarioUIMgr) of the scenario overlay prefab UI/UIScenarioRoot that
    //     VillageHud instantiates; the mode carousel (RightButton/MainbuttonList/Scroll View, MainMenuScrollView) with
    //     its items Grid/Button_Quest, Button_Event, Button_Week, Button_Nest, Button_DarkLare, Button_Colosseum
    //   Nest_Waitting_Room: the HUD Screen2D/NestWaittingRoomHud (NestWaittingRoomHud.instance), its UserSlotBox holding
    //     UserSlot1..4
    //   the PVP arena (Promotion_01): the battle HUD's auto-play toggle Screen2D/Screen_Auto, sending OnClickAutoButton
    //     to the HUD (its root Screen2D)
    //   the guild room (Guild_Room_01): the members' places (UserTrigger/Trigger/Seat0-3, GuildRoomArea USER, standing
    //     idle, side by side) and the treasure box's (TreasureBox, TREASUREBOX); its HUD Screen2D/GuildRoomHud (carrying
    //     GuildRoomHud), whose inspector list of box textures holds the closed and open box of each guild level (two a
    //     level of GuildExpTable)
    //   M5_Create: Screen3D/Camera3D, and CharacterCreate carrying CreateCharacterScript, whose create button sends
    //     OnCreateCharacter to it (a UIButtonMessage, as NGUI scenes do)
    // Buttons that a scene or prefab wired to its root script by the inspector (Buttons below) are wired as they are
    // tapped or printed: the root script's object is found, the button made under it if blank, and given that message.
    public static class Scenes
    {
        public const string ScenarioOverlay = "UI/UIScenarioRoot";
        public const string MainMenu = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View";

        private static readonly string[] MapObjects = { "Screen3D/Camera3D", "Screen3D/Game3D" };

        // Scene name -> the objects made when it loads. A quest zone (a scene named "..._Zone_NN" in MissionData) is a map too.
        public static readonly Dictionary<string, string[]> Objects = new Dictionary<string, string[]>
        {
            { "A00_Zone_01", MapObjects },
            { "Guild_Room_01", MapObjects },
            { "Nest_Waitting_Room", MapObjects },
            { "Promotion_01", MapObjects },
            { "VillageHudScene", new[] { "Screen2D/VillageHud" } },
            { "M5_Create", new[] { "Screen3D/Camera3D", "CharacterCreate" } },
        };

        // Root script, button path under its object, the method the button sends (with itself) to the script[, the path
        // under the script's object of the object that takes it, where not the script's own].
        public static readonly string[][] Buttons =
        {
            // the village HUD's top bar: the QA button
            new[] { "VillageDialog", "BtnCheat", "OnShowCheatPopup" },
            // the village HUD's top bar: the energy box buys keys (energy) in the key shop
            new[] { "VillageDialog", "MoneyBox/EnergyBox", "BuyKeyItem" },
            // the QA cheat popup: each row's get/level-up button
            new[] { "PopupCheat4QA", "Window/MoneyDataCheat/Gold/BtnGet", "OnClickGetGold" },
            new[] { "PopupCheat4QA", "Window/MoneyDataCheat/Dia/BtnGet", "OnClickGetDia" },
            new[] { "PopupCheat4QA", "Window/MoneyDataCheat/AP/BtnGet", "OnClickGetAP" },
            new[] { "PopupCheat4QA", "Window/PlayerDataCheat/Account/BtnGet", "OnClickAccountLevelup" },
            new[] { "PopupCheat4QA", "Window/PlayerDataCheat/Character/BtnGet", "OnClickCharacterLevelup" },
            new[] { "PopupCheat4QA", "Window/PlayerDataCheat/SkillPoint/BtnGet", "OnClickGetSp" },
            // the item windows: equipment sale (its OK and its price box), the piece popup's lock toggle
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtonEquipInventory", "OnEquipSell" },
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtonEtcInventory", "OnEtcSell" },
            new[] { "WindowInventory", "Button/ButtonOk", "OnOkButton" },
            new[] { "WindowInventory", "Button/SellPriceBox", "OnOkButton" },
            new[] { "WindowCharacterEquip_New", "EquipInventoryBox/PopEquipInfoR/Window/ItemLock", "OnEquipLock", "EquipInventoryBox/PopEquipInfoR" },
            // costumes: the equipment window's costume and equipment tabs, its costume slots' show switches
            new[] { "WindowCharacterEquip_New", "TabBox/BtnAvatar", "OnClickAvatarTab" },
            new[] { "WindowCharacterEquip_New", "TabBox/BtnEquip", "OnClickEquipTab" },
            new[] { "WindowCharacterEquip_New", "AvatarShow/Hat", "OnClickAvatarShow" },
            new[] { "WindowCharacterEquip_New", "AvatarShow/Dress", "OnClickAvatarShow" },
            // the character menu's customise button (to the salon) and the salon HUD's powder room, dress room, home and
            // back buttons
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtonCustomize", "OnClickCustomize" },
            new[] { "SalonHud", "MenuBox/ButtonPowderRoom", "OnClickPowderRoom" },
            new[] { "SalonHud", "MenuBox/ButtonDressRoom", "OnClickDressRoom" },
            new[] { "SalonHud", "Home", "OnClickHome" },
            new[] { "SalonHud", "ButtonBack", "OnClickBack" },
            // the village HUD's menu group (prefab UI/M4_UI/Hud/MainMenuButtonGroup)
            new[] { "MainMenuButtonGroup", "Menu/ButtonCharCter", "OnCharacterMenu" },
            new[] { "MainMenuButtonGroup", "Menu/ButtonItem", "OnItemMenu" },
            new[] { "MainMenuButtonGroup", "Menu/ButtonFriend", "OnFriendMenu" },
            new[] { "MainMenuButtonGroup", "Menu/ButtonGuild", "OnGuildMenu" },
            new[] { "MainMenuButtonGroup", "Menu/ButtonShop", "OnShopMenu" },
            new[] { "MainMenuButtonGroup", "Menu/ButtonGacha", "OnGachaMenu" },
            new[] { "MainMenuButtonGroup", "Menu/ButtonSkill", "OnSkillMenu" },
            // the character menu window
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtonCharacter", "OnCharacterEquip" },
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtonCreate", "OnClickCreateCharacter" },
            // the character menu's skill button (then a character card opens WindowCharacterSkill_New)
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtonSkill", "OnSkill" },
            // the character menu's training button (the training area, whose HUD opens WindowTraining)
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtionTraining", "OnClickTraining" },
            // the skill window: a skill row's attribute skill slot (sent with itself to its SkillIconData), the skill
            // popups' OK button, the reset ticket
            new[] { "CharacterSkillListItem", "AttributeSkill", "OnAttributeSkill", "AttributeSkill" },
            new[] { "SkillInfoPopup", "BtnOk", "OnClick" },
            new[] { "WindowCharacterSkill_New", "Window/ResetBox/ResetItem", "OnUseResetItem" },
            // the creation scene (M5_Create): the class buttons of the classes whose actors the data holds, and the
            // customise rows' choices (CharacterCustomizingTable has two hair and eye colours per class)
            new[] { "CreateCharacterScript", "CheckBoxGroup/Button_Worrior", "OnChangeCharacter" },
            new[] { "CreateCharacterScript", "CheckBoxGroup/Button_Archer", "OnChangeCharacter" },
            new[] { "HairColor", "Choice0", "OnClickChoice" },
            new[] { "HairColor", "Choice1", "OnClickChoice" },
            new[] { "EyesColor", "Choice0", "OnClickChoice" },
            new[] { "EyesColor", "Choice1", "OnClickChoice" },
            // nest raids: the nest window's room button (the room list of its quest), board button and plays' charge
            // button, the board's write button, the room list's create button and its room search (open, join the number typed), the waiting
            // room HUD's ready/start button and its back button
            new[] { "WindowNestQuest", "QuestInfoBox/ButtonMakeRoom", "OnClickCreateRoom" },
            new[] { "WindowNestQuest", "QuestInfoBox/BtnBoard", "OnNestRoomList" },
            new[] { "WindowNestQuest", "QuestInfoBox/ChallengeCount/BtnCharge", "ChargeTicket" },
            new[] { "WindowNestBoard", "Window/BtnWrite", "SendNestBoardWrite" },
            new[] { "WindowWaitingRoom", "BtnCreate", "OnClickCreateRoom" },
            new[] { "WindowWaitingRoom", "BtnRoomSearch", "OnClickRoomSearch" },
            new[] { "WindowWaitingRoom", "RoomSearch/BtnJoin", "OnClickRoomSearchJoin" },
            new[] { "NestWaittingRoomHud", "NestWaitRoomUI/BtnStart/BackGround", "OnClickStart" },
            new[] { "NestWaittingRoomHud", "BottomButton/ButtonBack", "OnClickBack" },
            // the nest result's exit (to the village), its button group's back to the waiting room and party leave
            new[] { "WindowResultNest", "ResultButton/Container/ExitButton", "End" },
            new[] { "WindowResultNest", "ButtonGroup/Btn_GoWaitRoom", "OnClickGoWaitRoom" },
            new[] { "WindowResultNest", "ButtonGroup/Btn_LeaveParty", "OnClickLeaveParty" },
            // the quest HUD: the auto-play toggle; a mission's result window: a touch on its background steps it on,
            // then next stage, retry, exit
            new[] { "MissionClearQuestHud", "Screen_Auto", "OnClickAutoButton" },
            // the quest HUD's option button, which opens the pause window
            new[] { "MissionClearQuestHud", "Screen_Option", "OnClickOption" },
            new[] { "WindowResultMission", "Background", "OnTouchScreen" },
            new[] { "WindowResultMission", "ResultButton/Container/NextButton", "OnClickNextButton" },
            new[] { "WindowResultMission", "ResultButton/Container/RetryButton", "OnClickRetryButton" },
            new[] { "WindowResultMission", "ResultButton/Container/ExitButton", "OnClickExitButton" },
            // the result's fellow step (a stage played with a fellow): ask the fellow for friendship, or pass
            new[] { "WindowResultMission", "Step3/BtnProposal", "OnClickProposal" },
            new[] { "WindowResultMission", "Step3/BtnCancel", "OnProposalEnd" },
            // promotion quests: the character menu's promote button, the stage info's enter button, the promotion
            // result's exit button
            new[] { "WindowCharacterMenu", "MenuButtonList/Scroll View/Grid/ButtionPromote", "OnClickPromoteCharacter" },
            new[] { "PromoteQuestStageInfo", "Window/Right/BtnEnter", "OnClickEnter" },
            new[] { "WindowResultPromote", "BtnExit", "OnClickExit" },
            // the stage popup of a hard stage: its three effects' check boxes
            new[] { "PopUpStageInfo", "StarIconBox/HardInfo/Info1", "OnHardModeEffectClick" },
            new[] { "PopUpStageInfo", "StarIconBox/HardInfo/Info2", "OnHardModeEffectClick" },
            new[] { "PopUpStageInfo", "StarIconBox/HardInfo/Info3", "OnHardModeEffectClick" },
            // a chapter's nest window: its stage popup's solo start (the team window, with the friend slot)
            new[] { "WindowChapterNest", "PopUpNestInfo/ButtonStart/GameStart", "OnGotoWindowTeamSelect" },
            // its party start (the merged waiting room on the chapter nest's rooms; the code does not name the button:
            // ButtonMakeRoom, as the nest window's room button), and that room list's create button and room search
            new[] { "WindowChapterNest", "PopUpNestInfo/ButtonMakeRoom", "OnGotoChapterNestList" },
            new[] { "WindowChapterWaitingRoom", "BtnCreate", "OnClickCreateRoom" },
            new[] { "WindowChapterWaitingRoom", "BtnRoomSearch", "OnClickRoomSearch" },
            new[] { "WindowChapterWaitingRoom", "RoomSearch/BtnJoin", "OnClickRoomSearchJoin" },
            // the achievement window: the category tabs, the claim-all button, the achievement popup's close button
            new[] { "WindowAchievement", "Window/Category/Category01", "OnChangeCheckBox" },
            new[] { "WindowAchievement", "Window/Category/Category02", "OnChangeCheckBox" },
            new[] { "WindowAchievement", "Window/Category/Category03", "OnChangeCheckBox" },
            new[] { "WindowAchievement", "BtnAllReward", "OnClickAchievementRewardAll" },
            new[] { "WindowAchievement", "PopAchievement/Window/BtnClose", "OnClosePopButton" },
            // the package shop: the category tabs, the buy button
            new[] { "PackageShop", "Window/CategoryBox/Category01", "OnChangeCheckBox" },
            new[] { "PackageShop", "Window/CategoryBox/Category02", "OnChangeCheckBox" },
            new[] { "PackageShop", "Window/CategoryBox/Category03", "OnChangeCheckBox" },
            new[] { "PackageShop", "Window/CategoryBox/Category04", "OnChangeCheckBox" },
            new[] { "PackageShop", "Window/CategoryBox/Category05", "OnChangeCheckBox" },
            new[] { "PackageShop", "Window/RightBox/ButtonBuy", "BuyPackageItem" },
            // the request job window: the offered and accepted tabs, the renew button; each job's accept, cancel, complete
            new[] { "WindowRequestJob", "Window/Category/Tab01", "OnRequestJobCategory" },
            new[] { "WindowRequestJob", "Window/Category/Tab02", "OnReceivedJobCategory" },
            new[] { "WindowRequestJob", "Window/RequestBox/BtnRefresh", "OnRefresh" },
            new[] { "UIRequestJobItem", "BtnAccept", "OnAccept" },
            new[] { "UIRequestJobItem", "BtnCancel", "OnCancel" },
            new[] { "UIRequestJobItem", "BtnComplete", "OnClear" },
            // the item menu's break, make, jewel mix, level-up and grade-up buttons; the level-up and grade-up windows' buttons
            new[] { "WindowItemMenu", "ButtonList/ButtonItemBreak", "OnEquipBreak" },
            new[] { "WindowItemMenu", "ButtonList/ButtonItemMake", "OnEquipMake" },
            new[] { "WindowItemMenu", "ButtonList/ButtonSocketMix", "OnJewelMix" },
            new[] { "WindowItemMenu", "ButtonList/ButtonLevelUp", "OnLevelUp" },
            new[] { "WindowItemMenu", "ButtonList/ButtonGradeUp", "OnGradeUp" },
            new[] { "WindowLevelUp", "BottomBox/ButtonLevelUp", "OnLevelUp" },
            new[] { "WindowGradeUp", "BottomBox/ButtonGradeUp", "OnGradeUp" },
            // crafting: a boss row of the make window (its recipes), a recipe row's OK (shows it in the info panel), the
            // info panel's make button; the compose window's compose button
            new[] { "EquipMakeBossInfoItem", "BtnSelect", "OnClickBossInfo" },
            new[] { "EquipMakeInfoItem", "BtnOk", "OnClikOKButton" },
            new[] { "PopItemMake", "makeBtn", "OnMake" },
            new[] { "WindowCompose", "BottomBox/ButtonCompose", "OnComposeItem" },
            // consumables: the exp book popup's OK (uses the count chosen on its slider) and close, the level-up popup's OK
            new[] { "PopupUseExpBook", "Window/BtnOk", "OnOk" },
            new[] { "PopupUseExpBook", "Window/BtnClose", "OnClosePopup" },
            new[] { "PopupCharacterLevelUp", "Window/BtnOk", "OnClickOK" },
            // the item inventory's info popup: its change button shows the ticket exchange popup
            new[] { "WindowEtcInventory", "PopEtcItemInfo/Window/BottomBtnBox/BtnChangeTicket", "ShowChangeTicket" },
            // the item menu's rarity-up, socket and promotion buttons; the rarity-up and promotion windows' buttons
            new[] { "WindowItemMenu", "ButtonList/ButtonRarityUp", "OnRarityUp" },
            new[] { "WindowItemMenu", "ButtonList/ButtonSocket", "OnSocket" },
            new[] { "WindowItemMenu", "ButtonList/ButtonItemPromotion", "OnPromotionUp" },
            new[] { "WindowRarityUp", "BottomBox/ButtonRarityUp", "OnRarityUp" },
            new[] { "WindowPromotionUp", "BottomBox/ButtonPromotionUp", "OnPromotionUp" },
            // the socket window: a socket slot opens the jewel list (MaterialInventoryBox), whose OK puts the chosen jewel
            // in the slot; a slot's remove button (sent with itself); the socket button sets the chosen jewels
            new[] { "WindowSocketUp", "BaseBox/MaterialBox/MeterialSlotBox/Slot1", "OnMeterCore1" },
            new[] { "WindowSocketUp", "BaseBox/MaterialBox/MeterialSlotBox/Slot2", "OnMeterCore2" },
            new[] { "WindowSocketUp", "BaseBox/MaterialBox/MeterialSlotBox/Slot3", "OnMeterCore3" },
            new[] { "WindowSocketUp", "MaterialInventoryBox/ButtonOk", "OnSetMeterCore" },
            new[] { "WindowSocketUp", "MaterialInventoryBox/ButtonCancel", "OnSetMeterCoreCancel" },
            new[] { "WindowSocketUp", "BaseBox/MaterialBox/MeterialSlotBox/Slot1/ButtonRemove1", "OnRemoveStone" },
            new[] { "WindowSocketUp", "BaseBox/MaterialBox/MeterialSlotBox/Slot2/ButtonRemove2", "OnRemoveStone" },
            new[] { "WindowSocketUp", "BaseBox/MaterialBox/MeterialSlotBox/Slot3/ButtonRemove3", "OnRemoveStone" },
            new[] { "WindowSocketUp", "BottomBox/ButtonSocketUp", "OnSetStone" },
            // the upgrade windows' smith scene: its skip button ends it (the smith's animation, which would, never plays)
            new[] { "WindowLevelUp", "Directing/Texture/BtnSkip", "OnSkip" },
            new[] { "WindowGradeUp", "Directing/Texture/BtnSkip", "OnSkip" },
            new[] { "WindowRarityUp", "Directing/Texture/BtnSkip", "OnSkip" },
            new[] { "WindowPromotionUp", "Directing/Texture/BtnSkip", "OnSkip" },
            // the friend window: the category tabs, the search button
            new[] { "WindowFriend", "Window/CategoryBox/BtnFriendList", "ChangeCategory" },
            new[] { "WindowFriend", "Window/CategoryBox/BtnFriendRequest", "ChangeCategory" },
            new[] { "WindowFriend", "Window/CategoryBox/BtnFriendSearch", "ChangeCategory" },
            new[] { "WindowFriend", "Window/CategoryBox/BtnBlackList", "ChangeCategory" },
            new[] { "WindowFriend", "Window/ScrollBox/ScrollFriendSearch/SearchBox/BtnSearch", "OnClickSearch" },
            // the guild lobby: the category tabs, the create button, the creation popup's OK and cancel
            new[] { "WindowGuildLobby", "Window/CategoryBox/BtnGuildSearch", "ChangeCategory" },
            new[] { "WindowGuildLobby", "Window/CategoryBox/BtnGuildApplication", "ChangeCategory" },
            new[] { "WindowGuildLobby", "Window/CategoryBox/BtnGuildMake", "ChangeCategory" },
            new[] { "WindowGuildLobby", "Window/CategoryItem/ScrollGuildMake/BtnMake", "OnClickCreateGuild" },
            new[] { "WindowGuildLobby", "PopGuildMakeInfo/Window/BtnOk", "DoCreateGuild" },
            new[] { "WindowGuildLobby", "PopGuildMakeInfo/Window/BtnCancel", "OnClickClosePopup" },
            // the guild lobby: the creation's approval switch (on: instant join; off: the master approves each request)
            new[] { "WindowGuildLobby", "Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOn", "ToggleCreateGuildApproveButton" },
            new[] { "WindowGuildLobby", "Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOff", "ToggleCreateGuildApproveButton" },
            // a guild row of the lobby's lists: join (instant or by request) and cancel the request
            new[] { "GuildListItem", "ButtonBox/ButtonJoin", "OnClickRequestJoin" },
            new[] { "GuildListItem", "ButtonBox/ButtonRequest", "OnClickRequestJoin" },
            new[] { "GuildListItem", "ButtonBox/ButtonCancel", "OnClickCancelJoin" },
            // the guild room's HUD: its menu, shop, home and back buttons (the board's it wires itself), and the
            // treasure box's button
            new[] { "GuildRoomHud", "Menu", "OnClickMenu" },
            new[] { "GuildRoomHud", "Shop", "OnGuildShop" },
            new[] { "GuildRoomHud", "Home", "OnClickHome" },
            new[] { "GuildRoomHud", "ButtonBack", "OnClickBack" },
            new[] { "GuildRoomHud", "ButtonGuildBox", "OnClickGuildBox" },
            // the guild menu: the info, member, contribution and acceptance tabs; the info tab's dismiss and settings
            // buttons and the settings popup's OK; the contribution tab's donate button and its popup's OK
            new[] { "WindowGuildMenu", "Window/CategoryBox/BtnGuildInfo", "ChangeCategory" },
            new[] { "WindowGuildMenu", "Window/CategoryBox/BtnGuildMember", "ChangeCategory" },
            new[] { "WindowGuildMenu", "Window/CategoryBox/BtnGuildContribution", "ChangeCategory" },
            new[] { "WindowGuildMenu", "Window/CategoryBox/BtnGuildAcceptance", "ChangeCategory" },
            new[] { "WindowGuildMenu", "Window/CategoryItem/ScrollGuildInfo/BtnGuildClose", "OnClickGuildDismiss" },
            new[] { "WindowGuildMenu", "Window/CategoryItem/ScrollGuildInfo/GuildInfoBox/BtnChange", "OnClickChangeGuildPolicy" },
            new[] { "WindowGuildMenu", "Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/BtnOk", "OnClickDoChangeGuildPolicy" },
            new[] { "WindowGuildMenu", "Window/CategoryItem/ScrollGuildContribution/BtnContribution", "OnClickDonate" },
            new[] { "WindowGuildMenu", "Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/BtnOk", "OnClickDoDonate" },
            // a guild member row (the member and acceptance lists): accept and refuse a join request
            new[] { "GuildMemberListItem", "ButtonBox/ButtonAcceptance", "OnClickAcceptJoin" },
            new[] { "GuildMemberListItem", "ButtonBox/ButtonRefusal", "OnClickRejectJoin" },
            // a slider box (an amount to make or donate): its plus and max buttons
            new[] { "UI_SliderBox", "BtnPlus", "OnPlus" },
            new[] { "UI_SliderBox", "BtnMax", "OnMax" },
            // the guild board: its write button; the guild shop: its renew button
            new[] { "WindowGuildBoard", "Window/BtnWrite", "SendGuildBoardWrite" },
            new[] { "WindowGuildShop", "Window/BtnRenewal", "OnRenewGuildShopList" },
            // the options window's inquiry button; the inquiry form's reply check, type list and OK; its review's OK, cancel
            new[] { "WindowOptionMenu", "Window/BtnInquiry", "OnClickInquiry" },
            new[] { "InquiryView", "needReplyButton", "OnClickNeedReply" },
            new[] { "InquiryView", "inquiryTypeButton", "OnClickInquiryTypeButton" },
            new[] { "InquiryView", "inquiryTypeListObj/Type1", "OnClickInquiryTypeSelect1" },
            new[] { "InquiryView", "inquiryTypeListObj/Type2", "OnClickInquiryTypeSelect2" },
            new[] { "InquiryView", "inquiryTypeListObj/Type3", "OnClickInquiryTypeSelect3" },
            new[] { "InquiryView", "inquiryTypeListObj/Type4", "OnClickInquiryTypeSelect4" },
            new[] { "InquiryView", "BtnOk", "OnClickOK" },
            new[] { "InquiryCheckView", "BtnOk", "OnClickOK" },
            new[] { "InquiryCheckView", "BtnCancel", "OnClickCancel" },
        };

        // Battle controls that the HUD's scene gave a script of their own (root script, control path under its object):
        // Button2D, which passes the control's presses to the player's touch input under the control's name.
        //   the battle HUD's action buttons: attack, special, evasion
        public static readonly string[][] Controls =
        {
            new[] { "MissionClearQuestHud", "Control_Action/Attack" },
            new[] { "MissionClearQuestHud", "Control_Action/Special" },
            new[] { "MissionClearQuestHud", "Control_Action/Evasion" },
        };

        // Wires the buttons of the Buttons list (and the Controls) whose root script is on an active object.
        public static void WireButtons()
        {
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!script.gameObject.activeInHierarchy) continue;
                foreach (string[] button in Buttons)
                {
                    if (script.GetType().Name != button[0]) continue;
                    Transform t = script.transform.Find(button[1]);
                    if (t == null) continue;
                    GameObject go = t.gameObject;
                    if (go.GetComponents<UIButtonMessage>().Length > 0) continue;
                    UIButtonMessage message = go.AddComponent<UIButtonMessage>();
                    message.target = button.Length > 3 ? script.transform.Find(button[3]).gameObject : script.gameObject;
                    message.functionName = button[2];
                    // On an UIButton the wiring is its On Click list, which it runs only while the game leaves it
                    // switched on (isEnabled): a tap on a button switched off sends nothing, as on a device.
                    UIButton[] switchable = go.GetComponents<UIButton>();
                    if (switchable.Length == 0) continue;
                    message.enabled = false;
                    EventDelegate.Add(switchable[0].onClick, new EventDelegate(() => message.target.SendMessage(message.functionName, go, SendMessageOptions.DontRequireReceiver)));
                }
                foreach (string[] control in Controls)
                {
                    if (script.GetType().Name != control[0]) continue;
                    Transform t = script.transform.Find(control[1]);
                    if (t != null && t.GetComponents<Button2D>().Length == 0) t.gameObject.AddComponent<Button2D>();
                }
            }
        }

        // Subscribes once to the engine's scene-load notification (a second call changes nothing).
        public static void Install()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            string[] paths;
            // The salon's HUD (SalonHud, beside the guild room's HUD in that scene's Screen2D) is grown under the kept
            // Screen2D here; it goes with the guild room's scene, as it did in its own.
            if (SalonHud.instance != null && scene.name != "Guild_Room_01") Object.DestroyImmediate(SalonHud.instance.gameObject);
            if (!Objects.TryGetValue(scene.name, out paths))
            {
                if (!scene.name.Contains("_Zone_")) return;
                paths = MapObjects;
            }
            if (scene.name == "VillageHudScene")
            {
                // The scenario overlay prefab the HUD instantiates as it wakes: its root script is ScenarioUIMgr (the
                // HUDs ask ScenarioUIMgr.Instance right after instantiating it, and its Start takes the prefab as
                // the scenario root). Its scene window starts hidden, as a scene's end leaves it (ScenarioUIMgr.StartScenario
                // shows it).
                GameObject overlay = jRes.LoadData<GameObject>(ScenarioOverlay);
                if (overlay != null && overlay.GetComponents<ScenarioUIMgr>().Length == 0)
                {
                    overlay.AddComponent<ScenarioUIMgr>();
                    overlay.transform.Find("Camera_Scenario/UI_Scenario").gameObject.SetActive(false);
                }
            }
            foreach (string path in paths)
            {
                GameObject.Find(path);
            }
            if (scene.name == "M5_Create")
            {
                GameObject ui = GameObject.Find("CharacterCreate");
                ui.GetComponent<CreateCharacterScript>();
                UIButtonMessage create = ui.transform.Find("Anchor_Bottom/Button_Create").gameObject.AddComponent<UIButtonMessage>();
                create.target = ui;
                create.functionName = "OnCreateCharacter";
            }
            if (scene.name == "VillageHudScene")
            {
                // The HUD's mode carousel: its grid holds one item per mode, named after MainMenuScrollView.BUTTON_TYPE,
                // and its scroll view carries MainMenuScrollView, which wires each item's button as it wakes.
                Transform menu = GameObject.Find(MainMenu).transform;
                foreach (string item in System.Enum.GetNames(typeof(MainMenuScrollView.BUTTON_TYPE)))
                {
                    menu.Find("Grid/" + item + "/ButtonOn");
                }
                menu.GetComponent<MainMenuScrollView>();
            }
            if (scene.name == "Nest_Waitting_Room")
            {
                // The waiting room's HUD, its user slot box holding the four slots that its Awake counts.
                for (int i = 1; i <= 4; i++)
                {
                    GameObject.Find("Screen2D/NestWaittingRoomHud/UserSlotBox/UserSlot" + i);
                }
                GameObject.Find("Screen2D/NestWaittingRoomHud").AddComponent<NestWaittingRoomHud>();
            }
            if (scene.name == "Guild_Room_01")
            {
                Transform trigger = GameObject.Find("UserTrigger/Trigger").transform;
                for (int i = 0; i < 4; i++)
                {
                    Transform seat = trigger.Find("Seat" + i);
                    seat.localPosition = new Vector3((i - 1.5f) * 1.5f, 0f, 0f);
                    seat.gameObject.AddComponent<GuildRoomArea>();
                }
                trigger.Find("TreasureBox").gameObject.AddComponent<GuildRoomArea>().guildRoomTriggerType = GuildRoomArea.GuildRoomTriggerType.TREASUREBOX;
                // The HUD's serialized box textures (its inspector list _guildBoxTextures).
                GuildRoomHud hud = GameObject.Find("Screen2D/GuildRoomHud").GetComponent<GuildRoomHud>();
                List<Texture> textures = new List<Texture>();
                for (int level = 1; TableManager.instance.GetTable<GuildTable>().GetExpData(level) != null; level++)
                {
                    textures.Add(new Texture { name = "GuildBox" + level + "_Close" });
                    textures.Add(new Texture { name = "GuildBox" + level + "_Open" });
                }
                typeof(GuildRoomHud).GetField("_guildBoxTextures", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hud, textures);
            }
            if (scene.name == "Promotion_01")
            {
                UIButtonMessage auto = GameObject.Find("Screen2D/Screen_Auto").AddComponent<UIButtonMessage>();
                auto.target = GameObject.Find("Screen2D");
                auto.functionName = "OnClickAutoButton";
            }
        }
    }
}
