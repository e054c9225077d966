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
    //     VillageHud instantiates; the mode carousel (RightButton/MainbuttonList/Scroll View, MainMenuScrollView) with
    //     its items Grid/Button_Quest, Button_Event, Button_Week, Button_Nest, Button_DarkLare, Button_Colosseum
    //   quest zones: the quest HUD's auto-play toggle Screen2D/Screen_Auto, sending OnClickAutoButton to the HUD
    //   M5_Create: Screen3D/Camera3D, and CharacterCreate carrying CreateCharacterScript, whose create button sends
    //     OnCreateCharacter to it (a UIButtonMessage, as NGUI scenes do)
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
            { "VillageHudScene", new[] { "Screen2D/VillageHud" } },
            { "M5_Create", new[] { "Screen3D/Camera3D", "CharacterCreate" } },
        };

        // Prefab (the path's last part) -> the children that its code reads by name and that the prefab held.
        //   the world map (portrait and landscape): a marker per season-1 chapter, named after the chapter's ID
        //   a chapter's stage map (UI/M4_UI/StageInfo/ChapterN): a marker per stage, named after its area ID
        public static readonly Dictionary<string, string[]> PrefabChildren = new Dictionary<string, string[]>
        {
            { "WindowWorldMap", new[] { "MapIllust/WorldMapBox/WorldMap01/1" } },
            { "WindowWorldMapR", new[] { "MapIllust/WorldMapBox/WorldMap01/1" } },
            { "Chapter1", new[] { "Stage/1", "Stage/2", "Stage/3" } },
        };

        private static readonly string[] ResultButtons =
        {
            "Background", "OnTouchScreen", "ResultButton/Container/NextButton", "OnClickNextButton",
            "ResultButton/Container/RetryButton", "OnClickRetryButton", "ResultButton/Container/ExitButton", "OnClickExitButton",
        };

        // Prefab -> the buttons that it wired to its root script by the inspector (child path, method name):
        //   the HUD's menu: the character menu; the character menu: a new character (the creation mode)
        //   a mission's result window: a touch on its background steps it on; next stage, retry, exit
        public static readonly Dictionary<string, string[]> PrefabButtons = new Dictionary<string, string[]>
        {
            { "MainMenuButtonGroup", new[] { "Menu/ButtonCharCter", "OnCharacterMenu" } },
            { "WindowCharacterMenu", new[] { "MenuButtonList/Scroll View/Grid/ButtonCreate", "OnClickCreateCharacter" } },
            { "WindowResult_Mission", ResultButtons },
            { "WindowResult_Mission_Potrait", ResultButtons },
        };

        // Subscribes once to the engine's scene-load and prefab notifications (a second call changes nothing).
        public static void Install()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            EngineLoop.PrefabMade = OnPrefabMade;
        }

        private static void OnPrefabMade(string path, GameObject prefab)
        {
            if (path.StartsWith("ZoneInfo/") && path.Contains("_Zone_"))
            {
                // A quest zone's marked places (ZoneInfo/Info_<scene>): the party's start (area 0, the first zone's
                // gate) and two monster spawn points ahead of it (areas 1 and 2, NORMAL triggers).
                AddArea(prefab, "Start", 0, TriggerType.NONE, Vector3.zero);
                AddArea(prefab, "Spawn1", 1, TriggerType.NORMAL, new Vector3(-1.5f, 0f, 4f));
                AddArea(prefab, "Spawn2", 2, TriggerType.NORMAL, new Vector3(1.5f, 0f, 4f));
                return;
            }
            string[] wiring;
            if (PrefabButtons.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out wiring))
            {
                for (int i = 0; i + 1 < wiring.Length; i += 2)
                {
                    UIButtonMessage button = prefab.transform.Find(wiring[i]).gameObject.AddComponent<UIButtonMessage>();
                    button.target = prefab;
                    button.functionName = wiring[i + 1];
                }
            }
            string[] children;
            if (PrefabChildren.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out children))
            {
                foreach (string child in children)
                {
                    prefab.transform.Find(child);
                }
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
            if (scene.name.Contains("_Zone_"))
            {
                // The quest HUD (its root Screen2D, MissionClearQuestModeController's InitHud): the auto-play toggle.
                UIButtonMessage auto = GameObject.Find("Screen2D/Screen_Auto").AddComponent<UIButtonMessage>();
                auto.target = GameObject.Find("Screen2D");
                auto.functionName = "OnClickAutoButton";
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
        }
    }
}
