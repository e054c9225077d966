/*
 * Runs a friend flow end to end. OtherPlayer instances sign in on the game's server port and call
 * friend endpoints directly, while the game is driven by taps. Each step is checked from both
 * sides, the game's list rows and the other player's server replies, so a change on either side
 * shows up. SearchFor opens the search tab, types a user code and waits for a result row.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
    // Friends and the blacklist, with other players signed in to the same server stand-in.
    public class FriendTests : VillageTest
    {
        private const string Window = "Screen2D/WindowList/WindowFriend/Window/";
        private const string Requests = Window + "ScrollBox/ScrollFriendRequest/Scroll View/";
        private const string Friends = Window + "ScrollBox/ScrollFriendList/Scroll View/";
        private const string Blocked = Window + "ScrollBox/ScrollBlackList/Scroll View/";
        private const string Search = Window + "ScrollBox/ScrollFriendSearch/";

        private void SearchFor(string code)
        {
            _s.Tap(Window + "CategoryBox/BtnFriendSearch");
            Player.Program.Run("type " + Search + "SearchBox/InputBox " + code, TextWriter.Null);
            _s.Tap(Search + "SearchBox/BtnSearch");
            // 600 frames allow for the search round trip; no failure message is attached.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Search + "Scroll View/Grid/FriendListItem(Clone)") != null, 600));
        }

        [Fact]
        public void RequestsAreAcceptedOrRejectedAndAFriendIsBlockedAndUnblocked()
        {
            _s.ToVillage();
            string me = GameManager.instance.playerData.userId;
            var borin = new OtherPlayer(_s.Server.Port, "borin-device", "Borin");
            var cara = new OtherPlayer(_s.Server.Port, "cara-device", "Cara");
            // Both requests are sent before the window opens, so the request list loads them
            // together, with Cara's as the second row.
            borin.Call("/friend/request/joinfriend", "FriendID", me);
            cara.Call("/friend/request/joinfriend", "FriendID", me);

            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonFriend");
            _s.Tap(Window + "CategoryBox/BtnFriendRequest");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Requests + "FriendListItem_1") != null, 600), StartSession.Tree());
            Assert.Equal("Cara", QuestSteps.Label(Requests + "FriendListItem_1/LabelName"));

            // Cara's request is rejected, Borin's accepted: Borin is in both friend lists.
            _s.Tap(Requests + "FriendListItem_1/BtnReject");
            // The wait needs the second row gone and the first still present, so the list has
            // reloaded with only Borin before confirm is tapped.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Requests + "FriendListItem_1") == null
                && Player.Program.Find(Requests + "FriendListItem_0") != null, 600));
            _s.Tap(Requests + "FriendListItem_0/BtnConfirm");
            _s.Tap(Window + "CategoryBox/BtnFriendList");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Friends + "FriendListItem_0") != null, 600));
            Assert.Equal("Borin", QuestSteps.Label(Friends + "FriendListItem_0/LabelName"));
            // Borin's own list names this player, showing the acceptance reached the server.
            Assert.Equal(me, (string)borin.Call("/friend/list")["FriendList"][0]["FriendID"]);

            // Found by code, a friend is offered no request; a stranger is, once: the second is refused.
            SearchFor(borin.UserCode);
            // The row for an existing friend has no BtnProposal, and the server also refuses a
            // repeat request with already friend.
            Assert.Null(Player.Program.Find(Search + "Scroll View/Grid/FriendListItem(Clone)/BtnProposal"));
            Assert.Equal("already friend", (string)borin.Call("/friend/request/joinfriend", "FriendID", me)["err"]);
            SearchFor(cara.UserCode);
            _s.Tap(Search + "Scroll View/Grid/FriendListItem(Clone)/BtnProposal");
            // The wait ends once the outbound list reply is non-empty and no request is in flight,
            // so the second tap meets the client's own duplicate check, which posts its toast to
            // the log.
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("/friend/waitingrequest/outbound {\"CancelFriendID\":\"0\"} -> {\"success\":true,\"err\":\"\",\"OutboundRequestList\":[{") && !StartSession.RequestOut(), 600));
            _s.Tap(Search + "Scroll View/Grid/FriendListItem(Clone)/BtnProposal");
            Assert.True(_s.FramesUntil(() => _s.Log.ToString().Contains("[Toast] The request was already sent"), 600));
            // Single fails unless Cara holds exactly one inbound request, so the second tap sent
            // nothing.
            Assert.Equal(me, (string)cara.Call("/friend/waitingrequest/inbound")["InboundRequestList"].Single()["FriendID"]);

            // Borin is blocked (after the question), which ends the friendship on both sides, then unblocked.
            _s.Tap(Window + "CategoryBox/BtnFriendList");
            _s.Tap(Friends + "FriendListItem_0/BtnBlackList");
            // The yes/no question must be answered, and the 10 frames let its buttons take taps.
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null, 300));
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            _s.Tap(Window + "CategoryBox/BtnBlackList");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Blocked + "FriendListItem_0") != null, 600));
            Assert.Equal("Borin", QuestSteps.Label(Blocked + "FriendListItem_0/LabelName"));
            // Blocking ended the friendship on the server too, and new requests from Borin are
            // refused.
            Assert.Empty(borin.Call("/friend/list")["FriendList"]);
            Assert.Equal("blacklisted player", (string)borin.Call("/friend/request/joinfriend", "FriendID", me)["err"]);
            _s.Tap(Blocked + "FriendListItem_0/BtnRemoveBlackList");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Blocked + "FriendListItem_0") == null, 600));
            // After unblocking, the client's blacklist is empty, not just the row hidden.
            Assert.Empty(FriendManager.instance.GetBlackListSortByName());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
