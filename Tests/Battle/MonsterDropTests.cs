using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Battle
{
    // Quest 1001 started on the server stand-in (its reward from RewardTable: 100 gold) and the reply read by the game's
    // QuestManager.OnRecvQuestStart, which enters the mission (mission 1001 spawns two goblins). The goblins take their
    // drops as MonsterInfoController's spawn does, die by the warrior's swing through BattleUtility, and ActorController
    // runs their death (and drop) as they land.
    public class MonsterDropTests
    {
        private static string StartQuestOnServer()
        {
            var server = new GameServer();
            server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"));
            try
            {
                using (var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }))
                {
                    Func<string, Dictionary<string, string>, string> post = (path, form) =>
                        http.PostAsync("http://127.0.0.1:" + server.Port + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
                    post("/login", new Dictionary<string, string> { { "UserID", "drop-test" } });
                    post("/player/create", new Dictionary<string, string>());
                    return post("/quest/start", new Dictionary<string, string> { { "ChapterID", "1" }, { "QuestID", "1001" }, { "CharacterData", "" } });
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void QuestGoldIsSharedByTheMissionsGoblinsAndDroppedAsEachDies()
        {
            var start = new PktQuestStart(1, 1001, new List<CharacterKeyType>(), null, null);
            start.Parse(StartQuestOnServer());
            Assert.Equal(100, start.response.RewardData.Player.Gold);
            GameManager gm = GameWorld.OpenWithTables();
            QuestManager.instance.SetQuestStartInfo(1001, null);
            QuestManager.instance.OnRecvQuestStart(start, ApiClient.instance);
            var mission = Assert.IsType<MissionClearQuestModeController>(gm.currentGameModeController);
            // Its Start shows the loading scene; the stage scene it loads next is not written, so it stops there and
            // the test stands in for that scene's 3D camera and effect root.
            for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != "Loading"; i++)
                EngineLoop.RunFrame();
            mission.StopAllCoroutines();
            new GameObject("Camera3D").AddComponent<Camera3D>();
            new GameObject("Game3D").AddComponent<Game3D>();

            var member = new NestPartyInfo { classType = CharacterClassType.WARRIOR, level = 1, promotionlevel = 1, accountName = "hero" };
            PlayerActor hero = PlayerActor.Create_Simulation(1, CharacterKeyType.DefaultValue, "Units/Army/pfWarrior/pfWarrior", member);
            hero.actorController.transform.position = Vector3.zero;
            hero.actorController.transform.rotation = Quaternion.identity;
            var goblins = new List<MonsterActor>();
            for (int i = 0; i < 3; i++)
            {
                MonsterActor goblin = MonsterActor.CreatePreset(2, "Units/Enemy/Goblin/pfGoblin", 1, false, false);
                goblin.monsterId = "M_Goblin";
                goblin.monsterDropInfo = MonsterDropManager.instance.PopMonsterDropInfo(goblin.monsterId); // as the spawn does
                goblin.actorController.transform.position = new Vector3(0f, 0f, 50f);
                goblins.Add(goblin);
            }
            EngineLoop.RunFrame(); // Start: each takes up its first action
            // The mission's two goblins share the gold; a third has no share.
            Assert.Equal(new[] { 50, 50 }, goblins.Take(2).Select(g => g.monsterDropInfo.m_GoldBonus));
            Assert.Null(goblins[2].monsterDropInfo);

            ActorAttack swing = hero.actorController.GetAction(ActionKind.ATTACK_01).attackList[0];
            var goldEffectsAfterEachDeath = new List<int>();
            foreach (MonsterActor goblin in new[] { goblins[0], goblins[2], goblins[1] })
            {
                goblin.actorController.transform.position = new Vector3(0f, 0f, 1f);
                for (int i = 0; i < 100 && !goblin.dead; i++)
                {
                    hero.actorController.attackList.Clear();
                    BattleUtility.Attack(hero.actorController, swing, swing.frameStart);
                }
                Assert.True(goblin.dead);
                EngineLoop.RunFrame(); // it lands, dies and drops
                goldEffectsAfterEachDeath.Add(CameraController.camera3d.m_EffectList.GetComponentsInChildren<Transform>(true)
                    .Count(t => t.name.StartsWith("FX_Drop_Gold_")));
            }
            Assert.Equal(new[] { 1, 1, 2 }, goldEffectsAfterEachDeath);
            Assert.True(QuestManager.instance.IsClearMission()); // the deaths counted for the kill objective
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
