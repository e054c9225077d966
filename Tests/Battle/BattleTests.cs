using System;
using System.IO;
using Ai;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    // A warrior and a level-1 goblin (MonsterStatTable; the shipped pfWarrior and Goblin action data) on the tables the
    // game loads, in a plain mode whose TeamManager updates them each frame. The warrior is built as a co-op party
    // member is (from its class): the account's own paths go through CharacterData, which the shipped empty
    // AttributeSkill table breaks (see the report). Placeholder prefabs hold no animation clips, so action frames
    // never advance: the swing's hit code is called as ActorController.OnAnimationAttack calls it.
    public class BattleTests
    {
        private static void Field(out PlayerActor hero, out MonsterActor goblin)
        {
            // The tables are loaded before any actor is made, since both actors are built from
            // them.
            GameWorld.OpenWithTables();
            var member = new NestPartyInfo { classType = CharacterClassType.WARRIOR, level = 1, promotionlevel = 1, accountName = "hero" };
            hero = PlayerActor.Create_Simulation(1, CharacterKeyType.DefaultValue, "Units/Army/pfWarrior/pfWarrior", member);
            goblin = MonsterActor.CreatePreset(2, "Units/Enemy/Goblin/pfGoblin", 1, false, false);
            hero.actorController.transform.position = Vector3.zero;
            hero.actorController.transform.rotation = Quaternion.identity;
            // The hero stands at the origin facing +z and the goblin is 1 unit ahead, inside the
            // swing's 2.5 reach.
            goblin.actorController.transform.position = new Vector3(0f, 0f, 1f);
            EngineLoop.RunFrame(); // Start: each takes up its first action
        }

        [Fact]
        public void WarriorsFirstSwingHitsTheGoblinInReachOnceAndItsBlowsKillIt()
        {
            PlayerActor hero;
            MonsterActor goblin;
            Field(out hero, out goblin);
            // The first attack entry of the ATTACK_01 action is used, and its frameStart stands
            // for the current frame in every Attack call below.
            ActorAttack swing = hero.actorController.GetAction(ActionKind.ATTACK_01).attackList[0];
            Assert.Equal(500, goblin.GetHp());

            // Attack returns how many targets the swing hit, here only the goblin.
            Assert.Equal(1, BattleUtility.Attack(hero.actorController, swing, swing.frameStart));
            int afterOne = goblin.GetHp();
            Assert.InRange(afterOne, 1, 499);
            // The same swing does not hit the same target twice.
            Assert.Equal(0, BattleUtility.Attack(hero.actorController, swing, swing.frameStart + 1));
            Assert.Equal(afterOne, goblin.GetHp());

            // Out of the swing's reach (2.5) nothing is hit.
            hero.actorController.attackList.Clear();
            goblin.actorController.transform.position = new Vector3(0f, 0f, 4f);
            Assert.Equal(0, BattleUtility.Attack(hero.actorController, swing, swing.frameStart));

            goblin.actorController.transform.position = new Vector3(0f, 0f, 1f);
            // Each blow took between 1 and 499 of the 500 hp, so the loop ends on death; the cap
            // of 100 stops a test that deals no damage from looping forever.
            for (int i = 0; i < 100 && !goblin.dead; i++)
            {
                hero.actorController.attackList.Clear();
                BattleUtility.Attack(hero.actorController, swing, swing.frameStart);
            }
            Assert.True(goblin.dead);
            Assert.Equal(0, goblin.GetHp());
            hero.actorController.attackList.Clear();
            // Even with attackList cleared, a dead goblin is not hit.
            Assert.Equal(0, BattleUtility.Attack(hero.actorController, swing, swing.frameStart));
        }

        [Fact]
        public void StatusEffectEndsWhenItsLifeTimeRunsOutAndReapplyingRenewsIt()
        {
            PlayerActor hero;
            MonsterActor goblin;
            Field(out hero, out goblin);
            var slow = new StatusEffectDataInfo { statusEffectID = "T_Slow", buffType = ActorStatusEffect.BuffType.Debuff, lifeTime = 1f };
            // The effect is put straight into the loaded StatusEffectTable so that
            // ApplyStatusEffect can find it by its id.
            TableManager.instance.GetTable<StatusEffectTable>().statusEffectList["T_Slow"] = slow;

            Assert.True(hero.ApplyStatusEffect("T_Slow", goblin));
            EngineLoop.RunFrames(18); // 0.6 s
            Assert.True(hero.statusEffect.FindStatusEffect("T_Slow"));
            // Reapplied at 0.6 s: without the renewal the effect would end at 1.0 s, so finding it
            // at 1.2 s shows the renewal.
            Assert.True(hero.ApplyStatusEffect("T_Slow", goblin));
            EngineLoop.RunFrames(18);
            Assert.True(hero.statusEffect.FindStatusEffect("T_Slow"));
            EngineLoop.RunFrames(18);
            // 1.2 s after the renewal, which is past its 1 s lifeTime, the effect is gone.
            Assert.False(hero.statusEffect.FindStatusEffect("T_Slow"));
        }

        // Two AI graphs whose transition node (3) jumps to node 2 on its own command word.
        private static string TransitionGraph(string command)
        {
            return "[{\"dataType\":\"RootAiData\",\"id\":0,\"connections\":[1,1,1,1,1,1,-1]},"
                + "{\"dataType\":\"DisplayAiData\",\"id\":1,\"connections\":[0,0]},"
                + "{\"dataType\":\"DisplayAiData\",\"id\":2,\"connections\":[0,0]},"
                + "{\"dataType\":\"TransitionAiData\",\"id\":3,\"connections\":[2],\"condition\":\"TransitionCommand\",\"sValue\":\"" + command + "\"}]";
        }

        [Fact]
        public void AiSwitchedBackToAnEarlierIdAnswersOnlyItsOwnTransitionCommands()
        {
            PlayerActor hero;
            MonsterActor goblin;
            Field(out hero, out goblin);
            // SetAI loads graphs by name from this folder, so the test graphs are written here.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Xmls", "Ai");
            // GUID suffixes keep the names apart from shipped graphs and from files left by other
            // runs.
            string a = "T_AiA_" + Guid.NewGuid().ToString("N"), b = "T_AiB_" + Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(dir, a + ".json"), TransitionGraph("goA"));
            File.WriteAllText(Path.Combine(dir, b + ".json"), TransitionGraph("goB"));
            try
            {
                ActorAi ai = goblin.actorAi;
                ai.SetAI(goblin, a);
                ai.SetAI(goblin, b);
                // Setting a again after b is the case under test: an id switched back to after
                // another graph was set.
                ai.SetAI(goblin, a);
                ai.active = true;
                // Executing the activated AI takes it from the root to node 1.
                ai.Execute(1, true);
                Assert.Equal(1, ai.currentAiCommand.aiData.id);

                // goB belongs to graph b, which is no longer set, so the AI stays on node 1.
                ai.CheckTransitionCommand("goB");
                Assert.Equal(1, ai.currentAiCommand.aiData.id);
                // goA is a's own command, so its transition node moves the AI to node 2.
                ai.CheckTransitionCommand("goA");
                Assert.Equal(2, ai.currentAiCommand.aiData.id);
            }
            finally
            {
                // The finally block removes both files even when an assertion fails.
                File.Delete(Path.Combine(dir, a + ".json"));
                File.Delete(Path.Combine(dir, b + ".json"));
            }
        }

        [Fact]
        public void StackAndSwitchOnAMissingOrNonVariableNodeReportInterrupt()
        {
            PlayerActor hero;
            MonsterActor goblin;
            Field(out hero, out goblin);
            goblin.actorAi.SetAI(goblin, "AI_Idle"); // node 0 the root, node 1 an animation; no variable node
            var stack = new AICommandStack();
            stack.InitCommand(goblin);
            var toggle = new AICommandSwitch();
            toggle.InitCommand(goblin);

            // Target 5 is a node that does not exist, and target 1 is an existing node that is not
            // a variable node; both cases must give Interrupt.
            foreach (int target in new[] { 5, 1 })
            {
                // A fresh aiData is set on each pass, so the two passes differ only in
                // targetVariousId.
                stack.aiData = new StackAiData { id = 2, targetVariousId = target, value = 1, isSet = true };
                Assert.Equal(AiState.Interrupt, stack.StartCommand());
                toggle.aiData = new SwitchAiData { id = 3, targetVariousId = target, value = 1 };
                Assert.Equal(AiState.Interrupt, toggle.StartCommand());
            }
        }

        [Fact]
        public void EffectPlayedAgainScalesFromItsFirstSizeSpeedAndOffset()
        {
            // Open without tables is used because only components made here are involved.
            GameWorld.Open();
            var fx = new GameObject("fx");
            fx.AddComponent<ParticleSystem>();
            var sparkObject = new GameObject("spark");
            sparkObject.transform.parent = fx.transform;
            sparkObject.transform.localPosition = new Vector3(0f, 0f, 3f);
            ParticleSystem spark = sparkObject.AddComponent<ParticleSystem>(); // start size 1, start speed 5
            ActorEffect effect = fx.AddComponent<ActorEffect>();

            // The same expected values on both passes show that Play scales from values kept from
            // the first play; scaling the already enlarged size 3 again would not give 3.
            for (int play = 0; play < 2; play++)
            {
                effect.Play(2f, 1.5f);
                Assert.Equal(3f, spark.startSize, 3);
                Assert.Equal(15f, spark.startSpeed, 3);
                // The child's offset is scaled too, from its first z of 3.
                Assert.Equal(2f, sparkObject.transform.localPosition.z, 3);
            }
        }

        [Fact]
        public void ATrailOnAModelWithoutAnActorComesOnAndOffByItsOwnName()
        {
            GameWorld.OpenWithTables();
            // No actor is made, so the trail is found on the model by its name alone.
            Game3DObject game3d = new GameObject("Game3D").AddComponent<Game3DObject>();
            GameObject model = new GameObject("Model");
            GameObject trail = new GameObject("FX_Trail_Fire");
            trail.transform.parent = model.transform;
            trail.AddComponent<Xft.XWeaponTrail>();
            // The trail starts inactive, so the first assertion checks that OnActiveTrail turned
            // it on.
            trail.SetActive(false);
            var data = new ActorTrail { action = AniIdKind.TRAIL, name = "FX_Trail_Fire", frameStart = 2, frameEnd = 5 };

            // The frames 1 and 2 take in the trail's frameStart 2, and the trail comes on.
            game3d.OnActiveTrail(model.transform, data, 1, 2);
            Assert.True(trail.activeSelf);
            // The frames 4 and 5 take in frameEnd 5, and the trail goes off.
            game3d.OnActiveTrail(model.transform, data, 4, 5);
            Assert.False(trail.activeSelf);
        }
    }
}
