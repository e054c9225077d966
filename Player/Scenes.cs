using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    // The Unity player's part of the scenes that are not written: as a placeholder prefab carries its root script, a
    // blank scene carries the root objects whose scripts the game's code waits for or that register themselves (made
    // as placeholders carrying the scripts named after them), and the one button that the scene wired to a script.
    //   maps (the village, the quest zones, the guild room, the nest waiting room):
    //     Screen3D/Camera3D - Camera3D, CameraController.camera3d
    //     Screen3D/Game3D   - Game3D, CameraController.game3d (actors' effects go through it)
    //   VillageHudScene: Screen2D/VillageHud - VillageHud (VillageHud.instance), whose child VillageHud carries
    //     VillageHudUI; and the root script (ScenarioUIMgr) of the scenario overlay prefab UI/UIScenarioRoot that
    //     VillageHud instantiates
    //   M5_Create: Screen3D/Camera3D, and CharacterCreate carrying CreateCharacterScript, whose create button sends
    //     OnCreateCharacter to it (a UIButtonMessage, as NGUI scenes do)
    // Likewise a prefab (made as a placeholder) gets the buttons its inspector wired to its root script (PrefabButtons).
    public static class Scenes
    {
        public const string ScenarioOverlay = "UI/UIScenarioRoot";

        private static readonly string[] MapObjects = { "Screen3D/Camera3D", "Screen3D/Game3D" };

        // Scene name -> the objects made when it loads. A quest zone (a scene named "..._Zone_NN" in MissionData) is a map too.
        public static readonly Dictionary<string, string[]> Objects = new Dictionary<string, string[]>
        {
            { "A00_Zone_01", MapObjects },
            { "Guild_Room_01", MapObjects },
            { "Nest_Waitting_Room", MapObjects },
            { "VillageHudScene", new[] { "Screen2D/VillageHud" } },
            { "M5_Create", new[] { "Screen3D/Camera3D", "CharacterCreate" } },
        };

        // Items: the buttons a prefab's inspector wired to a script: prefab name -> (button path, method[, path of the
        // object whose script takes it, else the root]).
        //   PopupCheat4QA: each row's get/level-up button sends its OnClick* to the popup.
        //   MainMenuButtonGroup: the folded menu's character and item buttons; WindowCharacterMenu: its equipment,
        //   equipment-sale, etc-item and create buttons; WindowEquipInventory: its OK and its sale price box (the sale's
        //   button); WindowCharacterEquip_New: the piece popup's lock toggle; WindowItemMenu: its break, make, jewel
        //   mix, level-up and grade-up buttons; WindowLevelUp, WindowGradeUp: their level-up and grade-up buttons.
        public static readonly Dictionary<string, string[][]> PrefabButtons = new Dictionary<string, string[][]>
        {
            { "PopupCheat4QA", new[] {
                new[] { "Window/MoneyDataCheat/Gold/BtnGet", "OnClickGetGold" },
                new[] { "Window/MoneyDataCheat/Dia/BtnGet", "OnClickGetDia" },
                new[] { "Window/MoneyDataCheat/AP/BtnGet", "OnClickGetAP" },
                new[] { "Window/PlayerDataCheat/Account/BtnGet", "OnClickAccountLevelup" },
                new[] { "Window/PlayerDataCheat/Character/BtnGet", "OnClickCharacterLevelup" },
                new[] { "Window/PlayerDataCheat/SkillPoint/BtnGet", "OnClickGetSp" } } },
            { "MainMenuButtonGroup", new[] {
                new[] { "Menu/ButtonCharCter", "OnCharacterMenu" },
                new[] { "Menu/ButtonItem", "OnItemMenu" } } },
            { "WindowCharacterMenu", new[] {
                new[] { "MenuButtonList/Scroll View/Grid/ButtonCharacter", "OnCharacterEquip" },
                new[] { "MenuButtonList/Scroll View/Grid/ButtonEquipInventory", "OnEquipSell" },
                new[] { "MenuButtonList/Scroll View/Grid/ButtonEtcInventory", "OnEtcSell" },
                new[] { "MenuButtonList/Scroll View/Grid/ButtonCreateCharacter", "OnClickCreateCharacter" } } },
            { "WindowItemMenu", new[] {
                new[] { "ButtonList/ButtonItemBreak", "OnEquipBreak" },
                new[] { "ButtonList/ButtonItemMake", "OnEquipMake" },
                new[] { "ButtonList/ButtonSocketMix", "OnJewelMix" },
                new[] { "ButtonList/ButtonLevelUp", "OnLevelUp" },
                new[] { "ButtonList/ButtonGradeUp", "OnGradeUp" } } },
            { "WindowLevelUp", new[] {
                new[] { "BottomBox/ButtonLevelUp", "OnLevelUp" } } },
            { "WindowGradeUp", new[] {
                new[] { "BottomBox/ButtonGradeUp", "OnGradeUp" } } },
            { "WindowEquipInventory", new[] {
                new[] { "Button/ButtonOk", "OnOkButton" },
                new[] { "Button/SellPriceBox", "OnOkButton" } } },
            { "WindowCharacterEquip_New", new[] {
                new[] { "EquipInventoryBox/PopEquipInfoR/Window/ItemLock", "OnEquipLock", "EquipInventoryBox/PopEquipInfoR" } } },
        };

        // Subscribes once to the engine's scene-load notification (a second call changes nothing).
        public static void Install()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            EngineLoop.PrefabMade -= WirePrefabButtons;
            EngineLoop.PrefabMade += WirePrefabButtons;
        }

        private static void WirePrefabButtons(string path, GameObject prefab)
        {
            string[][] buttons;
            if (!PrefabButtons.TryGetValue(prefab.name, out buttons)) return;
            foreach (string[] button in buttons)
            {
                GameObject target = button.Length > 2 ? prefab.transform.Find(button[2]).gameObject : prefab;
                Wire(prefab.transform.Find(button[0]).gameObject, target, button[1]);
            }
        }

        // A button that sends the method to the target (a UIButtonMessage, as NGUI scenes do).
        private static void Wire(GameObject button, GameObject target, string method)
        {
            UIButtonMessage message = button.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = method;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            string[] paths;
            if (!Objects.TryGetValue(scene.name, out paths))
            {
                if (!scene.name.Contains("_Zone_")) return;
                paths = MapObjects;
            }
            if (scene.name == "VillageHudScene")
            {
                // The scenario overlay prefab the HUD instantiates as it wakes: its root script is ScenarioUIMgr (the
                // HUDs ask ScenarioUIMgr.Instance right after instantiating it, and its Start takes the prefab as
                // the scenario root).
                GameObject overlay = jRes.LoadData<GameObject>(ScenarioOverlay);
                if (overlay != null && overlay.GetComponents<ScenarioUIMgr>().Length == 0)
                {
                    overlay.AddComponent<ScenarioUIMgr>();
                }
            }
            foreach (string path in paths)
            {
                GameObject.Find(path);
            }
            if (scene.name == "VillageHudScene")
            {
                // Items: the top bar's QA button sends OnShowCheatPopup to its VillageDialog.
                GameObject top = GameObject.Find("Screen2D/VillageHud/VillageHud/TopUi");
                Wire(top.transform.Find("BtnCheat").gameObject, top, "OnShowCheatPopup");
            }
            if (scene.name == "M5_Create")
            {
                GameObject ui = GameObject.Find("CharacterCreate");
                ui.GetComponent<CreateCharacterScript>();
                UIButtonMessage create = ui.transform.Find("Anchor_Bottom/Button_Create").gameObject.AddComponent<UIButtonMessage>();
                create.target = ui;
                create.functionName = "OnCreateCharacter";
            }
        }
    }
}
