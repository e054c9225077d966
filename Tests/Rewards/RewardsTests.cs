/*
 * Drives the reward windows of a new account in the village by tapping their HUD buttons: the
 * mailbox, daily missions, the running event and its buffs, request jobs and achievements. It also
 * makes direct sends that the server must refuse. Each step is checked by the labels shown, the
 * player data and the server log. RewardsSteps.Answered is given the number of answers a path
 * should have by then, and RewardsSteps.Calls counts a path's calls. Most tests first close the
 * day's attendance and login bonus windows; Gold reads the HUD's gold label, and Row, Task and
 * Achievements find rows by their shown text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Rewards
{
    // The jobs of mail, daily missions, attendance and login bonus from the README's start: a new account in the village,
    // the HUD's buttons, the server stand-in counting from its own record of the player's calls.
    public class RewardsTests : VillageTest
    {
        private const string Hud = "Screen2D/VillageHud/VillageHud/";
        private const string Gift = "Screen2D/WindowList/WindowGift/";
        private const string Missions = "Screen2D/WindowList/WindowDailyMission/Window/";

        public RewardsTests() : base(RewardsSteps.ResetAttendance)
        {
        }

        /// <summary>
        /// Keeps only the digits of the HUD label, so "12,500" parses as 12500; a label with no
        /// digits makes int.Parse throw.
        /// </summary>
        private static int Gold()
        {
            return int.Parse(new string(RewardsSteps.Text(Hud + "TopUi/MoneyBox/GoldBox/LabelGoldCount").Where(char.IsDigit).ToArray()));
        }

        // The day's attendance and login bonus show after the day's notice; each day's reward is mailed.
        private void CloseAttendanceAndLoginBonus()
        {
            // Waits up to 300 frames for the attendance window, then checks its reward text before
            // closing it.
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowAttendanceR") != null, 300),
                "the attendance shows\n" + StartSession.Tree());
            Assert.Equal("Attendance Reward Msg", RewardsSteps.Text("Screen2D/WindowList/WindowAttendanceR/PopUpReward_Attendance/Window/RewardBox/ItemDesc"));
            _s.Tap("Screen2D/WindowList/WindowAttendanceR/Window/BtnClose");
            _s.Frames(10);
            string bonus = "Screen2D/WindowList/WindowLoginBonus/Window/AttendanceItem/Grid/";
            // The login bonus opens after the attendance window closes, and one of its items must
            // be marked received.
            Assert.NotNull(Player.Program.Find(bonus + "LoginBonusRewardItem(Clone)/Received"));
            _s.Tap("Screen2D/WindowList/WindowLoginBonus/Window/BtnClose");
            _s.Frames(10);
            // Both windows must be gone before the test moves on to the HUD.
            Assert.Null(Player.Program.Find("Screen2D/WindowList/WindowLoginBonus"));
        }

        [Fact]
        public void TheMailboxListsTheWelcomeAttendanceAndLoginBonusMailsAndReceivesOneThenAll()
        {
            _s.ToVillage();
            CloseAttendanceAndLoginBonus();
            // Read after the attendance and login bonus, so the later sums count only the mails
            // received.
            int gold = Gold();

            _s.Tap(Hud + "TopButton/Home/ButtonGift");
            _s.Frames(10);
            GameObject list = Player.Program.Find(Gift + "listViewGameObject");
            List<string> rows = list.GetComponentsInChildren<GiftListItem>().Select(r => RewardsSteps.Text(Gift + "listViewGameObject/" + r.name + "/LabelContent")).ToList();
            // Sorted, because the list's own order is not checked.
            Assert.Equal(new[] { "Gold 1,000", "Gold 1,000", "Potion x 2" }, rows.OrderBy(r => r));
            Assert.Equal("3 gifts", RewardsSteps.Text(Gift + "Window/CountBox/Label"));

            // The name of the first Gold 1,000 row; both such rows read the same, so either will
            // do.
            string gold1000 = list.GetComponentsInChildren<GiftListItem>().First(r => RewardsSteps.Text(Gift + "listViewGameObject/" + r.name + "/LabelContent") == "Gold 1,000").name;
            _s.Tap(Gift + "listViewGameObject/" + gold1000 + "/BtnReceive");
            // Receiving one mail is followed by a second /mail/list, as the list is fetched again.
            Assert.True(RewardsSteps.Answered(_s, "/mail/list", 2), "received, the list again\n" + _s.ServerLog);
            _s.Frames(5);
            Assert.Equal(gold + 1000, Gold());
            Assert.Equal("2 gifts", RewardsSteps.Text(Gift + "Window/CountBox/Label"));
            Assert.Equal(2, Player.Program.Find(Gift + "listViewGameObject").GetComponentsInChildren<GiftListItem>().Length);

            _s.Tap(Gift + "Window/BtnAllReceive");
            Assert.True(RewardsSteps.Answered(_s, "/mail/list", 3), "all received\n" + _s.ServerLog);
            _s.Frames(5);
            // Each gold mail gives 1000: one from the single receive and one from receive-all; the
            // Potion x 2 mail leaves item 12001 at a count of 2.
            Assert.Equal(gold + 2000, Gold());
            Assert.Equal(2, GameManager.instance.playerData.itemDataList.Single(i => i.itemId == 12001).itemCount);
            Assert.Equal("0 gifts", RewardsSteps.Text(Gift + "Window/CountBox/Label"));
            Assert.Empty(Player.Program.Find(Gift + "listViewGameObject").GetComponentsInChildren<GiftListItem>());
            // The mail count icon on the HUD button goes once the box is empty.
            Assert.Null(Player.Program.Find(Hud + "TopButton/Home/ButtonGift/CountIcon"));

            // An empty box: receiving all again sends nothing.
            _s.Tap(Gift + "Window/BtnAllReceive");
            _s.Frames(20);
            // Still only the one call from the earlier receive-all.
            Assert.Equal(1, RewardsSteps.Calls(_s, "/mail/receive/all"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheDaysMissionsCountTheLoginAndTheClaimsThenTheFinalRewardIsTaken()
        {
            _s.ToVillage();
            CloseAttendanceAndLoginBonus();
            int gold = Gold();

            _s.Tap(Hud + "TopButton/Home/ButtonDailyMission");
            _s.Frames(5);
            // Row looks only at the first three mission rows and gives null when no title matches,
            // which makes the label lookups fail.
            string login = Row("Log in");
            Assert.Equal("( 1 / 1 )", RewardsSteps.Text(login + "/CountBox/LabelCount"));
            Assert.Equal("( 0 / 1 )", RewardsSteps.Text(Row("Claim a mission") + "/CountBox/LabelCount"));
            Assert.Equal("( 0 / 3 )", RewardsSteps.Text(Row("Clear stages") + "/CountBox/LabelCount"));
            // The total counts claimed missions, not met ones: the login mission is met but not
            // yet claimed, so the total is 0.
            Assert.Equal("0 / 3", RewardsSteps.Text(Missions + "TotalMissionBox/LabelCount"));

            _s.Tap(login + "/BtnOk");
            Assert.True(RewardsSteps.Answered(_s, "/dailymission/clear", 1), "the login mission is claimed\n" + _s.ServerLog);
            _s.Frames(5);
            // The login mission pays 1000 gold.
            Assert.Equal(gold + 1000, Gold());
            Assert.Equal("1 / 3", RewardsSteps.Text(Missions + "TotalMissionBox/LabelCount"));
            // One claim of the two the final reward needs: its button sends nothing.
            _s.Tap(Missions + "TotalMissionBox/BtnOk");
            _s.Frames(20);
            Assert.Equal(0, RewardsSteps.Calls(_s, "/dailymission/finalclear"));

            // The account loaded again (as after a quest's result) carries the server's count of the day's claims.
            GameManager.instance.playerData.LoadPlayer();
            Assert.True(RewardsSteps.Answered(_s, "/player/load", 2), "loaded again");
            _s.Tap(Hud + "TopButton/Home/ButtonDailyMission");
            _s.Frames(5);
            string claims = Row("Claim a mission");
            // The claim mission counts as met only after the reload, because the count of claims
            // comes with the loaded account.
            Assert.Equal("( 1 / 1 )", RewardsSteps.Text(claims + "/CountBox/LabelCount"));
            _s.Tap(claims + "/BtnOk");
            Assert.True(RewardsSteps.Answered(_s, "/dailymission/clear", 2), "the second mission is claimed\n" + _s.ServerLog);
            _s.Frames(5);
            // The second mission adds 500, giving 1000 + 500 = 1500 over the starting gold.
            Assert.Equal(gold + 1500, Gold());
            Assert.Equal("2 / 3", RewardsSteps.Text(Missions + "TotalMissionBox/LabelCount"));

            int freeCash = GameManager.instance.playerData.freeCash;
            // With two claims made, the final reward's button now sends its call.
            _s.Tap(Missions + "TotalMissionBox/BtnOk");
            Assert.True(RewardsSteps.Answered(_s, "/dailymission/finalclear", 1), "the final reward\n" + _s.ServerLog);
            _s.Frames(5);
            // The final reward is 10 free cash.
            Assert.Equal(freeCash + 10, GameManager.instance.playerData.freeCash);
            Assert.NotNull(Player.Program.Find(Missions + "TotalMissionBox/ClearIcon"));
            // The final mission's id appears in the server log.
            Assert.Contains("\"ClearedFinalMissionIDs\":[\"final_1\"]", _s.ServerLog.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The server refuses a mission whose count is not met and one already claimed, and gives nothing for them.
        [Fact]
        public void AMissionNotMetOrAlreadyClaimedIsRefused()
        {
            // No attendance windows are closed in this test; the sends go straight through
            // MetaNetworkManager.
            _s.ToVillage();
            // Mission 2 is not met, so the server refuses it; the request and reply pair is
            // matched in the log below.
            MetaNetworkManager.SendDailyMissionClear((req, client) => { }, "2");
            Assert.True(RewardsSteps.Answered(_s, "/dailymission/clear", 1), "sent");
            // Mission 1 is sent twice, so the second send meets an earlier claim and is refused as
            // already rewarded.
            MetaNetworkManager.SendDailyMissionClear((req, client) => { }, "1");
            MetaNetworkManager.SendDailyMissionClear((req, client) => { }, "1");
            Assert.True(RewardsSteps.Answered(_s, "/dailymission/clear", 3), "sent");
            string log = _s.ServerLog.ToString();
            Assert.Contains("{\"DailyMissionID\":\"2\"} -> {\"success\":false,\"err\":\"Mission not complete\"}", log);
            Assert.Contains("{\"DailyMissionID\":\"1\"} -> {\"success\":false,\"err\":\"Already rewarded\"}", log);
            // Achievements follow the same rule: 6002 is not met, so the clear is refused.
            MetaNetworkManager.SendAchievementClear((req, client) => { }, new List<int> { 6002 });
            Assert.True(RewardsSteps.Answered(_s, "/achievement/clear", 1), "sent");
            Assert.Contains("{\"Achievements\":\"6002\"} -> {\"success\":false,\"err\":\"Achievement not complete\"}", _s.ServerLog.ToString());
        }

        [Fact]
        public void TheRunningEventIsListedItsMetTaskGivesItsRewardAndTheBuffsShow()
        {
            _s.ToVillage();
            CloseAttendanceAndLoginBonus();
            int gold = Gold();

            _s.Tap(Hud + "TopButton/Home/ButtonEvent");
            _s.Frames(5);
            string events = "Screen2D/WindowList/WindowEvent/Window/";
            // Exactly one event is listed.
            Assert.Single(Player.Program.Find(events + "EventListBox/Scroll View/Grid").transform.Cast<Transform>());
            Assert.Equal("Winter festival: log in and claim your daily missions", RewardsSteps.Text(events + "InfoBox/Scroll View/Grid/InfoText"));
            // A null row here means no task has that title, and the label reads below then throw.
            GameObject login = Task(events, "Log in during the festival");
            GameObject claim = Task(events, "Claim a daily mission during the festival");
            Assert.Equal("(1/1)", login.transform.Find("TitleBox/Count").GetComponent<UILabel>().text);
            Assert.Equal("(0/1)", claim.transform.Find("TitleBox/Count").GetComponent<UILabel>().text);
            // A task not met offers no reward button.
            Assert.False(claim.transform.Find("BtnOk").gameObject.activeSelf);

            UICamera.Tap(login.transform.Find("BtnOk").gameObject);
            Assert.True(RewardsSteps.Answered(_s, "/event/eventinfo/clear", 1), "the task's reward\n" + _s.ServerLog);
            _s.Frames(5);
            // The login task pays 300 gold, and its finish icon shows.
            Assert.Equal(gold + 300, Gold());
            Assert.True(login.transform.Find("IconFinish").gameObject.activeSelf);

            _s.Tap(Hud + "TopUi/ButtonEventBuff");
            _s.Frames(5);
            Transform buffs = Player.Program.Find("Screen2D/WindowList/WindowEventBuff/Window/Scroll View/Grid").transform;
            // The buff names are sorted, because the grid's order is not checked.
            Assert.Equal(new[] { "Account EXP up", "Grade-up chance up" },
                buffs.Cast<Transform>().Select(b => b.Find("LabelName").GetComponent<UILabel>().text).OrderBy(n => n));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The running account-EXP buff (EventBuffTable RewardAccountEXPUp, rate 0.5) is applied where the server computes
        // a quest clear's reward: half as much account EXP again as the reward row gives.
        [Fact]
        public void TheRunningAccountExpBuffRaisesAQuestClearsAccountExp()
        {
            _s.ToVillage();
            // Account EXP before the quest, for the sum below.
            int exp = GameManager.instance.playerData.accountExp;
            PktQuestStart start = null;
            // The start reply carries the reward that the clear will give, and its account EXP is
            // the base the buff applies to.
            ApiClient.instance.SendPacket(new PktQuestStart(1, 1001, new List<CharacterKeyType>(), null, null), (req, client) => start = (PktQuestStart)req, true);
            Assert.True(_s.FramesUntil(() => start != null, 300), "started\n" + _s.ServerLog);
            int reward = start.response.RewardData.Player.AccountExp;
            Assert.True(reward > 0);

            // The kill, item and mission lists are all empty, so the clear reports nothing done in
            // the stage.
            ApiClient.instance.SendPacket(new PktQuestClear(1, 1001, new List<int>(), start.response.QuestKey, new List<MissionTypeDataNormal>(),
                new List<MissionTypeDataGetItem>(), new List<KillMonsterInfo>(), new List<KillRandomMonsterInfo>(), new List<KillBossPartsInfo>(),
                new List<KillEventMonsterInfo>(), new List<CharacterKeyType>()), (req, client) => { }, true);
            Assert.True(RewardsSteps.Answered(_s, "/quest/clear", 1), "cleared\n" + _s.ServerLog);
            // The expected total is the old EXP plus one and a half times the reward: with a
            // reward of 40, the logged clear reads exp + 60. The trailing comma stops a longer
            // number from matching. The regex's dot stops at a line break, so only the first
            // /quest/clear line is searched.
            Assert.Contains("\"AccountExp\":" + (exp + reward * 3 / 2) + ",", Regex.Match(_s.ServerLog.ToString(), "GameServer: /quest/clear .*").Value);
        }

        private static GameObject Task(string events, string title)
        {
            // Searches the event's info grid for the row whose TitleBox/Title label equals the
            // title, skipping rows with no title; it returns null when none match.
            return Player.Program.Find(events + "InfoBox/Scroll View/Grid").transform.Cast<Transform>()
                .Select(t => t.gameObject).FirstOrDefault(t => t.transform.Find("TitleBox/Title") != null
                    && t.transform.Find("TitleBox/Title").GetComponent<UILabel>().text == title);
        }

        // The offered jobs listed; one accepted is not accepted again, and the offered list renews only an hour after the
        // last (the job itself, completed by a stage's report: RequestJobStageTests).
        [Fact]
        public void RequestJobsAreListedAndOneAcceptedIsNotAcceptedAgain()
        {
            _s.ToVillage();
            CloseAttendanceAndLoginBonus();

            _s.Tap(Hud + "TopButton/Home/ButtonRequestJob");
            // Opening the window fetches the job list once.
            Assert.True(RewardsSteps.Answered(_s, "/requestjob/list", 1), "the list\n" + _s.ServerLog);
            Assert.Equal(new[] { "The village elder", "The jester", "The innkeeper" }, RewardsSteps.Jobs("RequestBox/Scroll View/Grid"));
            Assert.NotNull(Player.Program.Find(RequestJob + "RequestBox/TimeBox"));

            // Accepting starts its effect where the finger is: a touch on the screen, then the first offered job's button.
            Player.Program.Run("touch", System.IO.TextWriter.Null);
            _s.Tap(RequestJob + "RequestBox/Scroll View/Grid/RequestJobList(Clone)/BtnAccept");
            Assert.True(RewardsSteps.Answered(_s, "/requestjob/start", 1), "accepted\n" + _s.ServerLog);
            // Job 6001 is now in the local list of accepted jobs.
            Assert.Equal(new[] { "6001" }, GameManager.instance.playerData.requestJobDataList.Select(j => j.ID));
            // Sending the same id again directly must be refused by the server.
            MetaNetworkManager.SendRequestJobStart((req, client) => { }, "6001");
            Assert.True(RewardsSteps.Answered(_s, "/requestjob/start", 2), "sent");
            Assert.Contains("{\"ID\":\"6001\"} -> {\"success\":false,\"err\":\"Request already accepted\"}", _s.ServerLog.ToString());

            // The offered list renews an hour after the last: before that, the server refuses.
            WindowManager.instance.PeekWindow<WindowRequestJob>().OnRefresh();
            _s.Frames(30);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(RewardsSteps.Answered(_s, "/requestjob/renew", 1), "sent");
            Assert.Contains("/requestjob/renew {} -> {\"success\":false,\"err\":\"Renew not yet\"}", _s.ServerLog.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }

        private const string RequestJob = RewardsSteps.RequestJob;

        // The rows show under the category tab chosen (Adventure first); the login achievement's one step is cleared from
        // its popup, a step not yet met takes no tap, and the claim-all button clears the others met: the one the day's
        // claim met (in any category) and the Item tab's login one; with none left the game switches it off, and a tap sends nothing.
        [Fact]
        public void AnAchievementThatTheDaysClaimsMetIsClearedForItsReward()
        {
            _s.ToVillage();
            CloseAttendanceAndLoginBonus();
            _s.Tap(Hud + "TopButton/Home/ButtonDailyMission");
            _s.Frames(5);
            // Claiming the login mission is the day's claim that meets the achievements checked
            // below.
            _s.Tap(Row("Log in") + "/BtnOk");
            Assert.True(RewardsSteps.Answered(_s, "/dailymission/clear", 1), "a mission claimed");
            GameManager.instance.playerData.LoadPlayer();
            Assert.True(RewardsSteps.Answered(_s, "/player/load", 2), "loaded again");
            // After the reload, achievement 6001 is met and 6002 is not.
            Assert.True(GameManager.instance.playerData.GetPlayerAchievementDataById(6001).complated);
            Assert.False(GameManager.instance.playerData.GetPlayerAchievementDataById(6002).complated);
            int gold = GameManager.instance.playerData.gold;

            _s.Tap(Hud + "TopButton/Home/ButtonAchieveMent");
            _s.Frames(5);
            // Adventure is the tab shown first, and the names come in grid order.
            Assert.Equal(new[] { "Adventurer", "Daily devotion", "Welcome" }, Achievements());
            _s.Tap(Achievement + "Window/Category/Category02");
            Assert.Empty(Achievements());
            _s.Tap(Achievement + "Window/Category/Category03");
            Assert.Equal(new[] { "Visitor" }, Achievements());
            _s.Tap(Achievement + "Window/Category/Category01");
            // Back on the first tab, its three rows return.
            Assert.Equal(3, Achievements().Count);

            string steps = Achievement + "PopAchievement/Window/ListBox/Scroll View/Grid/";
            // Row _2 opens its popup of steps, and step 001 there is met and gets cleared.
            _s.Tap(Achievement + "Window/Scroll View/Grid/GridAchievementItemPrefab_2");
            _s.Tap(steps + "001");
            Assert.True(RewardsSteps.Answered(_s, "/achievement/clear", 1), "cleared\n" + _s.ServerLog);
            _s.Frames(5);
            // The call clears achievement 6003.
            Assert.Contains("/achievement/clear {\"Achievements\":\"6003\"} -> {\"success\":true", _s.ServerLog.ToString());
            // Its reward is 300 gold.
            Assert.Equal(gold + 300, GameManager.instance.playerData.gold);
            Assert.NotNull(Player.Program.Find("Screen2D/WindowList/WindowReward"));
            _s.Tap(Achievement + "PopAchievement/Window/BtnClose");

            _s.Tap(Achievement + "Window/Scroll View/Grid/GridAchievementItemPrefab_1");
            // Step 002 is not met, so the tap sends nothing and the call count stays at 1.
            _s.Tap(steps + "002");
            _s.Frames(10);
            Assert.Equal(1, RewardsSteps.Calls(_s, "/achievement/clear"));
            _s.Tap(Achievement + "PopAchievement/Window/BtnClose");

            _s.Tap(Achievement + "BtnAllReward");
            Assert.True(RewardsSteps.Answered(_s, "/achievement/clear", 2), "cleared\n" + _s.ServerLog);
            _s.Frames(5);
            // Claim-all clears 6001 and 6004 in one call; with 6003's 300 the gain is 1000 in all,
            // so these two give 700.
            Assert.Contains("/achievement/clear {\"Achievements\":\"6001,6004\"} -> {\"success\":true", _s.ServerLog.ToString());
            Assert.Equal(gold + 1000, GameManager.instance.playerData.gold);
            Assert.True(GameManager.instance.playerData.GetPlayerAchievementDataById(6001).rewarded);
            // Nothing is left to clear, so a second claim-all sends nothing and the count stays at
            // 2.
            _s.Tap(Achievement + "BtnAllReward");
            _s.Frames(10);
            Assert.Equal(2, RewardsSteps.Calls(_s, "/achievement/clear"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        private const string Achievement = "Screen2D/WindowList/WindowAchievement/";

        // The names of the achievement rows shown.
        private static List<string> Achievements()
        {
            // Only active rows named with the item prefix count, so rows hidden by another tab are
            // left out.
            return Player.Program.Find(Achievement + "Window/Scroll View/Grid").transform.Cast<Transform>()
                .Where(r => r.gameObject.activeSelf && r.name.StartsWith("GridAchievementItemPrefab_")).Select(r => r.Find("Name").GetComponent<UILabel>().text).ToList();
        }

        // The mission row whose title is that text.
        private static string Row(string title)
        {
            // Looks at rows 0 to 2 only.
            for (int i = 0; i < 3; i++)
            {
                string row = Missions + "Scroll View/Grid/GridMissionItemPrefab_" + i;
                if (RewardsSteps.Text(row + "/LabelTitle") == title) return row;
            }
            return null;
        }
    }
}
