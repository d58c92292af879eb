/*
 * Runs one frame of game logic: it reads the keyboard and mouse once, handles global keys, then
 * runs either the menu-side screens or the battle level, and finally ages shared animations and
 * closes a finished save. Most input acts on release: a press sets a *Held flag, and the action
 * fires on the first update that sees the key or button up again. Screen changes go through a
 * two-half fade: TransitionPhase climbs to 1, the screen is swapped and BeginScreen runs, then the
 * phase falls back to 0. In a level, player clicks, step-by-step movement and attack animations,
 * and results from the AI (read under a lock) all drive the same unit and map state.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
#endregion

namespace SacculusStrategy
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
    /// <summary>
    /// Order matters here: ks and ms are captured once near the top, so every branch below sees the
    /// same input snapshot. The menu block and the level block are exclusive by Screen, but the
    /// animation ageing and the save check at the end run on every screen.
    /// </summary>
    protected override void Update(GameTime gameTime)
    {
      // Counts updates since the title was last refreshed; it is reset together with CurrentFPS
      // below.
      CurrentUPS++;

      // DateTime.CompareTo returns 1 once the current time is later than changeTitleFPSin, so the
      // title is rewritten about once a second.
      if(DateTime.Now.CompareTo(changeTitleFPSin) == 1)
      {
        changeTitleFPSin = DateTime.Now.AddSeconds(1);
        if(CONFIGURATION_ShowFPS) Window.Title = "Sacculus: The Wargame (FPS: " + CurrentFPS.ToString() + ", UPS: " + CurrentUPS.ToString() + ")";
        else Window.Title = "Sacculus: The Wargame";

        // Zeroing both counters after display makes each title show counts for roughly the last
        // second.
        CurrentFPS = 0;
        CurrentUPS = 0;
      }

      // Taken once per update; the Held flags below compare this snapshot with what earlier
      // updates saw.
      ks = Keyboard.GetState();
      ms = Mouse.GetState();
      // Alt+Enter acts on the release of Enter, so holding it toggles full screen only once.
      if(ks.IsKeyUp(Keys.Enter) && altEnterHeld)
      {
        graphics.ToggleFullScreen();
        altEnterHeld = false;
      }
      if(ks.IsKeyDown(Keys.LeftAlt) && ks.IsKeyDown(Keys.Enter)) altEnterHeld = true;

      // Escape also fires on release, and it toggles the in-game menu only during a running level
      // with no end screen and no animation playing; elsewhere the release just clears the flag.
      if(ks.IsKeyUp(Keys.Escape) && escapeHeld)
      {
        if(Screen == Screen.Level && currentEndType == EndType.None && !AnimationInProgress) InGameMenuOpen = !InGameMenuOpen;
        escapeHeld = false;
      }
      if(ks.IsKeyDown(Keys.Escape)) escapeHeld = true;

      // Everything but the battle level: menus, campaign map, bonus screens, loading screen, story
      // and credits.
      if(Screen != Screen.Level)
      {
        if(TransitionInProgress)
        {
          // First half of a fade: the phase rises 0.1 per update, so about ten updates reach 1.0,
          // then the screen is swapped and BeginScreen prepares it before the phase falls back.
          if(!TransitionReturning)
          {
            TransitionPhase += 0.1f;
            if(TransitionPhase >= 1.0f)
            {
              Screen = TransitionNextScreen;
              TransitionReturning = true;
              BeginScreen(Screen);
            }
          }
          else
          {
            // Second half: the new screen is already shown while the phase drops back to 0, where
            // the transition ends.
            TransitionPhase -= 0.1f;
            if(TransitionPhase <= 0.0f)
            {
              TransitionInProgress = false;
            }
          }
        }
        if(Screen == Screen.ConcreteBonus)
        {
          // Bonus 7 is the ball game; each ball moves by its speed every update.
          if(chosenBonus == 7)
          {
            foreach(Ball b in Balls)
            {
              b.X += b.XSpeed;
              b.Y += b.YSpeed;
              // Each wall clamps the ball and reverses one speed component; the field is the
              // whole screen.
              if(b.X < 0) {b.X = 0; b.XSpeed = -b.XSpeed;};
              if(b.Y < 0) {b.Y = 0; b.YSpeed = -b.YSpeed;};
              if(b.X > CONST_ScreenWidth) {b.X = CONST_ScreenWidth; b.XSpeed = -b.XSpeed;};
              if(b.Y > CONST_ScreenHeight) {b.Y = CONST_ScreenHeight; b.YSpeed = -b.YSpeed;};
            }
            // Enter, on release, runs ExplodeBall on Balls[0] once for each ball counted
            // beforehand, so the count is fixed before the loop starts.
            if(BALLS_enterHeld && ks.IsKeyUp(Keys.Enter))
            {
              int b = Balls.Count;
              for(int a = 0; a < b; a++)
              {
                ExplodeBall(Balls[0]);
              }
              BALLS_enterHeld = false;
            }
            // Space, on release, explodes one ball picked at random; an empty list is skipped so
            // rgen.Next is never asked for a range of zero.
            if(BALLS_spaceHeld && ks.IsKeyUp(Keys.Space))
            {
              if(Balls.Count > 0) ExplodeBall(Balls[rgen.Next(0,Balls.Count)]);
              BALLS_spaceHeld = false;
            }
            // P, on release, adds one ball with the same random setup used when the game starts.
            if(BALLS_plusHeld && ks.IsKeyUp(Keys.P))
            {
              float xspeed = (float)rgen.NextDouble() * CONFIGURATION_SpeedOfBalls;
              // The y component is chosen so the speed vector's length equals
              // CONFIGURATION_SpeedOfBalls: with a speed of 5 and xspeed 3, yspeed is sqrt(25 - 9)
              // = 4. Each sign is then picked at random, so a ball can head in any of four
              // quadrants.
              float yspeed = (float)Math.Sqrt( CONFIGURATION_SpeedOfBalls*CONFIGURATION_SpeedOfBalls - xspeed*xspeed );
              Ball b = new Ball(512,384,(rgen.Next(0,2) == 1 ? 1 : -1)*xspeed,(rgen.Next(0,2) == 1 ? 1 : -1)*yspeed,32);
              int color = rgen.Next(0,3);
              switch(color)
              {
                case 0: b.Color = Color.Blue; break;
                case 1: b.Color = Color.Red; break;
                case 2: b.Color = Color.Lime; break;
              }
              Balls.Add(b);
              BALLS_plusHeld = false;
            }
            // Key presses are recorded after the release checks, so a key held down now is acted
            // on only in a later update.
            if(ks.IsKeyDown(Keys.Enter)) BALLS_enterHeld = true;
            if(ks.IsKeyDown(Keys.Space)) BALLS_spaceHeld = true;
            if(ks.IsKeyDown(Keys.P)) BALLS_plusHeld = true;
          }
        }

        // A left click is handled on release: pressing sets leftHeld, and the first update with
        // the button up runs the screen's click logic once.
        if(ms.LeftButton == ButtonState.Pressed) leftHeld = true;
        else if(leftHeld)
        {
          // While the save or load dialogue is open it takes the click and no screen logic runs.
          if(SaveLoadDialogue) SaveLoadClick();
          else
          {
            foreach(InterfaceButton button in Buttons)
            {
              // Menu buttons react only on the main menu; every button under the cursor raises its
              // action.
              if(IsMouseOver(button.Rectangle) && Screen == Screen.Menu)
              {
                Play(soundButtonClick);
                button.RaiseAction();
              }
            }
            // On the campaign screen the return area wins; otherwise a click starts whatever level
            // is currently selected, if any.
            if(Screen == Screen.Campaign)
            {
              if(IsMouseOver(rectCampaignReturnToMenu))
              {
                TransitionNextScreen = Screen.Menu;
                TransitionInProgress = true;
                TransitionPhase = 0.0f;
                TransitionReturning = false;
              }
              else if(LevelSelected != null)
              {
                Play(soundButtonClick);
                StartLevel(LevelSelected);
              }
            }

            if(Screen == Screen.ConcreteBonus)
            {
              if(IsMouseOver(rectCampaignReturnToMenu))
              {
                TransitionNextScreen = Screen.Bonus;
                TransitionInProgress = true;
                TransitionPhase = 0.0f;
                TransitionReturning = false;
              }
              else if(chosenBonus == 7) //this is ball battle
              {
                // Only the first ball whose square of half-width Size contains the cursor is
                // exploded, because of the break.
                for(int i = 0; i < Balls.Count; i++)
                {
                  Ball b = Balls[i];
                  if(ms.X > b.X - b.Size && ms.Y > b.Y - b.Size && ms.X < b.X + b.Size && ms.Y < b.Y + b.Size)
                  {
                    ExplodeBall(b);
                    break;
                  }
                }
              }
            }

            // Any click on the story screen moves on to the campaign and restarts the menu song on
            // repeat.
            if(Screen == Screen.StoryArc)
            {
              TransitionInProgress = true;
              TransitionNextScreen = Screen.Campaign;
              TransitionPhase = 0.0f;
              TransitionReturning = false;
              MediaPlayer.Stop();
              MediaPlayer.IsRepeating = true;
              MediaPlayer.Play(songMenu);
            }

            if(Screen == Screen.Help && IsMouseOver(rectCampaignReturnToMenu))
            {
              TransitionNextScreen = Screen.Menu;
              TransitionInProgress = true;
              TransitionPhase = 0.0f;
              TransitionReturning = false;
            }

            if(Screen == Screen.Bonus)
            {
              if(IsMouseOver(rectCampaignReturnToMenu))
              {
                TransitionNextScreen = Screen.Menu;
                TransitionInProgress = true;
                TransitionPhase = 0.0f;
                TransitionReturning = false;
              }
              else if(selectedBonus != -1 && selectedBonus != 6)
              {
                // A selection other than -1 and 6 opens the bonus screen itself; 6 instead starts
                // Campaign[13] directly, below.
                chosenBonus = selectedBonus;
                TransitionNextScreen = Screen.ConcreteBonus;
                TransitionInProgress = true;
                TransitionPhase = 0.0f;
                TransitionReturning = false;
                if(selectedBonus == 7) //this is ball battle
                {
                  // The ball list is rebuilt from scratch, so each visit starts with
                  // CONFIGURATION_NumberOfBalls fresh balls at (512,384).
                  Balls = new List<Ball>();
                  for(int i = 0; i < CONFIGURATION_NumberOfBalls; i++)
                  {
                    float xspeed = (float)rgen.NextDouble() * CONFIGURATION_SpeedOfBalls;
                    float yspeed = (float)Math.Sqrt( CONFIGURATION_SpeedOfBalls*CONFIGURATION_SpeedOfBalls - xspeed*xspeed );
                    Ball b = new Ball(512,384,(rgen.Next(0,2) == 1 ? 1 : -1)*xspeed,(rgen.Next(0,2) == 1 ? 1 : -1)*yspeed,32);
                    int color = rgen.Next(0,3);
                    switch(color)
                    {
                      case 0: b.Color = Color.Blue; break;
                      case 1: b.Color = Color.Red; break;
                      case 2: b.Color = Color.Lime; break;
                    }
                    Balls.Add(b);
                  }
                }
              }
              else if(selectedBonus == 6)
              {
                Play(soundButtonClick);
                StartLevel(Campaign[13]);
              }
            }

            if(Screen == Screen.LoadingLevel)
            {
              // The mute icon toggles by comparing the volume with the configured voice volume:
              // equal means it is muted to 0, and any other value, 0 included, restores the
              // configured level.
              if(IsMouseOver(rectMuteIcon))
              {
                if(MediaPlayer.Volume == CONFIGURATION_VoiceVolume) MediaPlayer.Volume = 0;
                else MediaPlayer.Volume = CONFIGURATION_VoiceVolume;
              }
              else if(IsMouseOver(rectEasyDifficulty)) Difficulty = DifficultyLevel.Easy;
              else if(IsMouseOver(rectStandardDifficulty)) Difficulty = DifficultyLevel.Standard;
              else if(IsMouseOver(rectDifficultDifficulty)) Difficulty = DifficultyLevel.Difficult;
              else if(IsMouseOver(rectTrueMasterDifficulty)) Difficulty = DifficultyLevel.TrueMaster;
              else if(!EncyclopediaDisplayed)
              {
                // A click outside the icon and difficulty boxes starts the level, unless the
                // encyclopedia is showing.
                TransitionInProgress = true;
                TransitionNextScreen = Screen.Level;
                TransitionPhase = 0.0f;
                TransitionReturning = false;
              }
            }

            // The TransitionInProgress checks stop a click during a fade from restarting it;
            // credits run Credits, Credits2, then Menu.
            if(Screen == Screen.Credits && TransitionInProgress == false)
            {
              TransitionNextScreen = Screen.Credits2;
              TransitionInProgress = true;
              TransitionPhase = 0.0f;
              TransitionReturning = false;
            }
            if(Screen == Screen.Credits2 && TransitionInProgress == false)
            {
              TransitionNextScreen = Screen.Menu;
              TransitionInProgress = true;
              TransitionPhase = 0.0f;
              TransitionReturning = false;
            }
          }
          leftHeld = false;
        }
      }

      if(Screen == Screen.Level)
      {
        // movspeed is the pixel step per update used by the movement and melee animations:
        // LeftControl forces 100, otherwise the configured speed.
        if(ks.IsKeyDown(Keys.LeftControl)) movspeed = 100;
        else movspeed = CONFIGURATION_SpeedOfMovement;
        // Enemy moves play at half speed, for example 100 becomes 50.
        if(TurnPhase == Turn.Enemy) movspeed /= 2;
        shiftHeld = (ks.IsKeyDown(Keys.LeftShift) || ks.IsKeyDown(Keys.RightShift));
        // T ends the player's turn on release; both the press and the release are only recorded
        // during the player's turn.
        if(ks.IsKeyDown(Keys.T) && TurnPhase == Turn.Player) THeld = true;
        if(THeld && ks.IsKeyUp(Keys.T) && TurnPhase == Turn.Player)
        {
          EndTurn();
          THeld = false;
        }
        // Ctrl+Shift+S clears Shrouded on every node of the map while held.
        if(ks.IsKeyDown(Keys.S) && ks.IsKeyDown(Keys.LeftControl))
        {
          if(ks.IsKeyDown(Keys.LeftShift) || ks.IsKeyDown(Keys.RightShift))
          {
            foreach(List<Node> list in Map)
            {
              foreach(Node node in list) node.Shrouded = false;
            }
          }
        }
        // Ctrl+Shift+V ends the level as a victory, once, since currentEndType is then no longer
        // None.
        if(ks.IsKeyDown(Keys.V) && ks.IsKeyDown(Keys.LeftControl) && ks.IsKeyDown(Keys.LeftShift) && currentEndType == EndType.None)
        {
          LevelEnded(EndType.Victory);
        }
        if(ks.IsKeyDown(Keys.N)) NHeld = true;
        if(ks.IsKeyDown(Keys.O)) OHeld = true;
        // Arrow keys scroll by CONFIGURATION_ScrollSpeed tiles per update while held, before the
        // clamp below.
        if(ks.IsKeyDown(Keys.Right)) StartingAtFieldX += CONFIGURATION_ScrollSpeed;
        if(ks.IsKeyDown(Keys.Left)) StartingAtFieldX -= CONFIGURATION_ScrollSpeed;
        if(ks.IsKeyDown(Keys.Up)) StartingAtFieldY -= CONFIGURATION_ScrollSpeed;
        if(ks.IsKeyDown(Keys.Down)) StartingAtFieldY += CONFIGURATION_ScrollSpeed;
        if(ks.IsKeyDown(Keys.F4)) F4Held = true;
        if(ks.IsKeyDown(Keys.F5)) F5Held = true;
        if(ks.IsKeyDown(Keys.F9)) F9Held = true;
        // F8 acts on every update while held, not on release: the selected unit becomes the "God"
        // type with full life and energy.
        if(ks.IsKeyDown(Keys.F8) && TurnPhase == Turn.Player && selectedUnit != null)
        {
          selectedUnit.Type = UnitTypes["God"];
          selectedUnit.HP = selectedUnit.Type.MaxLife;
          selectedUnit.Energy = selectedUnit.Type.Energy;
          selectedUnit.Name = "Cheatygod";
        }
        if(OHeld && ks.IsKeyUp(Keys.O))
        {
          ObjectiveWindowDisplayed = !ObjectiveWindowDisplayed;
          OHeld = false;
        }
        if(NHeld && ks.IsKeyUp(Keys.N))
        {
          NHeld = false;
          NextUnit();
        }
        // F4 takes the screenshot before toggling the dialogue, so a save made from it can show
        // the current view.
        if(F4Held && ks.IsKeyUp(Keys.F4) && TurnPhase == Turn.Player)
        {
          SaveLoadScreenshot = Screenshot();
          SaveLoadDialogueIsSave = true;
          SaveLoadDialogue = !SaveLoadDialogue;
          F4Held = false;
        }
        // F5 toggles the dialogue in load mode, which needs no screenshot.
        if(F5Held && ks.IsKeyUp(Keys.F5) && TurnPhase == Turn.Player)
        {
          SaveLoadDialogueIsSave = false;
          SaveLoadDialogue = !SaveLoadDialogue;
          F5Held = false;
        }
        // F9 saves straight into slot 0 with a fresh screenshot and opens no dialogue.
        if(F9Held && ks.IsKeyUp(Keys.F9) && TurnPhase == Turn.Player)
        {
          SaveLoadScreenshot = Screenshot();
          SaveGame(0);
          F9Held = false;
        }
        // When a track ends, another is started at random, so music keeps playing through the
        // level.
        if(MediaPlayer.State == MediaState.Stopped) PlayRandomMusic();

        // The mouse within 4 pixels of an edge scrolls the view by CONFIGURATION_MouseScrollSpeed
        // tiles.
        if(ms.X > 1020) StartingAtFieldX += CONFIGURATION_MouseScrollSpeed;
        if(ms.X < 4) StartingAtFieldX -= CONFIGURATION_MouseScrollSpeed;
        if(ms.Y < 4) StartingAtFieldY -= CONFIGURATION_MouseScrollSpeed;
        if(ms.Y > 764) StartingAtFieldY += CONFIGURATION_MouseScrollSpeed;

        // Scroll offsets are clamped to the range -5 to MAPWIDTH-10 horizontally and -5 to
        // MAPHEIGHT-5 vertically, so the view can show a little space past each map edge.
        if(StartingAtFieldX < -5) StartingAtFieldX = -5;
        if(StartingAtFieldY < -5) StartingAtFieldY = -5;
        if(StartingAtFieldX > MAPWIDTH - 10) StartingAtFieldX = MAPWIDTH - 10;
        if(StartingAtFieldY > MAPHEIGHT - 5) StartingAtFieldY = MAPHEIGHT - 5;
        // Player input on the map is taken only on the player's turn, with the window active and
        // no animation, end screen, big map, dialogue, save dialogue, menu or objective window in
        // the way.
        if(!AnimationInProgress && TurnPhase == Turn.Player && currentEndType == EndType.None && IsActive && !ShowBigMap && dialogueDisplayed == null && !SaveLoadDialogue && !InGameMenuOpen && !ObjectiveWindowDisplayed)
        {
          // leftHeld comes from earlier updates, so holding the button over the mini map drags the
          // view continuously.
          if(leftHeld && IsMouseOver(rectRealMiniMap))
          {
            float mousex = ms.X - rectRealMiniMap.X;
            float mousey = ms.Y - rectRealMiniMap.Y;
            // Mini-map pixels are turned into tiles and shifted by 13 and 8 tiles: with pixelratio
            // 2, a point 60,40 pixels into the mini map is tile 30,20, giving a view starting at
            // 17,12.
            mousex /= pixelratio;
            mousey /= pixelratio;
            StartingAtFieldX = mousex - 13;
            StartingAtFieldY = mousey - 8;
            if(StartingAtFieldX < -5) StartingAtFieldX = -5;
            if(StartingAtFieldY < -5) StartingAtFieldY = -5;
            if(StartingAtFieldX > MAPWIDTH - 10) StartingAtFieldX = MAPWIDTH - 10;
            if(StartingAtFieldY > MAPHEIGHT - 5) StartingAtFieldY = MAPHEIGHT - 5;
          }
          // This inner release handler clears leftHeld before the general one further down runs,
          // so a map click is not also passed to the dialogues.
          if(ms.LeftButton == ButtonState.Pressed) leftHeld = true;
          else if(leftHeld)
          {
            leftHeld = false;
            // An open context menu with a chosen entry uses the click to fire that superpower on
            // the stored tile, and nothing else happens.
            if(ContextMenuVisible && ContextMenuSelected != null)
            {
              ActivateSuperPower(selectedUnit,ContextMenuSelected,Map[ContextMenuPoint.X][ContextMenuPoint.Y]);
              ContextMenuVisible = false;
            }
            else
            {
              ContextMenuVisible = false;
              // The objectives button only works when there is at least one objective, and opening
              // it stops the objectives flashing.
              if(IsMouseOver(rectLowerBarObjectivesButton) && Objectives.Count > 0)
              {
                ObjectiveWindowDisplayed = !ObjectiveWindowDisplayed;
                FlashObjectives = false;
              }
              if(IsMouseOver(rectLowerBarEndTurn)) EndTurn();
              if(IsMouseOver(rectLowerBarNextUnit)) NextUnit();
              if(IsMouseOver(rectUpperMenu)) InGameMenuOpen = true;
              // clickIsDone records whether a player unit was selected; a map click that selects
              // none clears the selection.
              bool clickIsDone = false;
              if(IsMouseOver(new Rectangle(0,24,CONST_ScreenWidth,576)))
              {
                // Tiles are 40 pixels wide; the map area starts 24 pixels
                // from the top, and StartingAtFieldX and StartingAtFieldY give the scroll offset
                // in tiles.
                int mousex = (int)(ms.X/40.0f + StartingAtFieldX);
                int mousey = (int)((ms.Y - 24)/40.0f + StartingAtFieldY);
                // Tiles are 40 pixels and the map starts at y 24: with the mouse at (130,104) and
                // offsets (2.5,1), x is 3.25+2.5 giving 5, and y is 80/40+1 giving 3.
                if(mousex >= 0 && mousey >= 0 && mousex < MAPWIDTH && mousey < MAPHEIGHT)
                {
                  // Only a unit owned by the player on that tile is selected, through the
                  // UNITSELECTED event; the first one found wins.
                  foreach(Unit u in Units)
                  {
                    try { if(u.onNode == Map[mousex][mousey] && u.Owner == Unit.PLAYER) { TriggerEvents("UNITSELECTED", u); clickIsDone = true; break; } } catch { break; }
                  }
                }
                if(!clickIsDone)
                {
                  selectedUnit = null;
                  DestroyReachability();
                }
              }
            }
          }
          // A right click with a unit selected is an order, also acted on at release.
          if(ms.RightButton == ButtonState.Pressed) rightHeld = true;
          else if(rightHeld)
          {
            rightHeld = false;
            // The same tile formula as for left clicks, but with no check that the cursor is
            // inside the map area; only the map bounds are tested.
            int mousex = (int)(ms.X/40.0f + StartingAtFieldX);
            int mousey = (int)((ms.Y - 24)/40.0f + StartingAtFieldY);
            if(mousex >= 0 && mousey >= 0 && mousex < MAPWIDTH && mousey < MAPHEIGHT)
            {
              if(selectedUnit != null)
              {
                // The menu is rebuilt for every right click: it starts hidden and is shown only if
                // at least one option is found.
                ContextMenuVisible = false; ContextMenuOptions = new List<Superpower>();
                ContextMenuPoint = new Point(mousex,mousey);
                ContextMenuSelected = null;
                // Each ranged superpower usable on the target tile becomes a menu option.
                foreach(Superpower superpower in selectedUnit.Type.Superpowers)
                {
                  if(superpower.IsRanged && CanSuperpowerBeUsed(selectedUnit,superpower,Map[mousex][mousey]))
                  {
                    ContextMenuVisible = true;
                    ContextMenuOptions.Add(superpower);
                  }
                }
                // An empty tile is a move order if FindPath finds a route, -1 meaning none, that
                // costs no more than the unit's energy.
                if(!Map[mousex][mousey].Occupied)
                {
                  List<Node> path = new List<Node>();
                  float cost = FindPath(Map,selectedUnit.onNode,Map[mousex][mousey],selectedUnit,selectedUnit.Energy,out path,false);
                  if( cost <= selectedUnit.Energy && cost != -1)
                  {
                    // With no other options the unit moves at once; otherwise a "Move" entry is
                    // put first in the menu.
                    if(!ContextMenuVisible) StartMovement(selectedUnit,Map[mousex][mousey]);
                    else ContextMenuOptions.Insert(0,new Superpower("Move","Move to the selected tile",true,false,0,0,"WALK",imagePowerFootPrint));
                  }
                }
                // For an occupied tile each enemy standing on it is checked, with melee or ranged
                // handling chosen by RangedAttackRange, where -1 means the unit fights only in
                // melee.
                if(Map[mousex][mousey].Occupied && selectedUnit.Type.CanAttack)
                {
                  for(int i=0;i<Units.Count;i++)
                  {
                    Unit u = Units[i];
                    if(u.Owner == Unit.ENEMY && u.onNode == Map[mousex][mousey] && selectedUnit.Type.RangedAttackRange == -1)
                    {
                      List<Node> path = new List<Node>();
                      double cost = FindPath(Map,selectedUnit.onNode,Map[mousex][mousey],selectedUnit,selectedUnit.Energy,out path,true);
                      if(cost == -1) continue;
                      // The start node is put in front of the path, so a path of exactly 2 nodes
                      // means the enemy is adjacent.
                      path.Insert(0,selectedUnit.onNode);
                      if((int)cost <= selectedUnit.Energy)
                      {
                        // An adjacent enemy is attacked at once; otherwise the unit walks to the
                        // node just before the enemy and the attack is passed along to run when
                        // movement ends.
                        if(path.Count == 2)
                        {
                          BeginMeleeAttack(selectedUnit,u);
                          // If the attack removed the enemy from Units, the index steps back so
                          // the unit that moved into that slot is not skipped.
                          if(!Units.Contains(u)) i--;
                        }
                        else StartMovement(selectedUnit,path[path.Count-2],u);
                      }
                    }
                    if(u.Owner == Unit.ENEMY && u.onNode == Map[mousex][mousey] && selectedUnit.Type.RangedAttackRange != -1)
                    {
                      // A ranged attack needs a line of sight along the Bresenham line within the
                      // unit's range and at least AttackCost energy.
                      List<Node> target = BresenhamLine(Map,selectedUnit.onNode.X,u.onNode.X,selectedUnit.onNode.Y,u.onNode.Y);
                      bool visual = IsInVisualRange(target,u.onNode,selectedUnit.Type.RangedAttackRange);
                      if(visual && (selectedUnit.Energy >= selectedUnit.Type.AttackCost))
                      {
                        BeginRangedAttack(selectedUnit,u);
                        if(!Units.Contains(u)) i--;
                      }
                    }
                  }
                }
                // A single option that targets an enemy fires at once instead of showing a
                // one-entry menu.
                if(ContextMenuVisible && ContextMenuOptions.Count == 1 && ContextMenuOptions[0].TargetsEnemy)
                {
                  ActivateSuperPower(selectedUnit,ContextMenuOptions[0],Map[ContextMenuPoint.X][ContextMenuPoint.Y]);
                  ContextMenuVisible = false;
                }
              }
            }
          }
        }
        else if(AnimationInProgress)
        {
          // A projectile moves by its speed divided by 40 per update, so speed is in pixels while
          // X and Y are in tiles.
          if(AnimationType == AnimType.MissileShot)
          {
            MovingProjectile.X += MovingProjectile.SpeedX/40.0f;
            MovingProjectile.Y += MovingProjectile.SpeedY/40.0f;
            // An axis counts as reached once the projectile has passed the target in its direction
            // of travel, so overshoot still counts; impact needs both axes.
            bool xVictory = false, yVictory = false;
            if(MovingProjectile.SpeedX >= 0)
            {
              if(MovingProjectile.X >= MovingProjectile.Target.X) xVictory = true;
            }
            else
            {
              if(MovingProjectile.X <= MovingProjectile.Target.X) xVictory = true;
            }
            if(MovingProjectile.SpeedY >= 0)
            {
              if(MovingProjectile.Y >= MovingProjectile.Target.Y) yVictory = true;
            }
            else
            {
              if(MovingProjectile.Y <= MovingProjectile.Target.Y) yVictory = true;
            }
            if(xVictory)
            {
              if(yVictory)
              {
                ProjectileReachedTarget();	
              }
            }
          }
          // The melee animation reuses the two movement fields: RestsXMovement acts as the phase
          // (0 going in, 1 coming back) and RestsYMovement as the distance covered, so both must
          // start at 0.
          if(AnimationType == AnimType.Melee)
          {
            // The lunge runs at half the move speed; at movspeed 8 that is 4 pixels per update, so
            // ten updates out and ten back.
            float realMovSpeed = (movspeed/2.0f);
            if(RestsXMovement == 0.0f)
            {
              if(afterMovementAttack.onNode.X > MovingUnit.onNode.X) MovingUnit.onX += realMovSpeed;
              else if(afterMovementAttack.onNode.X < MovingUnit.onNode.X) MovingUnit.onX -= realMovSpeed;
              if(afterMovementAttack.onNode.Y > MovingUnit.onNode.Y) MovingUnit.onY += realMovSpeed;
              else if(afterMovementAttack.onNode.Y < MovingUnit.onNode.Y) MovingUnit.onY -= realMovSpeed;
              RestsYMovement += realMovSpeed;
              // One tile (40 pixels) in, the damage is dealt and the return phase begins.
              if(RestsYMovement >= 40.0f)
              {
                MeleeDamage();
                RestsXMovement = 1.0f;
              }
            }
            else if(RestsXMovement == 1.0f)
            {
              if(afterMovementAttack.onNode.X > MovingUnit.onNode.X) MovingUnit.onX -= realMovSpeed;
              else if(afterMovementAttack.onNode.X < MovingUnit.onNode.X) MovingUnit.onX += realMovSpeed;
              if(afterMovementAttack.onNode.Y > MovingUnit.onNode.Y) MovingUnit.onY -= realMovSpeed;
              else if(afterMovementAttack.onNode.Y < MovingUnit.onNode.Y) MovingUnit.onY += realMovSpeed;
              RestsYMovement += realMovSpeed;
              // At 80 pixels in total the unit is back; its drawn position is snapped to its node
              // so rounding leaves no drift.
              if(RestsYMovement >= 80.0f)
              {
                MovingUnit.onX = MovingUnit.onNode.X * 40;
                MovingUnit.onY = MovingUnit.onNode.Y * 40;
                AnimationInProgress = false;
                // On the enemy turn the AI is asked for its next action only when the attack
                // animation has finished.
                if(TurnPhase == Turn.Enemy) TriggerAI();
                if(selectedUnit == MovingUnit) SetReachabilityForUnit(selectedUnit);
              }
            }
          }
          // Movement goes tile by tile: when both remainders are 0 the next node is taken,
          // otherwise the remainders are worked down by movspeed.
          if(AnimationType == AnimType.Movement)
          {
            if(RestsXMovement == 0.0f && RestsYMovement == 0.0f)
            {
              // During enemy moves the camera jumps to the unit the first time it steps out of
              // shroud after being hidden.
              if(TurnPhase == Turn.Enemy)
              {
                if(!MovingUnit.onNode.Shrouded && AI_LastTileIWalkedAccrossWasShrouded)
                {
                  CenterOn(MovingUnit.onNode,false);
                  AI_LastTileIWalkedAccrossWasShrouded = false;
                }
                if(MovingUnit.onNode.Shrouded) AI_LastTileIWalkedAccrossWasShrouded = true;
              }
              if(AnimationMoveMovement.Count > 0)
              {
                // The unit's logical node changes at once while its drawn position is still on the
                // old tile; occupancy moves with it.
                MovingUnit.onNode.Occupied = false;
                Node target = AnimationMoveMovement[0];
                // The remainders are the pixel distance to the next tile: one tile right is
                // (40,0).
                RestsXMovement = (target.X - MovingUnit.onNode.X)*40;
                RestsYMovement = (target.Y - MovingUnit.onNode.Y)*40;
                MovingUnit.onX = MovingUnit.onNode.X * 40;
                MovingUnit.onY = MovingUnit.onNode.Y * 40;
                // A non-player unit going from one shrouded tile to another skips the animation
                // for that step, so hidden moves take no time.
                if(target.Shrouded && MovingUnit.Owner != Unit.PLAYER && MovingUnit.onNode.Shrouded) RestsXMovement = RestsYMovement = 0;
                DeshroudByUnit(MovingUnit);
                MovingUnit.onNode = target;
                MovingUnit.onNode.Occupied = true;
                AnimationMoveMovement.RemoveAt(0);
              }
              else
              {
                // With the path used up the animation ends; the unit's position is snapped, the
                // view is refreshed for the selected player unit, and any pending melee starts.
                AnimationInProgress = false;
                MovingUnit.onX = MovingUnit.onNode.X * 40;
                MovingUnit.onY = MovingUnit.onNode.Y * 40;
                if(MovingUnit == selectedUnit && MovingUnit.Owner == Unit.PLAYER)
                {
                  DeshroudByUnit(MovingUnit);
                  SetReachabilityForUnit(MovingUnit);
                }
                if(afterMovementAttack != null) BeginMeleeAttack(MovingUnit,afterMovementAttack);
                Logg("   " + MovingUnit.Name + " finished movement on (" + MovingUnit.onNode.X.ToString() + ":" + MovingUnit.onNode.Y.ToString() + ")."); 
                TriggerEvents("MOVECOMPLETE",MovingUnit);
              }
            }
            else
            {
              // Each axis moves by movspeed while at least that much remains, then by the rest: a
              // remainder of 40 at speed 15 moves 15, 15, then 10.
              if(RestsXMovement >= movspeed)
              {
                MovingUnit.onX += movspeed;
                RestsXMovement -= movspeed;
              }
              else if(RestsXMovement <= -movspeed)
              {
                MovingUnit.onX -= movspeed;
                RestsXMovement += movspeed;
              }
              else
              {
                MovingUnit.onX += RestsXMovement;
                RestsXMovement = 0;
              }
              if(RestsYMovement >= movspeed)
              {
                MovingUnit.onY += movspeed;
                RestsYMovement -= movspeed;
              }
              else if(RestsYMovement <= -movspeed)
              {
                MovingUnit.onY -= movspeed;
                RestsYMovement += movspeed;
              }
              else
              {
                MovingUnit.onY += RestsYMovement;
                RestsYMovement = 0;
              }
            }
          }
        }

        // This general handler runs whether or not the map input block above ran, and it serves
        // the overlays: dialogues, menu, objectives and end-of-level animations.
        if(rightHeld && ms.RightButton == ButtonState.Released) rightHeld = false;
        if(ms.RightButton == ButtonState.Pressed) rightHeld = true;
        if(leftHeld && ms.LeftButton == ButtonState.Released)
        {
          leftHeld = false;
          // A click on the end screen sets the start time of every Finish animation to
          // DateTime.MinValue.
          if(currentEndType != EndType.None)
          {
            foreach(Animation animation in SimultaneousAnimations)
            {
              if(animation.Type == AnimType.Finish) animation.Start = DateTime.MinValue;
            }
          }
          // Each open overlay gets the same click in this order; more than one may react.
          if(SaveLoadDialogue) SaveLoadClick();
          if(InGameMenuOpen) InGameMenuClick();
          if(ObjectiveWindowDisplayed && IsMouseOver(rectSaveLoadCancel)) ObjectiveWindowDisplayed = false;
          if(dialogueDisplayed != null) DialogueProceed();
        }
        if(ms.LeftButton == ButtonState.Pressed) leftHeld = true;
        // On the enemy turn, an AI pause waits until AIpauseEnds and then asks the AI again.
        if(TurnPhase == Turn.Enemy)
        {
          if(AIpauseprogress)
          {
            if(AIpauseEnds.CompareTo(DateTime.Now) == -1)
            {
              AIpauseprogress = false;
              TriggerAI();
            }
          }
          // AIThreadResult is read and reset under mutex; workdone marks a decision waiting, and
          // clearing it below means each decision is carried out once.
          lock(mutex)
          {
            if(AIThreadResult.workdone)
            {
              // An end-turn answer pauses the AI instead of ending the turn if no action has been
              // carried out since AI_NothingHasBeenDone was last set.
              if(AIThreadResult.endturn)
              {
                if(AI_NothingHasBeenDone) PauseAI();
                else EndTurnEnemy();
              }
              else if(AIThreadResult.attack)
              {
                // A ranged attacker that cannot attack normally casts a spell picked by its type
                // name instead.
                if(AIThreadResult.Ranged)
                {
                  CenterOn(AIThreadResult.attacker.onNode);
                  if(AIThreadResult.attacker.Type.CanAttack)
                    BeginRangedAttack(AIThreadResult.attacker,OccupiedBy(Map[AIThreadResult.targetNode.X][AIThreadResult.targetNode.Y]));
                  else
                  {
                    Node target = Map[AIThreadResult.targetNode.X][AIThreadResult.targetNode.Y];
                    switch(AIThreadResult.attacker.Type.Name)
                    {
                      case "Red Battlemage": ActivateSuperPower(AIThreadResult.attacker,GeneralSuperPowers["Fireball"],target); break;
                      case "Arch Priest of Baa": ActivateSuperPower(AIThreadResult.attacker,GeneralSuperPowers["Darkball"],target); break;
                      case "Dark Wizard": ActivateSuperPower(AIThreadResult.attacker,GeneralSuperPowers["Darkball"],target); break;
                      default: 
                      {
                        // An unknown type is logged and falls back to its first superpower.
                        Logg("ERROR [EE] An unknown wizard type (" + AIThreadResult.attacker.Type.Name + ") makes a special ranged attack.");
                        ActivateSuperPower(AIThreadResult.attacker,AIThreadResult.attacker.Type.Superpowers[0],target);
                        break;
                      }
                    }
                  }
                }
                else
                {
                  CenterOn(AIThreadResult.attacker.onNode);
                  BeginMeleeAttack(AIThreadResult.attacker,OccupiedBy(Map[AIThreadResult.targetNode.X][AIThreadResult.targetNode.Y]));
                }
              }
              else
              {
                // Setting this flag lets the move handler centre the camera once the unit is seen
                // leaving shroud; nearby enemies within 1 are provoked before it moves.
                AI_LastTileIWalkedAccrossWasShrouded = true;
                if(!AIThreadResult.attacker.onNode.Shrouded) CenterOn(AIThreadResult.attacker.onNode,false);
                SetAllNearEnemyUnitsTo(AIThreadResult.attacker.onNode,1,AIType.Provoked);
                StartMovement(AIThreadResult.attacker,Map[AIThreadResult.targetNode.X][AIThreadResult.targetNode.Y]);
              }
              // Any carried-out decision, end turn included, clears the nothing-done flag.
              AI_NothingHasBeenDone = false;
              AIThreadResult.workdone = false;
            }
          }
        }
      }

      // These run every update on every screen, so their speed depends on the update rate:
      // Delighten loses 0.01 and Fadetext gains 0.5 each time.
      foreach(Animation animation in SimultaneousAnimations)
      {
        if(animation.Type == AnimType.Delighten) animation.Duree -= 0.01f;
        if(animation.Type == AnimType.Fadetext) animation.Duree += 0.5f;
      }

      // A finished save reloads the slot listing and closes the dialogue; both flags are needed so
      // this happens once.
      if(SaveLoadStruct.SavingInProgress && SaveLoadStruct.SavingFinished)
      {
        LoadSaveLoadPositions();
        SaveLoadStruct.SavingInProgress = false;
        SaveLoadDialogue = false;
      }

      base.Update(gameTime);
    }
  }
}
