using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    // The Unity player's part of the prefabs that are not written: as a placeholder prefab carries its root script and
    // blank references, the inspector data its code does not grow is given here, as the prefab is made.
    //   WindowGachaShop: its check box group holds the four category buttons' check boxes (All, Weapon, Armor,
    //     Pandora: the GachaType order the window casts the checked index to); its odds and warning popups start hidden;
    //     its result panel (GachaResult) has ten empty icon slots in each layout root, and its skip, next, again and back
    //     buttons call the panel's OnSkip, OnNext, OnAgain and OnBack
    //   WindowShopMenu: its shop buttons call the window's ShowPackageShop, ShowDiaShop, ShowCrystalShop and ShowEventShop
    //   a quest zone's info (ZoneInfo/Info_<scene>): its marked places (GameArea), the party's start (area 0, the first
    //     zone's gate), two monster spawn points ahead of it (areas 1 and 2, NORMAL triggers) and the boss's beyond them (area 3, a BOSS trigger)
    //   WindowAchievement: its check box group (Window/Category) holds the three category tabs' check boxes (Category01-03:
    //     the AchievementGroupType order the window casts the checked index to), the first checked as it is enabled
    //   WindowRequestJob: its check box group (Window/Category) holds the offered and accepted tabs' check boxes (Tab01,
    //     Tab02: Init checks index 0, the offered list)
    //   RequestJobList (UI/M4_UI/ScrollViewItem): a request job's row carries its script, UIRequestJobItem (the window
    //     fills rows made under the hidden accepted list too, where a script grown later would not wake)
    //   FX_UI_Request_on (the request job window's accept effect): its TweenPosition, which the window moves to the tab
    //   Info_Training (the training area's zone info, GeneralSetting TrainingSceneSetting): the start area (ID 0) where
    //     the trainee stands and the training monster's area (the trigger type of TrainingMonsterSetting, NORMAL)
    //   an actor's model (Units/...): its lock-on bone (ActorController.m_LockOnBone, which the camera locks onto) is a
    //     plain bone, carrying no script (asked for its ActorController, it has none)
    //   the PVP arena's zone info (ZoneInfo/Info_PVP): the ally team's three spawn areas (1000001-1000003) and the
    //     enemy team's (2000001-2000003) facing them, NONE triggers
    //   the village's zone info (ZoneInfo/Info_Village_S): the neighbours' three spawn areas (10-12: the village spawns
    //     its neighbours at areas 10 to 99) ahead of the leader's place, facing it, NONE triggers
    //   ScreenTutorial (UI/TutorialUI/ScreenTutorial, made by GameManager.LoadTutorialUI): its root scripts UITutorial
    //     (indicators, touch box, skip button), UITutorialDialog (the speech line) and BlockingUIObject (its full-screen
    //     block); its parts start hidden until a
    //     tutorial step shows them
    //   WindowFriend: its check box group (Window/CategoryBox) holds the four tabs' check boxes (BtnFriendList,
    //     BtnFriendRequest, BtnFriendSearch, BtnBlackList: the order ChangeCategory reads), the first checked as it is
    //     enabled; the search box's code input (ScrollFriendSearch/SearchBox/InputBox) shows in its Label
    //   WindowGuildLobby: its check box group (Window/CategoryBox) holds the search, application and create tabs' check
    //     boxes (BtnGuildSearch, BtnGuildApplication, BtnGuildMake), the first checked as it is enabled
    //   WindowCashShop: its package shop's check box group (Shop_Package/Window/CategoryBox) holds the five category
    //     tabs' check boxes (Category01-05: the PACKAGE_TYPE order, All to LevelupPackage, less one, that the shop casts
    //     the checked index to), the first checked as it is enabled
    //   WindowMergedWaitingRoom: its check box group (Window/CategoryBox) holds the chapter, normal and event nest tabs'
    //     check boxes (BtnChapterNest, BtnNormalNest, BtnEventNest: the order ChangeCategory reads), none checked as it
    //     is enabled (the popup checks the one it shows)
    //   the guild treasure boxes (GuildTreasureBox_01, _02: a level's box model): the model's Animation, whose clips the
    //     box samples by hand (idle, ready, open)
    //   WindowGuildShop: its buy popup (PopupBuyInfo) buys through the window (onBuy: OnBuyItem), hidden until an item
    //     is chosen
    //   WindowGuildMenu: its check box group (Window/CategoryBox) holds the info, member, contribution and acceptance tabs'
    //     check boxes (the order of its panels), the first checked as it is enabled; its pop-ups (PopGuildChangeName,
    //     PopGuildChangePolicy, PopGuildInfo, PopMamberInfo, the donation's PopGuildMakeInfo) start hidden, shown on demand
    //   WindowColosseum: its pop-ups (PopPvpRule, PopReward, PopBattleInfo, PopSeasonResult) start hidden, shown on demand
    //   WindowOption: the inquiry form (Inquiry, InquiryView) and its review (InquiryCheck, InquiryCheckView) know each
    //     other, the review the options' main panel (Window) it returns to; both and the form's type list start hidden
    //   QuestBox (UI/M4_UI/ScrollViewItem, GameResource.DEFAULT_QUEST_LIST_ITEM): a quest row of the weekly and event
    //     lists, whose script is QuestListItem (LoadQuestListItem reads it), not the stage window's QuestBox
    //   WindowPause (a mission's pause window): its restart, exit and continue buttons are battle controls (Button2D),
    //     whose release the battle input handles by their names (BtnRestart, BtnExit, BtnCancle)
    //   WindowRecover (the revival popup): each stage layout's RecoverBox is a check box group of its diamond and item
    //     choices (BtnDia, BtnItem: the RECOVER_TYPE order the popup casts the checked index to), diamonds checked
    //   WindowEquipMakeBossSelect: its check box group (Window/Category) holds the two category tabs' check boxes (Chapter,
    //     HardChapter: the EquipMakeCategory order the window casts the checked index to), the first checked by Init
    //   WindowEquipMakeList: the info panel (InfoBox, PopItemMake) has its eight material slots (MaterialIcon), and its
    //     material inventory (InfoBox/Inventroy, EquipMakeInventory) starts hidden, shown once a slot asks for it
    //   WindowEtcInventory_New: its ticket exchange popup (PopChangeTicket) starts hidden, shown by the item popup's
    //     change button
    //   WindowCompose: its check box group (ComposeListBox/CategoryBox) holds the three tabs' check boxes (Jewel, Mether,
    //     Dranium: EtcItemUseType 4, 5, 6, the order the window adds the checked index to 4 for)
    //   WindowDressRoom: its check box group (RightBox/Category) holds the equipment and costume tabs' check boxes
    //     (Category01, Category02: the order ChangeCategory reads; the code does not name them), the first checked by Awake
    //   EtcIcon (an etc item's icon): its script's blind is its Blind child, which a list cell reads before a tap
    //   the upgrade windows (WindowLevelUp, WindowGradeUp, WindowRarityUp, WindowPromotionUp): the smith scene's texture
    //     (Directing/Texture, the window's directingTextureUi, holding the skip button BtnSkip) carries the result script
    //     (LevelUpResult...: the full-screen texture takes its taps) with its transition effect; the script hides its
    //     object after the card, and the next upgrade's Play...Directing shows the texture, and so the script, again
    public static class Prefabs
    {
        // Prefab (the path's last part) -> the children that its code reads by name and that the prefab held.
        //   the world map (portrait and landscape): a marker per season-1 chapter, named after the chapter's ID
        //   a chapter's stage map (UI/M4_UI/StageInfo/ChapterN): a marker per stage, named after its area ID
        public static readonly Dictionary<string, string[]> Children = new Dictionary<string, string[]>
        {
            { "WindowWorldMap", new[] { "MapIllust/WorldMapBox/WorldMap01/1" } },
            { "WindowWorldMapR", new[] { "MapIllust/WorldMapBox/WorldMap01/1" } },
            { "Chapter1", new[] { "Stage/1", "Stage/2", "Stage/3" } },
            // the nest result: a character slot per party member
            { "WindowResult_Nest", new[] { "ResultBox/NormalInfo/Character1", "ResultBox/NormalInfo/Character2",
                "ResultBox/NormalInfo/Character3", "ResultBox/NormalInfo/Character4" } },
            // the training window: a class's five gauges (attack, defence, assistance, parts break, stun break) and
            // its difficulty stars
            { "WindowTraining", new[] { "Window/RightBox/InfoBox/GaugeBox/Attack", "Window/RightBox/InfoBox/GaugeBox/Defence",
                "Window/RightBox/InfoBox/GaugeBox/Assistant", "Window/RightBox/InfoBox/GaugeBox/Partsbreak",
                "Window/RightBox/InfoBox/GaugeBox/Stunbreak", "Window/RightBox/InfoBox/DifficultyBox/StarBox/Star1/On",
                "Window/RightBox/InfoBox/DifficultyBox/StarBox/Star2/On", "Window/RightBox/InfoBox/DifficultyBox/StarBox/Star3/On" } },
        };

        private static readonly Dictionary<string, Action<GameObject>> Data = new Dictionary<string, Action<GameObject>>
        {
            { "WindowGachaShop", GachaCategories },
            { "WindowShopMenu", ShopMenuButtons },
            { "WindowAchievement", prefab => CheckBoxes(prefab, "Window/Category", "Category01", "Category02", "Category03") },
            { "WindowRequestJob", prefab => CheckBoxes(prefab, "Window/Category", "Tab01", "Tab02") },
            { "RequestJobList", prefab => prefab.AddComponent<UIRequestJobItem>() },
            // the etc item icon (UI/M4_UI/ItemUI/EtcIcon): its UIEtcItemIcon's blind is the icon's Blind child (hidden), the
            // one a list cell (EtcListItem) hides and reads before taking a tap
            { "EtcIcon", EtcIconBlind },
            { "FX_UI_Request_on", prefab => prefab.AddComponent<TweenPosition>() },
            { "Info_Training", TrainingAreas },
            { "Info_PVP", PvpAreas },
            { "Info_Village_S", prefab => { for (int i = 0; i < 3; i++) AddArea(prefab, "Neighbor" + i, 10 + i, TriggerType.NONE, new Vector3((i - 1) * 3f, 0f, 4f)); } },
            { "ScreenTutorial", TutorialScreen },
            { "WindowFriend", FriendControls },
            { "WindowGuildLobby", prefab => CheckBoxes(prefab, "Window/CategoryBox", "BtnGuildSearch", "BtnGuildApplication", "BtnGuildMake") },
            { "WindowMergedWaitingRoom", NestCategories },
            { "WindowOption", InquiryViews },
            { "QuestBox", QuestListRow },
            { "WindowRecover", prefab => { foreach (string box in new[] { "AllRecover", "Recover", "ChapterRecover" }) CheckBoxes(prefab, "PopStage/" + box + "/RecoverBox", "BtnDia", "BtnItem"); } },
            { "WindowPause", prefab => { foreach (string b in new[] { "BtnRestart", "BtnExit", "BtnCancle" }) prefab.transform.Find("Window/ButtonBox/" + b).gameObject.AddComponent<Button2D>(); } },
            { "WindowEquipMakeBossSelect", prefab => CheckBoxes(prefab, "Window/Category", "Chapter", "HardChapter") },
            { "WindowCompose", prefab => CheckBoxes(prefab, "ComposeListBox/CategoryBox", "Jewel", "Mether", "Dranium") },
            { "WindowDressRoom", prefab => CheckBoxes(prefab, "RightBox/Category", "Category01", "Category02") },
            { "WindowEquipMakeList", MakeListPanels },
            { "WindowEtcInventory_New", prefab => prefab.transform.Find("PopChangeTicket").GetComponent<PopupChangeTicket>().gameObject.SetActive(false) },
            { "WindowCashShop", prefab => CheckBoxes(prefab, "Shop_Package/Window/CategoryBox", "Category01", "Category02", "Category03", "Category04", "Category05") },
            { "GuildTreasureBox_01", prefab => prefab.AddComponent<Animation>() },
            { "GuildTreasureBox_02", prefab => prefab.AddComponent<Animation>() },
            { "WindowGuildShop", GuildShopBuyPopup },
            { "WindowLevelUp", prefab => SmithTexture<LevelUpResult>(prefab, "levelUpResult") },
            { "WindowGradeUp", prefab => SmithTexture<GradeUpResult>(prefab, "gradeUpResult") },
            { "WindowRarityUp", prefab => SmithTexture<RarityUpResult>(prefab, "rarityUpResult") },
            { "WindowPromotionUp", prefab => SmithTexture<PromotionUpResult>(prefab, "promotionUpResult") },
            { "WindowGuildMenu", prefab => { CheckBoxes(prefab, "Window/CategoryBox", "BtnGuildInfo", "BtnGuildMember", "BtnGuildContribution", "BtnGuildAcceptance");
                Hide(prefab, "Window/CategoryItem/ScrollGuildInfo/PopGuildChangeName", "Window/CategoryItem/ScrollGuildInfo/PopGuildChangePolicy",
                    "Window/CategoryItem/ScrollGuildInfo/PopGuildInfo", "Window/CategoryItem/ScrollGuildMember/PopMamberInfo",
                    "Window/CategoryItem/ScrollGuildContribution/PopGuildMakeInfo"); } },
            { "WindowColosseum", prefab => Hide(prefab, "PopPvpRule", "PopReward", "PopBattleInfo", "PopSeasonResult") },
        };

        public static void Install()
        {
            EngineLoop.PrefabMade = OnPrefabMade;
        }

        private static void QuestListRow(GameObject prefab)
        {
            UnityEngine.Object.DestroyImmediate(prefab.GetComponent<QuestBox>());
            prefab.AddComponent<QuestListItem>();
        }

        private static void OnPrefabMade(string path, GameObject prefab)
        {
            if (path.StartsWith("Units/"))
            {
                new GameObject("LockOnBone").transform.SetParent(prefab.transform, false);
            }
            string[] children;
            if (Children.TryGetValue(prefab.name, out children))
            {
                foreach (string child in children) prefab.transform.Find(child);
            }
            Action<GameObject> give;
            if (Data.TryGetValue(prefab.name, out give)) give(prefab);
            if (path.StartsWith("ZoneInfo/") && path.Contains("_Zone_"))
            {
                AddArea(prefab, "Start", 0, TriggerType.NONE, Vector3.zero);
                AddArea(prefab, "Spawn1", 1, TriggerType.NORMAL, new Vector3(-1.5f, 0f, 4f));
                AddArea(prefab, "Spawn2", 2, TriggerType.NORMAL, new Vector3(1.5f, 0f, 4f));
                AddArea(prefab, "BossSpawn", 3, TriggerType.BOSS, new Vector3(0f, 0f, 6f));
            }
        }

        private static void AddArea(GameObject zone, string name, int id, TriggerType trigger, Vector3 position)
        {
            Transform t = zone.transform.Find(name);
            t.localPosition = position;
            t.rotation = Quaternion.LookRotation(new Vector3(-position.x, 0f, -position.z + (id == 0 ? 1f : 0f)));
            GameArea area = t.gameObject.AddComponent<GameArea>();
            area.ID = id;
            area.TriggerType = trigger;
        }

        // Pop-ups that the prefab's code shows on demand: hidden until then.
        private static void Hide(GameObject prefab, params string[] paths)
        {
            foreach (string path in paths) prefab.transform.Find(path).gameObject.SetActive(false);
        }

        // A check box group on the object at the path, holding a check box on each named child; the first is the one
        // the group checks as it is enabled.
        private static void CheckBoxes(GameObject prefab, string path, params string[] boxes)
        {
            Transform category = prefab.transform.Find(path);
            UI_CheckBoxGroup group = category.gameObject.AddComponent<UI_CheckBoxGroup>();
            foreach (string name in boxes)
            {
                UI_CheckBox box = category.Find(name).gameObject.AddComponent<UI_CheckBox>();
                box.parent = group;
                box.StartingState = group.checkBoxGroupList.Count == 0;
                group.checkBoxGroupList.Add(box);
            }
        }

        // An upgrade window's smith texture (Directing/Texture) as its directingTextureUi, carrying the window's result
        // script (the field named) and the script's transition effect; the blank objects first wired to both are dropped.
        private static void SmithTexture<T>(GameObject prefab, string resultField) where T : MonoBehaviour
        {
            GameObject texture = prefab.transform.Find("Directing/Texture").gameObject;
            T result = texture.AddComponent<T>();
            GameObject effect = texture.transform.Find("TransitionEffect").gameObject;
            typeof(T).GetField("transitionEffect").SetValue(result, effect);
            foreach (MonoBehaviour window in prefab.GetComponents<MonoBehaviour>())
            {
                System.Reflection.FieldInfo ui = window.GetType().GetField("directingTextureUi");
                System.Reflection.FieldInfo script = window.GetType().GetField(resultField);
                if (ui == null || script == null)
                {
                    continue;
                }
                foreach (Component old in new[] { (Component)ui.GetValue(window), (Component)script.GetValue(window) })
                {
                    if (old != null && old.transform.parent == prefab.transform)
                    {
                        UnityEngine.Object.DestroyImmediate(old.gameObject);
                    }
                }
                ui.SetValue(window, texture.GetComponent<UITexture>());
                script.SetValue(window, result);
            }
        }

        // The etc item icon's blind: its Blind child, hidden until the icon is blinded.
        private static void EtcIconBlind(GameObject prefab)
        {
            GameObject blind = prefab.transform.Find("Blind").gameObject;
            blind.SetActive(false);
            prefab.AddComponent<UIEtcItemIcon>().blindObj = blind;
        }

        // The nest rooms' categories: none checked as the window is enabled (the popup checks the one it shows).
        private static void NestCategories(GameObject prefab)
        {
            CheckBoxes(prefab, "Window/CategoryBox", "BtnChapterNest", "BtnNormalNest", "BtnEventNest");
            prefab.transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>().SetStartingState(-1);
        }

        private static void TrainingAreas(GameObject prefab)
        {
            GameArea start = prefab.transform.Find("Start").gameObject.AddComponent<GameArea>();
            start.ID = 0;
            start.TriggerType = TriggerType.NORMAL;
            GameArea monster = prefab.transform.Find("Monster Spawn").gameObject.AddComponent<GameArea>();
            monster.ID = 1;
            monster.TriggerType = TriggerType.NORMAL;
        }

        private static void PvpAreas(GameObject prefab)
        {
            for (int i = 0; i < 3; i++)
            {
                AddArea(prefab, "Ally" + i, 1000001 + i, TriggerType.NONE, new Vector3((i - 1) * 1.5f, 0f, -3f));
                AddArea(prefab, "Enemy" + i, 2000001 + i, TriggerType.NONE, new Vector3((i - 1) * 1.5f, 0f, 3f));
            }
        }

        private static void TutorialScreen(GameObject prefab)
        {
            prefab.AddComponent<UITutorial>();
            prefab.AddComponent<UITutorialDialog>();
            // The tutorial's blocking (BlockingUIObject, which the menus ask while a step runs): its full-screen
            // collider object, named here (the prefab's name for it is not known).
            prefab.AddComponent<BlockingUIObject>().m_AllObject = prefab.transform.Find("blocking_all").gameObject;
            foreach (string part in new[] { "box_indicator", "dim_box", "dim_screen", "touch_box", "skip_panel/skip" })
            {
                prefab.transform.Find(part).gameObject.SetActive(false);
            }
        }

        private static void GachaCategories(GameObject prefab)
        {
            UI_CheckBoxGroup group = prefab.GetComponent<WindowGachaShop>().checkBoxGroup;
            foreach (string button in new[] { "ButtonAll", "ButtonWeapon", "ButtonArmor", "ButtonPandora" })
            {
                UI_CheckBox box = prefab.transform.Find("Window/RightBox/Category/" + button).gameObject.AddComponent<UI_CheckBox>();
                box.parent = group;
                group.checkBoxGroupList.Add(box);
            }
            prefab.transform.Find("PopGachaList").gameObject.SetActive(false);
            prefab.transform.Find("PopWarning").gameObject.SetActive(false);

            GachaResult result = prefab.GetComponent<WindowGachaShop>().gachaResult;
            foreach (GameObject root in new[] { result.resultTransformRoot, result.resultTransformLandscapeRoot, result.resultTransformPortraitRoot })
            {
                // plain objects, as the prefab's: a placeholder slot asked for its effect (GetComponentInChildren) would grow
                // one with a wired child, which InitCommon would take for the last draw's icon
                for (int i = 0; i < 10; i++) new GameObject("Slot" + i).transform.SetParent(root.transform, false);
            }
            result.skipButton.onClick.Add(new EventDelegate(result, "OnSkip"));
            result.nextButton.onClick.Add(new EventDelegate(result, "OnNext"));
            result.againButton.onClick.Add(new EventDelegate(result, "OnAgain"));
            result.backButton.onClick.Add(new EventDelegate(result, "OnBack"));
        }
        private static void ShopMenuButtons(GameObject prefab)
        {
            WindowShopMenu menu = prefab.GetComponent<WindowShopMenu>();
            string[][] buttons =
            {
                new[] { "BtnPackage", "ShowPackageShop" },
                new[] { "BtnDia", "ShowDiaShop" },
                new[] { "BtnCrystal", "ShowCrystalShop" },
                new[] { "BtnEvent", "ShowEventShop" },
            };
            foreach (string[] button in buttons)
            {
                UIButton b = prefab.transform.Find("Window/ShopItemBox/Scroll View/Grid/" + button[0]).GetComponent<UIButton>();
                b.onClick.Add(new EventDelegate(menu, button[1]));
            }
        }
   
        private static void FriendControls(GameObject prefab)
        {
            CheckBoxes(prefab, "Window/CategoryBox", "BtnFriendList", "BtnFriendRequest", "BtnFriendSearch", "BtnBlackList");
            Transform box = prefab.transform.Find("Window/ScrollBox/ScrollFriendSearch/SearchBox/InputBox");
            box.gameObject.AddComponent<UIInput>().label = box.Find("Label").GetComponent<UILabel>();
        }

        private static void MakeListPanels(GameObject prefab)
        {
            PopItemMake info = prefab.transform.Find("InfoBox").GetComponent<PopItemMake>();
            info.materialIcon = new MaterialIcon[8];
            for (int i = 0; i < 8; i++)
            {
                info.materialIcon[i] = info.transform.Find("MaterialBox/Material" + (i + 1)).GetComponent<MaterialIcon>();
            }
            prefab.transform.Find("InfoBox/Inventroy").GetComponent<EquipMakeInventory>().gameObject.SetActive(false);
        }

        private static void GuildShopBuyPopup(GameObject prefab)
        {
            PopupGuildItemBuyInfo popup = prefab.transform.Find("PopupBuyInfo").GetComponent<PopupGuildItemBuyInfo>();
            popup.onBuy = new EventDelegate(prefab.GetComponent<WindowGuildShop>(), "OnBuyItem");
            popup.gameObject.SetActive(false);
        }

        private static void InquiryViews(GameObject prefab)
        {
            InquiryCheckView check = prefab.transform.Find("InquiryCheck").GetComponent<InquiryCheckView>();
            InquiryView form = prefab.transform.Find("Inquiry").GetComponent<InquiryView>();
            if (form.inquirtCheckView != check)
            {
                form.inquirtCheckView.gameObject.SetActive(false);
                form.inquirtCheckView = check;
            }
            GameObject optionMain = prefab.transform.Find("Window").gameObject;
            if (check.inquirtView != form) check.inquirtView.gameObject.SetActive(false);
            if (check.optionMain != optionMain) check.optionMain.SetActive(false);
            check.inquirtView = form;
            check.optionMain = optionMain;
            form.inquiryTypeListObj.SetActive(false);
            form.gameObject.SetActive(false);
            check.gameObject.SetActive(false);
        }
    }
}
