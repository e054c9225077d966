using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A clean engine world on the shipped data, with the first scene's GameManager object under a Screen2D (the
    // windows' and popups' parent). GameManager.Start is run up to its mode change; it is then switched off so frames
    // run without the title mode starting.
    internal static class GameWorld
    {
        public static GameManager Open(StringWriter log = null)
        {
            EngineLoop.Reset();
            EngineLoop.LogWriter = log;
            string save = Path.Combine(Path.GetTempPath(), "t2-tests-" + Guid.NewGuid().ToString("N"));
            EngineLoop.Init(Path.Combine(AppContext.BaseDirectory, "Resources"), save);
            new GameObject("Screen2D");
            GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
            gm.InitializeRotationManager();
            OptionManager.instance.GetInstance();
            QuestManager quests = gm.questManager; // InitGameManager's GetQuestManager()
            gm.enabled = false;
            return gm;
        }

        // Open, then the data tables loaded as InitGameManager loads them, and the plain mode (NONE) whose
        // TeamManager updates the actors each frame.
        public static GameManager OpenWithTables()
        {
            GameManager gm = Open();
            gm.gameObject.AddComponent<ScreenTouchEffect>(); // InitGameManager adds it before the tables load
            gm.StartCoroutine(gm.LoadTablesAsync());
            for (int i = 0; i < 3000 && !gm.loadedTablesAsync; i++)
            {
                EngineLoop.RunFrame();
            }
            Assert.True(gm.loadedTablesAsync);
            gm.ChangeMode(GameManager.GameMode.NONE);
            return gm;
        }
    }
}
