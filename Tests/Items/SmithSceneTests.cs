using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // The smith scene: each upgrade's scene ends with its skip button and shows the piece, the second one too (the
    // result script hides its object, the smith texture, after its card; the next upgrade shows the texture again).
    public class SmithSceneTests : VillageTest
    {
        private const string LevelUp = "Screen2D/WindowList/WindowLevelUp/";

        [Fact]
        public void TwoLevelUpsInARowEachEndTheirSmithScene()
        {
            ToVillageWithWarrior();
            EquipData[] free = ItemsSteps.TakeOff(_s, 3);
            PlayerData player = GameManager.instance.playerData;
            int exp = 0;
            for (int i = 1; i <= 2; i++)
            {
                ItemsSteps.LevelUp(_s, player.GetEquipData(free[0].guid), free[i]);
                Assert.True(UIHelper.instance.isPlayingDirecting, "the smith scene runs");
                _s.Tap(LevelUp + "Directing/Texture/BtnSkip");
                Assert.True(_s.FramesUntil(() => !UIHelper.instance.isPlayingDirecting && Player.Program.Find("Screen2D/WindowList/WindowEquipInfo") != null, 300),
                    "upgrade " + i + "'s smith scene ends\n" + StartSession.Tree());
                _s.Frames(100);
                _s.Tap("Screen2D/WindowList/WindowEquipInfo/BackGround");
                _s.Frames(10);
                EquipData piece = player.GetEquipData(free[0].guid);
                Assert.True(piece.level * 1000 + piece.exp > exp, "upgrade " + i + " raised the piece");
                exp = piece.level * 1000 + piece.exp;
            }
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
