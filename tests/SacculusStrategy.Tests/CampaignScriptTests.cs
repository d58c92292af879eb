/*
 * Plays each campaign level's script to victory without hand play. GameDriver loads the level with
 * Begin, then Walk, Kill, Talk and EndTurn fire the trigger events the game itself uses, and the
 * tests check objectives and the end state between steps. Each test opens its own GameDriver, so
 * achievements go to a fresh folder and the file AssertWon reads holds only what that run earned.
 * Steps follow the order the scripts need, and an assertion often depends on the dialogue or
 * objective the step before it reached.
 */
using Xunit;

namespace SacculusStrategy.Tests
{
    /// <summary>Each campaign level's own script, driven by its triggers, to its victory.</summary>
    [Collection("Game")]
    public class CampaignScriptTests
    {
        /// <summary>
        /// Victory alone does not pass: the level ID, wrapped in colons, must also be in
        /// Achievements.dat in the driver's folder, so for TUTORIAL the text must contain
        /// ":LEVEL-TUTORIAL:".
        /// </summary>
        static void AssertWon(GameDriver d, string id)
        {
            Assert.Equal(EndType.Victory, d.Ended);
            Assert.Contains(":LEVEL-" + id + ":", System.IO.File.ReadAllText(d.SavedFile("Achievements.dat")));
        }

