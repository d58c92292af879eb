/*
 * Drives the game's front-end screens: the main menu, credits, help, bonus gallery, campaign list
 * and level-loading screen, all drawn by one method that branches on Screen. Menu button callbacks
 * do not switch screens directly; they set the Transition fields, and DrawMenu darkens the screen
 * by TransitionPhase while a transition runs. BeginScreen prepares what DrawMenu later reads, such
 * as LevelsDisplayed and the voiceover start and end times. DrawMenu also records what the mouse
 * is over each frame in selectedBonus, LevelSelected and EncyclopediaDisplayed. The same partial
 * class also starts unit movement, splits bonus balls, reads Configuration.xml and appends to the
 * text log.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml;

namespace SacculusStrategy
{
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Splits a ball into 64/Size pieces of half its size, all starting at its position, then
        /// removes it; size 16 gives 4 pieces of size 8, and size 1 halves to 0, so that ball is
        /// removed without pieces.
        /// </summary>
        void ExplodeBall(Ball b)
        {
            // Integer division, so smaller balls split into more pieces: size 32 gives 2, size 8
            // gives 8.
            var ballsNum = 64/b.Size;
            var newBallSize = b.Size / 2;
            if (newBallSize == 0)
            {
                Balls.Remove(b);
                return;
            }
            for (int i = 0; i < ballsNum; i++)
            {
                // The horizontal part is random in [0, speed) and the vertical part is chosen so
                // the vector's length is exactly CONFIGURATION_SpeedOfBalls; with speed 5 and x 3,
                // y is 4.
                var x = (float)rgen.NextDouble() * CONFIGURATION_SpeedOfBalls;
                var y = (float)Math.Sqrt(CONFIGURATION_SpeedOfBalls * CONFIGURATION_SpeedOfBalls - x * x);
                // Each component gets an independent random sign, so pieces can fly into any of
                // the four quadrants at the same speed.
                var b2 = new Ball(b.X, b.Y, (rgen.Next(0, 2) == 1 ? 1 : -1) * x, (rgen.Next(0, 2) == 1 ? 1 : -1) * y, newBallSize);
                b2.Color = b.Color;
                Balls.Add(b2);
            }
            // The parent is removed only after its pieces are added, and the pieces copy its
            // color.
            Balls.Remove(b);
        }
        /// <summary>
        /// Uses strict comparisons, so the rectangle's edge pixels do not count; for a button at
        /// (750, 90, 250, 50), X must be 751 to 999 and Y 91 to 139.
        /// </summary>
        public bool IsMouseOver(Rectangle r)
        {
            return ms.X > r.X && ms.Y > r.Y && ms.X < r.X + r.Width && ms.Y < r.Y + r.Height;
        }
        protected override void UnloadContent()
        {
        }
        /// <summary>
        /// Called every frame; besides drawing, it advances the credits timers and overwrites the
        /// per-frame hover results, so those results reflect only the latest frame.
        /// </summary>
        void DrawMenu()
        {
            spriteBatch.Draw(imageMainMenu, ScreenRectangle, Color.White);
            // A black layer at alpha 50 over the background dims it on every front-end screen.
            spriteBatch.Draw(pixel, ScreenRectangle, new Color(Color.Black, (byte)50));
            if (Screen == Screen.Menu)
            {
                foreach (var but in Buttons)
                {
                    if (but.Visible)
                    {
                        if (IsMouseOver(but.Rectangle))
                        {
                            // A hovered button is drawn 10 pixels to the left as the only hover
                            // feedback; its label stays in place.
                            spriteBatch.Draw(imageMenu2Button, new Rectangle(but.Rectangle.X - 10, but.Rectangle.Y, but.Rectangle.Width, but.Rectangle.Height), Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(imageMenu2Button, but.Rectangle, Color.White);
                        }
                        spriteBatch.DrawString(fontNormal, but.Text, new Vector2(but.Rectangle.X + 40, but.Rectangle.Y + 13), Color.Black);
                    }
                }
            }
            
            if (Screen == Screen.StoryArc)
            {
                DrawStoryArc();
            }
            if (Screen == Screen.Credits)
            {
                spriteBatch.Draw(imageIntro1, ScreenRectangle, Color.White);
                // GameStartedWhen is reset when the transition starts, so Credits2 also gets its
                // own 3.5 seconds before moving on to the menu.
                if (DateTime.Now > GameStartedWhen.AddSeconds(3.5))
                {
                    GameStartedWhen = DateTime.Now;
                    TransitionNextScreen = Screen.Credits2;
                    // These four assignments are the same transition start used by the menu
                    // callbacks below; phase 0 means the black overlay at the end starts fully
                    // transparent.
                    TransitionInProgress = true;
                    TransitionPhase = 0;
                    TransitionReturning = false;
                }
            }
            if (Screen == Screen.Credits2)
            {
                spriteBatch.Draw(imageIntro2, ScreenRectangle, Color.White);
                if (DateTime.Now > GameStartedWhen.AddSeconds(3.5))
                {
                    GameStartedWhen = DateTime.Now;
                    TransitionNextScreen = Screen.Menu;
                    TransitionInProgress = true;
                    TransitionPhase = 0;
                    TransitionReturning = false;
                }
            }
            
            if (Screen == Screen.Help)
            {
                spriteBatch.Draw(imageCredits, ScreenRectangle, Color.White);
                spriteBatch.Draw(imageMenu2ButtonProlonged, rectCampaignReturnToMenu, Color.White);
                spriteBatch.DrawString(fontNormal, "Return to Main Menu", new Vector2(rectCampaignReturnToMenu.X + 160, rectCampaignReturnToMenu.Y + 13), Color.Black);
            }
            if (Screen == Screen.ConcreteBonus)
            {
                // The case numbers follow the order of the names added in LoadBonuses, so index 7
                // is the balls toy; after any case the return button is drawn.
                switch (chosenBonus)
                {
                    case 0:
                        spriteBatch.Draw(imageBonusArtSketches, ScreenRectangle, Color.White);
                        break;
                    case 1:
                        spriteBatch.Draw(imageBonusEarlySketches, ScreenRectangle, Color.White);
                        break;
                    case 2:
                        spriteBatch.Draw(imageBonusBaaSketches, ScreenRectangle, Color.White);
                        break;
                    case 3:
                        spriteBatch.Draw(imageBonusBookSketches, ScreenRectangle, Color.White);
                        break;
                    case 4:
                        spriteBatch.Draw(imageBonusArtSketches2, ScreenRectangle, Color.White);
                        break;
                    case 5:
                        spriteBatch.Draw(imageBonusCheatCodes, ScreenRectangle, Color.White);
                        break;
                    case 7:
                        spriteBatch.Draw(imageIntro2, ScreenRectangle, Color.White);
                        foreach (var item in Balls)
                        {
                            // The rectangle is centered on the ball and is 2×Size wide, so Size
                            // works as the radius; each ball is tinted with its own color.
                            spriteBatch.Draw(imageBonusBall, new Rectangle((int)item.X - item.Size, (int)item.Y - item.Size, item.Size * 2, item.Size * 2), item.Color);
                        }
                        spriteBatch.DrawString(fontNormal, "Balls!!!\nLeft-click a ball to tear it apart.\nPress Space to tear apart a random ball.\nPress Enter to tear apart all balls.\nPress \"P\" to create a new ball in the middle.", new Vector2(10, 10), Color.White);
                        break;
                }
                spriteBatch.Draw(imageMenu2ButtonProlonged, rectCampaignReturnToMenu, Color.White);
                spriteBatch.DrawString(fontNormal, "Return to Bonus Menu", new Vector2(rectCampaignReturnToMenu.X + 160, rectCampaignReturnToMenu.Y + 13), Color.Black);
            }
            if (Screen == Screen.Bonus)
            {
                spriteBatch.DrawString(fontBig, "Bonus", new Vector2(340, 40), Color.White);
                spriteBatch.DrawString(fontSmall, "To gain access to these bonuses, you must collect Ancient stars in the campaign.", new Vector2(330, 100), Color.White);
                int y = 150;
                int totalStars = 0;
                int bonusesCount = 1;
                // Reset every frame so that only a currently hovered, unlocked row leaves a valid
                // index.
                selectedBonus = -1;
                // Achievements is one string joined by "::"; each entry whose text contains "STAR"
                // counts as one collected star.
                var achievements = Achievements.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var aname in achievements)
                {
                    if (aname.Contains("STAR")) totalStars++;
                }
                foreach (var bonusName in Bonuses)
                {
                    Rectangle r = new Rectangle(600, y, 400, 50);
                    Color c = Color.White;
                    // The k-th bonus (bonusesCount is 1-based) needs k stars; with 3 stars the
                    // first three icons are white and the rest black.
                    if (totalStars < bonusesCount) c = Color.Black;
                    if (IsMouseOver(r))
                    {
                        spriteBatch.Draw(imageMenu2ButtonSemiProlonged, new Rectangle(r.X - 10, r.Y, r.Width, r.Height), Color.White);
                        // Only unlocked rows set selectedBonus, and it is stored 0-based, matching
                        // chosenBonus and the list order.
                        if (c == Color.White) selectedBonus = bonusesCount - 1;
                    }
                    else
                    {
                        spriteBatch.Draw(imageMenu2ButtonSemiProlonged, r, Color.White);
                    }
                    spriteBatch.Draw(imageAncientStar, new Rectangle(r.X + 10, r.Y + 5, 40, 40), c);
                    spriteBatch.DrawString(fontNormal, bonusName, new Vector2(r.X + 60, r.Y + 13), Color.Black);
                    y += 50;
                    bonusesCount++;
                }
                spriteBatch.Draw(imageMenu2ButtonProlonged, rectCampaignReturnToMenu, Color.White);
                spriteBatch.DrawString(fontNormal, "Return to Main Menu", new Vector2(rectCampaignReturnToMenu.X + 160, rectCampaignReturnToMenu.Y + 13), Color.Black);
            }
            if (Screen == Screen.Campaign)
            {
                // Cleared each frame and set only while a row is hovered, so it is null whenever
                // the pointer is off the list.
                LevelSelected = null;
                int y = 30;
                int levelsListed = 0;
                foreach (var lvl in Campaign)
                {
                    Rectangle r = new Rectangle(600, y, 400, 50);
                    // Interludes do not raise levelsListed, so they appear without using up the
                    // quota: with LevelsDisplayed 2 and the list L1, INTERLUDE_A, L2, L3, the
                    // first three show and L3 is hidden. The list never shows more than 11
                    // non-interlude levels.
                    if (levelsListed < LevelsDisplayed && levelsListed < 11)
                    {
                        if (IsMouseOver(r))
                        {
                            spriteBatch.Draw(imageMenu2ButtonSemiProlonged, new Rectangle(r.X - 10, r.Y, r.Width, r.Height), Color.White);
                            LevelSelected = lvl;
                            // The description box is placed 520 pixels to the left of the row and
                            // 25 pixels higher, so the 100-pixel box is centered on the 50-pixel
                            // row.
                            Rectangle r2 = new Rectangle(r.X - 520, r.Y - 25, 500, 100);
                            DrawBorderedRectangle(r2, Color.LightGray, Color.White, 1);
                            DrawMultiLine(fontNormal, lvl.Description, new Rectangle(r2.X + 5, r2.Y + 5, r2.Width - 10, r2.Height - 10), Color.Black);
                        }
                        else
                        {
                            spriteBatch.Draw(imageMenu2ButtonSemiProlonged, r, Color.White);
                        }
                        spriteBatch.DrawString(fontNormal, lvl.Name, new Vector2(r.X + 40, r.Y + 13), Color.Black);
                        if (!lvl.ID.StartsWith("INTERLUDE")) levelsListed++;
                        // The row position advances only for rows that are drawn, so hidden levels
                        // leave no gaps.
                        y += 50;
                    }
                }
                spriteBatch.Draw(imageMenu2ButtonProlonged, rectCampaignReturnToMenu, Color.White);
                spriteBatch.DrawString(fontNormal, "Return to Main Menu", new Vector2(rectCampaignReturnToMenu.X + 160, rectCampaignReturnToMenu.Y + 13), Color.Black);
            }
            if (Screen == Screen.LoadingLevel)
            {
                spriteBatch.Draw(imageBetweenLevels, ScreenRectangle, Color.White);
                DrawMultiLine(fontVerdana, presentLevel.StoryText, new Rectangle(10, 460, 984, 250), Color.White);
                TimeSpan ts = DateTime.Now.Subtract(getIntoRealLevelNow);
                // The fraction of the voiceover that has played, measured against the start and
                // end times set in BeginScreen; with a 20-second voiceover and 5 seconds elapsed
                // it is 0.25. It is capped at 1 once the time has passed.
                float percent = (float)(ts.TotalSeconds / getIntoRealLevelOn.Subtract(getIntoRealLevelNow).TotalSeconds);
                if (percent > 1f) percent = 1f;
                if (percent == 1f)
                {
                    // When the bar is full, the voiceover is stopped if it is still playing, and
                    // the continue prompt appears.
                    if (MediaPlayer.State == MediaState.Playing)
                    {
                        MediaPlayer.Stop();
                        MediaPlayer.IsRepeating = false;
                    }
                    spriteBatch.DrawString(fontNormal, "Left click to continue", new Vector2(50, rectEasyDifficulty.Y + 8), Color.White);
                }
                // A 3-pixel bar at y 765 whose width is the fraction times the screen width.
                FillRectangle(new Rectangle(0, 765, (int)(percent * CONST_ScreenWidth), 3), Color.White);
                // The mute icon is bright only while the player volume equals the configured voice
                // volume, which is the value BeginScreen sets.
                if (MediaPlayer.Volume == CONFIGURATION_VoiceVolume)
                {
                    spriteBatch.Draw(imageButtonMute, rectMuteIcon, Color.White);
                }
                else
                {
                    spriteBatch.Draw(imageButtonMute, rectMuteIcon, Color.DarkGray);
                }
                Color cDiff = Color.White;
                // Only the current difficulty's button is white; the other three are drawn dark
                // gray.
                if (Difficulty == DifficultyLevel.Easy) cDiff = Color.White; else cDiff = Color.DarkGray;
                spriteBatch.Draw(imageButtonDifficulty, rectEasyDifficulty, cDiff);
                spriteBatch.DrawString(fontNormal, "Easy", new Vector2(rectEasyDifficulty.X + 60, rectEasyDifficulty.Y + 8), Color.Black);
                if (Difficulty == DifficultyLevel.Standard) cDiff = Color.White; else cDiff = Color.DarkGray;
                spriteBatch.Draw(imageButtonDifficulty, rectStandardDifficulty, cDiff);
                spriteBatch.DrawString(fontNormal, "Standard", new Vector2(rectStandardDifficulty.X + 40, rectStandardDifficulty.Y + 8), Color.Black);
                if (Difficulty == DifficultyLevel.Difficult) cDiff = Color.White; else cDiff = Color.DarkGray;
                spriteBatch.Draw(imageButtonDifficulty, rectDifficultDifficulty, cDiff);
                spriteBatch.DrawString(fontNormal, "Difficult", new Vector2(rectDifficultDifficulty.X + 45, rectDifficultDifficulty.Y + 8), Color.Black);
                if (Difficulty == DifficultyLevel.TrueMaster) cDiff = Color.White; else cDiff = Color.DarkGray;
                spriteBatch.Draw(imageButtonDifficulty, rectTrueMasterDifficulty, cDiff);
                spriteBatch.DrawString(fontNormal, "True Master", new Vector2(rectTrueMasterDifficulty.X + 30, rectTrueMasterDifficulty.Y + 8), Color.Black);
                spriteBatch.DrawString(fontSmallBold, "Encyclopedia: ", new Vector2(700, 10), Color.White);
                int y = 40;
                Rectangle ency = new Rectangle(50, 50, 600, 700);
                // Cleared each frame and set only while an entry's panel is open.
                EncyclopediaDisplayed = false;
                foreach (var entry in presentLevel.EncyclopediaEntries)
                {
                    if (entry != "")
                    {
                        spriteBatch.DrawString(fontSmall, "- Open \"" + entry + "\"", new Vector2(700, y), Color.White);
                        // The hover area for each entry is 200 by 16 pixels, starting at that
                        // entry's line.
                        if (IsMouseOver(new Rectangle(700, y, 200, 16)))
                        {
                            DrawBorderedRectangle(ency, Color.White, Color.Black, 1);
                            spriteBatch.DrawString(fontNormal, entry + " (Encyclopedia entry)", new Vector2(ency.X + 40, ency.Y + 10), Color.Black);
                            EncyclopediaDisplayed = true;
                            DrawMultiLine(fontVerdana, Encyclopedia[entry], new Rectangle(ency.X + 10, ency.Y + 45, ency.Width - 40, ency.Height - 90), Color.Black);
                        }
                    }
                    // Sits outside the empty-string check, so empty entries still take up a
                    // 15-pixel line.
                    y += 15;
                }
            }
            if (TransitionInProgress)
            {
                // Overlays the whole screen in black at alpha TransitionPhase, drawn last so it
                // covers every screen above.
                FillRectangle(ScreenRectangle, new Color(Color.Black, TransitionPhase));
            }
        }
        /// <summary>
        /// The order of these names sets both the unlock threshold (the k-th name needs k stars)
        /// and the chosenBonus index that DrawMenu uses to pick an image.
        /// </summary>
        public void LoadBonuses()
        {
            Bonuses.Add("Art sketches");
            Bonuses.Add("Early development screenshots");
            Bonuses.Add("Origins of Baa religion");
            Bonuses.Add("Sacculus the Book");
            Bonuses.Add("Art sketches (more)");
            Bonuses.Add("Cheat codes");
            Bonuses.Add("Level \"Beat game authors\"");
            Bonuses.Add("Balls !!!");
            Logg("Bonus names loaded.");
        }
        /// <summary>
        /// Five buttons stacked at 50-pixel steps from y 90 at x 750; DrawMenu draws each visible
        /// one, and each is given one of the callbacks below.
        /// </summary>
        public void LoadButtons()
        {
            Buttons.Add(new InterfaceButton(new Rectangle(750, 90, 250, 50), "Play Campaign", true, startCampaign));
            Buttons.Add(new InterfaceButton(new Rectangle(750, 140, 250, 50), "Load game", true, startLoadGame));
            Buttons.Add(new InterfaceButton(new Rectangle(750, 190, 250, 50), "Bonus", true, startBonus));
            Buttons.Add(new InterfaceButton(new Rectangle(750, 240, 250, 50), "Credits", true, startHelp));
            Buttons.Add(new InterfaceButton(new Rectangle(750, 290, 250, 50), "Quit game", true, quitgame));
            Logg("Main menu buttons loaded.");
        }
        /// <summary>
        /// Prepares state for the target screen; the checks are independent ifs, so only the branch
        /// that matches scr runs.
        /// </summary>
        public void BeginScreen(Screen scr)
        {
            Logg("Going to screen " + scr.ToString() + ".");
            if (scr == Screen.Level)
            {
                RealBeginLevel();
            }
            if (scr == Screen.StoryArc)
            {
                BeginStoryArc();
            }
            if (scr == Screen.LoadingLevel)
            {
                Logg("Entering level '" + presentLevel.Name + "'.");
                Logg("Reading " + presentLevel.Voiceover.Name + ".");
                // The end time is now plus the voiceover length; DrawMenu divides the elapsed time
                // by the gap between these two values to fill the progress bar.
                getIntoRealLevelOn = DateTime.Now.AddSeconds(presentLevel.Voiceover.Duration.TotalSeconds);
                getIntoRealLevelNow = DateTime.Now;
                // Setting the volume to the voice setting here makes the mute icon on the loading
                // screen start out bright.
                MediaPlayer.Volume = CONFIGURATION_VoiceVolume;
                MediaPlayer.Play(presentLevel.Voiceover);
            }
            if (scr == Screen.Campaign)
            {
                var achievements = Achievements.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                int totalLevels = 0;
                foreach (var aname in achievements)
                {
                    if (aname.Contains("LEVEL")) totalLevels++;
                }
                // One more level than the number of "LEVEL" achievements is listed, so a new
                // profile sees one level and each completed level reveals the next.
                LevelsDisplayed = totalLevels + 1;
            }
        }
        /// <summary>
        /// Starts a fade to the campaign list; the actual screen change happens in the code that
        /// advances TransitionPhase.
        /// </summary>
        public void startCampaign(bool obj)
        {
            TransitionNextScreen = Screen.Campaign;
            TransitionInProgress = true;
            TransitionPhase = 0;
            TransitionReturning = false;
        }
        public void startBonus(bool obj)
        {
            TransitionNextScreen = Screen.Bonus;
            TransitionInProgress = true;
            TransitionPhase = 0;
            TransitionReturning = false;
        }
        public void startHelp(bool obj)
        {
            TransitionNextScreen = Screen.Help;
            TransitionInProgress = true;
            TransitionPhase = 0;
            TransitionReturning = false;
        }
        public void startQuickBattle(bool obj)
        {

        }
        /// <summary>
        /// Opens the save/load dialogue in load mode instead of starting a transition, so the menu
        /// stays underneath.
        /// </summary>
        public void startLoadGame(bool obj)
        {
            LoadSaveLoadPositions();
            SaveLoadDialogue = true;
            SaveLoadDialogueIsSave = false;
        }
        public void startEncyclopedia(bool obj)
        {

        }
        public void quitgame(bool obj)
        {
            this.Exit();
        }
        /// <summary>
        /// Starts walking a unit to a node: FindPath returns the energy cost and fills
        /// AnimationMoveMovement with the route that the movement animation follows.
        /// </summary>
        void StartMovement(Unit theUnit, Node node)
        {
            DestroyReachability();
            MovingUnit = theUnit;
            float cost = FindPath(Map, theUnit.onNode, node, theUnit, theUnit.Energy, out AnimationMoveMovement, false);
            // A cost of -1 signals that FindPath found no legal path; here it is only logged.
            if (cost == -1)
            {
                Logg("ERROR [EE] A creature (" + theUnit.Name + ") attempts to move to an illegal location.");
            }
            MovingUnit.Energy -= cost;
            if (TurnPhase == Turn.Enemy)
            {
                // During the enemy turn, each move calls SetAllNearEnemyUnitsTo with the unit's
                // starting node, setting nearby enemy units to Provoked.
                SetAllNearEnemyUnitsTo(theUnit.onNode, 1, AIType.Provoked);
            }
            // An enemy unit left with under 10 energy is marked AlreadyMoved.
            if (MovingUnit.Energy < 10 && MovingUnit.Owner == Unit.ENEMY) MovingUnit.AI.AlreadyMoved = true;
            DestroyReachability();
            AnimationInProgress = true;
            AnimationType = AnimType.Movement;
            // Cleared so a movement started here does not carry a pending attack set by the other
            // overload.
            afterMovementAttack = null;
            // Energy has already been reduced, so adding the cost back gives the amount before the
            // move; a unit with 30 energy paying 12 logs "spending 12/30 energy".
            Logg(theUnit.Name + " (" + theUnit.onNode.X + ":" + theUnit.onNode.Y + ") moves to (" + node.X + ":" + node.Y + ") spending " + cost + "/" + (theUnit.Energy + cost) + " energy.");
            if (!MovingUnit.onNode.Shrouded)
            {
                // A footstep sound plays only when the starting node is not shrouded, no footstep
                // is still playing, and DistanceXplusYonefield returns -1 for the two nodes.
                if (footStepSound == null || !footStepSound.IsPlaying)
                {
                    if (DistanceXplusYonefield(theUnit.onNode, node) == -1)
                    {
                        Logg("   This movement has triggered a footstep sound.");
                        footStepSound = Play("FOOTSTEP");
                    }
                }
            }
            RestsXMovement = 0;
            RestsYMovement = 0;
        }
        /// <summary>
        /// Same as the first overload but without the illegal-path log, the provocation and the
        /// early AlreadyMoved mark; it stores the unit to attack in afterMovementAttack and always
        /// plays a footstep.
        /// </summary>
        void StartMovement(Unit theUnit, Node node, Unit initiateAttack)
        {
            DestroyReachability();
            MovingUnit = theUnit;
            float cost = FindPath(Map, theUnit.onNode, node, theUnit, theUnit.Energy, out AnimationMoveMovement, false);
            MovingUnit.Energy -= cost;
            DestroyReachability();
            AnimationInProgress = true;
            AnimationType = AnimType.Movement;
            afterMovementAttack = initiateAttack;
            footStepSound = Play("FOOTSTEP");
            RestsXMovement = 0;
            RestsYMovement = 0;
        }
        /// <summary>
        /// Reads Configuration.xml from the current working directory; each recognized element
        /// overwrites one CONFIGURATION_ field, and unrecognized elements are passed over.
        /// </summary>
        public void LoadConfiguration()
        {
            string filename = "Configuration.xml";
            try
            {
                using XmlTextReader reader = new XmlTextReader(filename);
                // With no resolver, the reader does not fetch external resources referenced by the
                // document.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.Name == "ShowSplashScreen")
                        {
                            // Moves from the start tag to its text node, whose Value holds the
                            // setting; later name checks then see that node's empty Name, so only
                            // one branch acts per element.
                            reader.Read();
                            // Flags are true only for the exact text "1"; "true" or " 1" give
                            // false.
                            CONFIGURATION_ShowSplashScreen = (reader.Value == "1");
                        }
                        if (reader.Name == "StartInFullScreen")
                        {
                            reader.Read();
                            CONFIGURATION_StartInFullScreen = (reader.Value == "1");
                        }
                        if (reader.Name == "GraphicMouseCursor")
                        {
                            reader.Read();
                            CONFIGURATION_GraphicMouseCursor = (reader.Value == "1");
                        }
                        if (reader.Name == "ShowFPS")
                        {
                            reader.Read();
                            CONFIGURATION_ShowFPS = (reader.Value == "1");
                        }
                        if (reader.Name == "SaveLogs")
                        {
                            reader.Read();
                            CONFIGURATION_SaveLogs = (reader.Value == "1");
                        }
                        if (reader.Name == "ExtraEffects")
                        {
                            reader.Read();
                            CONFIGURATION_GFX_AdditionalAura = (reader.Value == "1");
                        }
                        if (reader.Name == "SpeedOfMovement")
                        {
                            reader.Read();
                            // Both "." and "," are turned into the current culture's decimal mark
                            // before parsing, so "1.5" and "1,5" read the same.
                            CONFIGURATION_SpeedOfMovement = float.Parse(StandardizeFloatPoint(reader.Value));
                        }
                        if (reader.Name == "ScrollSpeed")
                        {
                            reader.Read();
                            CONFIGURATION_ScrollSpeed = float.Parse(StandardizeFloatPoint(reader.Value));
                        }
                        if (reader.Name == "MouseScrollSpeed")
                        {
                            reader.Read();
                            CONFIGURATION_MouseScrollSpeed = float.Parse(StandardizeFloatPoint(reader.Value));
                        }
                        if (reader.Name == "MusicVolume")
                        {
                            reader.Read();
                            CONFIGURATION_MusicVolume = float.Parse(StandardizeFloatPoint(reader.Value));
                        }
                        if (reader.Name == "VoiceVolume")
                        {
                            reader.Read();
                            CONFIGURATION_VoiceVolume = float.Parse(StandardizeFloatPoint(reader.Value));
                        }
                        if (reader.Name == "SpeedOfBalls")
                        {
                            reader.Read();
                            CONFIGURATION_SpeedOfBalls = float.Parse(StandardizeFloatPoint(reader.Value));
                        }
                        if (reader.Name == "NumberOfBalls")
                        {
                            reader.Read();
                            // Parsed as a plain integer with no separator handling.
                            CONFIGURATION_NumberOfBalls = Int32.Parse(reader.Value);
                        }
                        if (reader.Name == "ShowMapBorder")
                        {
                            reader.Read();
                            CONFIGURATION_ShowMapBorder = (reader.Value == "1");
                        }
                        if (reader.Name == "WaterGlow")
                        {
                            reader.Read();
                            CONFIGURATION_GFX_WaterGlow = (reader.Value == "1");
                        }
                        if (reader.Name == "DarkerSandstorm")
                        {
                            reader.Read();
                            // A "1" selects a gray tint of 110 per channel; anything else leaves
                            // the sandstorm untinted (white).
                            CONFIGURATION_GFX_DarkerSandstormColor = (reader.Value == "1" ? new Color(110, 110, 110) : Color.White);
                        }
                    }
                }
                Logg("Configuration loaded.");
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or an unparsable number, ends reading at
                // that point; settings already read keep their new values, and later ones keep
                // whatever they held before.
                Logg("ERROR Failed to load configuration. (Reason: " + ex.Message + ")");
            }
        }
        /// <summary>
        /// Replaces every "." and "," with the current culture's decimal separator; under a culture
        /// that uses a comma, "0.75" becomes "0,75" so float.Parse accepts it.
        /// </summary>
        string StandardizeFloatPoint(string p)
        {
            return p.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }
        /// <summary>
        /// Appends one line to the in-memory Log string, prefixed with the local time in the
        /// culture's long time format and " *** ".
        /// </summary>
        void Logg(string logline)
        {
            Log += DateTime.Now.ToLongTimeString() + " *** " + logline + Environment.NewLine;
        }
    }
}
