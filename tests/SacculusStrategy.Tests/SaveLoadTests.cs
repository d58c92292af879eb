/*
 * Uses keys and clicks to save a level, then reopens the game on the same data folder and loads
 * that save from the main menu. It also checks that restarting or leaving a level leaves none of
 * its objects behind. WaitForSave is used because a save finishes after the key or click that
 * starts it.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SacculusStrategy.Tests
{
    /// <summary>The in-game menu, saving to a slot and loading it back.</summary>
    [Collection("Game")]
    public class SaveLoadTests
    {
        /// <summary>
        /// Polls until SavingInProgress clears, so slot lists and files are read only after the
        /// save is done.
        /// </summary>
        static void WaitForSave(GameDriver d)
        {
            d.Until(() => !d.Get<SaveLoadStructClass>("SaveLoadStruct").SavingInProgress);
        }

        [Fact]
        public void SavesMadeInALevelAreListedAndLoadBackFromTheMainMenuWithNamesWhole()
        {
            string appData;
            using (var d = new GameDriver())
            {
                appData = d.AppData;
                d.Begin("INVESTIGATE");
                // The unit at (7,8) walks to (7,17) and talks, which brings Byron onto the map.
                d.Walk(d.At(7, 8), 7, 17);
                d.Talk();
                Assert.NotNull(d.Named("Byron, Loenian Spy"));
                // F9 fills slot 0 with the level's name, an image and a file on disk.
                d.Key(Keys.F9);
                WaitForSave(d);
                var slots = d.Get<List<SaveLoadPosition>>("SaveLoadPositions");
                Assert.Equal("1. Terrifying dawn", slots[0].LevelName);
                Assert.NotNull(slots[0].Image);
                // The driver's config folder did not exist when the game started; the save lands in it.
                Assert.True(File.Exists(d.SavedFile("Saves/Savegame0.sav.png")));
                d.Key(Keys.F4);
                Assert.True(d.Get<bool>("SaveLoadDialogueIsSave"));
                // With the save dialogue open, these clicks fill slot 1 as well.
                d.Click(435, 174);
                d.Click(745, 447);
                WaitForSave(d);
                Assert.Equal("1. Terrifying dawn", d.Get<List<SaveLoadPosition>>("SaveLoadPositions")[1].LevelName);
            }
            // A new game on the same data folder sees the first game's saves.
            using (var d = new GameDriver(appData: appData))
            {
                // These clicks load a save from the main menu; the level, the BRIDGE objective and
                // Byron's place at (8,17) all come back.
                d.Click(875, 165);
                d.Click(435, 174);
                d.Click(435, 174);
                Assert.Equal(Screen.Level, d.Get<Screen>("Screen"));
                Assert.Equal("INVESTIGATE", d.Get<Level>("presentLevel").ID);
                Assert.True(d.Objective("BRIDGE"));
                Unit byron = d.Named("Byron, Loenian Spy");
                Assert.NotNull(byron);
                Assert.Same(d.Node(8, 17), byron.onNode);
            }
        }

        [Fact]
        public void InGameMenuRestartsTheLevelAndReturnsToCampaignAndNoObjectOutlivesItsLevel()
        {
            using (var d = new GameDriver())
            {
                d.Enter("TUTORIAL");
                Assert.Equal(6, d.Get<List<Objekt>>("Objects").Count);
                d.Key(Keys.Escape);
                Assert.True(d.Get<bool>("InGameMenuOpen"));
                d.Click(512, 364);
                Assert.Equal(Screen.LoadingLevel, d.Get<Screen>("Screen"));
                d.Click(60, 300);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Level);
                // The count is still six after a restart, so the old level's objects were dropped
                // rather than added to.
                Assert.Equal(6, d.Get<List<Objekt>>("Objects").Count);
                d.Key(Keys.Escape);
                d.Click(512, 314);
                Assert.Equal(Screen.Campaign, d.Get<Screen>("Screen"));
                d.Enter("ANCIENT");
                var objects = d.Get<List<Objekt>>("Objects");
                // After leaving for the campaign and entering ANCIENT, only that level's single
                // object, at (31,31), remains.
                Assert.Single(objects);
                Assert.Same(d.Node(31, 31), objects[0].onNode);
            }
        }
    }
}
