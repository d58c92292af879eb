/*
 * Checks the game's core rules through a GameDriver, reaching its members by name: path cost,
 * damage, parasites and paralysis over ended turns, leadership, and node lookups and alarms at the
 * map edges. Each test starts the TUTORIAL level, then spawns, builds or edits units and asserts
 * exact numbers. Putting a Dice in the game's rgen field fixes rolls that would otherwise vary.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace SacculusStrategy.Tests
{
    /// <summary>The rules the game rests on: paths, damage, parasites, paralysis, leadership, map edges.</summary>
    [Collection("Game")]
    public class RulesTests
    {
        /// <summary>
        /// Dice for the game's Random: every roll lands low or high. Picks from a list (from 0, such
        /// as the next song, which must differ from the last) stay random.
        /// </summary>
        class Dice : Random
        {
            public bool High;
            /// <summary>
            /// Next(1, 11) gives 10 when High and 1 when not; any call starting at 0 goes to the
            /// real generator.
            /// </summary>
            public override int Next(int minValue, int maxValue) { return minValue == 0 ? base.Next(minValue, maxValue) : High ? maxValue - 1 : minValue; }
            /// <summary>
            /// 0.99 rather than 1.0, since NextDouble's result must stay below 1.
            /// </summary>
            public override double NextDouble() { return High ? 0.99 : 0.0; }
        }

        /// <summary>
        /// Calls FindPath by reflection and returns its cost; the path is an out parameter, which
        /// reflection writes back into slot 5 of the argument array, so it is read from there after
        /// Invoke.
        /// </summary>
        static float Path(GameDriver d, Unit u, int x, int y, float energy, bool attack, out List<Node> path)
        {
            object[] args = { d.Get<List<List<Node>>>("Map"), u.onNode, d.Node(x, y), u, energy, null, attack };
            float cost = (float)typeof(SacculusGame).GetMethod("FindPath").Invoke(d.Game, args);
            path = (List<Node>)args[5];
            return cost;
        }

        [Fact]
        public void FindPathCostsStepsAndDiagonalsAndAnAttackCostsTheStepBeforeThePlusAttackCost()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                Unit you = d.Named("You");
                List<Node> path;
                // Three straight steps from You's node cost 10 each; the path lists the nodes
                // entered, not the start.
                Assert.Equal(30f, Path(d, you, 6, 3, 100, false, out path));
                Assert.Equal(new[] { d.Node(4, 3), d.Node(5, 3), d.Node(6, 3) }, path);
                // The last argument compares to three decimals; 28.4 is two diagonal steps at 14.2
                // each.
                Assert.Equal(28.4f, Path(d, you, 5, 5, 100, false, out path), 3);
                // With 25 energy the 30-point route is out of reach, so the cost is -1 and the
                // path null.
                Assert.Equal(-1f, Path(d, you, 6, 3, 25, false, out path));
                Assert.Null(path);
                d.Call("SpawnUnit", "Warrior", 1, new Point(4, 3));
                // A unit now stands on (4,3), so the route bends round it: one straight step and
                // two diagonals, 10 + 14.2 + 14.2 = 38.4.
                Assert.Equal(38.4f, Path(d, you, 6, 3, 100, false, out path), 3);
                Assert.DoesNotContain(d.Node(4, 3), path);
                // Attacking the adjacent unit needs no step, so the cost is the attack alone, 35.
                Assert.Equal(35f, Path(d, you, 4, 3, 100, true, out path));
                // From (4,3) the warrior steps to (5,3) for 10 and attacks (6,3) for 35, a total
                // of 45.
                Assert.Equal(45f, Path(d, d.At(4, 3), 6, 3, 100, true, out path));
            }
        }

        [Fact]
        public void DealDamageScalesWithDifficultyTheAttackersHealthTerrainFoesAndLeadership()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                // Low dice hold every ranged roll at its minimum, so the damage numbers are exact.
                d.Set("rgen", new Dice { High = false });
                var types = d.Get<Dictionary<string, TemplateUnit>>("UnitTypes");
                Unit mine = new Unit("a", types["Warrior"], d.Node(5, 5), 0), theirs = new Unit("b", types["Warrior"], d.Node(6, 5), 1);
                Func<Unit, Unit, int, int> damage = (a, b, s) => (int)d.Call("DealDamage", a, b, s);
                var expected = new Dictionary<DifficultyLevel, int[]> {
                    { DifficultyLevel.Easy, new[] { 10, 4 } }, { DifficultyLevel.Standard, new[] { 8, 6 } },
                    { DifficultyLevel.Difficult, new[] { 6, 8 } }, { DifficultyLevel.TrueMaster, new[] { 5, 8 } } };
                // As difficulty rises, what mine deals from 16 falls (10, 8, 6, 5) and what theirs
                // deals from 12 rises (4, 6, 8, 8).
                foreach (var row in expected)
                {
                    d.Set("Difficulty", row.Key);
                    Assert.Equal(row.Value[0], damage(mine, theirs, 16));
                    Assert.Equal(row.Value[1], damage(theirs, mine, 12));
                }
                d.Set("Difficulty", DifficultyLevel.Standard);
                // At Standard, 20 from a Warrior on 10 HP gives 7, and on 1 HP it gives 0, so the
                // attacker's health cuts its damage.
                mine.HP = 10;
                Assert.Equal(7, damage(mine, theirs, 20));
                mine.HP = 1;
                Assert.Equal(0, damage(mine, theirs, 20));
                mine.HP = 20;
                Unit mage = new Unit("c", types["Red Battlemage"], d.Node(5, 6), 0), fire = new Unit("d", types["Fire Elemental"], d.Node(6, 6), 1);
                // This attacker and defender pairing brings 20 down to 3.
                Assert.Equal(3, damage(mage, fire, 20));
                // With full health back, attacker leadership 1 lifts the Standard result of 8 to
                // 9, and defender leadership 2 then brings it to 7.
                mine.LeadershipValue = 1;
                Assert.Equal(9, damage(mine, theirs, 16));
                theirs.LeadershipValue = 2;
                Assert.Equal(7, damage(mine, theirs, 16));
            }
        }

        [Fact]
        public void ParasitesHurtSpreadAndHealAndParalysisLastsOnePlayerTurn()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                d.Kill(u => u.Owner == 1);
                Unit you = d.Named("You");
                d.Call("SpawnUnit", "Warrior", 0, new Point(4, 3));
                Unit buddy = d.At(4, 3);
                // While rolls are high, the parasite neither clears nor spreads over the first two
                // turns.
                var dice = new Dice { High = true };
                d.Set("rgen", dice);
                you.Paralyzed = true;
                you.P_Parasited = true;
                you.P_Visible = true;
                you.P_Severity = 3;
                you.HP = 40;

                d.EndTurn();
                Assert.Equal(0, you.Energy);
                Assert.Equal(40 - 8, you.HP);
                Assert.False(buddy.P_Parasited);

                // Paralysis has lasted one player turn, and the parasite took 8 and then 13,
                // leaving 19 HP.
                d.EndTurn();
                Assert.False(you.Paralyzed);
                Assert.Equal(80, you.Energy);
                Assert.Equal(40 - 8 - 13, you.HP);

                // Low rolls let the parasite leave You, who becomes immune for 10, and pass
                // visibly to the neighbouring Warrior, which loses 9 of its 20 HP.
                dice.High = false;
                d.EndTurn();
                Assert.False(you.P_Parasited);
                Assert.True(you.P_Immune);
                Assert.Equal(10, you.P_ImmunityEndsIn);
                Assert.True(buddy.P_Parasited && buddy.P_Visible);
                Assert.Equal(20 - 9, buddy.HP);
            }
        }

        [Fact]
        public void ALeaderGivesOneToEachNeighbourOfItsOwnSide()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                d.Call("SpawnUnit", "Paladin", 0, new Point(10, 10));
                d.Call("SpawnUnit", "Warrior", 0, new Point(11, 10));
                d.Call("SpawnUnit", "Warrior", 0, new Point(9, 9));
                d.Call("SpawnUnit", "Warrior", 0, new Point(12, 10));
                d.Call("SpawnUnit", "Warrior", 1, new Point(11, 11));
                d.Call("CalculateLeadership");
                // The Paladin gets nothing itself. Its two same-side neighbours, one straight and
                // one diagonal, get 1 each. The warrior two squares away and the enemy beside it
                // get 0.
                Assert.Equal(0, d.At(10, 10).LeadershipValue);
                Assert.Equal(1, d.At(11, 10).LeadershipValue);
                Assert.Equal(1, d.At(9, 9).LeadershipValue);
                Assert.Equal(0, d.At(12, 10).LeadershipValue);
                Assert.Equal(0, d.At(11, 11).LeadershipValue);
            }
        }

        [Fact]
        public void NodesOnTheMapEdgeAreFoundAndAnAlarmThereReachesTheEnemiesBesideIt()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                int w = d.Get<int>("MAPWIDTH"), h = d.Get<int>("MAPHEIGHT");
                // GetNode on column 0 and row 0 returns the map's own node objects.
                Assert.Same(d.Node(0, 5), d.Call("GetNode", 0, 5));
                Assert.Same(d.Node(5, 0), d.Call("GetNode", 5, 0));
                d.Call("SpawnUnit", "Warrior", 1, new Point(1, 1));
                d.Call("SpawnUnit", "Warrior", 1, new Point(w - 2, h - 2));
                // Alarms raised on opposite corners must reach the enemies diagonally next to
                // them.
                d.Call("SetAllNearEnemyUnitsTo", d.Node(0, 0), 1, AIType.Provoked);
                d.Call("SetAllNearEnemyUnitsTo", d.Node(w - 1, h - 1), 1, AIType.Provoked);
                Assert.Equal(AIType.Provoked, d.At(1, 1).AI.Aitype);
                Assert.Equal(AIType.Provoked, d.At(w - 2, h - 2).AI.Aitype);
            }
        }
    }
}
