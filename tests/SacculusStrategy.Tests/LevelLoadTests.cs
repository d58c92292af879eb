/*
 * Enters each playable campaign level in turn through its briefing and checks that the level is
 * current, has units, and has a map as wide as MAPWIDTH.
 */
using System.Collections.Generic;
using Xunit;

namespace SacculusStrategy.Tests
{
    [Collection("Game")]
    public class LevelLoadTests
    {
        [Fact]
        public void EveryCampaignLevelLoadsItsMapAndUnits()
        {
            using (var d = new GameDriver())
            {
                foreach (Level level in d.Get<List<Level>>("Campaign"))
                {
                    // Interlude entries open the story screen rather than a briefing, so Enter
                    // would time out waiting for one.
                    if (level.ID.StartsWith("INTERLUDE") || level.ID == "EPILOGUE") continue;
                    d.Enter(level.ID);
                    Assert.Same(level, d.Get<Level>("presentLevel"));
                    Assert.NotEmpty(d.Units);
                    Assert.Equal(d.Get<int>("MAPWIDTH"), d.Get<List<List<Node>>>("Map").Count);
                }
            }
        }
    }
}
