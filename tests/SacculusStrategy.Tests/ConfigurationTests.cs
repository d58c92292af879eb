/*
 * Starts the game from its own first screen with a custom Configuration.xml, checks that each
 * setting reaches its game field, then quits through the menu and checks that the log was written.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace SacculusStrategy.Tests
{
    [Collection("Game")]
    public class ConfigurationTests
    {
        /// <summary>
        /// MusicVolume is written with a decimal comma, and the test expects the game to read it as
        /// 0.25.
        /// </summary>
        const string Configuration = @"<?xml version=""1.0""?>
<Configuration>
  <ShowSplashScreen>0</ShowSplashScreen>
  <StartInFullScreen>1</StartInFullScreen>
  <GraphicMouseCursor>0</GraphicMouseCursor>
  <SaveLogs>1</SaveLogs>
  <SpeedOfMovement>12</SpeedOfMovement>
  <MusicVolume>0,25</MusicVolume>
  <NumberOfBalls>3</NumberOfBalls>
  <DarkerSandstorm>1</DarkerSandstorm>
</Configuration>";

        [Fact]
        public void ConfigurationValuesReachTheGameAndTheLogIsWrittenOnQuit()
        {
            using (var d = new GameDriver(toMenu: false, configuration: Configuration))
            {
                Assert.Equal(Screen.Menu, d.Get<Screen>("Screen"));
                Assert.True(d.Get<bool>("CONFIGURATION_StartInFullScreen"));
                var graphics = d.Get<GraphicsDeviceManager>("graphics");
                Assert.True(graphics.IsFullScreen);
                // GraphicMouseCursor is 0 in this file, and the system pointer must then be
                // visible.
                Assert.True(d.Game.IsMouseVisible);
                Assert.Equal(12f, d.Get<float>("CONFIGURATION_SpeedOfMovement"));
                Assert.Equal(0.25f, d.Get<float>("CONFIGURATION_MusicVolume"));
                Assert.Equal(3, d.Get<int>("CONFIGURATION_NumberOfBalls"));
                Assert.Equal(new Color(110, 110, 110), d.Get<Color>("CONFIGURATION_GFX_DarkerSandstormColor"));
                // The window is put back into windowed mode before the menu click that quits.
                graphics.IsFullScreen = false;
                graphics.ApplyChanges();
                d.Click(875, 315);
                d.Frames(2);
                Assert.Contains("Exiting.", File.ReadAllText(d.SavedFile("log.txt")));
            }
        }
    }
}
