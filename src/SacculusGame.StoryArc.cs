/*
 * Plays a scripted cutscene chosen by the present level's ID, with timed images, pans and zooms,
 * fades, subtitles and music, and then hands over to the campaign screen. BeginStoryArc must run
 * first: it resets the playback state, builds the SceneCommands queue and starts the narration
 * song. DrawStoryArc then runs once per frame. It first executes every queued command whose time
 * has come, using NewSceneCommandAt as the gate and PresentSceneCommand as the cursor. Then it
 * draws the Scenes stack, advances each scene's fade and zoom by one tick, and overlays the
 * current subtitle. When the queue is exhausted, menu music and a transition to the campaign
 * screen begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        #region story arc
        /// <summary>
        /// Prepares a story arc for playback by DrawStoryArc. It resets the cursor, clock and
        /// subtitle, builds a fresh command queue for presentLevel.ID, and starts the matching
        /// song. An ID other than the three handled leaves both lists empty, so the first
        /// DrawStoryArc call goes straight to the campaign transition.
        /// </summary>
        private void BeginStoryArc()
        {
            // Counts DrawStoryArc calls for this arc; the counter starts over for each arc.
            StoryArcTicks = 0;
            // Setting the gate to now makes the first queued commands due on the first
            // DrawStoryArc call.
            NewSceneCommandAt = DateTime.Now;
            // Index of the next command to run in SceneCommands.
            PresentSceneCommand = 0;
            Subtitles = "";
            // Textures used by more than one case are loaded once here, ahead of the switch, so
            // every script can share them.
            Texture2D baaaa = Content.Load<Texture2D>(@"Story\Baa2");
            Texture2D blackscreen = Content.Load<Texture2D>(@"Story\Black Screen");
            Texture2D theball = Content.Load<Texture2D>(@"Story\Sacculus OGreat");
            Texture2D blackstone = Content.Load<Texture2D>(@"Story\Black Stone");
            Texture2D worldmap = Content.Load<Texture2D>(@"Story\WorldMap");
            Content.Load<Texture2D>(@"Story\GreatLibrary");
            Texture2D _magic = Content.Load<Texture2D>(@"Story\Magic");
            Texture2D _prophecy = Content.Load<Texture2D>(@"Story\Prophecy");
            Texture2D _voysophius = Content.Load<Texture2D>(@"Story\VoySophius");
            Texture2D _bomb = Content.Load<Texture2D>(@"Story\Bomb");
            Texture2D _windowofgod = Content.Load<Texture2D>(@"Story\Window of God");
            Texture2D _congrats = Content.Load<Texture2D>(@"Story\Congrats");
            
            // Scenes is the draw stack: later entries are drawn over earlier ones. BLEND, ZOOM and
            // DELETESCENE always act on its last entry.
            Scenes = new List<Scene>();
            SceneCommands = new List<SceneCommand>();
            // In each script, WAITFOR times count from Start, so they mark absolute points on the
            // song's timeline. WAIT times add to the last scheduled time. Commands between two
            // waits all run in the same frame, in list order.
            switch (presentLevel.ID)
            {
                case "INTERLUDE1":
                    // The trailing 1 gives this black backdrop its alpha from the start. The IMAGE
                    // commands without it are each followed, before the next IMAGE, by a BLEND
                    // that fades them.
                    SceneCommands.Add(new SceneCommand("IMAGE", blackscreen, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight), 1));
                    // Holds everything after it until 6500 ms after Start. The WAIT below then
                    // moves the gate to 8500 ms, counted from that scheduled time and not from the
                    // frame that ran it.
                    SceneCommands.Add(new SceneCommand("WAITFOR", 6500));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "There are two kinds of forces in the world of Sacculus."));
                    SceneCommands.Add(new SceneCommand("WAIT", 2000));
                    // Because this IMAGE, the BLEND and the WAIT that follow are all due together,
                    // they run in one frame. The fade therefore starts on the same frame the
                    // picture is added.
                    SceneCommands.Add(new SceneCommand("IMAGE", baaaa, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAIT", 2200));
                    // ZOOM gives a centre and a size, not a corner. Here the centre (512, 384) and
                    // size 512x384 give a target source rectangle at (256, 192), reached over
                    // 10000 × 0.06 = 600 ticks.
                    SceneCommands.Add(new SceneCommand("ZOOM", 10000, new Point(512, 384), new Point(512,384)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 10000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "Those that are understood -  and those that are not."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 14000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "Among the known forces is magic that allows people to perform extraordinary deeds."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 20000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "And while magic is not commonplace and its use restricted to the most clever, its creations are amazing."));
                    SceneCommands.Add(new SceneCommand("WAIT", 500));
                    SceneCommands.Add(new SceneCommand("IMAGE", _magic, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight), 1));
                    SceneCommands.Add(new SceneCommand("WAIT", 1000));
                    // Worked example: 7000 ms gives 420 ticks. The target corner is (472 − 300,
                    // 494 − 225) = (172, 269). Starting from (0, 0), the source rectangle's X
                    // moves by 172 / 420 ≈ 0.41 pixels per tick.
                    SceneCommands.Add(new SceneCommand("ZOOM", 7000, new Point(472, 494), new Point(600, 450)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 27000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 29000));
                    SceneCommands.Add(new SceneCommand("IMAGE", _prophecy, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight), 1));
                    SceneCommands.Add(new SceneCommand("ZOOM", 26000, new Point(220, 255), new Point(600, 450)));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "However, there are also things that defy explanations, such as The Ancient Prophecy."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 36000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "Written three thousand years ago, it concerns the spheres atop the mountain of Sacculus."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 42500));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "and it says that once those balls are stolen, an evil beyond time shall creep into our world and wreak devastation."));
                    SceneCommands.Add(new SceneCommand("IMAGE", theball, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 3000));
                    SceneCommands.Add(new SceneCommand("WAIT", 2500));
                    // A later BLEND on the same scene replaces its rate. This one holds the sphere
                    // image's current alpha between the fade-in above and the BLEND −3000 below.
                    SceneCommands.Add(new SceneCommand("BLEND", 0));
                    SceneCommands.Add(new SceneCommand("WAIT", 6000));
                    SceneCommands.Add(new SceneCommand("BLEND", -3000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 51000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 55000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "There is but one way to avert disaster."));
                    SceneCommands.Add(new SceneCommand("WAIT", 1000));
                    // The source rectangle starts as a 200x150 window of the world map, which
                    // DrawStoryArc stretches to the whole screen. The ZOOM two lines down widens
                    // that window around the same point.
                    SceneCommands.Add(new SceneCommand("IMAGE", worldmap, new Point(97, 675), new Point(200, 150)));
                    SceneCommands.Add(new SceneCommand("BLEND", 4000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 4000, new Point(97, 675), new Point(600, 450)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 60000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "The people of the world must unite to fight the evil that is supposed to come from the Black Stone and, "));
                    // A second ZOOM on the same scene restarts the pan from wherever the previous
                    // one has reached: the 4800 ms give 288 ticks towards corner (1920 − 200, 868
                    // − 150) = (1720, 718).
                    SceneCommands.Add(new SceneCommand("ZOOM", 4800, new Point(1920, 868), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 65000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "even more importantly, help Salldronin, an old wizard, get into the Great Library of No-Vanyalo where more of the Prophecy shall be revealed."));
                    SceneCommands.Add(new SceneCommand("ZOOM", 9000, new Point(987, 857), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("WAIT", 1500));
                    SceneCommands.Add(new SceneCommand("IMAGE", imageSGreatLibrary, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 3000));
                    SceneCommands.Add(new SceneCommand("WAIT", 2500));
                    SceneCommands.Add(new SceneCommand("BLEND", 0));
                    SceneCommands.Add(new SceneCommand("WAIT", 6000));
                    SceneCommands.Add(new SceneCommand("BLEND", -3000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 80000));
                    // Removes the top scene, here the Great Library image added above. The ZOOM
                    // commands that follow therefore act on the world map beneath it.
                    SceneCommands.Add(new SceneCommand("DELETESCENE"));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    SceneCommands.Add(new SceneCommand("ZOOM", 8000, new Point(987, 857), new Point(1000, 750)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 89000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 1500, new Point(570, 750), new Point(1000, 750)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 92000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 4000, new Point(1500, 770), new Point(1000, 750)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 98000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 2000, new Point(1000, 534), new Point(800, 600)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 100000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 6000, new Point(1000, 534), new Point(2000, 1500)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 102000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "And today, the spheres of Sacculus disappeared."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 105000));
                    // The image begins as its 512x384 middle window and grows to the full screen
                    // size through the ZOOM two lines down.
                    SceneCommands.Add(new SceneCommand("IMAGE", baaaa, new Point(256, 192), new Point(512, 384) ));
                    SceneCommands.Add(new SceneCommand("BLEND", 1000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 4000, new Point(512, 384), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 108000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"Today begins the story of Sacculus: The Wargame."));
                    SceneCommands.Add(new SceneCommand("IMAGE", imageIntro2, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 1000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 112000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 116000));
                    // EXIT is the last command, so the end-of-queue check in DrawStoryArc sees the
                    // transition already running and does not start it again.
                    SceneCommands.Add(new SceneCommand("EXIT"));
                    break;
                case "INTERLUDE2":
                    SceneCommands.Add(new SceneCommand("IMAGE", blackscreen, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight), 1));
                    SceneCommands.Add(new SceneCommand("WAIT", 2000));
                    SceneCommands.Add(new SceneCommand("IMAGE", worldmap, new Point(97, 675), new Point(200, 150)));
                    SceneCommands.Add(new SceneCommand("BLEND", 3500));
                    SceneCommands.Add(new SceneCommand("ZOOM", 8000, new Point(987, 857), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 10000));
                    SceneCommands.Add(new SceneCommand("IMAGE", imageSGreatLibrary, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 4000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 15000, new Point(512, 384), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "Salldronin entered the lower levels of the Great Library and there"));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 15000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "in a small room, he discovered a message had been left behind for him to find."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 17000));
                    SceneCommands.Add(new SceneCommand("IMAGE", _voysophius, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 4000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 40000, new Point(512, 384), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 29000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""I am Voy Sophius of the Haedralines."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 32000));
                    SceneCommands.Add(new SceneCommand("IMAGE", _prophecy, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 8000, new Point(640, 360), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""It is me who created the Prophecy, three millennia ago, in hope it could help you overcome the Wizard Dead."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 40500));
                    SceneCommands.Add(new SceneCommand("IMAGE", blackstone, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""His throne is in the Black Stone, a mountain to the East."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 45500));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""He will call monsters, dead and corrupted men and those shall answer his call."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 53000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""But you still can prevail, Salldronin."));
                    SceneCommands.Add(new SceneCommand("ZOOM", 15000, new Point(810, 700), new Point(200, 150)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 56000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""In the same mountain lies the Coestus, a storage hall, where we, the Haedralines, have put all our inventions and knowledge."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 65000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""It is guarded by four entrance tests or riddles, if you will, but I am confident - nearly certain - that you can pass them."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 75000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""When you do, find Window of God."));
                    SceneCommands.Add(new SceneCommand("IMAGE", _windowofgod, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 78000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""That invention will allow you to obliterate The Wizard Dead's army and then he himself should not be a match for you."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 87000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"""For your sake, I hope you have reached this message in time."));
                    // The order of ZOOM and BLEND after an IMAGE does not matter: both only need
                    // this scene to be the last one on the stack.
                    SceneCommands.Add(new SceneCommand("IMAGE", _voysophius, new Point(70, 143), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("ZOOM", 15000, new Point(500, 400), new Point(800, 600)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 92000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "\"Hurry now across the Desert.\n\"Good luck.\""));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 98000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 103000));
                    SceneCommands.Add(new SceneCommand("EXIT"));
                    break;
                case "EPILOGUE":
                    SceneCommands.Add(new SceneCommand("IMAGE", blackscreen, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight), 1));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 5000));
                    SceneCommands.Add(new SceneCommand("IMAGE", blackstone, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("ZOOM", 4000, new Point(800, 700), new Point(400, 300)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 7000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "When Salldronin pressed the fatal button, he unleashed a force not seen before."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 8000));
                    SceneCommands.Add(new SceneCommand("IMAGE", _windowofgod, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("ZOOM", 8000, new Point(400, 433), new Point(200, 150)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 13000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "A terrible explosion swept the battlefield and evil armes were changed into dust."));
                    SceneCommands.Add(new SceneCommand("IMAGE", _bomb, new Point(630, 450), new Point(100, 75)));
                    SceneCommands.Add(new SceneCommand("ZOOM", 3000, new Point(512, 384), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 1000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 20000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"And then, in a wizard duel, Salldronin defeated the Wizard Dead and took back the spheres of Sacculus from him."));
                    SceneCommands.Add(new SceneCommand("IMAGE", theball, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 29000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 32000));
                    SceneCommands.Add(new SceneCommand("IMAGE", worldmap, new Point(420, 620), new Point(320, 240)));
                    SceneCommands.Add(new SceneCommand("ZOOM", 13000, new Point(580, 760), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 46000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "So it happened, yet the defeat of the Wizard Dead was but a subtle change, without meaning."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 53000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "Some people died, that happens all the time."));
                    SceneCommands.Add(new SceneCommand("ZOOM", 18000, new Point(1660, 325), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 56000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "But it was nothing compared to what is about to come."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 61000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "The approaching change will be cataclysmic and will shake the very core of this planet."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 68000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "Perhaps not even I, the mountain of Sacculus, will survive the change."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 72000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 10000, new Point(1310, 690), new Point(1600, 1200)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 76000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "But I will stay here as a silent sentinel of this land, as is my duty."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 80000));
                    SceneCommands.Add(new SceneCommand("IMAGE", baaaa, new Point(256, 192), new Point(512, 384)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("ZOOM", 6000, new Point(512, 384), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 82000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", "The world is about to change and I will be ready."));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 85000));
                    SceneCommands.Add(new SceneCommand("IMAGE", _congrats, new Point(0, 0), new Point(CONST_ScreenWidth, CONST_ScreenHeight)));
                    SceneCommands.Add(new SceneCommand("BLEND", 2000));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 85500));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", @"Will you?"));
                    SceneCommands.Add(new SceneCommand("WAITFOR", 90000));
                    SceneCommands.Add(new SceneCommand("SUBTITLES", ""));
                    // The EXIT comes straight after the last WAITFOR and the clearing of the
                    // subtitle, so the campaign transition starts at 90000 ms.
                    SceneCommands.Add(new SceneCommand("EXIT"));
                    break;
            }
            // Stopping first ends whatever song was playing before the narration track starts.
            MediaPlayer.Stop();
            // The narration track plays once; DrawStoryArc turns repetition back on when it
            // switches to the menu song.
            MediaPlayer.IsRepeating = false;

            // The narration is played through MediaPlayer, so the configured voice volume sets the
            // player's volume for the whole song.
            MediaPlayer.Volume = CONFIGURATION_VoiceVolume;
            switch (presentLevel.ID)
            {
                case "INTERLUDE1":
                    MediaPlayer.Play(songPrelude);
                    break;
                case "INTERLUDE2":
                    MediaPlayer.Play(songInterlude);
                    break;
                case "EPILOGUE":
                    MediaPlayer.Play(songEpilogue);
                    break;
            }
            // Start is taken only after the textures have loaded and the queue is built, so
            // WAITFOR times line up with the song that has just begun. NewSceneCommandAt was set
            // earlier, before that loading.
            Start = DateTime.Now;

            Logg("Playing storyarc " + presentLevel.ID);
            
        }
        /// <summary>
        /// Per-frame driver for a story arc built by BeginStoryArc. It runs the due commands, draws
        /// and then updates every scene, and shows the subtitle. Fade and zoom move by one step per
        /// call, so their on-screen speed follows the call rate. The command clock follows wall
        /// time.
        /// </summary>
        public void DrawStoryArc()
        {
            // The cursor advances after each command runs, so a WAIT or WAITFOR that pushes the
            // gate into the future still moves past itself before the condition stops the loop.
            // Commands already due because of lag run together in one frame.
            for (SceneCommand SC; NewSceneCommandAt < DateTime.Now; PresentSceneCommand++)
            {
                // The break below leaves the cursor at Count. While the gate stays in the past,
                // every later frame comes back to this check.
                if (PresentSceneCommand == SceneCommands.Count)
                {
                    // End of queue
                    if (!TransitionInProgress)
                    {
                        MediaPlayer.Stop();
                        MediaPlayer.IsRepeating = true;
                        MediaPlayer.Play(songMenu);
                        // The TransitionInProgress guard keeps these frames from restarting the
                        // menu song and the transition each time. This matters after EXIT, which
                        // has already set them.
                        TransitionInProgress = true;
                        TransitionNextScreen = SacculusStrategy.Screen.Campaign;
                        TransitionPhase = 0;
                        TransitionReturning = false;
                    }
                    break;
                }
                SC = SceneCommands[PresentSceneCommand];
                switch (SC.Command)
                {
                    case "SUBTITLES":
                        Subtitles = SC.Subtitle;
                        break;
                    // Adds to the previously scheduled time, not to now. A late frame therefore
                    // shortens the next gap, and the script keeps its spacing.
                    case "WAIT":
                        NewSceneCommandAt = NewSceneCommandAt.AddMilliseconds(SC.EndAfter);
                        break;
                    // Now plus (EndAfter − elapsed since Start) equals Start plus EndAfter, give
                    // or take the truncated milliseconds. A WAITFOR whose time has already passed
                    // leaves the gate in the past, so the loop goes on at once.
                    case "WAITFOR":
                        NewSceneCommandAt = DateTime.Now.AddMilliseconds(
                                SC.EndAfter - (int)(DateTime.Now - Start).TotalMilliseconds);
                        break;
                    case "IMAGE":
                        // New scenes go on top of the stack. A scene stays drawn, even at zero
                        // alpha, until a DELETESCENE removes it.
                        Scenes.Add(new Scene(SC.Image, SC.StartAt.X, SC.StartAt.Y, SC.Size.X, SC.Size.Y, SC.Alpha));
                        break;
                    case "BLEND":
                        // Needs at least one scene on the stack: with Scenes empty, the index −1
                        // throws. The same precondition holds for DELETESCENE and ZOOM.
                        Scenes[Scenes.Count - 1].BlendValue = SC.AlphaPerTick;
                        break;
                    case "DELETESCENE":
                        Scenes.RemoveAt(Scenes.Count - 1);
                        break;
                    // Does the same hand-over as reaching the end of the queue, but without the
                    // guard. It takes effect at this point in the script, even if commands remain
                    // after it.
                    case "EXIT":
                        MediaPlayer.Stop();
                        MediaPlayer.IsRepeating = true;
                        MediaPlayer.Play(songMenu);
                        TransitionInProgress = true;
                        TransitionNextScreen = SacculusStrategy.Screen.Campaign;
                        TransitionPhase = 0;
                        TransitionReturning = false;
                        break;
                    case "ZOOM":
                        Scene S = Scenes[Scenes.Count - 1];
                        S.Zooming = true;
                        // Converts milliseconds to frame ticks at 0.06 per ms, which is 60 ticks a
                        // second. The zoom ends on time only when DrawStoryArc runs 60 times a
                        // second.
                        float Duration = SC.EndAfter * 0.06f;
                        S.Zooming_RemainsTicks = (int)Math.Round(Duration);
                        // FloatTo is the target centre. Size.X / 2 is integer division, so an odd
                        // width rounds the corner down by half a pixel.
                        float DestX = SC.FloatTo.X - SC.Size.X / 2;
                        float DestY = SC.FloatTo.Y - SC.Size.Y / 2;
                        float DestW = SC.Size.X;
                        float DestH = SC.Size.Y;
                        // Rates are taken from the scene's current rectangle. A ZOOM issued
                        // mid-zoom simply replaces the old rates and tick count from the position
                        // reached so far.
                        S.XperTick = (DestX - S.StartX) / Duration;
                        S.YperTick = (DestY - S.StartY) / Duration;
                        S.WperTick = (DestW - S.Width) / Duration;
                        S.HperTick = (DestH - S.Height) / Duration;
                        break;
                    default:
                        break;
                }
            }
            // A black fill first means no earlier frame shows through where scenes are
            // transparent.
            FillRectangle(new Rectangle(0, 0, CONST_ScreenWidth, CONST_ScreenHeight), Color.Black);
            foreach (Scene scene in Scenes)
            {
                // Each scene draws its StartX, StartY, Width and Height window of the image,
                // truncated to whole pixels, over the full screen. A smaller window therefore
                // looks closer.
                spriteBatch.Draw(scene.Image, new Rectangle(0, 0, CONST_ScreenWidth, CONST_ScreenHeight),
                    new Rectangle((int)scene.StartX, (int)scene.StartY, (int)scene.Width, (int)scene.Height), new Color(Color.White, scene.Alpha));
                // Alpha is updated after drawing, so each frame shows the state left by the
                // previous one.
                scene.Alpha += scene.BlendValue;
                // When a fade reaches 1 or 0, its alpha is clamped and BlendValue is cleared, so
                // it stops there until another BLEND sets a new rate.
                if (scene.Alpha > 1)
                {
                    scene.Alpha = 1;
                    scene.BlendValue = 0;
                }
                if (scene.Alpha < 0)
                {
                    scene.Alpha = 0;
                    scene.BlendValue = 0;
                }
                if (scene.Zooming)
                {
                    scene.Zooming_RemainsTicks--;
                    scene.StartX += scene.XperTick;
                    scene.StartY += scene.YperTick;
                    scene.Width += scene.WperTick;
                    scene.Height += scene.HperTick;

                    // Compared with exactly zero after one decrement per frame. A zoom of N ticks
                    // moves the rectangle N times and then stops.
                    if (scene.Zooming_RemainsTicks == 0)
                    {
                        scene.Zooming = false;
                    }
                }
            }
            // An empty SUBTITLES command hides the subtitle panel until the next non-empty one.
            if (Subtitles != "")
            {
                // The panel starts at x = −10 and is 1064 wide, so it begins 10 pixels to the left
                // of the screen. The text rectangle is set 20 pixels inside the panel's left edge.
                DrawBorderedRectangle(new Rectangle(-10, 680, 1064, 73), new Color(Color.White, (byte)200), Color.Black, 2);
                DrawMultiLine(fontNormal, Subtitles, new Rectangle(10, 690, 1004, 168), Color.Black);
            }

            // Counts each call, including calls made after the arc has reached its end.
            StoryArcTicks++;
        }
        #endregion
    }
}
