/*
 * Holds the state of one running game as fields of a partial class derived from the XNA Game type.
 * It groups screen and turn-limit constants, flags for mouse and key input, animation, dialogue,
 * turn, AI-thread and save/load state, and references to the fonts, textures, songs and XACT audio
 * objects the game uses. It declares no methods, so each field keeps its C# default (false, zero,
 * null, or a struct's zero value) or the initializer shown here until some method assigns it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using System.Threading;
namespace SacculusStrategy
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Holds a period followed by one backslash, the Windows prefix for a path relative to the
        /// current directory. Because it is a const, its value is copied into any code that reads
        /// it when that code is compiled.
        /// </summary>
        public const string DOTSLASH = ".\\";
        /// <summary>
        /// Sets a fixed resolution of 1024 by 768 pixels, a 4:3 aspect ratio. As consts, these
        /// values cannot change while the game runs, so using another size means new values and a
        /// rebuild.
        /// </summary>
        public const int CONST_ScreenWidth = 1024;
        public const int CONST_ScreenHeight = 768;
        /// <summary>
        /// These are compile-time turn limits of 24 and 20. RealTurnsToSurviveInNoVanyalo and
        /// RealTurnsToSurviveInSandstorm are separate mutable fields that start at 0, so they hold
        /// no copy of these limits until assigned. Note that the const spells SandStorm with a
        /// capital S and the field does not, which matters when searching.
        /// </summary>
        public const int TurnsToSurviveInNoVanyalo = 24;
        public const int TurnsToSurviveInSandStorm = 20;
        public int StoryArcTicks;
        /// <summary>
        /// Both DateTime fields start at DateTime.MinValue until assigned, so any comparison made
        /// before then treats them as earlier than every real time.
        /// </summary>
        public DateTime NewSceneCommandAt;
        public DateTime Start;
        public int PresentSceneCommand;
        public String Subtitles;
        /// <summary>
        /// The private starting coordinates are floats that start at 0.
        /// </summary>
        private float StartingAtFieldX;
        private float StartingAtFieldY;
        private int Enemies_NumberOf;
        public bool ToolTipDisplayed;
        /// <summary>
        /// Point is a struct, so ToolTipPoint starts at (0, 0) rather than null.
        /// </summary>
        public Point ToolTipPoint;
        Node fieldNode;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D pixel;
        AudioEngine audioEngine;
        WaveBank waveBank;
        AudioCategory musicCategory;
        SoundBank soundBank;
        /// <summary>
        /// Every input flag from here to BALLS_plusHeld is explicitly set to false, the same value
        /// C# gives an unassigned bool field. Each Boolean covers one key, key combination or mouse
        /// button.
        /// </summary>
        Boolean leftHeld = false;//Mouse Left
        Boolean rightHeld = false;//Mouse Right
        Boolean shiftHeld = false;
        Boolean F4Held = false;
        Boolean F5Held = false;
        Boolean F9Held = false;
        Boolean NHeld = false;
        Boolean OHeld = false;
        Boolean THeld = false;
        Boolean escapeHeld = false;
        Boolean altEnterHeld = false;
        Boolean BALLS_spaceHeld = false;
        Boolean BALLS_enterHeld = false;
        Boolean BALLS_plusHeld = false;
        /// <summary>
        /// MouseState and KeyboardState are value types, so assigning one copies the input state at
        /// that moment. Their default values report no keys down and both buttons released.
        /// </summary>
        MouseState ms;
        KeyboardState ks;
        Boolean EncyclopediaDisplayed = false;
        /// <summary>
        /// The frame and update rate counters start at 0. LevelsDisplayed starts at 1 instead.
        /// </summary>
        int CurrentFPS = 0;
        int CurrentUPS = 0;
        int LevelsDisplayed = 1;
        Level LevelSelected;
        Boolean SaveLoadDialogue;
        Boolean SaveLoadDialogueIsSave;
        Texture2D imageEndTurn;
        /// <summary>
        /// Declares four public fields on one line: the two Booleans and ContextMenuVisible start
        /// false, and TransitionPhase starts at 0.
        /// </summary>
        public Boolean TransitionInProgress; public float TransitionPhase; public Boolean TransitionReturning; public bool ContextMenuVisible;
        public Superpower ContextMenuSelected;
        /// <summary>
        /// This list is created together with the game object, so it is non-null and empty until
        /// something changes it.
        /// </summary>
        List<Node> AnimationMoveMovement = new List<Node>();
        public Unit MovingUnit;
        public Boolean AnimationInProgress;
        /// <summary>
        /// Starts at AnimType.None, so no animation type is set before the first move or attack.
        /// </summary>
        public AnimType AnimationType = AnimType.None;
        /// <summary>
        /// These private float remainders start at 0.
        /// </summary>
        private float RestsXMovement;
        private float RestsYMovement;
        public Unit afterMovementAttack;
        /// <summary>
        /// An XACT Cue that stays null until assigned. It belongs to the AudioEngine, WaveBank and
        /// SoundBank system declared above, not to MediaPlayer.
        /// </summary>
        Cue footStepSound;
        // Initialization parameters start here
        public Boolean CONFIGURATION_ShowSplashScreen = true;
        /// <summary>
        /// By default the splash screen is shown and the game starts in a window rather than full
        /// screen.
        /// </summary>
        public Boolean CONFIGURATION_StartInFullScreen = false;
        public Level presentLevel;
        /// <summary>
        /// Created empty together with the game object, so it can have songs added without a null
        /// check.
        /// </summary>
        public List<Song> MusicLevels = new List<Song>();
        public int Finale_TurnWhenTestOfPatienceEnds;
        Unit dialoguesUnit;
        Unit Stone;
        public Dialogue dialogueDisplayed;
        public int dialogueAtAction;
        Unit dialoguesUnit2;
        /// <summary>
        /// The kill counters and TurnsElapsed start at 0 with each new game object.
        /// </summary>
        public int EnemiesKilled;
        public int YourKilled;
        public int TurnsElapsed;
        public int RealTurnsToSurviveInNoVanyalo;
        public int RealTurnsToSurviveInSandstorm;
        public Boolean ObjectiveWindowDisplayed = false;
        public Boolean FlashObjectives;
        public Turn TurnPhase;
        public Boolean AIpauseprogress;
        public Unit formerSelectedUnit;
        public Boolean endturninprogress;
        public DateTime AIpauseEnds;
        /// <summary>
        /// AIThread stays null until a Thread object is assigned to it.
        /// </summary>
        public Thread AIThread;
        public bool AI_LastTileIWalkedAccrossWasShrouded;
        public AIThreadResultStruct AIThreadResult;
        public Rectangle rectShowBigMap;
        public Boolean ShowBigMap;
        /// <summary>
        /// pixelratio starts at 0.0f and pixelsize at 0 until assigned.
        /// </summary>
        float pixelratio;
        int pixelsize;
        //Graphics
        SpriteFont fontNormal;
        /// <summary>
        /// Every font and texture field from here on is null until assigned. XNA's SpriteBatch.Draw
        /// throws when handed a null texture.
        /// </summary>
        SpriteFont fontSmall;
        SpriteFont fontSmallBold;
        SpriteFont fontVerdana;
        SpriteFont fontBig;
        SpriteFont fontSemiBig;
        SpriteFont fontTimesNewRoman;
        Texture2D imageIdentity;
        Texture2D imageFlag;
        Texture2D imagePortal;
        Texture2D imagePortalLight;
        Texture2D imageWhirlwell;
        Texture2D imageSpellDevice;
        Texture2D imageButtonDifficulty;
        Texture2D imageHUD;
        Texture2D imageHUDDialogue;
        Texture2D imageVictorious;
        Texture2D imageDefeated;
        Texture2D imageEnemysturn;
        Texture2D imageTick;
        Texture2D imageObjectivesButton;
        Texture2D imageWargame;
        Texture2D imageMenuButton;
        Texture2D imageButtonMenu;
        Texture2D imageMenuButton2;
        Texture2D imageAncientStar;
        Texture2D imageDarkenTile;
        Texture2D imageReddenTile;
        Texture2D imageScreenBlock;
        Texture2D imageMouseCursor;
        Texture2D imageMouseCursorRed;
        Texture2D imageMouseCursorFullHeal;
        Texture2D imageMenu2Button;
        Texture2D imageMenu2ButtonSemiProlonged;
        Texture2D imageMenu2ButtonProlonged;
        Texture2D image2EndTurn;
        Texture2D image2Objectives;
        Texture2D imageInGameMenu;
        Texture2D imageEnemysTurnClouds;
        Texture2D imageButtonMute;
        Texture2D imageMainMenu;
        Texture2D imageButtonNextUnit;
        Texture2D imageCredits;
        Texture2D imagePowerFullHeal;
        Texture2D imageLightStrike;
        Texture2D imagePowerEnergySphere;
        Texture2D imagePowerSeeingOrb;
        Texture2D imageSeeingOrb;
        Texture2D imagePowerFireball;
        Texture2D imageFireball;
        Texture2D imageArrow;
        Texture2D imagePowerFootPrint;
        Texture2D imagePowerParasite;
        Texture2D imagePowerActivatePortal;
        Texture2D imagePowerSummonAnimal;
        Texture2D imageParasite;
        Texture2D imageBlueBall;
        Texture2D imageDarkBall;
        Texture2D imageIconInfected;
        Texture2D imageIconParalyzed;
        Texture2D imageIconImmune;
        Texture2D imageIconTemporarilyImmune;
        Texture2D imageIconRegeneration1;
        Texture2D imageIconRegeneration3;
        Texture2D imageIconRegeneration5;
        Texture2D imageIconLed;
        Texture2D imageSwamp;
        Texture2D imageTrees2;
        Texture2D imageVelrevikGrass;
        Texture2D imageVelrevikGrass2;
        Texture2D imageVelrevikGrass3;
        Texture2D imageTransitionGrassUp;
        Texture2D imageTransitionGrassDown;
        Texture2D imageTransitionGrassLeft;
        Texture2D imageTransitionGrassRight;
        Texture2D imageTransitionGrassUL;
        Texture2D imageTransitionGrassUR;
        Texture2D imageTransitionGrassLL;
        Texture2D imageTransitionGrassLR;
        Texture2D imageLava;
        Texture2D imageCaveWallBlack;
        Texture2D imageVelrevikGrassFlowers;
        Texture2D imageSeldadorWater;
        Texture2D imageSeldadorWater2;
        Texture2D imageSeldadorWater3;
        Texture2D imageSeldadorCaveFloor;
        Texture2D imageSeldadorCaveFloor2;
        Texture2D imageSeldadorCaveFloor3;
        Texture2D imageSeldadorCaveFloor4;
        Texture2D imageSeldadorBorder;
        Texture2D imageSeldadorRoadH;
        Texture2D imageSeldadorRoadV;
        Texture2D imageSeldadorRoadJU;
        Texture2D imageSeldadorRoadJD;
        Texture2D imageDesertTree;
        Texture2D imageDesert;
        Texture2D imageDesert2;
        Texture2D imageDesert3;
        Texture2D imageDesert4;
        Texture2D imageSandstorm1;
        Texture2D imageSandstorm2;
        Texture2D imageSandstorm3;
        Texture2D imageSandstorm4;
        Texture2D imageSandstormL;
        Texture2D imageSandstormUL;
        Texture2D imageSandstormR;
        Texture2D imageSandstormUR;
        Texture2D imageSandstormU;
        Texture2D imageSandstormDL;
        Texture2D imageSandstormD;
        Texture2D imageSandstormDR;
        Texture2D imageDesertHouse;
        Texture2D imageDesertHouse2;
        Texture2D imageDesertHouse3;
        Texture2D imageCaveWallH;
        Texture2D imageCaveWallV;
        Texture2D imageSeldadorHouse;
        Texture2D imageSeldadorHouseDestroyed;
        Texture2D imageSeldadorChurch;
        Texture2D imageSeldadorChurchDestroyed;
        Texture2D imageTransitionCaveLeft;
        Texture2D imageTransitionCaveTop;
        Texture2D imageTransitionCaveRight;
        Texture2D imageTransitionCaveDown;
        Texture2D imageTransitionCaveUL;
        Texture2D imageTransitionCaveUR;
        Texture2D imageTransitionCaveLL;
        Texture2D imageTransitionCaveLR;
        Texture2D imageGreatLibrary;
        Texture2D imageFogLeft;
        Texture2D imageFogRight;
        Texture2D imageFogBottom;
        Texture2D imageFogTop;
        Texture2D imageFogUL;
        Texture2D imageFogUR;
        Texture2D imageFogLL;
        Texture2D imageFogLR;
        Texture2D imageDarknessLeft;
        Texture2D imageDarknessRight;
        Texture2D imageDarknessTop;
        Texture2D imageDarknessBottom;
        Texture2D imageDarknessCTopLeft;
        Texture2D imageDarknessCTopRight;
        Texture2D imageDarknessCBottomLeft;
        Texture2D imageDarknessCBottomRight;
        Texture2D imageDarkSkeleton;
        Texture2D imageLichStatue;
        Texture2D imageGhost;
        Texture2D imageWizard;
        Texture2D imageGolem;
        Texture2D imageUnlivingSkeleton;
        Texture2D imageWarrior;
        Texture2D imageBigWarrior;
        Texture2D imageArcher;
        Texture2D imageBigArcher;
        Texture2D imageWizardBaa;
        Texture2D imageBigWizardBaa;
        Texture2D imageWizardWhite;
        Texture2D imageBigWizardWhite;
        Texture2D imageWizardRed;
        Texture2D imageBigWizardRed;
        Texture2D imageWizardGreen;
        Texture2D imageBigWizardGreen;
        Texture2D imageSkeleton;
        Texture2D imageBigSkeleton;
        Texture2D imageBandit;
        Texture2D imageBigBandit;
        Texture2D imageWaterElemental;
        Texture2D imageBigWaterElemental;
        Texture2D imageFireElemental;
        Texture2D imageBigFireElemental;
        Texture2D imageArmoredWarrior;
        Texture2D imageBigArmoredWarrior;
        Texture2D imageMonster;
        Texture2D imageBigMonster;
        Texture2D imageKnight;
        Texture2D imageBigKnight;
        Texture2D imageWolf;
        Texture2D imageBigWolf;
        Texture2D imageLich;
        Texture2D imageBigLich;
        Texture2D imageWaterfolk;
        Texture2D imageBigWaterfolk;
        Texture2D imagePaladin;
        Texture2D imageBigPaladin;
        Texture2D imageMerman;
        Texture2D imageBigMerman;
        Texture2D imageAura;
        Texture2D imageAura100;
        Texture2D imageAura100Blue;
        Texture2D imageAura30;
        Texture2D imageAura30Red;
        Texture2D imageIntro1;
        Texture2D imageIntro2;
        Texture2D imageBetweenLevels;
        Texture2D imageBonusArtSketches;
        Texture2D imageBonusArtSketches2;
        Texture2D imageBonusEarlySketches;
        Texture2D imageBonusBaaSketches;
        Texture2D imageBonusBookSketches;
        Texture2D imageBonusCheatCodes;
        Texture2D imageBonusBall;
        /// <summary>
        /// These are Song objects from Microsoft.Xna.Framework.Media, which play through
        /// MediaPlayer, separate from the XACT cues and banks.
        /// </summary>
        Song songGarnoVio;
        Song songHonorAndPride;
        Song songPromise;
        Song songKingdomFromHere;
        Song songMenu;
        Song songMissionTutorial;
        Song songMission1;
        Song songMission2;
        Song songMission3;
        Song songMission4;
        Song songMission5;
        Song songMission6;
        Song songMission7;
        Song songMission8;
        Song songMission9;
        Song songMissionHeavenrealm;
        Song songPrelude;
        Song songInterlude;
        Song songEpilogue;
        Texture2D imagePlanet;
        Texture2D imageBlackness;
        Texture2D imageSacculusMountain;
        Texture2D imageBlackStoneMountain;
        Texture2D imageWorld;
        Texture2D imageSGreatLibrary;
        Texture2D imageMagic;
        Texture2D imageProphecy;
        Texture2D imageVoySophius;
        Texture2D imageBomb;
        /// <summary>
        /// The only private Unit reference among the unit fields. It is null until assigned.
        /// </summary>
        private Unit selectedUnit;
        /// <summary>
        /// Defaults to true, while SaveLoadDialogueIsSave has no initializer and starts false, so
        /// the two save flags disagree until one is assigned.
        /// </summary>
        public bool SaveLoadIsSaving = true;
        /// <summary>
        /// ResolveTexture2D is the XNA type that GraphicsDevice.ResolveBackBuffer fills with a copy
        /// of the back buffer. It stays null until assigned.
        /// </summary>
        public ResolveTexture2D SaveLoadScreenshot;
        public Thread SaveLoadThread;
        public Boolean InGameMenuOpen;
        
        /// <summary>
        /// Null until a projectile is assigned.
        /// </summary>
        public Projectile MovingProjectile;
    }
}
