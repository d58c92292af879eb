/*
 * Sets up a level from scratch once presentLevel has been chosen. The old units, objects and map
 * are cleared, and the map is rebuilt from the level's text source. A block keyed on
 * presentLevel.ID then places that level's units, objects, uncovered tiles and difficulty-scaled
 * values. Every block reads Map by [x][y], so the rebuild has to come first. Afterwards the shared
 * turn, selection, music, menu and objective state is reset, so play opens on the player's turn,
 * centred on the level's start position. An ID that matches no block still gets the fresh map and
 * the shared reset, with no units or objects.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SacculusStrategy
{
	public partial class SacculusGame : Game
	{

		#region Various stuff

		// begins a level
		private void RealBeginLevel()
		{
			// The field offsets go back to 0 before the new map exists, so the values left by the
			// previous level are not carried into the rebuild. The view is moved again by the
			// CenterOn call near the end, once the start position can be read from the new map.
			StartingAtFieldX = 0;
			StartingAtFieldY = 0;
			
			// Queues a Deblacken animation that covers the whole ScreenRectangle with the pixel
			// texture. It starts now and ends one second later. It is added to
			// SimultaneousAnimations rather than awaited, so the setup below carries on while the
			// animation runs.
			SimultaneousAnimations.Add(new Animation(AnimType.Deblacken, pixel, ScreenRectangle, DateTime.Now, DateTime.Now.AddSeconds(1), 1));
			
			// All three collections are emptied before anything is placed, so units, objects and
			// tiles from the previous level cannot mix into this one. Every SpawnUnit and
			// Objects.Add below relies on starting from these empty lists.
			Units.Clear();
			Objects.Clear();
			Map.Clear();
			
			// Map is replaced by the grid parsed from the level's text source. It is indexed
			// Map[x][y], column first, as the MEMORYSPEED loop shows by running x up to MAPWIDTH
			// and y up to MAPHEIGHT. Every hard-coded Map[a][b] and Point(a, b) below follows that
			// order and must fall inside the parsed map.
			Map = AnalyseTextMap(presentLevel.MapSource);
			
			// Later blocks that need particular tiles visible at the start do it themselves: they
			// clear Shrouded on chosen nodes, or call FieldOfVision or DeshroudAllMap.
			DeshroudByAllUnits();
			
			// The log uses the level's display Name, while every branch below tests its ID.
			Logg("Level '" + presentLevel.Name + "' begins.");
			
			// Each level block is a separate if on presentLevel.ID rather than an else-if chain.
			// The IDs tested are all different literals, so at most one block runs for a given
			// level. The TUTORIAL block places the single player unit with the form of SpawnUnit
			// that takes an AI type and a label. It then adds two flags, a linked portal pair, a
			// star and a finish flag, followed by six opposing units.
			if (presentLevel.ID == "TUTORIAL")
			{
				// TutorialProgress restarts at 0 here, so any value left by a previous level is
				// not carried over. SayBox holds the first instruction for this level.
				TutorialProgress = 0;
				SayBox = "Welcome to Sacculus: The Wargame. Left-click on the warrior.";
				
				// The second argument is the owner. Throughout this method 0 is used for the
				// player's side and 1 for the opponent's, matching the "player's" and "AI's"
				// markers in later blocks. Points are (x, y) map coordinates in the same order as
				// Map[x][y].
				SpawnUnit("Warrior", 0, new Point(3, 3), AIType.Normal, "You");
				
				Objects.Add(new Objekt("Flag", "FLAG1", imageFlag, Map[12][3]));
				Objects.Add(new Objekt("Flag", "FLAG2", imageFlag, Map[29][3]));
				
				// Portals are created in pairs, and each one's last argument names the other's ID:
				// PORTAL1 points to PORTAL2 and PORTAL2 back to PORTAL1, so the link works both
				// ways. Renaming one ID means changing the target string on its partner as well.
				Objects.Add(new Objekt("Grass Portal", "PORTAL1", imagePortal, Map[15][17], "PORTAL2"));
				Objects.Add(new Objekt("Water Portal", "PORTAL2", imagePortal, Map[24][17], "PORTAL1"));
				
				Objects.Add(new Objekt("Ancient Star", "ANCIENTSTAR", imageAncientStar, Map[33][20]));
				
				Objects.Add(new Objekt("Finish", "FLAG3", imageFlag, Map[38][19]));
				
				// Opposing units use the short SpawnUnit form with no AI type or label, leaving
				// those to whatever SpawnUnit supplies by default.
				SpawnUnit("Warrior", 1, new Point(26, 11));
				SpawnUnit("Warrior", 1, new Point(27, 11));
				
				SpawnUnit("Warrior", 1, new Point(14, 16));
				SpawnUnit("Warrior", 1, new Point(15, 16));
				SpawnUnit("Warrior", 1, new Point(17, 16));
				SpawnUnit("Archer", 1, new Point(15, 17));
			}
			
			// TUTORIAL1 only resets the progress counter and places one warrior at (1, 1). It sets
			// no SayBox text, so within this method SayBox keeps whatever it held before.
			if (presentLevel.ID == "TUTORIAL1")
			{
				TutorialProgress = 0;
				
				SpawnUnit("Warrior", 0, new Point(1, 1));
			}
			
			// TUTORIAL2 gives the player three units and spawns no opposing units at all. Two of
			// them stand diagonally adjacent at (5, 5) and (4, 4), and the third is far away on
			// the same row at (26, 5).
			if (presentLevel.ID == "TUTORIAL2")
			{
				TutorialProgress = 0;
				SayBox = "Welcome to the second tutorial.\\n\\n Move one of your soldiers onto a water tile. You will find out that water is difficult to cross but on the other hand, you can easily see across.";
				
				SpawnUnit("Warrior", 0, new Point(5, 5));
				SpawnUnit("Archer", 0, new Point(4, 4));
				SpawnUnit("Warrior", 0, new Point(26, 5));
					
			}
			
			if (presentLevel.ID == "TUTORIAL3")
			{
				TutorialProgress = 0;
				SayBox = "The unit you own is a Magician. Click on him, then try to attack the enemy monster. From the menu, choose Fireball.";
				
				SpawnUnit("Wizard", 0, new Point(4, 4));
					
					// The Monster at (7, 4) is on the Wizard's row, three columns east of (4, 4).
					// It is the nearest target for the attack the SayBox text asks for. The
					// archers and golem stand farther off, near the portal pair.
					SpawnUnit("Monster", 1, new Point(7, 4));
					SpawnUnit("Archer", 1, new Point(13, 13));
					SpawnUnit("Archer", 1, new Point(14, 13));
					SpawnUnit("Golem", 1, new Point(17, 10));
					
					// A second two-way portal pair, joining (16, 11) and (36, 11) on the same row;
					// each entry names the other's ID as its target.
					Objects.Add(new Objekt("Portal 1", "PORTAL1", imagePortal, Map[16][11], "PORTAL2"));
					Objects.Add(new Objekt("Portal 2", "PORTAL2", imagePortal, Map[36][11], "PORTAL1"));
					
			}
			
			// MEMORYSPEED fills the map with player units. Four fixed units come first. Then a
			// Warrior goes on every grass tile whose x and y are both multiples of 5 and that is
			// not already occupied. For example (0, 0), (5, 0) and (0, 5) are candidates, while
			// (1, 0) never is. How many warriors appear depends on how many grid points are grass.
			if (presentLevel.ID == "MEMORYSPEED")
			{
				TutorialProgress = 0;
				SayBox = "";
				
				SpawnUnit("Skeleton", 0, new Point(1, 1));
				SpawnUnit("Master Healer", 0, new Point(20, 30));
				SpawnUnit("Skeleton", 0, new Point(1, 3));
				SpawnUnit("God", 0, new Point(1, 2));
				
				// Of the four fixed positions, only (20, 30) lies on the multiple-of-5 grid.
				// Whether the loop skips that tile depends on its Occupied flag already being set
				// when the loop reaches it.
				for (int x = 0; x < MAPWIDTH; x++)
					for (int y = 0; y < MAPHEIGHT; y++)
						if (!Map[x][y].Occupied && Map[x][y].TypeName == "GRASS" && x % 5 == 0 && y % 5 == 0)
							SpawnUnit("Warrior", 0, new Point(x, y));
			}
			
			// TWOISLES gives the player two rows of five on row 4, at x 7 to 11 and x 49 to 53.
			// The opposing units form two clusters, one around x 7 to 15, y 15 to 26 and one
			// around x 44 to 55, y 17 to 26. All of them use the short spawn form with default
			// behaviour.
			if (presentLevel.ID == "TWOISLES")
			{
				TutorialProgress = 0;
				SayBox = "";
				
				// player's
				
				SpawnUnit("Wizard", 0, new Point(7, 4));
				SpawnUnit("Warrior", 0, new Point(8, 4));
				SpawnUnit("Warrior", 0, new Point(9, 4));
				SpawnUnit("Warrior", 0, new Point(10, 4));
				SpawnUnit("Warrior", 0, new Point(11, 4));
				
				SpawnUnit("Wizard", 0, new Point(49, 4));
				SpawnUnit("Archer", 0, new Point(50, 4));
				SpawnUnit("Archer", 0, new Point(51, 4));
				SpawnUnit("Archer", 0, new Point(52, 4));
				SpawnUnit("Archer", 0, new Point(53, 4));
				
				// AI's
				
				SpawnUnit("Archer", 1, new Point(8, 15));
				SpawnUnit("Monster", 1, new Point(13, 18));
				SpawnUnit("Archer", 1, new Point(10, 17));
				SpawnUnit("Monster", 1, new Point(12, 15));
				SpawnUnit("Archer", 1, new Point(9, 15));
				SpawnUnit("Monster", 1, new Point(7, 18));
				SpawnUnit("Archer", 1, new Point(14, 15));
				SpawnUnit("Monster", 1, new Point(15, 16));
				SpawnUnit("Archer", 1, new Point(8, 20));
				SpawnUnit("Golem", 1, new Point(13, 23));
				SpawnUnit("Archer", 1, new Point(10, 22));
				SpawnUnit("Archer", 1, new Point(12, 22));
				SpawnUnit("Archer", 1, new Point(9, 23));
				SpawnUnit("Archer", 1, new Point(7, 20));
				SpawnUnit("Golem", 1, new Point(14, 25));
				SpawnUnit("Golem", 1, new Point(15, 26));
				SpawnUnit("Archer", 1, new Point(44, 17));
				SpawnUnit("Skeleton", 1, new Point(47, 18));
				SpawnUnit("Archer", 1, new Point(50, 17));
				SpawnUnit("Skeleton", 1, new Point(52, 18));
				SpawnUnit("Skeleton", 1, new Point(53, 18));
				SpawnUnit("Skeleton", 1, new Point(51, 18));
				SpawnUnit("Archer", 1, new Point(54, 19));
				SpawnUnit("Monster", 1, new Point(55, 20));
				SpawnUnit("Skeleton", 1, new Point(44, 22));
				SpawnUnit("Golem", 1, new Point(47, 23));
				SpawnUnit("Skeleton", 1, new Point(50, 24));
				SpawnUnit("Skeleton", 1, new Point(52, 23));
				SpawnUnit("Archer", 1, new Point(53, 25));
				SpawnUnit("Archer", 1, new Point(51, 26));
				SpawnUnit("Golem", 1, new Point(54, 25));
				SpawnUnit("Golem", 1, new Point(55, 26));
			}
			
			// From this block to the end of the level blocks, neither TutorialProgress nor SayBox
			// is assigned, so both keep the values they had when this method was called.
			// INVESTIGATE places five player units around (7, 9) and opposing wolves, monsters and
			// bandits farther south.
			if (presentLevel.ID == "INVESTIGATE")
			{
				SpawnUnit("Warrior", 0, new Point(7, 8));
				SpawnUnit("Archer", 0, new Point(6, 9));
				SpawnUnit("Archer", 0, new Point(8, 9));
				SpawnUnit("Master Healer", 0, new Point(7, 9));
				SpawnUnit("Warrior", 0, new Point(9, 9));
				
				// Wolves cluster in the south-west, between y 32 and 40; the three bandits stand
				// in a row at y 48, x 29 to 31.
				SpawnUnit("Wolf", 1, new Point(8, 32));
				SpawnUnit("Wolf", 1, new Point(4, 33));
				SpawnUnit("Wolf", 1, new Point(11, 35));
				SpawnUnit("Wolf", 1, new Point(12, 38));
				SpawnUnit("Wolf", 1, new Point(12, 39));
				SpawnUnit("Wolf", 1, new Point(12, 40));
				SpawnUnit("Wolf", 1, new Point(6, 39));
				SpawnUnit("Wolf", 1, new Point(6, 40));
				SpawnUnit("Monster", 1, new Point(24, 26));
				SpawnUnit("Monster", 1, new Point(25, 27));
				SpawnUnit("Monster", 1, new Point(26, 28));
				SpawnUnit("Monster", 1, new Point(25, 27));
				SpawnUnit("Monster", 1, new Point(24, 26));
				SpawnUnit("Monster", 1, new Point(12, 23));
				SpawnUnit("Monster", 1, new Point(25, 33));
				SpawnUnit("Bandit", 1, new Point(29, 48));
				SpawnUnit("Bandit", 1, new Point(30, 48));
				SpawnUnit("Bandit", 1, new Point(31, 48));
			}
			
			// CAVE assigns most opposing units an explicit AIType and label, chosen per cluster.
			// The two at (17, 10) and (17, 13) are Idle, the group at x 33 to 34 is Normal, and
			// the clusters farther east and south are Defensive. A six-unit Idle ring stands
			// around the Idle priest at (39, 36).
			if (presentLevel.ID == "CAVE")
			{
				// player's
				SpawnUnit("Red Battlemage", 0, new Point(6, 8), AIType.Normal, "Red Battlemage");
				SpawnUnit("Warrior", 0, new Point(6, 6));
				SpawnUnit("Warrior", 0, new Point(6, 9));
				SpawnUnit("Archer", 0, new Point(5, 6));
				SpawnUnit("Archer", 0, new Point(5, 7));
				SpawnUnit("Archer", 0, new Point(5, 8));
				SpawnUnit("Archer", 0, new Point(5, 9));
				
				// AI's
				SpawnUnit("Bandit", 1, new Point(17, 10), AIType.Idle, "Bandit Cave guard");
				SpawnUnit("Bandit", 1, new Point(17, 13), AIType.Idle, "Bandit Cave guard");
				
				SpawnUnit("Bandit", 1, new Point(33, 10), AIType.Normal, "Bandit");
				SpawnUnit("Bandit", 1, new Point(34, 10), AIType.Normal, "Bandit");
				SpawnUnit("Bandit", 1, new Point(33, 11), AIType.Normal, "Bandit");
				SpawnUnit("Bandit", 1, new Point(34, 11), AIType.Normal, "Bandit");
				SpawnUnit("Archer", 1, new Point(33, 12), AIType.Normal, "Bandit");
				SpawnUnit("Archer", 1, new Point(34, 12), AIType.Normal, "Bandit");
				SpawnUnit("Dark Ghost", 1, new Point(33, 13), AIType.Normal, "Evil Spirit");
				
				SpawnUnit("Water Elemental", 1, new Point(32, 19));
				SpawnUnit("Water Elemental", 1, new Point(32, 21));
				
				// Defensive units are spread over the east of the map, from x 43 to 57 and rows 13
				// to 18.
				SpawnUnit("Bandit", 1, new Point(48, 14), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(43, 16), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(46, 18), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(50, 18), AIType.Defensive, "Archer");
				SpawnUnit("Bandit", 1, new Point(56, 14), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(57, 14), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(57, 13), AIType.Defensive, "Archer");
				
				SpawnUnit("Dark Ghost", 1, new Point(44, 18), AIType.Defensive, "Bandit");
				SpawnUnit("Dark Ghost", 1, new Point(45, 18), AIType.Defensive, "Bandit");
				SpawnUnit("Dark Ghost", 1, new Point(46, 18), AIType.Defensive, "Bandit");
				
				SpawnUnit("Dark Ghost", 1, new Point(2, 22), AIType.Defensive, "Bandit");
				SpawnUnit("Dark Ghost", 1, new Point(2, 23), AIType.Defensive, "Bandit");
				SpawnUnit("Dark Ghost", 1, new Point(2, 24), AIType.Defensive, "Bandit");
				
				SpawnUnit("Water Elemental", 1, new Point(27, 30));
				SpawnUnit("Water Elemental", 1, new Point(28, 30));
				SpawnUnit("Water Elemental", 1, new Point(29, 30));
				
				SpawnUnit("Bandit", 1, new Point(49, 35), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(53, 38), AIType.Defensive, "Bandit");
				SpawnUnit("Bandit", 1, new Point(55, 33), AIType.Defensive, "Bandit");
				
				SpawnUnit("Bandit", 1, new Point(27, 35), AIType.Normal, "Bandit");
				SpawnUnit("Bandit", 1, new Point(28, 35), AIType.Normal, "Bandit");
				
				// Six Idle units form two columns, x 36 and x 42, over rows 34 to 36. The priest
				// at (39, 36) stands between them on the bottom row.
				SpawnUnit("Bandit", 1, new Point(36, 34), AIType.Idle, "Bandit Chief");
				SpawnUnit("Bandit", 1, new Point(36, 35), AIType.Idle, "Bandit Chief");
				SpawnUnit("Bandit", 1, new Point(36, 36), AIType.Idle, "Bandit Chief");
				SpawnUnit("Bandit", 1, new Point(42, 34), AIType.Idle, "Bandit Chief");
				SpawnUnit("Bandit", 1, new Point(42, 35), AIType.Idle, "Bandit Chief");
				SpawnUnit("Bandit", 1, new Point(42, 36), AIType.Idle, "Bandit Chief");
				
				SpawnUnit("Arch Priest of Baa", 1, new Point(39, 36), AIType.Idle, "Arch Priest of Baa");
				
				// items
				Objects.Add(new Objekt("Ancient Star", "ANCIENTSTAR", imageAncientStar, Map[45][29-7]));
				// 29-7 is row 22, so the star is at (45, 22). That tile's Shrouded flag is cleared
				// straight after the star is placed, so it starts uncovered without any unit
				// nearby.
				Map[45][29-7].Shrouded = false;
				
				// portals
				Objects.Add(new Objekt("Portal", "PORTAL1", imagePortal, Map[5][17], "PORTAL2"));
				Objects.Add(new Objekt("Portal", "PORTAL2", imagePortal, Map[2][28], "PORTAL1"));
			}
			
			// ANCIENT gives the player eight units packed into x 1 to 4, y 1 to 2. Several
			// opposing coordinates are written as 29 minus an offset. 29-16 is 13, so the first
			// three skeletons stand at (19, 13), (19, 14) and (19, 15).
			if (presentLevel.ID == "ANCIENT")
			{
				// player units
				
				SpawnUnit("Master Healer", 0, new Point(1, 1));
				SpawnUnit("Red Battlemage", 0, new Point(1, 2));
				SpawnUnit("Archer", 0, new Point(2, 1));
				SpawnUnit("Archer", 0, new Point(2, 2));
				SpawnUnit("Archer", 0, new Point(3, 1));
				SpawnUnit("Warrior", 0, new Point(3, 2));
				SpawnUnit("Warrior", 0, new Point(4, 1));
				SpawnUnit("Warrior", 0, new Point(4, 2));
				
				// AI guards
				// eyes
				SpawnUnit("Skeleton", 1, new Point(19, 29-16));
				SpawnUnit("Skeleton", 1, new Point(19, 29-15));
				SpawnUnit("Skeleton", 1, new Point(19, 29-14));
				
				SpawnUnit("Skeleton", 1, new Point(24, 27));
				SpawnUnit("Skeleton", 1, new Point(23, 27));
				SpawnUnit("Skeleton", 1, new Point(23, 26));
				SpawnUnit("Skeleton", 1, new Point(24, 26));
				
				// fear ones
				SpawnUnit("Skeleton", 1, new Point(24, 18));
				SpawnUnit("Skeleton", 1, new Point(25, 17));
				SpawnUnit("Skeleton", 1, new Point(24, 16));
				
				// other
				SpawnUnit("Skeleton", 1, new Point(25, 27));
				SpawnUnit("Skeleton", 1, new Point(26, 27));
				SpawnUnit("Skeleton", 1, new Point(25, 26));
				SpawnUnit("Skeleton", 1, new Point(26, 26));
				
				// Ark guards
				SpawnUnit("Skeleton", 1, new Point(12, 31), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(13, 31), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(12, 30), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(11, 30), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(11, 31), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(16, 30), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(16, 31), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(13, 30), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(13, 33), AIType.Defensive, "Skeletal King");
				SpawnUnit("Skeleton", 1, new Point(14, 31), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(15, 31), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(14, 30), AIType.Defensive, "High Guard");
				SpawnUnit("Skeleton", 1, new Point(15, 30), AIType.Defensive, "High Guard");
				
				// fire elementals
				SpawnUnit("Fire Elemental", 1, new Point(21, 17));
				SpawnUnit("Fire Elemental", 1, new Point(21, 17));
				SpawnUnit("Fire Elemental", 1, new Point(21, 24));
				
				SpawnUnit("Skeleton", 1, new Point(13, 13));
				SpawnUnit("Skeleton", 1, new Point(19, 16));
				SpawnUnit("Skeleton", 1, new Point(20, 16));
				
				// flag
				Objects.Add(new Objekt("Flag", "FLAG", imageFlag, Map[31][31]));
				// lay spell of vision on Guardian's Ark entrance
				FieldOfVision(Map[31][31], 70, false, null);
				// The flag tile (31, 31) is uncovered in two ways: FieldOfVision is called from it
				// with 70, and its own Shrouded flag is cleared. (13, 33) gets the same treatment
				// with 17, in the opposite order. Both tiles therefore start visible whatever
				// FieldOfVision does to its centre node.
				Map[31][31].Shrouded = false;
				// ... and Prime Calculator Room
				Map[13][33].Shrouded = false;
				FieldOfVision(Map[13][33], 17, false, null);
			}
			
			// The four Standing Stones form a cycle rather than pairs. Each one's last argument
			// names the next ID: PORTAL1 to PORTAL2 to PORTAL3 to PORTAL4 and back to PORTAL1.
			// Adding or removing a stone means rewiring the target of the stone before it.
			if (presentLevel.ID == "FOREST")
			{
				// portals
				Objects.Add(new Objekt("Standing Stone", "PORTAL1", imagePortal, Map[32][18], "PORTAL2"));
				Objects.Add(new Objekt("Standing Stone", "PORTAL2", imagePortal, Map[11][45], "PORTAL3"));
				Objects.Add(new Objekt("Standing Stone", "PORTAL3", imagePortal, Map[35][49], "PORTAL4"));
				Objects.Add(new Objekt("Standing Stone", "PORTAL4", imagePortal, Map[35][37], "PORTAL1"));
				
				// player's units
				SpawnUnit("Master Healer", 0, new Point(3, 4));
				// The player's twelve units mostly start around x 3 to 5, y 4 to 6, with two
				// warriors at y 12 and two more at y 5 farther east.
				SpawnUnit("Red Battlemage", 0, new Point(4, 4));
				SpawnUnit("Archer", 0, new Point(5, 4));
				SpawnUnit("Archer", 0, new Point(3, 5));
				SpawnUnit("Archer", 0, new Point(4, 5));
				SpawnUnit("Warrior", 0, new Point(3, 6));
				SpawnUnit("Warrior", 0, new Point(4, 6));
				SpawnUnit("Knight", 0, new Point(5, 6));
				SpawnUnit("Warrior", 0, new Point(1, 12));
				SpawnUnit("Warrior", 0, new Point(3, 12));
				SpawnUnit("Warrior", 0, new Point(11, 5));
				SpawnUnit("Warrior", 0, new Point(13, 5));
				
				// AI's units
				SpawnUnit("Armored Warrior", 1, new Point(49, 29-2), AIType.Defensive, "High Guard");
				// Together with the spawn above, nine Armored Warriors fill rows 27 and 26 (29-2
				// and 29-3) from x 49 to 53. The only gap is (51, 26). All of them are Defensive
				// and share one label.
				SpawnUnit("Armored Warrior", 1, new Point(50, 29-2), AIType.Defensive, "High Guard");
				SpawnUnit("Armored Warrior", 1, new Point(49, 29-3), AIType.Defensive, "High Guard");
				SpawnUnit("Armored Warrior", 1, new Point(50, 29-3), AIType.Defensive, "High Guard");
				SpawnUnit("Armored Warrior", 1, new Point(51, 29-2), AIType.Defensive, "High Guard");
				
				SpawnUnit("Arch Priest of Baa", 1, new Point(52, 24), AIType.Defensive, "Arch Priest of Baa");
				// Tile (51, 24), beside the priest spawned at (52, 24), starts uncovered.
				Map[51][24].Shrouded = false;
				SpawnUnit("Armored Warrior", 1, new Point(52, 29-2), AIType.Defensive, "High Guard");
				SpawnUnit("Armored Warrior", 1, new Point(53, 29-2), AIType.Defensive, "High Guard");
				SpawnUnit("Armored Warrior", 1, new Point(52, 29-3), AIType.Defensive, "High Guard");
				SpawnUnit("Armored Warrior", 1, new Point(53, 29-3), AIType.Defensive, "High Guard");
				
				// Four warriors with default behaviour in a small group at x 50 to 51, y 42 to 44.
				SpawnUnit("Warrior", 1, new Point(50, 42));
				SpawnUnit("Warrior", 1, new Point(51, 43));
				SpawnUnit("Warrior", 1, new Point(50, 43));
				SpawnUnit("Warrior", 1, new Point(50, 44));
				
				
				// wolf pack
				List<Node> WolfLocations = new List<Node>();
				
				// Collects every tree tile that lies at least one tile from each map edge and
				// whose four orthogonal neighbours are also trees. The edge test comes before the
				// neighbour lookups in the && chain, so Map[n.X - 1] and Map[n.X + 1] are only
				// read when both exist.
				foreach (List<Node> ln in Map)
				{
					foreach (Node n in ln)
					{
						if (n.TypeName == "TREES" &&
							n.X > 0 && n.Y > 0 && n.X < MAPWIDTH - 1 && n.Y < MAPHEIGHT - 1 &&
							Map[n.X - 1][n.Y].TypeName == "TREES" &&
							Map[n.X + 1][n.Y].TypeName == "TREES" &&
							Map[n.X][n.Y - 1].TypeName == "TREES" &&
							Map[n.X][n.Y + 1].TypeName == "TREES")
							WolfLocations.Add(n);
					}
				}
				
				// Ten packs are placed, each at a centre drawn afresh from WolfLocations.
				for (int iqw = 0; iqw < 10; iqw++)
				{
					// rgen.Next(0, Count) returns an index from 0 to Count - 1, since the upper
					// bound is exclusive. The same centre can be drawn more than once over the ten
					// iterations.
					int QuantTemp = rgen.Next(0, WolfLocations.Count);
					// Each draw places five Defensive wolves in a plus shape: the centre and its
					// four orthogonal neighbours. Because the scan only accepted centres away from
					// every edge with tree neighbours, all five tiles are on the map and are
					// trees. For example, centre (10, 20) gives wolves at (10, 20), (9, 20), (10,
					// 19), (10, 21) and (11, 20).
					SpawnUnit("Wolf", 1, new Point(WolfLocations[QuantTemp].X, WolfLocations[QuantTemp].Y), AIType.Defensive, "Pack wolf");
					SpawnUnit("Wolf", 1, new Point(WolfLocations[QuantTemp].X - 1, WolfLocations[QuantTemp].Y), AIType.Defensive, "Pack wolf");
					SpawnUnit("Wolf", 1, new Point(WolfLocations[QuantTemp].X, WolfLocations[QuantTemp].Y - 1), AIType.Defensive, "Pack wolf");
					SpawnUnit("Wolf", 1, new Point(WolfLocations[QuantTemp].X, WolfLocations[QuantTemp].Y + 1), AIType.Defensive, "Pack wolf");
					SpawnUnit("Wolf", 1, new Point(WolfLocations[QuantTemp].X + 1, WolfLocations[QuantTemp].Y), AIType.Defensive, "Pack wolf");
				}
			}
			
			// WHIRLWELL mixes plain coordinates with the 29-minus form; for example (2, 29-23) is
			// (2, 6). The opposing side is split by behaviour. Defensive skeleton and ghost blocks
			// stand at rows 15 to 19. An Aggressive group sits near the bottom rows. Two Fire
			// Elementals are Normal, and a block of Normal Thugs stands on the east side.
			if (presentLevel.ID == "WHIRLWELL")
			{
				// player's units
				SpawnUnit("Master Healer", 0, new Point(2, 29-23));
				SpawnUnit("Red Battlemage", 0, new Point(2, 29-22));
				SpawnUnit("Druid", 0, new Point(2, 29-21));
				SpawnUnit("Warrior", 0, new Point(4, 9));
				SpawnUnit("Warrior", 0, new Point(6, 9));
				SpawnUnit("Archer", 0, new Point(4, 29-24));
				SpawnUnit("Paladin", 0, new Point(6, 29-24));
				SpawnUnit("Archer", 0, new Point(8, 29-23));
				SpawnUnit("Archer", 0, new Point(9, 8));
				SpawnUnit("Red Battlemage", 0, new Point(7, 9));
				
				// AI's units
				SpawnUnit("Skeleton", 1, new Point(6, 29-14), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(7, 29-14), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(8, 29-14), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(6, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(7, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(8, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(7, 29-11), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(8, 29-11), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(9, 29-11), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(7, 29-10), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(8, 29-10), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(9, 29-10), AIType.Defensive, "Skeleton");
				
				SpawnUnit("Dark Ghost", 1, new Point(17, 29-14), AIType.Defensive, "Dark Ghost");
				SpawnUnit("Dark Ghost", 1, new Point(18, 29-14), AIType.Defensive, "Dark Ghost");
				SpawnUnit("Skeleton", 1, new Point(17, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(18, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(19, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(20, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(21, 29-13), AIType.Defensive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(20, 29-24), AIType.Defensive, "Skeleton");
				
				SpawnUnit("Dark Ghost", 1, new Point(23, 29-22), AIType.Defensive, "Dark Ghost");
				SpawnUnit("Skeleton", 1, new Point(18, 7), AIType.Defensive, "Skeleton");
				
				// The Aggressive group occupies x 10 to 12 on rows 25 to 28 (29-4 to 29-1). One
				// Dark Wizard from it starts well away, at (13, 19).
				SpawnUnit("Skeleton", 1, new Point(10, 29-4), AIType.Aggressive, "Skeleton");
				SpawnUnit("Skeleton", 1, new Point(11, 29-3), AIType.Aggressive, "Skeleton");
				SpawnUnit("Dark Ghost", 1, new Point(11, 29-2), AIType.Aggressive, "Dark Ghost");
				SpawnUnit("Skeleton", 1, new Point(10, 29-1), AIType.Aggressive, "Skeleton");
				SpawnUnit("Dark Wizard", 1, new Point(12, 29-1), AIType.Aggressive, "Dark Wizard");
				SpawnUnit("Dark Wizard", 1, new Point(13, 19), AIType.Aggressive, "Dark Wizard");
				SpawnUnit("Dark Ghost", 1, new Point(11, 29-1), AIType.Aggressive, "Dark Ghost");
				
				SpawnUnit("Fire Elemental", 1, new Point(9, 29-8), AIType.Normal, "Fire Elemental");
				SpawnUnit("Fire Elemental", 1, new Point(8, 22), AIType.Normal, "Fire Elemental");
				
				// Fifteen Normal units labelled Thug fill a 3 by 5 block, x 39 to 41 and rows 23
				// to 27 (29-6 to 29-2).
				SpawnUnit("Bandit", 1, new Point(39, 29-3), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(40, 29-3), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(41, 29-3), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(39, 29-2), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(40, 29-2), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(41, 29-2), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(39, 29-4), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(40, 29-4), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(41, 29-4), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(39, 29-5), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(40, 29-5), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(41, 29-5), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(39, 29-6), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(40, 29-6), AIType.Normal, "Thug");
				SpawnUnit("Bandit", 1, new Point(41, 29-6), AIType.Normal, "Thug");
			}
			
			// NOVANYALO spreads the player's units in groups around the map and uncovers a central
			// cave block. It adds fixed guardian groups and ten randomly placed opposing units. It
			// then scales the turn count to survive by difficulty.
			if (presentLevel.ID == "NOVANYALO")
			{
				#region player units
				
				SpawnUnit("Master Healer", 0, new Point(5, 29-13));
				SpawnUnit("Master Healer", 0, new Point(5, 29-11));
				
				// Two player Armored Warriors share a label and use Normal behaviour, at (8, 15)
				// and (12, 15).
				SpawnUnit("Armored Warrior", 0, new Point(8, 29-14), AIType.Normal, "Library Guardian");
				SpawnUnit("Armored Warrior", 0, new Point(12, 29-14), AIType.Normal, "Library Guardian");
				
				// down
				SpawnUnit("Red Battlemage", 0, new Point(11, 29-1));
				// 29-1 and 29 place this group on rows 28 and 29, in columns 9 to 11.
				SpawnUnit("Red Battlemage", 0, new Point(11, 29));
				SpawnUnit("Archer", 0, new Point(10, 29-1));
				SpawnUnit("Archer", 0, new Point(10, 29));
				SpawnUnit("Archer", 0, new Point(9, 29-1));
				SpawnUnit("Archer", 0, new Point(9, 29));
				
				// right up
				SpawnUnit("Druid", 0, new Point(11, 29-24));
				// 29-24 and 29-23 are rows 5 and 6, so this group of druids and knights fills x 9
				// to 11 on those two rows.
				SpawnUnit("Druid", 0, new Point(11, 29-23));
				SpawnUnit("Knight", 0, new Point(10, 29-24));
				SpawnUnit("Knight", 0, new Point(10, 29-23));
				SpawnUnit("Knight", 0, new Point(9, 29-24));
				SpawnUnit("Knight", 0, new Point(9, 29-23));
				
				// right down
				SpawnUnit("Warrior", 0, new Point(21, 16));
				SpawnUnit("Warrior", 0, new Point(21, 29-11));
				
				SpawnUnit("Paladin", 0, new Point(9, 21));
				SpawnUnit("Paladin", 0, new Point(11, 21));
				
				// center caves
				Map[9][9].Shrouded = false;
				// With the line above, these clear Shrouded on a block three tiles wide (x 9 to
				// 11) and six tall (y 9 to 14), eighteen tiles in all.
				Map[10][9].Shrouded = false;
				Map[11][9].Shrouded = false;
				Map[9][10].Shrouded = false;
				Map[10][10].Shrouded = false;
				Map[11][10].Shrouded = false;
				Map[9][11].Shrouded = false;
				Map[10][11].Shrouded = false;
				Map[11][11].Shrouded = false;
				Map[9][12].Shrouded = false;
				Map[10][12].Shrouded = false;
				Map[11][12].Shrouded = false;
				Map[9][13].Shrouded = false;
				Map[10][13].Shrouded = false;
				Map[11][13].Shrouded = false;
				Map[9][14].Shrouded = false;
				Map[10][14].Shrouded = false;
				Map[11][14].Shrouded = false;
				
				#endregion
				
				#region AI units
				
				// Two guardian groups of five, each with one Bandit set two columns east of a
				// vertical line of four Armored Warriors: x 44 over rows 9 to 12, and x 39 over
				// rows 29 to 32.
				SpawnUnit("Bandit", 1, new Point(46, 10), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(44, 9), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(44, 10), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(44, 11), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(44, 12), AIType.Defensive, "Oasis Guardian");
				
				SpawnUnit("Bandit", 1, new Point(41, 30), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(39, 29), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(39, 30), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(39, 31), AIType.Defensive, "Oasis Guardian");
				SpawnUnit("Armored Warrior", 1, new Point(39, 32), AIType.Defensive, "Oasis Guardian");
				
				//spawn north
				for (int ugr = 0; ugr < 10; ugr++)
				{
					// Ten extra opposing units go on random tiles. Next's upper bound is
					// exclusive, so x runs from 38 to 57 and y from 1 to 37. The type list repeats
					// names to weight the draw. Of its ten entries, five are Bandit, two Archer,
					// two Fire Elemental and one Red Battlemage, so a Bandit comes up half the
					// time.
					int QuantX = rgen.Next(38, 58);
					int QuantY = rgen.Next(1, 38);
					string[] nstr = new string[] { "Bandit", "Archer", "Fire Elemental", "Bandit", "Bandit", "Bandit", "Archer", "Red Battlemage", "Bandit", "Fire Elemental" };
					string quantstring = nstr[rgen.Next(0, nstr.Length)];
					// Each unit is built with new Unit from UnitTypes[name] and the chosen node,
					// then handed to ForceSpawnUnit instead of going through SpawnUnit with a
					// Point. UnitTypes must contain every name in the list above for the lookup to
					// succeed.
					ForceSpawnUnit(new Unit(quantstring, UnitTypes[quantstring], Map[QuantX][QuantY], 1));
				}
				
				// Two stars at (40, 30) and (45, 10), each next to one of the guardian groups;
				// both tiles are uncovered just below.
				Objects.Add(new Objekt("Ancient Star", "ANCIENTSTAR", imageAncientStar, Map[40][30]));
				Objects.Add(new Objekt("Ancient Star", "ANCIENTSTAR", imageAncientStar, Map[45][29-19]));
				
				Map[40][30].Shrouded = false;
				Map[45][29-19].Shrouded = false;
				
				// The survival turn count starts from the base value and is scaled by difficulty.
				// Easy uses 0.8, Difficult 1.2 and TrueMaster 1.4, and any other difficulty keeps
				// the base. The cast to int drops any fraction. For example, a base of 10 gives 8
				// on Easy and 12 on Difficult, and a base of 7 on Easy gives 5.6, stored as 5.
				RealTurnsToSurviveInNoVanyalo = TurnsToSurviveInNoVanyalo;
				
				if (Difficulty == DifficultyLevel.Easy)
					RealTurnsToSurviveInNoVanyalo = (int)(RealTurnsToSurviveInNoVanyalo * 0.8f);
				
				if (Difficulty == DifficultyLevel.Difficult)
					RealTurnsToSurviveInNoVanyalo = (int)(RealTurnsToSurviveInNoVanyalo * 1.2f);
				
				if (Difficulty == DifficultyLevel.TrueMaster)
					RealTurnsToSurviveInNoVanyalo = (int)(RealTurnsToSurviveInNoVanyalo * 1.4f);
				
				#endregion
			}
			
			// DESERT gives the player fifteen units in five columns of three at x 20 to 22 and x
			// 25 to 26, rows 34 to 36. It places a statue, four spell devices and a star, then
			// fills skeleton, ghost and elemental bases. It adds SingleMinded bandits in the
			// south-west and scales a sandstorm turn count by difficulty.
			if (presentLevel.ID == "DESERT")
			{
				SpawnUnit("Warrior", 0, new Point(20, 34));
				SpawnUnit("Archer", 0, new Point(20, 35));
				SpawnUnit("Warrior", 0, new Point(20, 36));
				
				SpawnUnit("Archer", 0, new Point(21, 34));
				SpawnUnit("Archer", 0, new Point(21, 35));
				SpawnUnit("Red Battlemage", 0, new Point(21, 36));
				
				SpawnUnit("Master Healer", 0, new Point(22, 34));
				SpawnUnit("Master Healer", 0, new Point(22, 35));
				SpawnUnit("Druid", 0, new Point(22, 36));
				
				SpawnUnit("Armored Warrior", 0, new Point(25, 34));
				SpawnUnit("Armored Warrior", 0, new Point(25, 35));
				SpawnUnit("Warrior", 0, new Point(25, 36));
				
				SpawnUnit("Paladin", 0, new Point(26, 34));
				SpawnUnit("Red Battlemage", 0, new Point(26, 35));
				SpawnUnit("Armored Warrior", 0, new Point(26, 36));
				
				Objects.Add(new Objekt("Ancient Skeleton Statue", "STATUE", imageLichStatue, Map[12][29-4]));
				// Four objects share the ID DEVICE, placed at (9, 5), (46, 23), (45, 38) and (48,
				// 17). The star at (44, 6) is uncovered straight away.
				Objects.Add(new Objekt("Spell Device", "DEVICE", imageSpellDevice, Map[9][29-24]));
				Objects.Add(new Objekt("Spell Device", "DEVICE", imageSpellDevice, Map[46][29-6]));
				Objects.Add(new Objekt("Spell Device", "DEVICE", imageSpellDevice, Map[45][38]));
				Objects.Add(new Objekt("Spell Device", "DEVICE", imageSpellDevice, Map[48][29-12]));
				Objects.Add(new Objekt("Ancient Star", "ANCIENTSTAR", imageAncientStar, Map[44][29-23]));
				Map[44][29-23].Shrouded = false;
				
				// big desert
				
				SpawnUnit("Fire Elemental", 1, new Point(10, 29-19));
				SpawnUnit("Fire Elemental", 1, new Point(15, 29-24));
				SpawnUnit("Fire Elemental", 1, new Point(13, 29-16));
				
				// bases
				
				SpawnUnit("Skeleton", 1, new Point(23, 29));
				SpawnUnit("Skeleton", 1, new Point(23, 26));
				SpawnUnit("Skeleton", 1, new Point(16, 21));
				
				SpawnUnit("Skeleton", 1, new Point(28, 31));
				SpawnUnit("Skeleton", 1, new Point(27, 27));
				SpawnUnit("Skeleton", 1, new Point(27, 28));
				SpawnUnit("Dark Ghost", 1, new Point(28, 28));
				
				SpawnUnit("Skeleton", 1, new Point(30, 23));
				SpawnUnit("Skeleton", 1, new Point(31, 23));
				SpawnUnit("Skeleton", 1, new Point(32, 23));
				
				SpawnUnit("Skeleton", 1, new Point(39, 25));
				SpawnUnit("Dark Ghost", 1, new Point(39, 26));
				SpawnUnit("Skeleton", 1, new Point(39, 27));
				
				SpawnUnit("Dark Ghost", 1, new Point(38, 34));
				SpawnUnit("Skeleton", 1, new Point(39, 34));
				SpawnUnit("Skeleton", 1, new Point(40, 34));
				SpawnUnit("Skeleton", 1, new Point(41, 34));
				SpawnUnit("Dark Ghost", 1, new Point(42, 34));
				SpawnUnit("Skeleton", 1, new Point(43, 34));
				
				SpawnUnit("Dark Ghost", 1, new Point(40, 21));
				SpawnUnit("Skeleton", 1, new Point(41, 21));
				
				SpawnUnit("Dark Ghost", 1, new Point(33, 14));
				SpawnUnit("Dark Ghost", 1, new Point(34, 14));
				
				SpawnUnit("Dark Ghost", 1, new Point(38, 32));
				SpawnUnit("Dark Ghost", 1, new Point(35, 30));
				
				// Two parallel rows, y 25 and y 27, from x 43 to 46, each starting with a ghost
				// followed by three skeletons.
				SpawnUnit("Dark Ghost", 1, new Point(43, 25));
				SpawnUnit("Dark Ghost", 1, new Point(43, 27));
				SpawnUnit("Skeleton", 1, new Point(44, 25));
				SpawnUnit("Skeleton", 1, new Point(44, 27));
				SpawnUnit("Skeleton", 1, new Point(45, 25));
				SpawnUnit("Skeleton", 1, new Point(45, 27));
				SpawnUnit("Skeleton", 1, new Point(46, 25));
				SpawnUnit("Skeleton", 1, new Point(46, 27));
				
				SpawnUnit("Water Elemental", 1, new Point(47, 29-15));
				SpawnUnit("Water Elemental", 1, new Point(48, 29-15));
				SpawnUnit("Water Elemental", 1, new Point(47, 29-14));
				SpawnUnit("Water Elemental", 1, new Point(48, 29-14));
				
				SpawnUnit("Skeleton", 1, new Point(42, 29-10));
				SpawnUnit("Skeleton", 1, new Point(43, 29-10));
				SpawnUnit("Skeleton", 1, new Point(44, 29-10));
				SpawnUnit("Skeleton", 1, new Point(45, 29-10));
				SpawnUnit("Skeleton", 1, new Point(46, 29-10));
				
				// bandits
				
				SpawnUnit("Bandit", 1, new Point(2, 44), AIType.SingleMinded, "Bandit");
				SpawnUnit("Bandit", 1, new Point(2, 46), AIType.SingleMinded, "Bandit");
				SpawnUnit("Bandit", 1, new Point(3, 44), AIType.SingleMinded, "Bandit");
				SpawnUnit("Bandit", 1, new Point(3, 46), AIType.SingleMinded, "Bandit");
				
				SpawnUnit("Bandit", 1, new Point(5, 43), AIType.SingleMinded, "Armored Warrior");
				SpawnUnit("Bandit", 1, new Point(6, 43), AIType.SingleMinded, "Armored Warrior");
				SpawnUnit("Bandit", 1, new Point(5, 47), AIType.SingleMinded, "Armored Warrior");
				SpawnUnit("Bandit", 1, new Point(6, 47), AIType.SingleMinded, "Armored Warrior");
				
				// Clears Shrouded on x 0 to 12 and y 40 to 48, which is 13 times 9, or 117 tiles.
				// The bandit group starts visible because of it.
				for (int x = 0; x < 13; x++)
					for (int y = 40; y < 49; y++)
						Map[x][y].Shrouded = false;
				
				
				// Same difficulty scaling as in NOVANYALO, applied to the sandstorm count: Easy
				// 0.8, Difficult 1.2, TrueMaster 1.4, other levels unchanged, with the fraction
				// dropped by the int cast.
				RealTurnsToSurviveInSandstorm = TurnsToSurviveInSandStorm;
				
				if (Difficulty == DifficultyLevel.Easy)
					RealTurnsToSurviveInSandstorm = (int)(RealTurnsToSurviveInSandstorm * 0.8f);
				
				if (Difficulty == DifficultyLevel.Difficult)
					RealTurnsToSurviveInSandstorm = (int)(RealTurnsToSurviveInSandstorm * 1.2f);
				
				if (Difficulty == DifficultyLevel.TrueMaster)
					RealTurnsToSurviveInSandstorm = (int)(RealTurnsToSurviveInSandstorm * 1.4f);
			}
			
			// BATTLEFIELD gives the player a mixed force, with a small bonus on lower
			// difficulties. It places fixed Defensive and Provoked opposing groups. It then builds
			// randomised nine-unit packs whose number and behaviour depend on difficulty. Finally
			// it uncovers the whole map.
			if (presentLevel.ID == "BATTLEFIELD")
			{
				// Player's units
				SpawnUnit("Armored Warrior", 0, new Point(1, 29-0));
				SpawnUnit("Archer", 0, new Point(2, 29-0));
				SpawnUnit("Archer", 0, new Point(7, 33));
				SpawnUnit("Paladin", 0, new Point(7, 36));
				SpawnUnit("Paladin", 0, new Point(5, 37));
				SpawnUnit("Paladin", 0, new Point(5, 36));
				// The three extra Armored Warriors are skipped on Difficult and TrueMaster, so
				// only the other difficulties get them.
				if (Difficulty != DifficultyLevel.TrueMaster && Difficulty != DifficultyLevel.Difficult)
				{
					SpawnUnit("Armored Warrior", 0, new Point(3, 38));
					SpawnUnit("Armored Warrior", 0, new Point(4, 38));
					SpawnUnit("Armored Warrior", 0, new Point(5, 38));
				}
				SpawnUnit("Red Battlemage", 0, new Point(3, 36));
				SpawnUnit("Master Healer", 0, new Point(4, 36));
				SpawnUnit("Master Healer", 0, new Point(4, 37));
				SpawnUnit("Druid", 0, new Point(3, 37));
				// Four Water-Folk Soldiers and two Water Elementals fill a 3 by 2 block at x 17 to
				// 19, rows 32 and 33, all owned by the player.
				SpawnUnit("Water-Folk Soldier", 0, new Point(17, 32));
				SpawnUnit("Water-Folk Soldier", 0, new Point(18, 32));
				SpawnUnit("Water Elemental", 0, new Point(19, 32));
				SpawnUnit("Water Elemental", 0, new Point(17, 33));
				SpawnUnit("Water-Folk Soldier", 0, new Point(18, 33));
				SpawnUnit("Water-Folk Soldier", 0, new Point(19, 33));
				// A labelled druid at (11, 34) between two labelled Armored Warriors, all on the
				// player's side with Normal behaviour.
				SpawnUnit("Druid", 0, new Point(11, 34), AIType.Normal, "Salldronin");
				SpawnUnit("Armored Warrior", 0, new Point(10, 34), AIType.Normal, "Salldronin's Escort");
				SpawnUnit("Armored Warrior", 0, new Point(12, 34), AIType.Normal, "Salldronin's Escort");
				
				// Lori's
				SpawnUnit("Monster", 1, new Point(51, 19), AIType.Defensive, "Lori's Minion");
				// The Defensive Monsters form two 3 by 3 blocks, x 51 to 53 over rows 19 to 21 and
				// x 44 to 46 over rows 5 to 7, each built row by row.
				SpawnUnit("Monster", 1, new Point(52, 19), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(53, 19), AIType.Defensive, "Lori's Minion");
				
				SpawnUnit("Monster", 1, new Point(51, 20), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(52, 20), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(53, 20), AIType.Defensive, "Lori's Minion");
				
				SpawnUnit("Monster", 1, new Point(51, 21), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(52, 21), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(53, 21), AIType.Defensive, "Lori's Minion");
				
				SpawnUnit("Monster", 1, new Point(44, 5), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(45, 5), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(46, 5), AIType.Defensive, "Lori's Minion");
				
				SpawnUnit("Monster", 1, new Point(44, 6), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(45, 6), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(46, 6), AIType.Defensive, "Lori's Minion");
				
				SpawnUnit("Monster", 1, new Point(44, 7), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(45, 7), AIType.Defensive, "Lori's Minion");
				SpawnUnit("Monster", 1, new Point(46, 7), AIType.Defensive, "Lori's Minion");
				
				// Enraged minion
				SpawnUnit("Monster", 1, new Point(2, 22), AIType.Provoked, "Enraged Minion");
				SpawnUnit("Monster", 1, new Point(3, 22), AIType.Provoked, "Enraged Minion");
				SpawnUnit("Monster", 1, new Point(4, 22), AIType.Provoked, "Enraged Minion");
				SpawnUnit("Arch Priest of Baa", 1, new Point(4, 21), AIType.Provoked, "Baa, Ally of Lori");
				SpawnUnit("Monster", 1, new Point(5, 22), AIType.Provoked, "Enraged Minion");
				SpawnUnit("Monster", 1, new Point(6, 22), AIType.Provoked, "Enraged Minion");
				SpawnUnit("Monster", 1, new Point(7, 22), AIType.Provoked, "Enraged Minion");
				
				// Ancient Star
				Objects.Add(new Objekt("Ancient Star", "ANCIENTSTAR", imageAncientStar, Map[22][5]));
				
				// enemy packs, quantity based on difficulty level
				string[] ArchPriests = new string[] { "Arch Priest of Baa", "Dark Wizard", "Armored Warrior" };
				// The rest of a pack uses one draw from this list. Names repeat to weight it:
				// Monster 3 of 10, Water Elemental 2, Dark Ghost 2, Skeleton 2 and Bandit 1.
				string[] OtherUnits = new string[] { "Water Elemental", "Monster", "Water Elemental", "Monster", "Dark Ghost", "Dark Ghost", "Monster", "Bandit", "Skeleton", "Skeleton" };
				
				// Index of the next pack centre in ListX and ListY. It is only ever incremented
				// once per pack, so it always equals the loop counter i.
				int notifydestpriest = 0;
				
				List<int> ListX = new List<int>();
				// ListX and ListY are parallel lists, and entry i of each gives the centre of pack
				// i. Both hold twenty entries, the same as the largest MaxPacks, so the loop never
				// reads past them. For example, entry 0 is (14, 29-23), which is (14, 6).
				ListX.Add(14);
				ListX.Add(25);
				ListX.Add(22);
				ListX.Add(10);
				ListX.Add(27);
				ListX.Add(25);
				ListX.Add(36);
				ListX.Add(38);
				ListX.Add(33);
				ListX.Add(43);
				ListX.Add(44);
				ListX.Add(29);
				ListX.Add(35);
				ListX.Add(38);
				ListX.Add(22);
				ListX.Add(31);
				ListX.Add(32);
				ListX.Add(42);
				ListX.Add(42);
				ListX.Add(20);

				List<int> ListY = new List<int>();
				// Y values are written either plainly or as 29 minus an offset. The smallest is 2,
				// so a ring's top row never goes above row 1.
				ListY.Add(29-23);
				ListY.Add(29-24);
				ListY.Add(10);
				ListY.Add(29-21);
				ListY.Add(14);
				ListY.Add(20);
				ListY.Add(14);
				ListY.Add(17);
				ListY.Add(31);
				ListY.Add(31);
				ListY.Add(25);
				ListY.Add(7);
				ListY.Add(26);
				ListY.Add(34);
				ListY.Add(29-12);
				ListY.Add(17);
				ListY.Add(34);
				ListY.Add(27);
				ListY.Add(9);
				ListY.Add(2);
				
				// 11 packs with Normal behaviour is the default for any difficulty the switch does
				// not name, such as Easy. Standard raises it to 13 and Difficult to 17, both
				// Aggressive. TrueMaster uses all 20 centres with Provoked behaviour. At nine
				// units per pack that means 99 units at the default and 180 on TrueMaster.
				int MaxPacks = 11;
				AIType DestBehaviour = AIType.Normal;
				switch (Difficulty)
				{
					case DifficultyLevel.Standard:
						MaxPacks = 13;
						DestBehaviour = AIType.Aggressive;
						break;
					case DifficultyLevel.Difficult:
						MaxPacks = 17;
						DestBehaviour = AIType.Aggressive;
						break;
					case DifficultyLevel.TrueMaster:
						MaxPacks = 20;
						DestBehaviour = AIType.Provoked;
						break;
				}
				
				for (int i = 0; i < MaxPacks; i++)
				{
					int QuantTempX = ListX[notifydestpriest];
					int QuantTempY = ListY[notifydestpriest];
					
					string quantstring = ArchPriests[rgen.Next(0, ArchPriests.Length)];
					// The leader stands on the centre tile and is created with DestBehaviour, the
					// Unit constructor form that takes a behaviour. It goes through ForceSpawnUnit
					// rather than SpawnUnit.
					ForceSpawnUnit(new Unit(quantstring, UnitTypes[quantstring], Map[QuantTempX][QuantTempY], 1, DestBehaviour));
					
					string quantstring2 = OtherUnits[rgen.Next(0, OtherUnits.Length)];
					// All eight tiles around the centre get the same type from a single draw, so a
					// pack is one leader inside a uniform ring. For the first pack at (14, 6), the
					// ring covers x 13 to 15 and y 5 to 7, minus the centre. The smallest centre x
					// in the list is 10, so no ring reaches below column 9.
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX-1][QuantTempY], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX+1][QuantTempY], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX][QuantTempY-1], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX][QuantTempY+1], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX-1][QuantTempY-1], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX-1][QuantTempY+1], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX+1][QuantTempY-1], 1, DestBehaviour));
					ForceSpawnUnit(new Unit(quantstring2, UnitTypes[quantstring2], Map[QuantTempX+1][QuantTempY+1], 1, DestBehaviour));
					
					// Moves to the next centre; MaxPacks never exceeds the 20 entries in the
					// lists.
					notifydestpriest++;
				}
				
				// The entrance flag goes at (53, 13). DeshroudAllMap then uncovers every tile, so
				// this level starts with nothing shrouded.
				Objects.Add(new Objekt("Entrance to COESTUS", "FLAG", imageFlag, Map[53][13]));
				DeshroudAllMap();
			}
			
			if (presentLevel.ID == "COESTUS")
			{
				// Stone is given a Unit built directly from the Warrior type at Map[0][0] for
				// owner 0. It is not passed to SpawnUnit or ForceSpawnUnit, so it does not go
				// through the placement path the other units use.
				Stone = new Unit("Ancient Writings", UnitTypes["Warrior"], Map[0][0], 0);
				
				// The player starts with three labelled units around (5, 5): the druid at (5, 5)
				// and two Armored Warriors at (4, 5) and (5, 4).
				SpawnUnit("Druid", 0, new Point(5, 29-24), AIType.Normal, "Salldronin");
				SpawnUnit("Armored Warrior", 0, new Point(4, 29-24), AIType.Normal, "Salldronin's Escort");
				SpawnUnit("Armored Warrior", 0, new Point(5, 29-25), AIType.Normal, "Salldronin's Escort");
				
				// Five writings objects each have a distinct WRITINGS- ID, unlike the archive
				// entries below, which all share one ID.
				Objects.Add(new Objekt("Ancient Writings", "WRITINGS-WAIT", imagePortal, Map[16][29-13]));
				Objects.Add(new Objekt("Ancient Writings", "WRITINGS-WISDOM", imagePortal, Map[9][29-8]));
				Objects.Add(new Objekt("Ancient Writings", "WRITINGS-STRATEGY", imagePortal, Map[11][38]));
				Objects.Add(new Objekt("Ancient Writings", "WRITINGS-FRIENDSHIP", imagePortal, Map[37][34]));
				Objects.Add(new Objekt("Ancient Writings", "WRITINGS-COESTUS", imagePortal, Map[36][28]));
				// The archive objects form a grid of twenty per row, at x 18 to 37. The rows are
				// three tiles apart, from y 27 down to y 6, and the entries are numbered 101 to
				// 260 in row order, 160 objects in all. Every one uses the ID INVENTION and the
				// portal image, so only its name sets it apart.
				Objects.Add(new Objekt("Archived Invention n.101: Data Manipulation Theory", "INVENTION", imagePortal, Map[18][27]));
				Objects.Add(new Objekt("Archived Invention n.102: Coestus Magae Inflammation", "INVENTION", imagePortal, Map[19][27]));
				Objects.Add(new Objekt("Archived Invention n.103: Reccuring Synopsis Determination", "INVENTION", imagePortal, Map[20][27]));
				Objects.Add(new Objekt("Archived Invention n.104: Flammable Device", "INVENTION", imagePortal, Map[21][27]));
				Objects.Add(new Objekt("Archived Invention n.105: Commandable Vacuum-Based Explosive", "INVENTION", imagePortal, Map[22][27]));
				Objects.Add(new Objekt("Archived Invention n.106: Defrost Machine", "INVENTION", imagePortal, Map[23][27]));
				Objects.Add(new Objekt("Archived Invention n.107: Magic Dispersal Device", "INVENTION", imagePortal, Map[24][27]));
				Objects.Add(new Objekt("Archived Invention n.108: Magic Incantation Generator", "INVENTION", imagePortal, Map[25][27]));
				Objects.Add(new Objekt("Archived Invention n.109: Dragonfire Simulation System", "INVENTION", imagePortal, Map[26][27]));
				Objects.Add(new Objekt("Archived Invention n.110: Gravitation modulation theorem", "INVENTION", imagePortal, Map[27][27]));
				Objects.Add(new Objekt("Archived Invention n.111: Applied Electrostatics", "INVENTION", imagePortal, Map[28][27]));
				Objects.Add(new Objekt("Archived Invention n.112: Aerodynamics", "INVENTION", imagePortal, Map[29][27]));
				Objects.Add(new Objekt("Archived Invention n.113: Hot-air Balloon prototype blueprints", "INVENTION", imagePortal, Map[30][27]));
				Objects.Add(new Objekt("Archived Invention n.114: Higher Calculus Methodology", "INVENTION", imagePortal, Map[31][27]));
				Objects.Add(new Objekt("Archived Invention n.115: Terraforming", "INVENTION", imagePortal, Map[32][27]));
				Objects.Add(new Objekt("Archived Invention n.116: Wallwriting Machine", "INVENTION", imagePortal, Map[33][27]));
				Objects.Add(new Objekt("Archived Invention n.117: Luminescent Alphabet Module", "INVENTION", imagePortal, Map[34][27]));
				Objects.Add(new Objekt("Archived Invention n.118: Algorithmics", "INVENTION", imagePortal, Map[35][27]));
				Objects.Add(new Objekt("Archived Invention n.119: Artificial Intelligence Simulation", "INVENTION", imagePortal, Map[36][27]));
				Objects.Add(new Objekt("Archived Invention n.120: Paralyzer Gun Prototype", "INVENTION", imagePortal, Map[37][27]));
				Objects.Add(new Objekt("Archived Invention n.121: Unrecognized", "INVENTION", imagePortal, Map[18][24]));
				Objects.Add(new Objekt("Archived Invention n.122: Unrecognized", "INVENTION", imagePortal, Map[19][24]));
				Objects.Add(new Objekt("Archived Invention n.123: Mental Field Simulator", "INVENTION", imagePortal, Map[20][24]));
				Objects.Add(new Objekt("Archived Invention n.124: Mass Action Sociology Theory", "INVENTION", imagePortal, Map[21][24]));
				Objects.Add(new Objekt("Archived Invention n.125: Demagogy", "INVENTION", imagePortal, Map[22][24]));
				Objects.Add(new Objekt("Archived Invention n.126: Protectionism", "INVENTION", imagePortal, Map[23][24]));
				Objects.Add(new Objekt("Archived Invention n.127: Golem Artifact Constructions", "INVENTION", imagePortal, Map[24][24]));
				Objects.Add(new Objekt("Archived Invention n.128: The Guardian System", "INVENTION", imagePortal, Map[25][24]));
				Objects.Add(new Objekt("Archived Invention n.129: Divination Attempts", "INVENTION", imagePortal, Map[26][24]));
				Objects.Add(new Objekt("Archived Invention n.130: Early Works of the Haedralines", "INVENTION", imagePortal, Map[27][24]));
				Objects.Add(new Objekt("Archived Invention n.131: Poems", "INVENTION", imagePortal, Map[28][24]));
				Objects.Add(new Objekt("Archived Invention n.132: Cinematics", "INVENTION", imagePortal, Map[29][24]));
				Objects.Add(new Objekt("Archived Invention n.133: Kinematics", "INVENTION", imagePortal, Map[30][24]));
				Objects.Add(new Objekt("Archived Invention n.134: Sacculus Energy Theory", "INVENTION", imagePortal, Map[31][24]));
				Objects.Add(new Objekt("Archived Invention n.135: Sacculus Generator Prototype", "INVENTION", imagePortal, Map[32][24]));
				Objects.Add(new Objekt("Archived Invention n.136: Sacculus Sphere Prototype", "INVENTION", imagePortal, Map[33][24]));
				Objects.Add(new Objekt("Archived Invention n.137: Ark of Sacculus", "INVENTION", imagePortal, Map[34][24]));
				Objects.Add(new Objekt("Archived Invention n.138: The Guardian System Addon - Infrared", "INVENTION", imagePortal, Map[35][24]));
				Objects.Add(new Objekt("Archived Invention n.139: Loin de leurs amis, loin de leur pays", "INVENTION", imagePortal, Map[36][24]));
				Objects.Add(new Objekt("Archived Invention n.140: Bioluminescence", "INVENTION", imagePortal, Map[37][24]));
				Objects.Add(new Objekt("Archived Invention n.141: Regeneration", "INVENTION", imagePortal, Map[18][21]));
				Objects.Add(new Objekt("Archived Invention n.142: And the Sunlight ...", "INVENTION", imagePortal, Map[19][21]));
				Objects.Add(new Objekt("Archived Invention n.143: ... will Protect us ...", "INVENTION", imagePortal, Map[20][21]));
				Objects.Add(new Objekt("Archived Invention n.144: ... from the Terrors of the Depths", "INVENTION", imagePortal, Map[21][21]));
				Objects.Add(new Objekt("Archived Invention n.145: Reunion System", "INVENTION", imagePortal, Map[22][21]));
				Objects.Add(new Objekt("Archived Invention n.146: Sacculus Strategy", "INVENTION", imagePortal, Map[23][21]));
				Objects.Add(new Objekt("Archived Invention n.147: Mushrooom Evaporation Analogy", "INVENTION", imagePortal, Map[24][21]));
				Objects.Add(new Objekt("Archived Invention n.148: The Crottus Hypothesis", "INVENTION", imagePortal, Map[25][21]));
				Objects.Add(new Objekt("Archived Invention n.149: The Prime Calculator Personal Machine", "INVENTION", imagePortal, Map[26][21]));
				Objects.Add(new Objekt("Archived Invention n.150: The Guardian System Addon - Ultraviolet", "INVENTION", imagePortal, Map[27][21]));
				Objects.Add(new Objekt("Archived Invention n.151: Supercomputer Alpha", "INVENTION", imagePortal, Map[28][21]));
				Objects.Add(new Objekt("Archived Invention n.152: Gamma Radiation", "INVENTION", imagePortal, Map[29][21]));
				Objects.Add(new Objekt("Archived Invention n.153: Energy Fluctuation Conjecture", "INVENTION", imagePortal, Map[30][21]));
				Objects.Add(new Objekt("Archived Invention n.154: Energy Dissipation", "INVENTION", imagePortal, Map[31][21]));
				Objects.Add(new Objekt("Archived Invention n.155: Spontaneous Air Explosion", "INVENTION", imagePortal, Map[32][21]));
				Objects.Add(new Objekt("Archived Invention n.156: Ark Unpredictability", "INVENTION", imagePortal, Map[33][21]));
				Objects.Add(new Objekt("Archived Invention n.157: We Will Be Heroes", "INVENTION", imagePortal, Map[34][21]));
				Objects.Add(new Objekt("Archived Invention n.158: We Can Change the World if we Try", "INVENTION", imagePortal, Map[35][21]));
				Objects.Add(new Objekt("Archived Invention n.159: The Friendship Algorithm", "INVENTION", imagePortal, Map[36][21]));
				Objects.Add(new Objekt("Archived Invention n.160: Filth Fever Vaccine", "INVENTION", imagePortal, Map[37][21]));
				Objects.Add(new Objekt("Archived Invention n.161: Unfinished", "INVENTION", imagePortal, Map[18][18]));
				Objects.Add(new Objekt("Archived Invention n.162: Unknown", "INVENTION", imagePortal, Map[19][18]));
				Objects.Add(new Objekt("Archived Invention n.163: Frail Condition Introduction", "INVENTION", imagePortal, Map[20][18]));
				Objects.Add(new Objekt("Archived Invention n.164: Window of God", "INVENTION", imagePortal, Map[21][18]));
				Objects.Add(new Objekt("Archived Invention n.165: The Guardian System Addon - Motion Detection", "INVENTION", imagePortal, Map[22][18]));
				Objects.Add(new Objekt("Archived Invention n.166: Derivative of Modern Equations", "INVENTION", imagePortal, Map[23][18]));
				Objects.Add(new Objekt("Archived Invention n.167: Crassus Definitive Dilemma", "INVENTION", imagePortal, Map[24][18]));
				Objects.Add(new Objekt("Archived Invention n.168: Selfreplication", "INVENTION", imagePortal, Map[25][18]));
				Objects.Add(new Objekt("Archived Invention n.169: Love", "INVENTION", imagePortal, Map[26][18]));
				Objects.Add(new Objekt("Archived Invention n.170: Intents and Purposes", "INVENTION", imagePortal, Map[27][18]));
				Objects.Add(new Objekt("Archived Invention n.171: Tool of Science", "INVENTION", imagePortal, Map[28][18]));
				Objects.Add(new Objekt("Archived Invention n.172: Bicalculator", "INVENTION", imagePortal, Map[29][18]));
				Objects.Add(new Objekt("Archived Invention n.173: Tricalculator", "INVENTION", imagePortal, Map[30][18]));
				Objects.Add(new Objekt("Archived Invention n.174: Quadcalculator", "INVENTION", imagePortal, Map[31][18]));
				Objects.Add(new Objekt("Archived Invention n.175: Integrated Development Environment", "INVENTION", imagePortal, Map[32][18]));
				Objects.Add(new Objekt("Archived Invention n.176: Spaceship Alpha Prototype", "INVENTION", imagePortal, Map[33][18]));
				Objects.Add(new Objekt("Archived Invention n.177: Starship Failure Log", "INVENTION", imagePortal, Map[34][18]));
				Objects.Add(new Objekt("Archived Invention n.178: Space War Program", "INVENTION", imagePortal, Map[35][18]));
				Objects.Add(new Objekt("Archived Invention n.179: Syntax", "INVENTION", imagePortal, Map[36][18]));
				Objects.Add(new Objekt("Archived Invention n.180: Interpretation in Court Proceedings", "INVENTION", imagePortal, Map[37][18]));
				Objects.Add(new Objekt("Archived Invention n.181: Definition Check System", "INVENTION", imagePortal, Map[18][15]));
				Objects.Add(new Objekt("Archived Invention n.182: Battleforge", "INVENTION", imagePortal, Map[19][15]));
				Objects.Add(new Objekt("Archived Invention n.183: Emeria the Dreamkeep", "INVENTION", imagePortal, Map[20][15]));
				Objects.Add(new Objekt("Archived Invention n.184: The Watchful Eye", "INVENTION", imagePortal, Map[21][15]));
				Objects.Add(new Objekt("Archived Invention n.185: Great Sea Hypothesis", "INVENTION", imagePortal, Map[22][15]));
				Objects.Add(new Objekt("Archived Invention n.186: Luvian's Hammer", "INVENTION", imagePortal, Map[23][15]));
				Objects.Add(new Objekt("Archived Invention n.187: Luvian's Axe", "INVENTION", imagePortal, Map[24][15]));
				Objects.Add(new Objekt("Archived Invention n.188: Luvian's Shield", "INVENTION", imagePortal, Map[25][15]));
				Objects.Add(new Objekt("Archived Invention n.189: Sunken City Model", "INVENTION", imagePortal, Map[26][15]));
				Objects.Add(new Objekt("Archived Invention n.190: Sunken City Council Chamber Model", "INVENTION", imagePortal, Map[27][15]));
				Objects.Add(new Objekt("Archived Invention n.191: No-Vanyalo H.E. model", "INVENTION", imagePortal, Map[28][15]));
				Objects.Add(new Objekt("Archived Invention n.192: Awe Inspiration Axe", "INVENTION", imagePortal, Map[29][15]));
				Objects.Add(new Objekt("Archived Invention n.193: Handgun", "INVENTION", imagePortal, Map[30][15]));
				Objects.Add(new Objekt("Archived Invention n.194: Mine", "INVENTION", imagePortal, Map[31][15]));
				Objects.Add(new Objekt("Archived Invention n.195: Mine (2) model", "INVENTION", imagePortal, Map[32][15]));
				Objects.Add(new Objekt("Archived Invention n.196: Unknown", "INVENTION", imagePortal, Map[33][15]));
				Objects.Add(new Objekt("Archived Invention n.197: Unknown", "INVENTION", imagePortal, Map[34][15]));
				Objects.Add(new Objekt("Archived Invention n.198: Destroyed", "INVENTION", imagePortal, Map[35][15]));
				Objects.Add(new Objekt("Archived Invention n.199: Microsoft Visual Studio 2010", "INVENTION", imagePortal, Map[36][15]));
				Objects.Add(new Objekt("Archived Invention n.200: White Wall Prophecy", "INVENTION", imagePortal, Map[37][15]));
				Objects.Add(new Objekt("Archived Invention n.201: Sometimes it's hard to know", "INVENTION", imagePortal, Map[18][12]));
				Objects.Add(new Objekt("Archived Invention n.202: Which way you're supposed to go", "INVENTION", imagePortal, Map[19][12]));
				Objects.Add(new Objekt("Archived Invention n.203: But deep inside, you know you're strong", "INVENTION", imagePortal, Map[20][12]));
				Objects.Add(new Objekt("Archived Invention n.204: If you follow your heart, you can't be wrong.", "INVENTION", imagePortal, Map[21][12]));
				Objects.Add(new Objekt("Archived Invention n.205: Sometimes it's hard to see", "INVENTION", imagePortal, Map[22][12]));
				Objects.Add(new Objekt("Archived Invention n.206: Just what's your destiny", "INVENTION", imagePortal, Map[23][12]));
				Objects.Add(new Objekt("Archived Invention n.207: But when you find the path that's true", "INVENTION", imagePortal, Map[24][12]));
				Objects.Add(new Objekt("Archived Invention n.208: You know that's the one for you.", "INVENTION", imagePortal, Map[25][12]));
				Objects.Add(new Objekt("Archived Invention n.209: Stand up!", "INVENTION", imagePortal, Map[26][12]));
				Objects.Add(new Objekt("Archived Invention n.210: For what is right", "INVENTION", imagePortal, Map[27][12]));
				Objects.Add(new Objekt("Archived Invention n.211: Be brave!", "INVENTION", imagePortal, Map[28][12]));
				Objects.Add(new Objekt("Archived Invention n.212: Get ready to fight", "INVENTION", imagePortal, Map[29][12]));
				Objects.Add(new Objekt("Archived Invention n.213: Hold on!", "INVENTION", imagePortal, Map[30][12]));
				Objects.Add(new Objekt("Archived Invention n.214: We're friends for life", "INVENTION", imagePortal, Map[31][12]));
				Objects.Add(new Objekt("Archived Invention n.215: And if we come, together as one", "INVENTION", imagePortal, Map[32][12]));
				Objects.Add(new Objekt("Archived Invention n.216: Complete the quest we have begun", "INVENTION", imagePortal, Map[33][12]));
				Objects.Add(new Objekt("Archived Invention n.217: We will win the battle.", "INVENTION", imagePortal, Map[34][12]));
				Objects.Add(new Objekt("Archived Invention n.218: Pokemon!", "INVENTION", imagePortal, Map[35][12]));
				Objects.Add(new Objekt("Archived Invention n.219: Unknown", "INVENTION", imagePortal, Map[36][12]));
				Objects.Add(new Objekt("Archived Invention n.220: Unknown", "INVENTION", imagePortal, Map[37][12]));
				Objects.Add(new Objekt("Archived Invention n.221: If you reached this far,", "INVENTION", imagePortal, Map[18][9]));
				Objects.Add(new Objekt("Archived Invention n.222: you deserve a reward.", "INVENTION", imagePortal, Map[19][9]));
				Objects.Add(new Objekt("Archived Invention n.223: Unfortunately, I don't have one.", "INVENTION", imagePortal, Map[20][9]));
				Objects.Add(new Objekt("Archived Invention n.224: So, thank you for reaching this far.", "INVENTION", imagePortal, Map[21][9]));
				Objects.Add(new Objekt("Archived Invention n.225: I wish you many good lucks.", "INVENTION", imagePortal, Map[22][9]));
				Objects.Add(new Objekt("Archived Invention n.226: And please email me. I would like to know if anybody reached this.", "INVENTION", imagePortal, Map[23][9]));
				Objects.Add(new Objekt("Archived Invention n.227: My mail is game.author@mail.example", "INVENTION", imagePortal, Map[24][9]));
				Objects.Add(new Objekt("Archived Invention n.228: Memory crystal Alpha", "INVENTION", imagePortal, Map[25][9]));
				Objects.Add(new Objekt("Archived Invention n.229: Memory crystal Beta", "INVENTION", imagePortal, Map[26][9]));
				Objects.Add(new Objekt("Archived Invention n.230: Memory crystal Epsilon", "INVENTION", imagePortal, Map[27][9]));
				Objects.Add(new Objekt("Archived Invention n.231: Memory crystal Delta", "INVENTION", imagePortal, Map[28][9]));
				Objects.Add(new Objekt("Archived Invention n.232: Castle Ainetir Model", "INVENTION", imagePortal, Map[29][9]));
				Objects.Add(new Objekt("Archived Invention n.233: Fiber channels", "INVENTION", imagePortal, Map[30][9]));
				Objects.Add(new Objekt("Archived Invention n.234: Autopsy", "INVENTION", imagePortal, Map[31][9]));
				Objects.Add(new Objekt("Archived Invention n.235: Irrigation", "INVENTION", imagePortal, Map[32][9]));
				Objects.Add(new Objekt("Archived Invention n.236: Advanced Irrigation", "INVENTION", imagePortal, Map[33][9]));
				Objects.Add(new Objekt("Archived Invention n.237: Coldfusion power plants", "INVENTION", imagePortal, Map[34][9]));
				Objects.Add(new Objekt("Archived Invention n.238: Ion propulsion", "INVENTION", imagePortal, Map[35][9]));
				Objects.Add(new Objekt("Archived Invention n.239: Tollan Ion Cannon", "INVENTION", imagePortal, Map[36][9]));
				Objects.Add(new Objekt("Archived Invention n.240: Magic Dispel Device prototype 2", "INVENTION", imagePortal, Map[37][9]));
				Objects.Add(new Objekt("Archived Invention n.241: Necromancy?", "INVENTION", imagePortal, Map[18][6]));
				Objects.Add(new Objekt("Archived Invention n.242: Animation", "INVENTION", imagePortal, Map[19][6]));
				Objects.Add(new Objekt("Archived Invention n.243: Defaillance", "INVENTION", imagePortal, Map[20][6]));
				Objects.Add(new Objekt("Archived Invention n.244: Failsafes", "INVENTION", imagePortal, Map[21][6]));
				Objects.Add(new Objekt("Archived Invention n.245: Primaries", "INVENTION", imagePortal, Map[22][6]));
				Objects.Add(new Objekt("Archived Invention n.246: Kreegan Investigations", "INVENTION", imagePortal, Map[23][6]));
				Objects.Add(new Objekt("Archived Invention n.247: Demons War Theory", "INVENTION", imagePortal, Map[24][6]));
				Objects.Add(new Objekt("Archived Invention n.248: Research on God", "INVENTION", imagePortal, Map[25][6]));
				Objects.Add(new Objekt("Archived Invention n.249: Creation", "INVENTION", imagePortal, Map[26][6]));
				Objects.Add(new Objekt("Archived Invention n.250: Destruction", "INVENTION", imagePortal, Map[27][6]));
				Objects.Add(new Objekt("Archived Invention n.251: Taming", "INVENTION", imagePortal, Map[28][6]));
				Objects.Add(new Objekt("Archived Invention n.252: Woodcraft", "INVENTION", imagePortal, Map[29][6]));
				Objects.Add(new Objekt("Archived Invention n.253: Free Associations Rule!", "INVENTION", imagePortal, Map[30][6]));
				Objects.Add(new Objekt("Archived Invention n.254: Remarkable!", "INVENTION", imagePortal, Map[31][6]));
				Objects.Add(new Objekt("Archived Invention n.255: Supposing Algorithm", "INVENTION", imagePortal, Map[32][6]));
				Objects.Add(new Objekt("Archived Invention n.256: Coestus Magae Anatomy", "INVENTION", imagePortal, Map[33][6]));
				Objects.Add(new Objekt("Archived Invention n.257: Neural networks", "INVENTION", imagePortal, Map[34][6]));
				Objects.Add(new Objekt("Archived Invention n.258: Culture (ages P.E - I.E)", "INVENTION", imagePortal, Map[35][6]));
				Objects.Add(new Objekt("Archived Invention n.259: Culture (ages I.E - M.E)", "INVENTION", imagePortal, Map[36][6]));
				Objects.Add(new Objekt("Archived Invention n.260: Indefinite Propulsion Theorem", "INVENTION", imagePortal, Map[37][6]));
			}
			
			// HEAVENREALM gives the player a large labelled force that includes unit types other
			// blocks give only to the opposing side, such as Dark Ghost, Dark Wizard and Arch
			// Priest of Baa. The opposing side has elemental, wolf, skeleton and ghost groups,
			// with a few labelled Defensive units among them.
			if (presentLevel.ID == "HEAVENREALM")
			{
				// player units
				SpawnUnit("Armored Warrior", 0, new Point(8, 8), AIType.Normal, "Your Twin");
				SpawnUnit("Water Elemental", 0, new Point(9, 8), AIType.Normal, "");
				SpawnUnit("Armored Warrior", 0, new Point(10, 8), AIType.Normal, "You The Master");
				SpawnUnit("Warrior", 0, new Point(8, 9), AIType.Normal, "Niktian");
				SpawnUnit("Paladin", 0, new Point(9, 9), AIType.Normal, "Kelmeth");
				SpawnUnit("Warrior", 0, new Point(10, 9), AIType.Normal, "Amber of Ainetir");
				SpawnUnit("Dark Ghost", 0, new Point(8, 10));
				SpawnUnit("Dark Ghost", 0, new Point(9, 10));
				SpawnUnit("Dark Ghost", 0, new Point(10, 10));
				SpawnUnit("Dark Wizard", 0, new Point(6, 6));
				SpawnUnit("Arch Priest of Baa", 0, new Point(6, 7));
				SpawnUnit("Druid", 0, new Point(6, 8), AIType.Normal, "Salldronin");
				SpawnUnit("Red Battlemage", 0, new Point(7, 6), AIType.Normal, "Morr");
				SpawnUnit("Archer", 0, new Point(8, 6), AIType.Normal, "Ellion");
				
				// AI's units
				SpawnUnit("Water Elemental", 1, new Point(20, 9));
				SpawnUnit("Water Elemental", 1, new Point(21, 9));
				SpawnUnit("Water Elemental", 1, new Point(20, 10));
				SpawnUnit("Water Elemental", 1, new Point(21, 10));
				SpawnUnit("Water Elemental", 1, new Point(20, 34));
				SpawnUnit("Water Elemental", 1, new Point(22, 34));
				SpawnUnit("Water Elemental", 1, new Point(23, 34));
				SpawnUnit("Water Elemental", 1, new Point(19, 38));
				SpawnUnit("Water Elemental", 1, new Point(20, 38));
				SpawnUnit("Water Elemental", 1, new Point(21, 38));
				SpawnUnit("Water Elemental", 1, new Point(22, 38));
				SpawnUnit("Water Elemental", 1, new Point(23, 38));
				
				SpawnUnit("Wolf", 1, new Point(20, 29-12));
				SpawnUnit("Wolf", 1, new Point(23, 29-12));
				SpawnUnit("Wolf", 1, new Point(25, 29-10));
				
				SpawnUnit("Druid", 1, new Point(18, 29-7), AIType.Defensive, "Alden Voss");
				
				SpawnUnit("Wolf", 1, new Point(15, 29-4));
				SpawnUnit("Wolf", 1, new Point(25, 29-3));
				SpawnUnit("Wolf", 1, new Point(28, 29-4));
				
				// Sixteen Fire Elementals around the south-west, between x 3 and 14 and rows 37 to
				// 46, plus smaller groups farther east near rows 7 to 15.
				SpawnUnit("Fire Elemental", 1, new Point(8, 37));
				SpawnUnit("Fire Elemental", 1, new Point(8, 38));
				SpawnUnit("Fire Elemental", 1, new Point(9, 38));
				SpawnUnit("Fire Elemental", 1, new Point(3, 38));
				SpawnUnit("Fire Elemental", 1, new Point(5, 40));
				SpawnUnit("Fire Elemental", 1, new Point(4, 46));
				SpawnUnit("Fire Elemental", 1, new Point(5, 46));
				SpawnUnit("Fire Elemental", 1, new Point(6, 46));
				SpawnUnit("Fire Elemental", 1, new Point(10, 43));
				SpawnUnit("Fire Elemental", 1, new Point(11, 43));
				SpawnUnit("Fire Elemental", 1, new Point(12, 43));
				SpawnUnit("Fire Elemental", 1, new Point(12, 44));
				SpawnUnit("Fire Elemental", 1, new Point(12, 45));
				SpawnUnit("Fire Elemental", 1, new Point(12, 46));
				SpawnUnit("Fire Elemental", 1, new Point(13, 46));
				SpawnUnit("Fire Elemental", 1, new Point(14, 46));
				
				SpawnUnit("Fire Elemental", 1, new Point(38, 15));
				SpawnUnit("Fire Elemental", 1, new Point(39, 15));
				SpawnUnit("Fire Elemental", 1, new Point(40, 15));
				
				SpawnUnit("Fire Elemental", 1, new Point(41, 7));
				SpawnUnit("Fire Elemental", 1, new Point(35, 8));
				SpawnUnit("Fire Elemental", 1, new Point(36, 8));
				SpawnUnit("Fire Elemental", 1, new Point(37, 8));
				
				SpawnUnit("Red Battlemage", 1, new Point(6, 43), AIType.Defensive, "Bram Keller");
				SpawnUnit("Dark Wizard", 1, new Point(39, 38), AIType.Defensive, "Corin Dale");
				SpawnUnit("Skeleton", 1, new Point(41, 20), AIType.Defensive, "Dorian Pike");
				
				// Skeletons with three ghosts spread over x 29 to 43, rows 5 to 21, all written in
				// the 29-minus form; for example 29-19 is row 10.
				SpawnUnit("Skeleton", 1, new Point(31, 29-8));
				SpawnUnit("Skeleton", 1, new Point(32, 29-8));
				SpawnUnit("Skeleton", 1, new Point(29, 29-10));
				SpawnUnit("Skeleton", 1, new Point(29, 29-12));
				SpawnUnit("Skeleton", 1, new Point(30, 29-12));
				SpawnUnit("Skeleton", 1, new Point(36, 29-13));
				SpawnUnit("Skeleton", 1, new Point(37, 29-13));
				SpawnUnit("Skeleton", 1, new Point(41, 29-18));
				SpawnUnit("Skeleton", 1, new Point(41, 29-19));
				SpawnUnit("Skeleton", 1, new Point(42, 29-19));
				SpawnUnit("Skeleton", 1, new Point(43, 29-19));
				SpawnUnit("Skeleton", 1, new Point(43, 29-18));
				SpawnUnit("Skeleton", 1, new Point(33, 29-19));
				SpawnUnit("Skeleton", 1, new Point(35, 29-19));
				SpawnUnit("Skeleton", 1, new Point(36, 29-19));
				SpawnUnit("Skeleton", 1, new Point(37, 29-19));
				SpawnUnit("Skeleton", 1, new Point(38, 29-19));
				SpawnUnit("Skeleton", 1, new Point(33, 29-24));
				SpawnUnit("Skeleton", 1, new Point(34, 29-24));
				SpawnUnit("Skeleton", 1, new Point(37, 29-24));
				SpawnUnit("Dark Ghost", 1, new Point(38, 29-13));
				SpawnUnit("Dark Ghost", 1, new Point(31, 29-10));
				SpawnUnit("Dark Ghost", 1, new Point(34, 29-19));
				
				SpawnUnit("Dark Ghost", 1, new Point(33, 35));
				SpawnUnit("Dark Ghost", 1, new Point(29, 38));
				SpawnUnit("Dark Ghost", 1, new Point(34, 41));
				SpawnUnit("Dark Ghost", 1, new Point(30, 42));
				SpawnUnit("Dark Ghost", 1, new Point(36, 45));
				SpawnUnit("Dark Ghost", 1, new Point(40, 44));
				SpawnUnit("Dark Ghost", 1, new Point(43, 39));
				SpawnUnit("Dark Ghost", 1, new Point(43, 34));
				SpawnUnit("Dark Ghost", 1, new Point(38, 32));
				SpawnUnit("Dark Ghost", 1, new Point(27, 35));
				SpawnUnit("Dark Ghost", 1, new Point(27, 36));
			}
			
			// Everything from here on runs for every level, including an ID that matched no block
			// above.
			Play("DrumBeat");
			
			// Per-level counters restart. TurnsElapsed starts at 1, not 0, so the opening turn
			// counts as turn one.
			EnemiesKilled = 0;
			TurnsElapsed = 1;
			// CenterOn reads the rebuilt Map, so presentLevel.StartPosition must lie inside the
			// new map for this lookup to succeed.
			CenterOn(Map[presentLevel.StartPosition.X][presentLevel.StartPosition.Y]);
			YourKilled = 0;
			// Clearing the selection and any open dialogue stops state from the previous level
			// from pointing at units that were removed by Units.Clear.
			selectedUnit = null;
			dialogueDisplayed = null;
			
			// CalculateLeadership runs only after every level block has finished spawning, so it
			// sees this level's full set of units.
			CalculateLeadership();
			
			// music
			MediaPlayer.Stop();
			// The current song is stopped before the volume and repeat settings change.
			// IsRepeating false means the song PlayRandomMusic starts will play once instead of
			// looping.
			MediaPlayer.Volume = CONFIGURATION_MusicVolume;
			MediaPlayer.IsRepeating = false;
			PlayRandomMusic();
			
			// Play opens on the player's turn with no end state recorded, whichever phase and end
			// type the previous level finished with.
			TurnPhase = Turn.Player;
			
			currentEndType = EndType.None;
			
			// Both overlays are closed so the level opens on the map itself.
			SaveLoadDialogue = false;
			InGameMenuOpen = false;
			
			// Objectives are looked up by the level ID. The objective window only opens when that
			// lookup produced at least one entry, so a level without objectives starts with the
			// window closed.
			LoadObjectives(presentLevel.ID);
			
			if (Objectives.Count > 0)
				ObjectiveWindowDisplayed = true;
			
			// DestroyReachability runs after all units and the selection have been reset, so no
			// movement data from before the rebuild is left over.
			DestroyReachability();
			
			// Final log entry, written once the level is fully set up.
			Logg("Displaying map of level " + presentLevel.Name + ".");
		}
		
		#endregion
		
	}
}
