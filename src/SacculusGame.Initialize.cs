/*
 * Holds the shared state and startup code of the game's partial class. Field initializers set up
 * the map grid, screen layout rectangles, configuration defaults, audio handles and content
 * dictionaries before the constructor runs. The constructor sets up the graphics device at the
 * fixed screen size and hooks the Exiting event so the log is written on exit. Initialize then
 * calls LoadConfiguration, applies the fullscreen setting again, opens the XACT audio files, runs
 * base.Initialize and calls the content loaders in a fixed order. Small drawing helpers build
 * filled and outlined rectangles from one pixel texture, and GetNode gives bounds-checked access
 * to the grid.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace SacculusStrategy
{
    public partial class SacculusGame : Game
    {
        public List<Scene> Scenes = new List<Scene>();
        public List<SceneCommand> SceneCommands = new List<SceneCommand>();

        /// <summary>
        /// Prepares the parameters for a new tooltip
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="description">The description.</param>
        private void ToolTip(string caption, string description)
        {
            // Sets all three tooltip fields and raises the displayed flag together.
            this.ToolTipCaption = caption;
            this.ToolTipText = description;
            this.ToolTipDisplayed = true;
            // The anchor is 30 pixels right of and below ms's X and Y, so a mouse at (400, 300)
            // anchors the tooltip at (430, 330).
            this.ToolTipPoint = new Point(ms.X + 30, ms.Y + 30);
        }
        //
        // BEGIN MAP DEFINITIONS
        //
        int MAPWIDTH = 30;
        /// <summary>
        /// GetNode checks its bounds against MAPWIDTH and MAPHEIGHT, not against the sizes of the
        /// Map lists.
        /// </summary>
        int MAPHEIGHT = 20;
        int SCREENWIDTH = 26;
        int SCREENHEIGHT = 16;
        List<Node> results = new List<Node>();

        /// <summary>
        /// Removes all available moves and attacks, destroying reachability information.
        /// </summary>
        private void DestroyReachability()
        {
            // Walks the real list sizes instead of MAPWIDTH and MAPHEIGHT, so every node present
            // is cleared even if the columns differ in length; an empty Map does nothing.
            for (int x=0; x< Map.Count; x++)
            {

                for (int y=0;y< Map[x].Count; y++)
                {
                    // Both flags are cleared on each node, so neither move nor attack highlighting
                    // survives the call.
                    Map[x][y].Reachable = false;
                    Map[x][y].ReachableAttack = false;
                }
            }
        }

        /// <summary>
        /// The actual game map, containing the terrain and the units that are located on each node.
        /// </summary>
        public List<List<Node>> Map = new List<List<Node>>();
        



        /// <summary>
        /// Gets a node based on coordinates x and y
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public Node GetNode(int x, int y)
        {
            // Out-of-range indices give null. Bounds come from MAPWIDTH and MAPHEIGHT rather than
            // the real list sizes, so the map must hold at least 30 columns of 20 nodes. Callers
            // must handle a null result.
            if (x >= 0 && y >= 0 && x < MAPWIDTH && y < MAPHEIGHT)
                return Map[x][y];
            else
                return null;
        }


        /// <summary>
        /// Stretches the pixel texture over r, tinted c; like the other helpers it must run between
        /// spriteBatch.Begin and End.
        /// </summary>
        public void FillRectangle(Rectangle r, Color c)
        {
            spriteBatch.Draw(pixel, r, c);
        }

        /// <summary>
        /// Draws four strips laid inward from the edges: top, left, right and bottom. For r = (10,
        /// 10, 100, 50) and thickness 3, the right strip starts at x = 107 and the bottom strip at
        /// y = 57. Corners are covered twice, which shows when c is translucent.
        /// </summary>
        public void DrawRectangle(Rectangle r, Color c, int thickness)
        {
            spriteBatch.Draw(pixel, new Rectangle(r.X, r.Y, r.Width, thickness), c);
            spriteBatch.Draw(pixel, new Rectangle(r.X, r.Y, thickness, r.Height), c);
            spriteBatch.Draw(pixel, new Rectangle(r.X + r.Width - thickness, r.Y, thickness, r.Height), c);
            spriteBatch.Draw(pixel, new Rectangle(r.X, r.Y + r.Height - thickness, r.Width, thickness), c);
        }

        public void DrawBorderedRectangle(Rectangle r, Color innerColor, Color outerColor, int thickness)
        {
            // The fill goes first so that the border is drawn on top of it.
            FillRectangle(r, innerColor);
            DrawRectangle(r, outerColor, thickness);
        }

        public string ToolTipCaption="", ToolTipText="", ToolTipBar="";
        public Rectangle ScreenRectangle = new Rectangle(0, 0, CONST_ScreenWidth, CONST_ScreenHeight);
        /// <summary>
        /// The lower bar is the bottom 168 pixels of the screen. Its panels sit 3 pixels inside it,
        /// and the mouse-over panel starts at 356, which is 3 + 350 + 3.
        /// </summary>
        Rectangle rectLowerBar = new Rectangle(0, CONST_ScreenHeight - 168, CONST_ScreenWidth, 168), rectLowerBarSelectedUnit = new Rectangle(3, CONST_ScreenHeight - 168 + 3, 350, 162),
            rectLowerBarMouseOverUnit = new Rectangle(356, CONST_ScreenHeight - 168 + 3, 350, 162);
        /// <summary>
        /// The three buttons share x = 709, which is 356 + 350 + 3, and are spaced 56 pixels apart:
        /// 50 of button and a 6-pixel gap.
        /// </summary>
        Rectangle rectLowerBarObjectivesButton = new Rectangle(709, CONST_ScreenHeight - 168 + 5, 50, 50);
        Rectangle rectLowerBarEndTurn = new Rectangle(709, CONST_ScreenHeight - 168 + 5 + 56, 50, 50);
        Rectangle rectLowerBarNextUnit = new Rectangle(709, CONST_ScreenHeight - 168 + 5 + 112, 50, 50);
        Rectangle rectUpperBar = new Rectangle(0, 0, CONST_ScreenWidth, 24);
        /// <summary>
        /// Starts at 762, which is 709 + 50 + 3, right of the button column. The max and real
        /// minimap rectangles begin equal.
        /// </summary>
        public Rectangle rectMaxMiniMap = new Rectangle(762, CONST_ScreenHeight-168+3, 259, 162);
        public Rectangle rectRealMiniMap = new Rectangle(762, CONST_ScreenHeight - 168 + 3, 259, 162);
        public Rectangle rectRealBigMap = new Rectangle(212, 234, 600, 300);
        Rectangle rectUpperMenu = new Rectangle(892,1,120,23);
        Rectangle rectSayBox = new Rectangle(18, 565, 1000, 30), rectSayBoxBorder= new Rectangle(10, 560, 1004, 35);

        Random rgen = new Random();
        List<Ball> Balls = new List<Ball>();
        DifficultyLevel Difficulty = DifficultyLevel.Standard;
        int selectedBonus = -1;
        int chosenBonus = -1;
        DateTime changeTitleFPSin = DateTime.Now; // changing the title of the window with FPS
        public Screen TransitionNextScreen = Screen.Menu;
        public DateTime getIntoRealLevelOn = DateTime.Now;
        public DateTime getIntoRealLevelNow = DateTime.Now;
        public Point ContextMenuPoint = new Point(0,0);
        public List<Superpower> ContextMenuOptions = new List<Superpower>();

        List<InterfaceButton> Buttons = new List<InterfaceButton>();
        List<string> Bonuses = new List<string>();
        /// <summary>
        /// Starts on Credits; Initialize switches to Menu when the splash screen is turned off.
        /// </summary>
        Screen Screen = Screen.Credits;

        public DateTime GameStartedWhen = DateTime.Now;
        public EndType currentEndType = EndType.None;


        //structural
        public Rectangle rectProgressBar = new Rectangle(50, 740, 984, 20);
        public Rectangle rectMuteIcon = new Rectangle(960, 720, 40, 40);

        // campaign menu
        public Rectangle rectCampaignReturnToMenu = new Rectangle(262, CONST_ScreenHeight-68, 500, 50);
        /// <summary>
        /// The four difficulty buttons are 160 wide and placed 165 apart, at 280, 445, 610 and 775,
        /// leaving a 5-pixel gap between them.
        /// </summary>
        public Rectangle rectEasyDifficulty = new Rectangle(280, CONST_ScreenHeight - 48, 160, 40);
        public Rectangle rectStandardDifficulty = new Rectangle(445, CONST_ScreenHeight - 48, 160, 40);
        public Rectangle rectDifficultDifficulty = new Rectangle(610, CONST_ScreenHeight - 48, 160, 40);
        public Rectangle rectTrueMasterDifficulty= new Rectangle(775, CONST_ScreenHeight - 48, 160, 40);
        
        

        public List<Animation> SimultaneousAnimations = new List<Animation>();
        
        // configuration values
        public float CONFIGURATION_MusicVolume = 0.5f;
        public float CONFIGURATION_VoiceVolume = 1f;
        public bool CONFIGURATION_GraphicMouseCursor = true;
        public bool CONFIGURATION_SaveLogs = true;
        public bool CONFIGURATION_ShowFPS = true;
        public bool CONFIGURATION_GFX_AdditionalAura = true;
        public float CONFIGURATION_SpeedOfMovement = 8;
        public float CONFIGURATION_ScrollSpeed = 0.5f;
        public float CONFIGURATION_MouseScrollSpeed = 0.3f;
        public int CONFIGURATION_NumberOfBalls = 10;
        public float CONFIGURATION_SpeedOfBalls = 4;
        public bool CONFIGURATION_ShowMapBorder = true;
        public bool CONFIGURATION_GFX_WaterGlow = true;
        public Color CONFIGURATION_GFX_DarkerSandstormColor = Color.White;

        public string soundButtonClick = "SWORD2";
        /// <summary>
        /// Text that the exit handler writes to log.txt when CONFIGURATION_SaveLogs is true.
        /// </summary>
        private string Log = "";
        public List<Level> Campaign = new List<Level>();
        public string SayBox = "";
        public int TutorialProgress = -1;
        public int OldMusic = -1;
        public Dictionary<string, string> MapDefinitions = new Dictionary<string, string>();
        public Dictionary<string, string> Encyclopedia = new Dictionary<string, string>();
        public Dictionary<string, Dialogue> Dialogues = new Dictionary<string, Dialogue>();
        public List<Objective> Objectives = new List<Objective>();

        public Rectangle rectObjectivesWindow = new Rectangle(200, 50, 624, 500);
        public Rectangle rectObjectivesDescription = new Rectangle(230, 350, 564, 95);
        public Rectangle rectObjectivesClose = new Rectangle(450, 500, 120, 40);
        public DateTime FlashStart = DateTime.Now;

        //AI stuff
        public System.Threading.Mutex mutex = new System.Threading.Mutex(false, "AI Mutex");
        public bool AI_NothingHasBeenDone = true;
        List<List<Node>> AIMap = new List<List<Node>>();
        public Rectangle rectInGameMenu = new Rectangle(112, 60, 800, 500);
        public Rectangle rectInGameMenuResume = new Rectangle(387, 489, 250, 50);
        public Rectangle rectInGameMenuSave = new Rectangle(387, 189, 250, 50);
        public Rectangle rectInGameMenuLoad = new Rectangle(387, 139, 250, 50);
        public Rectangle rectInGameMenuSurrender = new Rectangle(387, 289, 250, 50);
        public Rectangle rectInGameMenuRestart = new Rectangle(387, 339, 250, 50);
        public Rectangle rectInGameMenuExitToWindows = new Rectangle(387, 389, 250, 50);
        public List<Unit> Units = new List<Unit>();
        public List<Objekt> Objects = new List<Objekt>();
        public Dictionary<string, TemplateUnit> UnitTypes = new Dictionary<string, TemplateUnit>();
        public Dictionary<string, Superpower> GeneralSuperPowers = new Dictionary<string, Superpower>();
        public string Achievements = "";

        public int SAVELOADPOSITIONS = 10;
        public int SaveLoadPositionSelected = -1;
        public int SaveLoadPositionViewed = -1;
        public SaveLoadStructClass SaveLoadStruct = new SaveLoadStructClass(0, false, 0);
        public Rectangle rectSaveLoadProceed = new Rectangle(620, 422, 250, 50);
        public Rectangle rectSaveLoadCancel = new Rectangle(620, 472, 250, 50);

        public List<SaveLoadPosition> SaveLoadPositions = new List<SaveLoadPosition>();


        /// <summary>
        /// Forward slashes are used as path separators, so this path works on Windows and Linux.
        /// </summary>
        public string AppDataPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create) + "/Sacculus The Wargame/"; 

        public SacculusGame()
        {
            // The GraphicsDeviceManager must be created in the constructor, before Initialize
            // runs.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = CONST_ScreenWidth;
            graphics.PreferredBackBufferHeight = CONST_ScreenHeight;
            // Uses CONFIGURATION_StartInFullScreen before LoadConfiguration has run, which is why
            // Initialize sets it again.
            graphics.IsFullScreen = CONFIGURATION_StartInFullScreen;
            this.graphics.ApplyChanges();
            Content.RootDirectory = "Content";
            Logg("Game initialized.");

            // Subscribes the handler that writes the log file when the game shuts down.
            this.Exiting += SacculusStrategy_Exiting;
        }

        void SacculusStrategy_Exiting(object sender, EventArgs e)
        {
            Logg("Exiting.");
            if (CONFIGURATION_SaveLogs)
            {
                // WriteAllText replaces any earlier log.txt in AppDataPath rather than appending
                // to it.
                System.IO.File.WriteAllText(AppDataPath + "log.txt", Log);
            }
        }

        private Cue Play(String sound)
        {
            // Each call gets a new cue from the sound bank by name. The cue is returned so the
            // caller can pass it to Stop later.
            Cue b = soundBank.GetCue(sound);
            b.Play();
            return b;
        }

        private void Stop(Cue sound)
        {
            // A null cue or one that is no longer playing is ignored. AsAuthored lets the cue end
            // as its sound design defines, for example with a release fade, rather than cutting
            // off at once.
            if (sound != null && sound.IsPlaying)
                sound.Stop(AudioStopOptions.AsAuthored);
        }

        protected override void Initialize()
        {
            // Loaded first so that the fullscreen flag and the music volume used below come from
            // the configuration.
            LoadConfiguration();
            graphics.IsFullScreen = CONFIGURATION_StartInFullScreen;
            graphics.ApplyChanges();

            // The engine must exist before the wave and sound banks that are built on it. Play
            // needs soundBank, so no sound can play before this point.
            audioEngine = new AudioEngine("Content\\Sound\\SacculusStrategy.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Sound\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Sound\\Sound Bank.xsb");
            musicCategory = audioEngine.GetCategory("Music");
            musicCategory.SetVolume(CONFIGURATION_MusicVolume);
            // Updating the engine once makes the new music category volume take effect.
            audioEngine.Update();
            
            
            // In XNA, base.Initialize calls LoadContent, so graphics content is loaded before the
            // data loaders below run.
            base.Initialize();
            
            // The system cursor is hidden when the game draws its own graphic cursor.
            IsMouseVisible = !CONFIGURATION_GraphicMouseCursor;
            if (!this.CONFIGURATION_ShowSplashScreen) Screen = Screen.Menu;

            // Units are loaded first among the data loaders; the later loaders run after UnitTypes
            // has been filled.
            LoadUnits();
            LoadButtons();
            LoadBonuses();
            LoadLevels();
            
            LoadSaveLoadPositions();
            LoadEncyclopedia();

            Logg("Game loaded.");
        }

        
    }
}
