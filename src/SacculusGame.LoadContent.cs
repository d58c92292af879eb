/*
 * Loads every texture, song and sprite font the game uses from the ContentManager into fields of
 * the game class, then starts the menu music. The work runs top to bottom in one pass. The
 * SpriteBatch is created first from the GraphicsDevice, and the story images and songs follow.
 * MediaPlayer starts looping the menu song before the map tiles, interface art, unit sprites,
 * fonts and bonus screens are loaded. The four level tracks are also gathered into the MusicLevels
 * list in a fixed order. Logg calls mark three checkpoints, so the last message written shows
 * which stage finished before a load threw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The framework calls LoadContent after Initialize, once GraphicsDevice exists, which is
        /// why the SpriteBatch is built here. There is no try/catch, so a missing or misnamed asset
        /// throws from Content.Load. Every field assigned after that point is then left unset.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Load Story
            imagePlanet = Content.Load<Texture2D>("Story\\Baa2");
            // Asset names are relative to the ContentManager's RootDirectory and have no file
            // extension. The doubled backslash is the C# escape for one path separator, so this
            // loads the asset Black Screen from the Story folder. Spaces in a name must match the
            // built asset exactly.
            imageBlackness = Content.Load<Texture2D>("Story\\Black Screen");
            imageSacculusMountain = Content.Load<Texture2D>("Story\\Sacculus OGreat");
            imageBlackStoneMountain = Content.Load<Texture2D>("Story\\Black Stone");
            imageWorld = Content.Load<Texture2D>("Story\\WorldMap");
            imageSGreatLibrary = Content.Load<Texture2D>("Story\\GreatLibrary");
            imageMagic = Content.Load<Texture2D>("Story\\Magic");
            imageProphecy = Content.Load<Texture2D>("Story\\Prophecy");
            imageVoySophius = Content.Load<Texture2D>("Story\\VoySophius");
            imageBomb = Content.Load<Texture2D>("Story\\Bomb");

            // Music
            songPrelude = Content.Load<Song>("Music\\PreludeReal");
            // Song is XNA's music type and is played through the static MediaPlayer. Loading only
            // yields a handle; nothing is heard until MediaPlayer.Play is called.
            songInterlude = Content.Load<Song>("Music\\InterludeReal");
            songEpilogue = Content.Load<Song>("Music\\EpilogueReal");
            songGarnoVio = Content.Load<Song>("Music\\Wandering Theme");
            songPromise = Content.Load<Song>("Music\\Composer - Promise");
            songHonorAndPride = Content.Load<Song>("Music\\Honor and Pride");
            songKingdomFromHere = Content.Load<Song>("Music\\The Kingdom From Here");
            // The list is built only after its four songs are loaded; placed above those loads, it
            // would hold null entries. The list order sets the indexes: MusicLevels[0] is
            // songGarnoVio, MusicLevels[1] is songKingdomFromHere and MusicLevels[3] is
            // songPromise. Any lookup by index therefore depends on this order.
            MusicLevels = new List<Song>(new Song[] { songGarnoVio, songKingdomFromHere, songHonorAndPride, songPromise });
            // The menu song is loaded after the list is built and is not added to it, so indexing
            // MusicLevels never returns it.
            songMenu = Content.Load<Song>("Music\\Following the Master");

            // Voices
            songMissionTutorial = Content.Load<Song>("Voiceover\\Tutorial");
            // Voiceovers are also loaded as Song, so they play through the same MediaPlayer as the
            // music. Calling MediaPlayer.Play with one of them replaces whatever song is current.
            songMission1 = Content.Load<Song>("Voiceover\\Terrifying Dawn");
            songMission2 = Content.Load<Song>("Voiceover\\Hunt in the Dark");
            songMission3 = Content.Load<Song>("Voiceover\\Ancient Battlefield");
            songMission4 = Content.Load<Song>("Voiceover\\Wildlands");
            songMission5 = Content.Load<Song>("Voiceover\\Whirlwell");
            songMission6 = Content.Load<Song>("Voiceover\\The First Strike");
            songMission7 = Content.Load<Song>("Voiceover\\Sandstorm");
            songMission8 = Content.Load<Song>("Voiceover\\Battlefield");
            songMission9 = Content.Load<Song>("Voiceover\\Finale");
            songMissionHeavenrealm = Content.Load<Song>("Voiceover\\Heavenrealm");

            // IsRepeating is set before Play so that the menu song loops from its first run. The
            // setting belongs to MediaPlayer as a whole, so it stays in force for every later song
            // until something changes it.
            MediaPlayer.IsRepeating = true;
            // MediaPlayer works with a volume from 0 to 1. The configured value is applied once
            // here, so a later change to CONFIGURATION_MusicVolume has no effect until it is
            // written to MediaPlayer.Volume again.
            MediaPlayer.Volume = CONFIGURATION_MusicVolume;
            // Play returns without waiting for the song, so the menu music starts while the
            // textures, fonts and bonus art below are still loading.
            MediaPlayer.Play(songMenu);

            pixel = Content.Load<Texture2D>("pixel");

            // This first checkpoint is written after every song and the pixel texture have loaded.
            // If no message appears, a story image, a song or pixel failed.
            Logg("Music loaded.");

            // Load Map 1 Art
            imageSeldadorHouse = Content.Load<Texture2D>("Artist\\house");
            imageSeldadorHouseDestroyed = Content.Load<Texture2D>("Artist\\House Destroyed");
            imageDesertHouse = Content.Load<Texture2D>("Tiles\\Sand House 1");
            imageDesertHouse2 = Content.Load<Texture2D>("Tiles\\Sand House 2");
            imageDesertHouse3 = Content.Load<Texture2D>("Tiles\\Sand House 3");
            imageSeldadorChurch = Content.Load<Texture2D>("Artist\\Church");
            imageSeldadorChurchDestroyed = Content.Load<Texture2D>("Artist\\Church Destroyed");
            imageSeldadorRoadH = Content.Load<Texture2D>("Artist\\Road Horizontal");
            imageSeldadorRoadV = Content.Load<Texture2D>("Artist\\Road Vertical");
            imageSeldadorRoadJU = Content.Load<Texture2D>("Artist\\Road Junction Up");
            imageSeldadorRoadJD = Content.Load<Texture2D>("Artist\\Road Junction Down");
            imageTrees2 = Content.Load<Texture2D>("Artist\\Trees");
            imageSeldadorWater = Content.Load<Texture2D>("Tiles\\Shallow2");
            imageSeldadorWater2 = Content.Load<Texture2D>("Tiles\\Deep");
            imageSeldadorWater3 = Content.Load<Texture2D>("Tiles\\Impassable");
            imagePortal = Content.Load<Texture2D>("Artist\\Portal");
            imagePortalLight = Content.Load<Texture2D>("portallight");
            imageSwamp = Content.Load<Texture2D>("Tiles\\swamp");
            imageVelrevikGrass = Content.Load<Texture2D>("Artist\\Grass1");
            imageVelrevikGrass2 = Content.Load<Texture2D>("Artist\\Grass2");
            imageVelrevikGrass3 = Content.Load<Texture2D>("Artist\\Grass3");
            imageDesert = Content.Load<Texture2D>("Tiles\\Sand 1");
            imageDesert2 = Content.Load<Texture2D>("Tiles\\Sand 2");
            imageDesert3 = Content.Load<Texture2D>("Tiles\\Sand 3");
            imageDesert4 = Content.Load<Texture2D>("Tiles\\Sand 4");
            imageDesertTree = Content.Load<Texture2D>("Tiles\\Sand Tree");
            imageVelrevikGrassFlowers = Content.Load<Texture2D>("Tiles\\GrassFlowers");
            // The grass transition set has eight pieces: four edges and four corners. The corner
            // suffixes pair with the asset names as UL Top Left, UR Top Right, LL Bottom Left and
            // LR Bottom Right.
            imageTransitionGrassDown = Content.Load<Texture2D>("Transitions\\Grass Transition Bottom");
            imageTransitionGrassUp = Content.Load<Texture2D>("Transitions\\Grass Transition Top");
            imageTransitionGrassLeft = Content.Load<Texture2D>("Transitions\\Grass Transition Left");
            imageTransitionGrassRight = Content.Load<Texture2D>("Transitions\\Grass Transition Right");
            imageTransitionGrassUL = Content.Load<Texture2D>("Transitions\\Grass Transition Top Left");
            imageTransitionGrassUR = Content.Load<Texture2D>("Transitions\\Grass Transition Top Right");
            imageTransitionGrassLL = Content.Load<Texture2D>("Transitions\\Grass Transition Bottom Left");
            imageTransitionGrassLR = Content.Load<Texture2D>("Transitions\\Grass Transition Bottom Right");
            // The cave floor transitions use the same eight-piece layout. The edges are named
            // Left, Top, Right and Down, and the corners use the same UL, UR, LL and LR suffixes
            // as the grass set.
            imageTransitionCaveLeft = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Left");
            imageTransitionCaveTop = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Top");
            imageTransitionCaveRight = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Right");
            imageTransitionCaveDown = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Bottom");
            imageTransitionCaveUL = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Top Left");
            imageTransitionCaveUR = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Top Right");
            imageTransitionCaveLL = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Bottom Left");
            imageTransitionCaveLR = Content.Load<Texture2D>("Transitions\\Cave Floor Transition Bottom Right");

            // Four sandstorm fill variants come first, then eight edges and corners. In this set
            // the lower corners use D, so imageSandstormDL is the Bottom Left asset and
            // imageSandstormDR the Bottom Right.
            imageSandstorm1 = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm 1");
            imageSandstorm2 = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm 2");
            imageSandstorm3 = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm 3");
            imageSandstorm4 = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm 4");
            imageSandstormL = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Left");
            imageSandstormR = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Right");
            imageSandstormU = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Top");
            imageSandstormD = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Bottom");
            imageSandstormUL = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Top Left");
            imageSandstormUR = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Top Right");
            imageSandstormDL = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Bottom Left");
            imageSandstormDR = Content.Load<Texture2D>("Tiles\\Sandstorm\\Sandstorm Transition Bottom Right");

            // The darkness edges and corners load from flat names under Tiles. The Top asset is
            // named "from up" with a space, so its string must match that name exactly.
            imageDarknessLeft = Content.Load<Texture2D>("Tiles\\fromleft");
            imageDarknessRight = Content.Load<Texture2D>("Tiles\\fromright");
            imageDarknessTop = Content.Load<Texture2D>("Tiles\\from up");
            imageDarknessBottom = Content.Load<Texture2D>("Tiles\\fromdown");
            imageDarknessCTopLeft = Content.Load<Texture2D>("Tiles\\cornertopleft");
            imageDarknessCTopRight = Content.Load<Texture2D>("Tiles\\cornertopright");
            imageDarknessCBottomLeft = Content.Load<Texture2D>("Tiles\\cornerbottomleft");
            imageDarknessCBottomRight = Content.Load<Texture2D>("Tiles\\cornerbottomright");

            // The fog set follows the same four edges plus four corners pattern, with the UL, UR,
            // LL and LR corner suffixes, and loads from Transitions.
            imageFogLeft = Content.Load<Texture2D>("Transitions\\Dark Fog Left");
            imageFogRight = Content.Load<Texture2D>("Transitions\\Dark Fog Right");
            imageFogTop = Content.Load<Texture2D>("Transitions\\Dark Fog Top");
            imageFogBottom = Content.Load<Texture2D>("Transitions\\Dark Fog Bottom");

            imageFogUL = Content.Load<Texture2D>("Transitions\\Dark Fog Top Left");
            imageFogUR = Content.Load<Texture2D>("Transitions\\Dark Fog Top Right");
            imageFogLL = Content.Load<Texture2D>("Transitions\\Dark Fog Bottom Left");
            imageFogLR = Content.Load<Texture2D>("Transitions\\Dark Fog Bottom Right");

            imageSeldadorBorder = Content.Load<Texture2D>("Artist\\Border");
            // The first cave floor comes from Artist and floors 2 to 4 come from Tiles. Cave Wall
            // Black and Lava sit at the content root.
            imageCaveWallH = Content.Load<Texture2D>("Artist\\Cave Wall BottomHorizontal");
            imageCaveWallV = Content.Load<Texture2D>("Artist\\Cave Wall Vertical");
            imageCaveWallBlack = Content.Load<Texture2D>("Cave Wall Black");
            imageLava = Content.Load<Texture2D>("Lava");
            imageSeldadorCaveFloor = Content.Load<Texture2D>("Artist\\Cave Floor");
            imageSeldadorCaveFloor2 = Content.Load<Texture2D>("Tiles\\Cave Floor 2");
            imageSeldadorCaveFloor3 = Content.Load<Texture2D>("Tiles\\Cave Floor 3");
            imageSeldadorCaveFloor4 = Content.Load<Texture2D>("Tiles\\Cave Floor 4");

            // Load interfaces
            imageButtonDifficulty = Content.Load<Texture2D>("Interface\\buttonDifficulty");
            imageHUD = Content.Load<Texture2D>("Interface\\HUD");
            imageHUDDialogue = Content.Load<Texture2D>("Interface\\HUDDialogue");
            imageInGameMenu = Content.Load<Texture2D>("Interface\\InGameMenu");
            imageScreenBlock = Content.Load<Texture2D>("storyblock");
            imageButtonMenu = Content.Load<Texture2D>("menu");
            imageMenuButton2 = Content.Load<Texture2D>("MenuButton2");
            imageWargame = Content.Load<Texture2D>("Interface\\SacculusWarGame");

            // Each of the eight power icons goes into its own field. The field and asset names do
            // not always match: imagePowerFootPrint loads PowerFootSteps and
            // imagePowerSummonAnimal loads PowerSummon.
            imagePowerFullHeal = Content.Load<Texture2D>("PowerFullHeal");
            imagePowerEnergySphere = Content.Load<Texture2D>("PowerEnergySphere");
            imagePowerSeeingOrb = Content.Load<Texture2D>("PowerSeeingOrb");
            imagePowerParasite = Content.Load<Texture2D>("Artist\\parasite");
            imagePowerFireball = Content.Load<Texture2D>("PowerFireball");
            imagePowerFootPrint = Content.Load<Texture2D>("PowerFootSteps");
            imagePowerSummonAnimal = Content.Load<Texture2D>("PowerSummon");
            imagePowerActivatePortal = Content.Load<Texture2D>("PowerActivatePortal");

            imageTick = Content.Load<Texture2D>("tick");
            imageEndTurn = Content.Load<Texture2D>("endTurn");
            imageVictorious = Content.Load<Texture2D>("victorious");
            imageDefeated = Content.Load<Texture2D>("defeated");
            imageEnemysturn = Content.Load<Texture2D>("enemyturn");
            // imageParasite loads Artist\parasitestrike. This is a different asset from the
            // Artist\parasite texture held in imagePowerParasite above.
            imageParasite = Content.Load<Texture2D>("Artist\\parasitestrike");
            imageBlueBall = Content.Load<Texture2D>("Artist\\blueball");
            imageObjectivesButton = Content.Load<Texture2D>("objectives");
            imageMenuButton = Content.Load<Texture2D>("Interface\\MenuButton");
            imageDarkenTile = Content.Load<Texture2D>("Tiles\\darkenedtile");
            imageReddenTile = Content.Load<Texture2D>("Tiles\\reddenedfile");
            imageMouseCursor = Content.Load<Texture2D>("Interface\\cursor");
            imageMouseCursorRed = Content.Load<Texture2D>("Interface\\redcursor");
            imageMouseCursorFullHeal = Content.Load<Texture2D>("Interface\\cursorFullHeal");
            imageMenu2Button = Content.Load<Texture2D>("Interface\\Button");
            imageMenu2ButtonSemiProlonged = Content.Load<Texture2D>("Interface\\ButtonSemiProlonged");
            imageMenu2ButtonProlonged = Content.Load<Texture2D>("Interface\\ButtonProlonged");
            image2Objectives = Content.Load<Texture2D>("Interface\\ObjectivesButton");
            image2EndTurn = Content.Load<Texture2D>("Interface\\NextTurn");
            imageEnemysTurnClouds = Content.Load<Texture2D>("Interface\\enemyturn");
            imageButtonMute = Content.Load<Texture2D>("Interface\\mute");
            imageMainMenu = Content.Load<Texture2D>("Interface\\MainMenu");
            imageCredits = Content.Load<Texture2D>("Interface\\help");
            imageButtonNextUnit = Content.Load<Texture2D>("Interface\\NextUnit");
            imageIntro1 = Content.Load<Texture2D>("Backgrounds\\Intro2");
            imageIntro2 = Content.Load<Texture2D>("Backgrounds\\Intro1");
            imageBetweenLevels = Content.Load<Texture2D>("Backgrounds\\BetweenLevels");

            // The status icons include three separate regeneration textures, for levels 1, 3 and
            // 5.
            imageIconInfected = Content.Load<Texture2D>("Icons\\Infected");
            imageIconParalyzed = Content.Load<Texture2D>("Icons\\Paralysed");
            imageIconImmune = Content.Load<Texture2D>("Icons\\immunityintact");
            imageIconTemporarilyImmune = Content.Load<Texture2D>("Icons\\TemporaryImmunity");
            imageIconRegeneration1 = Content.Load<Texture2D>("Icons\\Regeneration1");
            imageIconRegeneration3 = Content.Load<Texture2D>("Icons\\Regeneration3");
            imageIconRegeneration5 = Content.Load<Texture2D>("Icons\\Regeneration5");
            imageIconLed = Content.Load<Texture2D>("Icons\\Led");

            imageWaterElemental = Content.Load<Texture2D>("Units\\waterMental");
            imageGhost = Content.Load<Texture2D>("Units\\spectre");
            imageDarkSkeleton = Content.Load<Texture2D>("Units\\Dark Skeleton Small");

            // Most unit types get a small and a big texture. The order of the two loads in each
            // pair varies, so go by the field name and not by position.
            imageWarrior = Content.Load<Texture2D>("Units\\Soldier Small");
            imageBigWarrior = Content.Load<Texture2D>("Units\\Soldier Big");
            imageArcher = Content.Load<Texture2D>("Units\\Archer Small");
            imageBigArcher = Content.Load<Texture2D>("Units\\Archer Big");
            imageWizardBaa = Content.Load<Texture2D>("Units\\Baa Small");
            imageBigWizardBaa = Content.Load<Texture2D>("Units\\Baa Big");
            imageBigWizardGreen = Content.Load<Texture2D>("Units\\Nature Big");
            imageWizardGreen = Content.Load<Texture2D>("Units\\Nature Small 2");
            imageBigWizardRed = Content.Load<Texture2D>("Units\\Battle Big");
            imageWizardRed = Content.Load<Texture2D>("Units\\Battle Small");
            imageBigWizardWhite = Content.Load<Texture2D>("Units\\Healer Big");
            imageWizardWhite = Content.Load<Texture2D>("Units\\Healer Small");

            imageBigSkeleton = Content.Load<Texture2D>("Units\\Skeleton");
            imageSkeleton = Content.Load<Texture2D>("Units\\Skeleton Small");
            imageBigBandit = Content.Load<Texture2D>("Units\\Bandit");
            imageBandit = Content.Load<Texture2D>("Units\\Bandit Small");
            imageBigWaterElemental = Content.Load<Texture2D>("Units\\Water Big");
            imageWaterElemental = Content.Load<Texture2D>("Units\\Water Small");
            imageBigArmoredWarrior = Content.Load<Texture2D>("Units\\Armoured");
            imageArmoredWarrior = Content.Load<Texture2D>("Units\\Armoured Small");
            imageBigMerman = Content.Load<Texture2D>("Units\\Merman");
            // The small merman asset here is also loaded for imageWaterfolk further down, and the
            // big one for imageBigWaterfolk. ContentManager caches assets by name, so each pair
            // ends up holding one shared Texture2D instance.
            imageMerman = Content.Load<Texture2D>("Units\\Merman Small Enhanced");
            imageFireElemental = Content.Load<Texture2D>("Units\\Fire Small");
            imageBigFireElemental = Content.Load<Texture2D>("Units\\Fire Big");
            imageMonster = Content.Load<Texture2D>("Units\\Monster Small");
            imageBigMonster = Content.Load<Texture2D>("Units\\Monster");
            imageWolf = Content.Load<Texture2D>("Units\\Wolf Small");
            imageBigWolf = Content.Load<Texture2D>("Units\\Wolf");
            imageKnight = Content.Load<Texture2D>("Units\\Knight Small");
            imageBigKnight = Content.Load<Texture2D>("Units\\Knight");
            imagePaladin = Content.Load<Texture2D>("Units\\Paladin Small");
            imageBigPaladin = Content.Load<Texture2D>("Units\\Paladin");
            imageWaterfolk = Content.Load<Texture2D>("Units\\Merman Small Enhanced");
            imageBigWaterfolk = Content.Load<Texture2D>("Units\\Merman");
            imageLich = Content.Load<Texture2D>("Units\\Lich Small");
            imageBigLich = Content.Load<Texture2D>("Units\\Lich");
            // imageLichStatue and imageGolem come in one size only, unlike the small and big pairs
            // above.
            imageLichStatue = Content.Load<Texture2D>("Units\\LichStatue");
            imageGolem = Content.Load<Texture2D>("Units\\golem");
            // These four textures, like most of the effect art below, load from the content root
            // rather than from a folder.
            imageIdentity = Content.Load<Texture2D>("identity");
            imageFlag = Content.Load<Texture2D>("flag");
            imageWizard = Content.Load<Texture2D>("wizard");
            imageSeeingOrb = Content.Load<Texture2D>("seeing orb");

            imageAncientStar = Content.Load<Texture2D>("AncientStar");

            imageUnlivingSkeleton = Content.Load<Texture2D>("unlivingskeleton");
            imageWhirlwell = Content.Load<Texture2D>("whirlwell");

            imageLightStrike = Content.Load<Texture2D>("lightStrike");
            imageFireball = Content.Load<Texture2D>("fireball");
            imageArrow = Content.Load<Texture2D>("arrow");
            imageDarkBall = Content.Load<Texture2D>("darkball");

            imageSpellDevice = Content.Load<Texture2D>("spelldevice");

            // SpriteFont assets carry their size and style from the content build. The field names
            // do not always match the asset names: fontVerdana loads StoryText and fontNormal
            // loads Text.
            fontNormal = Content.Load<SpriteFont>("Text");
            fontSmall = Content.Load<SpriteFont>("Smalltext");
            fontVerdana = Content.Load<SpriteFont>("StoryText");

            fontSmallBold = Content.Load<SpriteFont>("SmalltextBold");
            fontBig = Content.Load<SpriteFont>("BigText");
            fontSemiBig = Content.Load<SpriteFont>("SemiBigText");
            fontTimesNewRoman = Content.Load<SpriteFont>("TimesNewRoman");

            // The auras are a white base plus 100 and 30 variants. The blue and red versions are
            // separate assets.
            imageAura = Content.Load<Texture2D>("whiteAura");
            imageAura100 = Content.Load<Texture2D>("aura100");
            imageAura100Blue = Content.Load<Texture2D>("aura100blue");
            imageAura30 = Content.Load<Texture2D>("aura30");
            imageAura30Red = Content.Load<Texture2D>("aura30red");

            // This loads the content-root asset Skyscraper. It is a different asset from the
            // Story\GreatLibrary image held in imageSGreatLibrary.
            imageGreatLibrary = Content.Load<Texture2D>("Skyscraper");

            // This second checkpoint means every gameplay texture and font has loaded. If it
            // appears but the final message does not, a bonus screen failed.
            Logg("Art loaded.");

            // The bonus screens load last. A failure here leaves all gameplay art in place and
            // skips only the final log line.
            imageBonusArtSketches = Content.Load<Texture2D>("Bonus\\sketches1");
            imageBonusEarlySketches = Content.Load<Texture2D>("Bonus\\sketches2");
            imageBonusBaaSketches = Content.Load<Texture2D>("Bonus\\OriginsOfBaa");
            imageBonusBookSketches = Content.Load<Texture2D>("Bonus\\book");
            imageBonusArtSketches2 = Content.Load<Texture2D>("Bonus\\sketches3");
            imageBonusCheatCodes = Content.Load<Texture2D>("Bonus\\cheatswithoutchaos");
            imageBonusBall = Content.Load<Texture2D>("Bonus\\ball");

            Logg("Bonus screens loaded.");
        }
    }
}
