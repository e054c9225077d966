using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Start
{
    // Stands in for the village's two scenes and the character creation scene, as a Unity test scene would: when the game
    // loads one, the objects of that scene which the game's code needs are made, as placeholders carrying the scripts
    // named after them (scenes are never written). Those scripts register themselves when they wake:
    //   map (A00_Zone_01):  Screen3D/Camera3D  - Camera3D, CameraController.camera3d
    //                       Screen3D/Game3D    - Game3D, CameraController.game3d (actors' effects go through it)
    //   HUD (VillageHudScene): Screen2D/VillageHud - VillageHud (VillageHud.instance), whose child VillageHud
    //                          carries VillageHudUI; and the root script (ScenarioUIMgr) of the scenario overlay
    //                          prefab UI/UIScenarioRoot that VillageHud instantiates
    //   creation (M5_Create):  Screen3D/Camera3D, and CharacterCreate carrying CreateCharacterScript, whose create
    //                          button sends OnCreateCharacter to it (a UIButtonMessage, as NGUI scenes do)
    internal static class StandInScenes
    {
        public const string Map = "A00_Zone_01";
        public const string Hud = "VillageHudScene";
        public const string ScenarioOverlay = "UI/UIScenarioRoot";
        public const string Creation = "M5_Create";

        // Subscribes once to the engine's scene-load notification (a second call changes nothing).
        public static void Install()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public static void Uninstall()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == Map)
            {
                GameObject.Find("Screen3D/Camera3D");
                GameObject.Find("Screen3D/Game3D");
            }
            else if (scene.name == Hud)
            {
                // The scenario overlay prefab the HUD instantiates as it wakes: its root script is ScenarioUIMgr (the
                // HUDs ask ScenarioUIMgr.Instance right after instantiating it, and its Start takes the prefab as
                // the scenario root). The prefab is not written, so the test stands in for that script too.
                GameObject overlay = jRes.LoadData<GameObject>(ScenarioOverlay);
                if (overlay != null && overlay.GetComponents<ScenarioUIMgr>().Length == 0)
                {
                    overlay.AddComponent<ScenarioUIMgr>();
                }
                GameObject.Find("Screen2D/VillageHud");
            }
            else if (scene.name == Creation)
            {
                GameObject.Find("Screen3D/Camera3D");
                GameObject ui = GameObject.Find("CharacterCreate");
                ui.GetComponent<CreateCharacterScript>();
                UIButtonMessage create = ui.transform.Find("Anchor_Bottom/Button_Create").gameObject.AddComponent<UIButtonMessage>();
                create.target = ui;
                create.functionName = "OnCreateCharacter";
            }
        }
    }
}
