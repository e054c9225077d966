/*
 * Two tests that drive game objects directly, without the UI. One passes a /player/load reply and
 * then a quest clear-data reply into the game manager, and checks the account fields and chapter
 * 1's quest states in QuestTable. The other gives QuestManager a two-goblin kill mission and
 * reports goblin deaths to it. Both call GameWorld.OpenWithTables first, so the later table and
 * manager lookups have a world to read.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    public class QuestTests
    {
        // /player/load fills the account; the /quest/cleardata reply that the login chain asks for next marks chapter 1's
        // first quest cleared, which opens the next one (PreClearedQuestID) and leaves the third locked.
        [Fact]
        public void PlayerLoadAndClearDataRepliesSetTheAccountAndChapterOneQuestStates()
        {
            GameManager gm = GameWorld.OpenWithTables();
            var load = new LoadPlayer();
            load.Parse("{\"GUID\":\"p-1\",\"AccountName\":\"Rin\",\"UserCode\":\"U7\",\"AccountLevel\":4,\"Gold\":1234,\"CharacterData\":[],\"WeeklyQuest\":[]}");
            gm.playerData.LoadPlayerData(load.response);
            Assert.Equal("Rin", gm.playerData.accountName);
            Assert.Equal(4, gm.playerData.accountLevel);
            Assert.Equal(1234, gm.playerData.gold);

            var clear = new PktQuestClearData();
            clear.Parse("{\"QuestClearData\":[{\"ChapterID\":1,\"QuestID\":1001,\"QuestScore\":[1,1,0]}]}");
            // The clear data goes in through the current game mode controller's handler. It lists
            // only quest 1001, scored 1,1,0, so 1002 and 1003 get their states from that one
            // clear.
            gm.currentGameModeController.OnRecvQuestClearData(clear, ApiClient.instance);

            QuestTable quests = TableManager.instance.GetTable<QuestTable>();
            Assert.Equal(QuestProcess.CLEARED, quests.GetMainQuestProcess(1001));
            Assert.Equal(QuestProcess.ABLE, quests.GetMainQuestProcess(1002));
            Assert.Equal(QuestProcess.LOCKED, quests.GetMainQuestProcess(1003));
        }

        // A kill objective of two goblins: one goblin counted twice does not clear the mission, a second goblin does.
        [Fact]
        public void KillObjectiveClearsTheMissionOnlyWhenTheCountIsMetByDistinctKills()
        {
            GameWorld.OpenWithTables();
            QuestManager manager = QuestManager.instance;
            // The running quest and its mission are set on the manager directly, without starting
            // a stage.
            manager.processQuestInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(1001);
            var mission = new MissionInfo { missionId = 1001, missionType = MissionType.KILL_MONSTER };
            mission.missionTypeDataList.Add(new MissionTypeDataNormal { targetId = "M_Goblin", targetCount = 2 });
            manager.processMissionInfo = mission;
            // Two separate goblin actors, so a repeated death of one goblin can be told apart from
            // a second kill.
            MonsterActor first = MonsterActor.CreatePreset(2, "Units/Enemy/Goblin/pfGoblin", 1, false, false);
            MonsterActor second = MonsterActor.CreatePreset(2, "Units/Enemy/Goblin/pfGoblin", 1, false, false);

            manager.MonsterDead(first);
            // The same goblin is reported twice, yet the count stays at 1 of 2.
            manager.MonsterDead(first);
            Assert.False(manager.IsClearMission());
            Assert.Equal(1, mission.missionTypeDataList[0].currentCount);

            // The second goblin brings the count to 2, which meets targetCount and clears the
            // mission.
            manager.MonsterDead(second);
            Assert.True(manager.IsClearMission());
        }
    }
}
