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

        // Subscribes once to the engine's scene-load notification (a second call changes nothing).
        public static void Install()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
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
                WireMenu();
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

        // The HUD's menu prefab (MainMenuButtonGroup, made as the HUD wakes) wires its shop, gacha and skill buttons to
        // the group's handlers by the inspector.
        private static readonly string[][] MenuButtons =
        {
            new[] { "Menu/ButtonShop", "OnShopMenu" },
            new[] { "Menu/ButtonGacha", "OnGachaMenu" },
            new[] { "Menu/ButtonSkill", "OnSkillMenu" },
        };

        private static void WireMenu()
        {
            MainMenuButtonGroup group = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
            if (group == null) return;
            foreach (string[] button in MenuButtons)
            {
                UIButton b = group.transform.Find(button[0]).GetComponent<UIButton>();
                if (b.onClick.Count == 0) b.onClick.Add(new EventDelegate(group, button[1]));
            }
        }
    }
}
