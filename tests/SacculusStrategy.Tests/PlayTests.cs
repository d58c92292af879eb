/*
 * Plays levels through the real input path. View fixes the map scroll, ClickTile turns a tile into
 * a screen point with GameDriver.Tile, and Click sends X mouse events that the game reads as a
 * player's. The tests then wait for AnimationInProgress to clear before checking positions, energy
 * and HP. Some setups first move units with Walk, to stage an attack or to place a unit under the
 * shroud.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SacculusStrategy.Tests
{
    /// <summary>Playing a level with the mouse and keys: select, move, attack, fog, powers, turns, objectives.</summary>
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>
        /// With the scroll at (0,0), Tile maps tile (x,y) to (40x+20, 40y+44), so tile (3,3) is
        /// clicked at (140,164).
        /// </summary>
        static void View(GameDriver d, float x, float y)
        {
            d.Set("StartingAtFieldX", x);
            d.Set("StartingAtFieldY", y);
        }

        /// <summary>
        /// Button 1 is checked as the left button and any other number as the right one; 3 is
        /// passed for right-clicks.
        /// </summary>
        static void ClickTile(GameDriver d, int x, int y, int button = 1)
        {
            Point p = d.Tile(x, y);
            d.Click(p.X, p.Y, button);
        }

        [Fact]
        public void LeftClickSelectsAUnitAndRightClickMovesItAlongAPathThatCostsEnergy()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                View(d, 0, 0);
                Unit you = d.Named("You");
                ClickTile(d, 3, 3);
                Assert.Same(you, d.Get<Unit>("selectedUnit"));
                Assert.Equal(1, d.Get<int>("TutorialProgress"));
                ClickTile(d, 6, 4, 3);
                d.Until(() => !d.Get<bool>("AnimationInProgress"));
                Assert.Same(d.Node(6, 4), you.onNode);
                // The move's cost is taken from the unit's 80 energy and compared to three
                // decimals.
                Assert.Equal(80 - 34.2f, you.Energy, 3);
            }
        }

        [Fact]
        public void MeleeAndRangedAttacksDealDamage()
        {
            using (var d = new GameDriver())
            {
                d.Begin("INVESTIGATE");
                View(d, 0, 0);
                // Both enemies are moved up first: the wolf diagonally beside the warrior for a
                // melee hit, and the monster three rows below the archer for a ranged one.
                Unit warrior = d.At(7, 8), archer = d.At(8, 9), wolf = d.At(8, 32), monster = d.At(12, 23);
                d.Walk(wolf, 8, 7);
                d.Walk(monster, 8, 12);
                ClickTile(d, 7, 8);
                ClickTile(d, 8, 7, 3);
                d.Until(() => !d.Get<bool>("AnimationInProgress"));
                Assert.True(wolf.HP < wolf.Type.MaxLife);
                // From 80 energy, the melee attack costs 35 and the ranged shot costs 25.
                Assert.Equal(80 - 35, warrior.Energy);
                ClickTile(d, 8, 9);
                ClickTile(d, 8, 12, 3);
                d.Until(() => !d.Get<bool>("AnimationInProgress"));
                Assert.True(monster.HP < monster.Type.MaxLife);
                Assert.Equal(80 - 25, archer.Energy);
            }
        }

        [Fact]
        public void RightClickOnAnEnemyCastsTheHealersEnergySphere()
        {
            using (var d = new GameDriver())
            {
                d.Begin("INVESTIGATE");
                View(d, 0, 0);
                Unit healer = d.At(7, 9), monster = d.At(12, 23);
                d.Walk(monster, 7, 13);
                ClickTile(d, 7, 9);
                ClickTile(d, 7, 13, 3);
                d.Until(() => !d.Get<bool>("AnimationInProgress"));
                // The healer's cast on an enemy four rows away costs 20 energy.
                Assert.Equal(80 - 20, healer.Energy);
                Assert.True(monster.HP < monster.Type.MaxLife);
            }
        }

        [Fact]
        public void AParalysedEnemyUnderShroudShowsNoAuraOnTheVisibleTileBesideIt()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                View(d, 0, 0);
                Point tile = Point.Zero;
                // Scans for a shrouded, empty tile whose left neighbour is visible. x starts at 2,
                // so that neighbour is in column 1 or beyond.
                for (int x = 2; x < 20 && tile == Point.Zero; x++)
                    for (int y = 2; y < 14 && tile == Point.Zero; y++)
                        if (d.Node(x, y).Shrouded && !d.Node(x - 1, y).Shrouded && !d.Node(x, y).Occupied) tile = new Point(x, y);
                // A Warrior of owner 1 is spawned on the tile found.
                d.Call("SpawnUnit", "Warrior", 1, tile);
                // The placeholder aura is blank; a white one shows where it is drawn.
                var white = new Texture2D(d.Game.GraphicsDevice, 1, 1);
                white.SetData(new[] { Color.White });
                d.Set("imageAura", white);
                // The level's fade-in from black ends first.
                d.Until(() => d.Get<System.Collections.Generic.List<Animation>>("SimultaneousAnimations").Count == 0);
                // Sets the unit's paralysis, draws one frame and reads back a single back buffer
                // pixel.
                Func<bool, Color> pixel = paralysed =>
                {
                    d.At(tile.X, tile.Y).Paralyzed = paralysed;
                    d.Call("Draw", new GameTime());
                    var read = new Color[1];
                    // At scroll 0, tile x spans 40x to 40x+40 horizontally and its centre row is
                    // at 40y+44; the pixel lies five pixels left of the tile, inside the visible
                    // neighbour, at that centre row.
                    d.Game.GraphicsDevice.GetBackBufferData(new Rectangle(tile.X * 40 - 5, tile.Y * 40 + 44, 1, 1), read, 0, 1);
                    return read[0];
                };
                // Equal pixels mean paralysis draws no aura over the visible neighbour.
                Assert.Equal(pixel(false), pixel(true));
            }
        }

        [Fact]
        public void EndTurnRunsTheEnemyTurnAndGivesTheTurnBackWithEnergyRefilled()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                Unit you = d.Named("You");
                // The hero is placed three rows below the guard at (27,11) with 5 energy, so the
                // assertions after the enemy turn can see the guard leave its tile and the hero
                // lose HP.
                d.Walk(you, 27, 14);
                you.Energy = 5;
                Unit guard = d.At(27, 11);
                d.Click(d.Get<Rectangle>("rectLowerBarEndTurn"));
                Assert.Equal(Turn.Enemy, d.Get<Turn>("TurnPhase"));
                d.Fast(() => d.Get<Turn>("TurnPhase") == Turn.Player && !d.Get<bool>("AnimationInProgress"));
                // After one full round, TurnsElapsed is 2 and the hero's energy is refilled to 80.
                Assert.Equal(2, d.Get<int>("TurnsElapsed"));
                Assert.Equal(80, you.Energy);
                Assert.NotSame(d.Node(27, 11), guard.onNode);
                Assert.True(you.HP < you.Type.MaxLife);
            }
        }

        [Fact]
        public void NextUnitSelectsTheNextPlayerUnitWithEnergy()
        {
            using (var d = new GameDriver())
            {
                d.Begin("INVESTIGATE");
                var units = d.Units;
                d.Call("TriggerEvents", "UNITSELECTED", units[0]);
                // N moves the selection from the first unit in Units to the second.
                d.Key(Keys.N);
                Assert.Same(units[1], d.Get<Unit>("selectedUnit"));
                // With the third unit at 5 energy, the Next Unit button passes over it and selects
                // the fourth.
                units[2].Energy = 5;
                d.Click(d.Get<Rectangle>("rectLowerBarNextUnit"));
                Assert.Same(units[3], d.Get<Unit>("selectedUnit"));
            }
        }

        [Fact]
        public void ObjectivesWindowTogglesWithOAndADialogueIsClickedThrough()
        {
            using (var d = new GameDriver())
            {
                d.Begin("INVESTIGATE");
                d.Key(Keys.O);
                Assert.True(d.Get<bool>("ObjectiveWindowDisplayed"));
                d.Key(Keys.O);
                Assert.False(d.Get<bool>("ObjectiveWindowDisplayed"));
                d.Walk(d.At(7, 8), 7, 17);
                // Each click at (500,300) advances the dialogue, with at most ten clicks allowed.
                for (int i = 0; i < 10 && d.Get<object>("dialogueDisplayed") != null; i++)
                    d.Click(500, 300);
                Assert.Null(d.Get<object>("dialogueDisplayed"));
                Assert.True(d.Objective("BRIDGE"));
            }
        }

        [Fact]
        public void CheatsMakeTheSelectedUnitAGodAndRevealTheMap()
        {
            using (var d = new GameDriver())
            {
                d.Begin("TUTORIAL");
                Unit you = d.Named("You");
                d.Call("TriggerEvents", "UNITSELECTED", you);
                // F8 turns the unit selected just before into a god named Cheatygod with 999 HP.
                d.Key(Keys.F8);
                Assert.Equal("God", you.Type.Name);
                Assert.Equal("Cheatygod", you.Name);
                Assert.Equal(999, you.HP);
                Assert.True(d.Node(30, 18).Shrouded);
                // Holding the three keys together reveals every tile; (30,18) was checked as
                // shrouded before.
                d.Key(Keys.LeftControl, Keys.LeftShift, Keys.S);
                Assert.All(d.Get<System.Collections.Generic.List<System.Collections.Generic.List<Node>>>("Map"), column => Assert.All(column, n => Assert.False(n.Shrouded)));
                // Held for two frames, Alt+Enter toggles full screen once.
                var graphics = d.Get<GraphicsDeviceManager>("graphics");
                d.KeyDown(Keys.LeftAlt, Keys.Enter);
                d.Frames();
                d.KeyUp(Keys.LeftAlt, Keys.Enter);
                Assert.True(graphics.IsFullScreen);
            }
        }
    }
}
