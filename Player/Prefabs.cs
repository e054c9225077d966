using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    // The Unity player's part of the prefabs that are not written: as a placeholder prefab carries its root script and
    // blank references, the inspector data its code does not grow is given here, as the prefab is made.
    //   WindowGachaShop: its check box group holds the four category buttons' check boxes (All, Weapon, Armor,
    //     Pandora: the GachaType order the window casts the checked index to); its odds and warning popups start hidden;
    //     its result panel (GachaResult) has ten icon slots in each layout root, and its skip, next, again and back
    //     buttons call the panel's OnSkip, OnNext, OnAgain and OnBack
    //   ScreenTutorial (UI/TutorialUI/ScreenTutorial, made by GameManager.LoadTutorialUI): its root scripts UITutorial
    //     (indicators, touch box, skip button) and UITutorialDialog (the speech line); its parts start hidden until a
    //     tutorial step shows them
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
        };

        private static readonly Dictionary<string, Action<GameObject>> Data = new Dictionary<string, Action<GameObject>>
        {
            { "WindowGachaShop", GachaCategories },
            { "ScreenTutorial", TutorialScreen },
        };

        public static void Install()
        {
            EngineLoop.PrefabMade = OnPrefabMade;
        }

        private static void OnPrefabMade(string path, GameObject prefab)
        {
            string[] children;
            if (Children.TryGetValue(prefab.name, out children))
            {
                foreach (string child in children) prefab.transform.Find(child);
            }
            Action<GameObject> give;
            if (Data.TryGetValue(prefab.name, out give)) give(prefab);
        }

        private static void TutorialScreen(GameObject prefab)
        {
            prefab.AddComponent<UITutorial>();
            prefab.AddComponent<UITutorialDialog>();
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
                for (int i = 0; i < 10; i++) root.transform.Find("Slot" + i);
            }
            result.skipButton.onClick.Add(new EventDelegate(result, "OnSkip"));
            result.nextButton.onClick.Add(new EventDelegate(result, "OnNext"));
            result.againButton.onClick.Add(new EventDelegate(result, "OnAgain"));
            result.backButton.onClick.Add(new EventDelegate(result, "OnBack"));
        }
    }
}