        [Fact]
        public void Tutorial()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                Unit you = d.Named("You");
                // Firing UNITSELECTED directly takes the place of the selecting click, and with
                // the two walks after it TutorialProgress reaches 3.
                d.Call("TriggerEvents", "UNITSELECTED", you);
                d.Walk(you, 12, 3);
                d.Walk(you, 29, 3);
                Assert.Equal(3, d.Get<int>("TutorialProgress"));
                // Kill sets HP to 0 and fires UNITKILLED for each unit of owner 1 on row 11; the
                // healer is looked up after this and must be present by then.
                d.Kill(u => u.Owner == 1 && u.onNode.Y == 11);
                Unit healer = d.Named("Master Healer");
                Assert.NotNull(healer);
                // Killing every remaining unit of owner 1 moves the tutorial to step 5.
                d.Kill(u => u.Owner == 1);
                Assert.Equal(5, d.Get<int>("TutorialProgress"));
                d.Walk(healer, 16, 17);
                // Call picks the ActivateSuperPower overload that takes three arguments; the
                // portal is cast on tile (15,17), and the next assertion expects the healer to end
                // up in column 25.
                d.Call("ActivateSuperPower", healer, d.Get<System.Collections.Generic.Dictionary<string, Superpower>>("GeneralSuperPowers")["Activate Portal"], d.Node(15, 17));
                Assert.Equal(25, healer.onNode.X);
                Assert.Equal(6, d.Get<int>("TutorialProgress"));
                d.Walk(healer, 38, 19);
                AssertWon(d, "TUTORIAL");
            }
        }

        [Fact]
        public void TerrifyingDawn()
        {
            using (var d = new GameDriver())
            {
                d.Begin("INVESTIGATE");
                // The unit standing at (7,8) is moved to (7,17), which opens a dialogue; Talk
                // advances it until none is shown, and after that BRIDGE is complete.
                d.Walk(d.At(7, 8), 7, 17);
                d.Talk();
                Assert.True(d.Objective("BRIDGE"));
                Assert.NotNull(d.Named("Byron, Loenian Spy"));
                d.Kill(u => u.Owner == 1 && u.Type.Name == "Monster");
                d.Talk();
                // Killing the wolves does not end the level; it is won only once the bandits die.
                d.Kill(u => u.Owner == 1 && u.Type.Name == "Wolf");
                Assert.Equal(EndType.None, d.Ended);
                d.Kill(u => u.Owner == 1 && u.Type.Name == "Bandit");
                AssertWon(d, "INVESTIGATE");
            }
        }

        [Fact]
        public void HuntInTheDark()
        {
            using (var d = new GameDriver())
            {
                d.Begin("CAVE");
                Unit mage = d.Named("Red Battlemage");
                d.Walk(mage, 13, 8);
                d.Talk();
                Assert.True(d.Objective("CAVE"));
                // After the first dialogue, the unit at (17,10) must have the Normal AI type.
                Assert.Equal(AIType.Normal, d.At(17, 10).AI.Aitype);
                d.Walk(mage, 30, 33);
                d.Talk();
                Assert.True(d.Objective("INFO"));
                // Named returns null when no unit has the name, so this checks that the priest is
                // not on the map at this point.
                Assert.Null(d.Named("Arch Priest of Baa"));
                // The mage is passed as killer, so the UNITKILLED trigger receives it as the unit
                // that struck the chief.
                d.Kill(u => u.Name == "Bandit Chief", mage);
                AssertWon(d, "CAVE");
            }
        }

        [Fact]
        public void AncientBattlefield()
        {
            using (var d = new GameDriver())
            {
                d.Begin("ANCIENT");
                // One walk from (3,2) to (31,31) is enough to win this level.
                d.Walk(d.At(3, 2), 31, 31);
                AssertWon(d, "ANCIENT");
            }
        }

        [Fact]
        public void Wildlands()
        {
            using (var d = new GameDriver())
            {
                d.Begin("FOREST");
                // The kill is credited to the unit at (3,4), and Talk then clears any dialogue the
                // kill opened.
                d.Kill(u => u.Name == "Arch Priest of Baa", d.At(3, 4));
                d.Talk();
                AssertWon(d, "FOREST");
            }
        }

        [Fact]
        public void Whirlwell()
        {
            using (var d = new GameDriver())
            {
                d.Begin("WHIRLWELL");
                Unit paladin = d.At(6, 5);
                d.Walk(paladin, 15, 22);
                d.Talk();
                Assert.True(d.Objective("FIND"));
                d.Walk(paladin, 18, 25);
                // The walk targets (18,25), yet the paladin must end in column 56 after it.
                Assert.Equal(56, paladin.onNode.X);
                d.Talk();
                Assert.True(d.Objective("GETINNOVANYALO"));
                d.Walk(paladin, 40, 5);
                d.Talk();
                AssertWon(d, "WHIRLWELL");
            }
        }

        [Fact]
        public void TheFirstStrike()
        {
            using (var d = new GameDriver())
            {
                // On Easy, the survival count read from the game is 19 turns.
                d.Begin("NOVANYALO", DifficultyLevel.Easy);
                int turns = d.Get<int>("RealTurnsToSurviveInNoVanyalo");
                Assert.Equal(19, turns);
                // With TurnsElapsed one short of the count, a single EndTurn reaches it. EndTurn
                // presses T and waits for the turn to come back.
                d.Set("TurnsElapsed", turns - 1);
                d.EndTurn();
                AssertWon(d, "NOVANYALO");
            }
        }

        [Fact]
        public void Sandstorm()
        {
            using (var d = new GameDriver())
            {
                d.Begin("DESERT");
                // Here the count is read at Standard difficulty and not pinned to a number; the
                // same one-turn shortcut follows.
                int turns = d.Get<int>("RealTurnsToSurviveInSandstorm");
                d.Set("TurnsElapsed", turns - 1);
                d.EndTurn();
                AssertWon(d, "DESERT");
            }
        }

        [Fact]
        public void Battlefield()
        {
            using (var d = new GameDriver())
            {
                d.Begin("BATTLEFIELD");
                d.Walk(d.Named("Salldronin"), 53, 13);
                d.Talk();
                AssertWon(d, "BATTLEFIELD");
            }
        }

        [Fact]
        public void Finale()
        {
            using (var d = new GameDriver())
            {
                d.Begin("COESTUS");
                Unit salldronin = d.Named("Salldronin");
                d.Walk(salldronin, 16, 16);
                d.Talk();
                Assert.True(d.Objective("WAITINGSTART"));
                // Every unit of owner 1 is killed with the hero as killer.
                d.Kill(u => u.Owner == 1, salldronin);
                // The waiting stage completes only after some turns. Up to 20 turns are ended,
                // with any dialogue talked through after each, so if it is never reached the test
                // fails at the next assertion instead of looping.
                for (int turn = 0; turn < 20 && !d.Objective("WAITING"); turn++)
                {
                    d.EndTurn();
                    d.Talk();
                }
                Assert.True(d.Objective("WAITING"));
                d.Walk(salldronin, 9, 21);
                d.Talk();
                d.Walk(salldronin, 11, 23);
                d.Talk();
                Assert.True(d.Objective("WISDOM"));
                d.Walk(salldronin, 11, 38);
                d.Talk();
                d.Kill(u => u.Name == "Simulated Enemy", salldronin);
                d.Talk();
                Assert.True(d.Objective("SKILL"));
                d.Walk(salldronin, 37, 34);
                d.Talk();
                // This step moves the escort, not the hero, to (18,37).
                d.Walk(d.Named("Salldronin's Escort"), 18, 37);
                d.Talk();
                Assert.True(d.Objective("FRIENDSHIP"));
                // Even with FRIENDSHIP complete the level is still open; it is won only after the
                // last walk to (21,18) and its dialogue.
                Assert.Equal(EndType.None, d.Ended);
                d.Walk(salldronin, 21, 18);
                d.Talk();
                AssertWon(d, "COESTUS");
            }
        }

        [Fact]
        public void HeavenrealmBossKillsCompleteTheirObjectivesAndWin()
        {
            using (var d = new GameDriver())
            {
                d.Begin("HEAVENREALM");
                // Each row pairs a boss's unit name with the objective code that boss's death must
                // complete.
                string[,] bosses = { { "Alden Voss", "ALDEN" }, { "Bram Keller", "BRAM" }, { "Corin Dale", "CORIN" }, { "Dorian Pike", "DORIAN" } };
                for (int i = 0; i < 4; i++)
                {
                    // This is checked before each kill, so the level must stay open until all four
                    // bosses are dead.
                    Assert.Equal(EndType.None, d.Ended);
                    string name = bosses[i, 0];
                    d.Kill(u => u.Name == name);
                    Assert.True(d.Objective(bosses[i, 1]));
                }
                AssertWon(d, "HEAVENREALM");
            }
        }
    }
}
