/*
 * Starts the game without the driver skipping ahead, so it opens on Credits, and checks that
 * clicks lead through Credits2 to the main menu with its five buttons.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace SacculusStrategy.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void GameStartsThroughSplashScreensToMainMenu()
        {
            using (var d = new GameDriver(toMenu: false))
            {
                Assert.Equal(Screen.Credits, d.Get<Screen>("Screen"));
                d.Click(500, 400);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Credits2);
                d.Click(500, 400);
                d.Until(() => d.Get<Screen>("Screen") == Screen.Menu);
                Assert.Equal(5, d.Get<System.Collections.IList>("Buttons").Count);
            }
        }
    }
}
