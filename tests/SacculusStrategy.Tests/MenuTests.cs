/*
 * Drives the screens outside a level with real clicks at fixed screen points and key presses.
 * Before the next click, it waits on the game's Screen and TransitionInProgress fields.
 * Achievements are added directly with AddAchievement, which unlocks campaign rows and bonus
 * entries without playing any level.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SacculusStrategy.Tests
{
    /// <summary>The screens outside a level: main menu, credits, campaign, briefing, story, bonus.</summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// The return button's position, used by both the help screen and the bonus screen.
        /// </summary>
        static readonly Point Return = new Point(512, 725);

        [Fact]
        public void MainMenuButtonsOpenTheirScreensAndCreditsReturnsToMenu()
        {
            using (var d = new GameDriver())
            {
                // The menu buttons at x 875 are 50 pixels apart: 265 opens help, 215 bonus, 165
                // the load dialogue and 115 the campaign.
                d.Click(875, 265);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Help && !d.Get<bool>("TransitionInProgress"));
                d.Click(Return.X, Return.Y);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Menu && !d.Get<bool>("TransitionInProgress"));
                d.Click(875, 215);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Bonus && !d.Get<bool>("TransitionInProgress"));
                d.Click(Return.X, Return.Y);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Menu && !d.Get<bool>("TransitionInProgress"));
                d.Click(875, 165);
                // The click opens the save/load dialogue in load mode, not save mode.
                Assert.True(d.Get<bool>("SaveLoadDialogue"));
                Assert.False(d.Get<bool>("SaveLoadDialogueIsSave"));
                d.Click(745, 497);
                Assert.False(d.Get<bool>("SaveLoadDialogue"));
                d.Click(875, 115);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Campaign);
            }
        }

        [Fact]
        public void CampaignListsOneMoreRowThanLevelAchievementsAndStartsTheClickedLevel()
        {
            using (var d = new GameDriver())
            {
                d.Call("AddAchievement", "LEVEL-TUTORIAL");
                d.Call("AddAchievement", "STAR-TUTORIAL");
                d.Click(875, 115);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Campaign && !d.Get<bool>("TransitionInProgress"));
                // With one LEVEL achievement the list shows two rows; the STAR achievement adds no
                // row.
                Assert.Equal(2, d.Get<int>("LevelsDisplayed"));
                // Hovering at y 205, below the two rows, selects no level.
                d.MoveTo(800, 205);
                Assert.Null(d.Get<Level>("LevelSelected"));
                // The row at y 155 starts INVESTIGATE, the level after the completed tutorial.
                d.Click(800, 155);
                d.Until(() => d.Get<Screen>("Screen") == Screen.LoadingLevel);
                Assert.Equal("INVESTIGATE", d.Get<Level>("presentLevel").ID);
            }
        }

        [Fact]
        public void BriefingDifficultyButtonsSetDifficultyAndAClickEntersTheLevel()
        {
            using (var d = new GameDriver())
            {
                d.Call("StartLevel", d.Level("DESERT"));
                d.Until(() => d.Get<Screen>("Screen") == Screen.LoadingLevel && !d.Get<bool>("TransitionInProgress"));
                // Each rectangle is clicked at its centre and sets the difficulty while the
                // briefing stays open; only the later click at (60,300) enters the level.
                d.Click(d.Get<Rectangle>("rectTrueMasterDifficulty"));
                Assert.Equal(DifficultyLevel.TrueMaster, d.Get<DifficultyLevel>("Difficulty"));
                d.Click(d.Get<Rectangle>("rectEasyDifficulty"));
                Assert.Equal(DifficultyLevel.Easy, d.Get<DifficultyLevel>("Difficulty"));
                Assert.Equal(Screen.LoadingLevel, d.Get<Screen>("Screen"));
                d.Click(60, 300);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Level);
                // Entered on Easy, this level's survival count is 16.
                Assert.Equal(16, d.Get<int>("RealTurnsToSurviveInSandstorm"));
            }
        }

        [Fact]
        public void StoryScreenRunsItsSceneCommandsAndAClickReturnsToCampaign()
        {
            using (var d = new GameDriver())
            {
                d.Call("StartLevel", d.Level("INTERLUDE1"));
                d.Until(() => d.Get<Screen>("Screen") == Screen.StoryArc && !d.Get<bool>("TransitionInProgress"));
                // Waiting until the second scene command has run shows the scenes are playing
                // before the click ends them.
                d.Until(() => d.Get<int>("PresentSceneCommand") >= 2);
                Assert.NotEmpty(d.Get<System.Collections.IList>("Scenes"));
                d.Click(500, 400);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Campaign);
            }
        }

        [Fact]
        public void BonusEntriesUnlockWithAncientStarsAndEnterTearsEveryBallApart()
        {
            using (var d = new GameDriver())
            {
                d.Click(875, 215);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Bonus && !d.Get<bool>("TransitionInProgress"));
                d.MoveTo(800, 175);
                // Before any STAR achievement, hovering the first entry selects nothing; after the
                // eight stars are added, the same point selects entry 0.
                Assert.Equal(-1, d.Get<int>("selectedBonus"));
                foreach (string star in new[] { "TUTORIAL", "CAVE", "DESERT", "BATTLEFIELD", "ANCIENT", "WHIRLWELL", "VANYALOSOUTH", "VANYALONORTH" })
                    d.Call("AddAchievement", "STAR-" + star);
                d.MoveTo(800, 175);
                Assert.Equal(0, d.Get<int>("selectedBonus"));
                d.Click(800, 525);
                d.Until(() => d.Get<Screen>("Screen") == Screen.ConcreteBonus && !d.Get<bool>("TransitionInProgress"));
                var balls = d.Get<List<Ball>>("Balls");
                Assert.Equal(10, balls.Count);
                // Enter doubles the balls from 10 to 20 and sets every ball to size 16. The list
                // is read again after the key press.
                d.Key(Keys.Enter);
                balls = d.Get<List<Ball>>("Balls");
                Assert.Equal(20, balls.Count);
                Assert.All(balls, b => Assert.Equal(16, b.Size));
            }
        }
    }
}
