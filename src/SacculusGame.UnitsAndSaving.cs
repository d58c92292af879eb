/*
 * Sets up the unit and superpower catalogue, places and moves units on the tile grid, clears fog
 * of war, and handles the save slots, background saving, achievements and the in-game and
 * save/load menu clicks. Unit placement always pairs adding or moving a unit with setting the
 * Occupied flag of its Node, and Map is indexed column first as Map[x][y]. LoadUnits must run
 * before any SpawnUnit by type name, because those look templates up in UnitTypes by key. Saving
 * is split: SaveGame sizes a progress counter and starts SaveGameThread, which writes the file and
 * raises that counter under a lock. The screenshot written with a save is taken in InGameMenuClick
 * before the dialogue opens.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Media;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Xml.Schema;
using System.Threading;
#endregion
namespace SacculusStrategy {
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class SacculusGame : Game {
        /// <summary>
        /// Fills GeneralSuperPowers first, so the templates below can look shared powers up by key,
        /// then fills UnitTypes keyed by each template's display name.
        /// </summary>
        public void LoadUnits() { //UNITS LOADING
            //balance was done for 7 turns to survive a sandstorm by default
            //player's red battlemage
            int DAMAGEFIREBALL = 7;
            // These constants feed both the Superpower arguments and, for casters, the last
            // TemplateUnit argument. Fireball's text range is computed here once: 7 gives
            // (int)(3.5f) = 3 and (int)(10.5f) = 10, so the text reads "3 - 10". The base value 7
            // is what is stored on the power.
            int COOLDOWNFIREBALL = 20;
            int COOLDOWNACTIVATEPORTAL = 20;
            // Used by Energy Sphere, which goes to the Master Healer and the Druid. Its text range
            // works out as 1 - 4.
            int DAMAGEENERGYSPHERE = 3;
            //player's arch priest of baa
            int DAMAGEDARKBALL = 7;
            int COOLDOWNDARKBALL = 20;
            //player's master healer
            int COOLDOWNENERGYSPHERE = 20;
            // COOLDOWNENERGYSPHERE also ends up as the last TemplateUnit argument of the Master
            // Healer and the Druid.
            int COOLDOWNHEAL = 50;
            //player's druid
            int COOLDOWNSUMMONANIMAL = 50;
            int COOLDOWNPLAGUE = 35;

            // Superpower arguments run: name, description, two flags, a number, a cooldown, a code
            // string and an image. Among the shared powers, the first flag is set on each one
            // whose text asks for a target and cleared on the passive ones. The second flag is set
            // only on Fireball, Darkball and Energy Sphere.
            GeneralSuperPowers.Add("Fireball", new Superpower("Fireball", "Target a creature. Fireball deals " + (int)(DAMAGEFIREBALL * .5f) + " - " + (int)(DAMAGEFIREBALL * 1.5f) + " damage to it.", true, true, DAMAGEFIREBALL, COOLDOWNFIREBALL, "FIREBALL", imagePowerFireball));
            GeneralSuperPowers.Add("Darkball", new Superpower("Darkball", "Target a creature. Darkball deals " + (int)(DAMAGEDARKBALL * .5f) + " - " + (int)(DAMAGEDARKBALL * 1.5f) + " damage to it.", true, true, DAMAGEDARKBALL, COOLDOWNDARKBALL, "DARKBALL", imagePowerFireball));
            GeneralSuperPowers.Add("Activate Portal", new Superpower("Activate Portal", "Target a portal stone. All units - frindly and enemy - near it will be transported instantaneously to another portal stone. It is possible to activate that portal stone to return back here. Activating a portal takes " + COOLDOWNACTIVATEPORTAL + " energy.", true, false, 0, COOLDOWNACTIVATEPORTAL, "PORTAL", imagePowerActivatePortal));
            GeneralSuperPowers.Add("Energy Sphere", new Superpower("Energy Sphere", "Target a creature. Energy sphere deals " + (int)(DAMAGEENERGYSPHERE * .5f) + " - " + (int)(DAMAGEENERGYSPHERE * 1.5f) + " damage to it.", true, true, DAMAGEENERGYSPHERE, COOLDOWNENERGYSPHERE, "ENERGYSPHERE", imagePowerEnergySphere));
            // The "4 life points" in the text is written by hand, so changing the number 4 does
            // not update the description.
            GeneralSuperPowers.Add("Heal", new Superpower("Heal", "Heals target allied creature. It regains 4 life points and is no longer infected and is no longer paralyzed.", true, false, 4, COOLDOWNHEAL, "HEALING", imagePowerFullHeal));
            // Passive powers have no button image of their own and pass pixel instead.
            GeneralSuperPowers.Add("Paralyses", new Superpower("Paralyses", "All creatures attacked by this creature become paralyzed and unable to move until your next turn.", false, false, 0, 0, "PARALYSES", pixel));
            GeneralSuperPowers.Add("Summon Animal", new Superpower("Summon Animal", "Target a tile near this unit. A wolf will be created on that tile and that wolf will do as you command. You may only summon a wolf once per five turns. One druid can have only one wolf summoned at a time.", true, false, 1, COOLDOWNSUMMONANIMAL, "SUMMON", imagePowerSummonAnimal));
            GeneralSuperPowers.Add("Plague", new Superpower("Plague", "Infects target creature with parasites that will cause it harm and may jump over to nearby creatures. Warning, your units may also become infected.", true, false, 1, COOLDOWNPLAGUE, "PLAGUE", imagePowerParasite));
            GeneralSuperPowers.Add("Immunity to Disease", new Superpower("Immunity to Disease", "This unit cannot be infected with parasites (is not harmed and cannot pass them on)", false, false, 1, 0, "IMMUNITY", pixel));
            // Leadership's cooldown argument is 1, where the other passive powers pass 0.
            GeneralSuperPowers.Add("Leadership", new Superpower("Leadership", "Units you control near this unit deal 1 more damage and are dealt 1 less damage in combat. Effects from multiple Leadership powers do not stack.", false, false, 1, 1, "LEADERSHIP", pixel));
            // This TemplateUnit overload takes a small and a big image followed by six numbers.
            // Melee units pass -1 as the fifth number. Casters pass -1 as the fourth number and a
            // positive fifth. The Archer passes positive values in both places.
            TemplateUnit warrior = new TemplateUnit("Warrior", imageWarrior, imageBigWarrior, 80, 20, 80, 4, -1, 35);
            // Regeneration powers are built per template and not shared from GeneralSuperPowers.
            // The "+N" in the name and the number argument must be kept equal by hand: 1, 3 and 5
            // here and below.
            warrior.Superpowers.Add(new Superpower("Regeneration +1", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 1, 0, "REGENERATION", pixel));
            UnitTypes.Add(warrior.Name, warrior);
            TemplateUnit armoredWarrior = new TemplateUnit("Armored Warrior", imageArmoredWarrior, imageBigArmoredWarrior, 80, 35, 60, 8, -1, 35);
            armoredWarrior.Superpowers.Add(new Superpower("Regeneration +3", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 3, 0, "REGENERATION", pixel));
            UnitTypes.Add(armoredWarrior.Name, armoredWarrior);
            // Bandit, Skeleton, Wolf, Knight and others are then edited through UnitTypes["..."],
            // so the literal key must match the name passed to the constructor exactly.
            UnitTypes.Add("Bandit", new TemplateUnit("Bandit", imageBandit, imageBigBandit, 80, 20, 80, 6, -1, 35));
            UnitTypes["Bandit"].Superpowers.Add(new Superpower("Regeneration +1", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 1, 0, "REGENERATION", pixel));
            UnitTypes.Add("Monster", new TemplateUnit("Monster", imageMonster, imageBigMonster, 80, 14, 100, 4, -1, 25));
            UnitTypes.Add("Skeleton", new TemplateUnit("Skeleton", imageDarkSkeleton, imageBigSkeleton, 80, 22, 60, 4,-1,25));
            // TileSpeeds holds per-type values keyed by tile code strings. A key that does not
            // match a tile code exactly is simply never looked up.
            UnitTypes["Skeleton"].TileSpeeds.Add("DARKFLOOR", 7);
            UnitTypes["Skeleton"].TileSpeeds.Add("GRASS", 15);
            UnitTypes["Skeleton"].TileSpeeds.Add("WATER", 60);
            UnitTypes["Skeleton"].TileSpeeds.Add("DEEPWATER", 70);
            // The same GeneralSuperPowers entry is added to several templates: Skeleton, Dark
            // Ghost, Druid and Dark Wizard all get "Immunity to Disease".
            UnitTypes["Skeleton"].Superpowers.Add(GeneralSuperPowers["Immunity to Disease"]);
            UnitTypes.Add("Archer", new TemplateUnit("Archer", imageArcher,imageBigArcher, 80, 10, 100, 3, 50,25));
            TemplateUnit masterHealer = new TemplateUnit("Master Healer", imageWizardWhite, imageBigWizardWhite, 80, 15, 80, -1, 80, COOLDOWNENERGYSPHERE);
            masterHealer.Superpowers.Add(GeneralSuperPowers["Energy Sphere"]);
            masterHealer.Superpowers.Add(GeneralSuperPowers["Heal"]);
            masterHealer.Superpowers.Add(GeneralSuperPowers["Activate Portal"]);
            masterHealer.Superpowers.Add(new Superpower("Regeneration +3", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 3, 0, "REGENERATION", pixel));
            UnitTypes.Add(masterHealer.Name, masterHealer);
            UnitTypes.Add("Wolf", new TemplateUnit("Wolf", imageWolf, imageBigWolf, 80, 10, 50, 4,-1,30));
            UnitTypes["Wolf"].TileSpeeds.Add("TREES", 11);
            UnitTypes.Add("Knight", new TemplateUnit("Knight", imageKnight, imageBigKnight, 130, 20, 130, 8,-1,60));
            UnitTypes["Knight"].TileSpeeds.Add("TREES", 60);
            UnitTypes["Knight"].TileSpeeds.Add("SAND", 17);
            UnitTypes["Knight"].TileSpeeds.Add("SANDTREES", 60);
            UnitTypes["Knight"].TileSpeeds.Add("SWAMP", 100);
            UnitTypes["Knight"].TileSpeeds.Add("WATER", 17);
            UnitTypes["Knight"].TileSpeeds.Add("DEEPWATER", 70);
            UnitTypes.Add("Paladin", new TemplateUnit("Paladin", imagePaladin, imageBigPaladin, 130, 25, 80, 12,-1,65));
            UnitTypes["Paladin"].TileSpeeds.Add("TREES", 60);
            UnitTypes["Paladin"].TileSpeeds.Add("SAND", 17);
            UnitTypes["Paladin"].TileSpeeds.Add("SANDTREES", 60);
            UnitTypes["Paladin"].TileSpeeds.Add("SWAMP", 100);
            UnitTypes["Paladin"].TileSpeeds.Add("WATER", 17);
            UnitTypes["Paladin"].TileSpeeds.Add("DEEPWATER", 70);
            UnitTypes["Paladin"].Superpowers.Add(new Superpower("Regeneration +5", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 5, 0, "REGENERATION", pixel));
            UnitTypes["Paladin"].Superpowers.Add(GeneralSuperPowers["Leadership"]);
            TemplateUnit waterElemental = new TemplateUnit("Water Elemental", imageWaterElemental, imageBigWaterElemental, 30, 30, 50, 4,-1,10);
            waterElemental.TileSpeeds.Add("WATER", 3);
            waterElemental.TileSpeeds.Add("DEEPWATER", 3);
            waterElemental.TileSpeeds.Add("DEEPESTWATER", 3);
            waterElemental.TileSpeeds.Add("GRASS", 15);
            waterElemental.TileSpeeds.Add("DARKFLOOR", 20);
            UnitTypes.Add("Water Elemental", waterElemental);
            // Fire Elemental, Dark Ghost and God use the overload with a single image and no big
            // portrait.
            TemplateUnit fireElemental = new TemplateUnit("Fire Elemental", imageFireElemental, 30, 20, 50, 7,-1,10);
            fireElemental.TileSpeeds.Add("LAVA", 3);
            fireElemental.TileSpeeds.Add("WATER", 1000);
            fireElemental.TileSpeeds.Add("SAND", 4);
            fireElemental.TileSpeeds.Add("SANDSTORM", 4);
            fireElemental.TileSpeeds.Add("DARKFLOOR", 20);
            UnitTypes.Add("Fire Elemental", fireElemental);
            TemplateUnit darkGhost = new TemplateUnit("Dark Ghost", imageGhost, 90, 6, 70, 2,-1,30);
            darkGhost.Superpowers.Add(GeneralSuperPowers["Paralyses"]);
            UnitTypes.Add("Dark Ghost", darkGhost);
            UnitTypes["Dark Ghost"].Superpowers.Add(GeneralSuperPowers["Immunity to Disease"]);
            TemplateUnit redBattlemage = new TemplateUnit("Red Battlemage", imageWizardRed, imageBigWizardRed, 80, 15, 80, -1,65,COOLDOWNFIREBALL);
            redBattlemage.Superpowers.Add(GeneralSuperPowers["Fireball"]);
            redBattlemage.Superpowers.Add(GeneralSuperPowers["Activate Portal"]);
            UnitTypes.Add("Red Battlemage", redBattlemage);
            TemplateUnit archPriestOfBaa = new TemplateUnit("Arch Priest of Baa", imageWizardBaa, imageBigWizardBaa, 80, 20, 80, -1,65,COOLDOWNDARKBALL);
            archPriestOfBaa.Superpowers.Add(GeneralSuperPowers["Darkball"]);
            archPriestOfBaa.Superpowers.Add(new Superpower("Regeneration +5", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 5, 0, "REGENERATION", pixel));
            UnitTypes.Add("Arch Priest of Baa", archPriestOfBaa);
            TemplateUnit druid = new TemplateUnit("Druid", imageWizardGreen, imageBigWizardGreen, 80, 20, 70, -1,60,COOLDOWNENERGYSPHERE);
            // The Druid is registered before its superpowers are added, and the additions go
            // through the local variable druid.
            UnitTypes.Add("Druid", druid);
            druid.Superpowers.Add(GeneralSuperPowers["Energy Sphere"]);
            druid.Superpowers.Add(GeneralSuperPowers["Plague"]);
            druid.Superpowers.Add(GeneralSuperPowers["Summon Animal"]);
            druid.Superpowers.Add(GeneralSuperPowers["Immunity to Disease"]);
            druid.Superpowers.Add(new Superpower("Regeneration +5", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 5, 0, "REGENERATION", pixel));
            // God is built with 999 for five of its numbers and 200 as the last one.
            UnitTypes.Add("God", new TemplateUnit("God", imageWizard, 999,999,999,999,999,200));
            UnitTypes.Add("Water-Folk Soldier", new TemplateUnit("Water-Folk Soldier",imageWaterfolk, imageBigWaterfolk, 40,20,0,6,-1,10));
            UnitTypes["Water-Folk Soldier"].TileSpeeds.Add("WATER", 5);
            UnitTypes["Water-Folk Soldier"].TileSpeeds.Add("DEEPWATER", 5);
            UnitTypes["Water-Folk Soldier"].TileSpeeds.Add("DEEPESTWATER", 5);
            // The Dark Wizard casts Darkball but takes COOLDOWNFIREBALL as its last argument. Both
            // constants are 20.
            TemplateUnit darkWizard = new TemplateUnit("Dark Wizard", imageLich, imageBigLich, 80, 45, 80, -1, 80, COOLDOWNFIREBALL);
            darkWizard.Superpowers.Add(GeneralSuperPowers["Darkball"]);
            darkWizard.Superpowers.Add(GeneralSuperPowers["Immunity to Disease"]);
            darkWizard.Superpowers.Add(new Superpower("Regeneration +5", "If this unit does not move or attack during your turn, then it heals at the end of the turn.", false, false, 5, 0, "REGENERATION", pixel));
            UnitTypes.Add("Dark Wizard",darkWizard);
        }
        /// <summary>
        /// Moves a unit to the free walkable tile nearest the requested node and refreshes
        /// everything that depends on the unit's position.
        /// </summary>
        private void DeplaceUnit(Unit unit, Node movetoNode)
        {
            // The old tile is freed before the search, so NearestCoordinates may hand back the
            // unit's own old tile if it is the nearest free one.
            unit.onNode.Occupied = false;
            unit.onNode = NearestCoordinates(movetoNode);
            unit.onNode.Occupied = true;
            // Pixel position is the tile index times the 40-pixel tile size. For example, node
            // (3,5) becomes (120,200).
            unit.onX = unit.onNode.X * 40;
            unit.onY = unit.onNode.Y * 40;
            DeshroudByUnit(unit);
            // Reachability overlays are rebuilt only for the selected unit. Other units' moves
            // leave the shown overlay untouched.
            if (unit == selectedUnit)
            {
                DestroyReachability();
                SetReachabilityForUnit(unit);
            }
            // The MOVECOMPLETE event fires last, so handlers see the new node, the cleared shroud
            // and the refreshed overlay.
            TriggerEvents("MOVECOMPLETE", unit);
        }
        /// <summary>
        /// Returns the target itself when it is unoccupied and its Walkdifficulty is below 500.
        /// Otherwise it scans squares of radius i = 1, 2, 3 and so on around it and returns the
        /// first node that qualifies. Each square is scanned whole, inner tiles included, column by
        /// column from X-i and top to bottom. For a blocked target (10,10), the scan tries (9,9),
        /// (9,10), (9,11), then (10,9) and onward.
        /// </summary>
        private Node NearestCoordinates(Node movetoNode)
        {
            Node nd = movetoNode;
            if (!nd.Occupied && nd.Walkdifficulty < 500)
            {
                return movetoNode;
            }
            else
            {
                for (int i = 1; true; i++)
                {
                    for (int v = movetoNode.X - i; v <= movetoNode.X + i; v++)
                    {
                        for (int w = movetoNode.Y - i; w <= movetoNode.Y + i; w++)
                        {
                            // Only tiles with both indices from 1 to MAPWIDTH-1 and MAPHEIGHT-1
                            // are considered, which keeps Map[v][w] inside the grid.
                            if (v > 0 && w > 0 && v < MAPWIDTH && w < MAPHEIGHT)
                            {
                                nd = Map[v][w];
                                if (!nd.Occupied && nd.Walkdifficulty < 500)
                                {
                                    return nd;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Spawns a fresh unit from the template keyed by type, named after the template. If the
        /// tile is already occupied, it silently does nothing. Walkability is not checked here.
        /// </summary>
        private void SpawnUnit(string type, int owner, Microsoft.Xna.Framework.Point point)
        {

            if (!Map[point.X][point.Y].Occupied)
            {
                Units.Add(new Unit (UnitTypes[type].Name, UnitTypes[type], Map[point.X][point.Y], owner));
                Logg("DEPRECATED [WW] SpawnUnit: Unit " + UnitTypes[type].Name + " spawned at (" + point.X + ":" + point.Y + ").");
                if (owner == Unit.PLAYER)
                {
                    // The new unit is the last entry because Units.Add appends. Only player units
                    // lift the shroud.
                    DeshroudByUnit(Units[Units.Count - 1]);
                }
                Map[point.X][point.Y].Occupied = true;
            }
        }
        /// <summary>
        /// Places a prepared unit at its own node if that node is free and walkable, or else at the
        /// first qualifying tile found by the same growing-square scan as NearestCoordinates.
        /// </summary>
        private void ForceSpawnUnit(Unit u)
        {
            //try to spawn on the same tile.  If not, check adjacent tiles incrementing out.
            Node forcenode = u.onNode;
            // On this direct path, onX and onY are left as the unit already had them, and no log
            // line is written.
            if (!forcenode.Occupied && forcenode.Walkdifficulty < 500)
            {
                   Units.Add(u);
                   forcenode.Occupied = true;
                   if (u.Owner == Unit.PLAYER)
                   {
                       DeshroudByUnit(u);
                   }
                   return;
            }
            
            for (int i = 1; true; i++)
            {
                for (int v = u.onNode.X - i; v <= u.onNode.X + i; v++)
                {
                    for (int w = u.onNode.Y - i; w <= u.onNode.Y + i; w++)
                    {
                        // This scan is one tile tighter than NearestCoordinates: it leaves out the
                        // last column and row as well as the first.
                        if (v > 0 && w > 0 && v < MAPWIDTH-1 && w < MAPHEIGHT-1)
                        {
                            forcenode = Map[v][w];
                            if (!forcenode.Occupied && forcenode.Walkdifficulty < 500)
                            {
                                // The node and pixel position are updated before the unit enters
                                // Units, so it is never listed at its old, blocked tile.
                                u.onNode = forcenode;
                                u.onX = u.onNode.X * 40;
                                u.onY = u.onNode.Y * 40;
                                Units.Add(u);
                                forcenode.Occupied = true;
                                Logg("ForceSpawnUnit: Unit " + u.Name + " spawned at (" + u.onNode.X + ":" +u.onNode.Y + ").");
                                if (u.Owner == Unit.PLAYER)
                                {
                                    DeshroudByUnit(u);
                                }
                                return;
                            }



                        }
                    }
                }
            }

        }

        /// <summary>
        /// Adds a prepared unit as is, without checking Occupied or walkability. The caller must
        /// make sure its node is free.
        /// </summary>
        private void SpawnUnit(Unit u)
        {
            Units.Add(u);
            Logg("DEPRECATED [WW] SpawnUnit: Unit " + u.Name + " spawned at (" + u.onNode.X + ":" + u.onNode.Y + ").");
            u.onNode.Occupied = true;
            if (u.Owner == Unit.PLAYER)
            {
                DeshroudByUnit(u);
            }
        }
        /// <summary>
        /// Becoming the player's unit lifts the shroud around it. Losing it to another owner leaves
        /// the map shroud as it is. OWNERSHIPCHANGED fires after the new owner is set.
        /// </summary>
        private void ChangeOwnership(Unit unit, int newowner)
        {
            unit.Owner = newowner;
            if (unit.Owner == Unit.PLAYER)
            {
                DeshroudByUnit(unit);
            }
            TriggerEvents("OWNERSHIPCHANGED", unit);
        }
        /// <summary>
        /// Same as the type-based spawn but with a custom unit name and AI type. The AI type is set
        /// on Units[Count - 1], relying on Add having appended the new unit.
        /// </summary>
        private void SpawnUnit(string type, int owner, Microsoft.Xna.Framework.Point point, AIType ai, string name)
        {

            if (!Map[point.X][point.Y].Occupied)
            {
                Units.Add(new Unit(name, UnitTypes[type], Map[point.X][point.Y], owner));
                Units[Units.Count - 1].AI.Aitype = ai;
                if (owner == Unit.PLAYER)
                {
                    DeshroudByUnit(Units[Units.Count - 1]);
                }
                Map[point.X][point.Y].Occupied = true;
                Logg("DEPRECATED [WW] SpawnUnit: Unit " + name + " spawned at (" + point.X + ":" + point.Y + ").");
            }
        }

        /// <summary>
        /// Reveals around every player-owned unit. DeshroudByUnit repeats the owner test, so
        /// passing other units there would also be harmless.
        /// </summary>
        private void DeshroudByAllUnits()
        {
            foreach (Unit u in Units)
            {
                if (u.Owner == Unit.PLAYER)
                {
                    DeshroudByUnit(u);
                }
            }
        }
        /// <summary>
        /// Clears fog of war around the given unit
        /// </summary>
        /// <param name="u"></param>
        public void DeshroudByUnit(Unit u)
        {
            // Clears the unit's own tile directly and then passes the unit on to TestReachView.
            // Non-player units are ignored.
            if (u.Owner == Unit.PLAYER)
            {
                u.onNode.Shrouded = false;
                TestReachView(u);
            }
        }
        /// <summary>
        /// this clears all fog of war.
        /// </summary>
        private void DeshroudAllMap()
        {
            // Visits every node, with the outer loop over X because Map is stored as columns.
            for (int v = 0; v < MAPWIDTH; v++)
            {
                for (int w = 0; w < MAPHEIGHT; w++)
                {
                    Map[v][w].Shrouded = false;
                }
            }
        }

        /// <summary>
        /// Reloads the achievements string and rebuilds the save slot list. SaveLoadPositions ends
        /// with exactly SAVELOADPOSITIONS entries, one per slot index, so list index equals slot
        /// number.
        /// </summary>
        public void LoadSaveLoadPositions()
        {
            string achievements = "";
            try
            {
                // A missing or unreadable achievements file is treated as no achievements.
                achievements = System.IO.File.ReadAllText(AppDataPath + "Achievements.dat");
            }
            catch
            {
                achievements = "";
            }
            Achievements = achievements;
            


            // The old slot screenshots are released; imageMainMenu, shared with corrupted slots, stays.
            foreach (SaveLoadPosition position in SaveLoadPositions)
                if (position.Image != null && position.Image != imageMainMenu) position.Image.Dispose();
            SaveLoadPositions.Clear();
            string path = AppDataPath + "Saves/";
            // Creating the Saves folder here is what lets SaveGameThread write into it later.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            for (int v = 0; v < SAVELOADPOSITIONS; v++)
            {
                string fileName = path + "Savegame" + v.ToString() + ".sav";
                if (File.Exists(fileName))
                {
                    // The file read sits outside the try, so only parsing and loading the
                    // screenshot fall back to the "Corrupted save" entry.
                    string contents = File.ReadAllText(fileName);
                    // Lines are split on "\r\n" or "\n" to match what StringBuilder.AppendLine
                    // writes on Windows or Linux.
                    string[] lines = contents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                    try
                    {
                        SaveLoadPositions.Add(new SaveLoadPosition(lines[0], lines[1], lines[2], contents, Texture2D.FromFile(graphics.GraphicsDevice, fileName + ".png")));
                    }
                    catch
                    {
                        SaveLoadPositions.Add(new SaveLoadPosition("Corrupted save", "", "", "", imageMainMenu));
                    }
                }
                else
                {
                    // An empty slot gets blank text and a null image, which the disposal loop
                    // above skips.
                    SaveLoadPositions.Add(new SaveLoadPosition("", "", "", "", null));
                }
            }
        }

        public void SaveGame(int slot)
        {
            // The total must equal everything SaveGameThread adds to ArticlesLoaded: 5 for the
            // header, 1 per unit, 1 per map node, 1 per objective and 30 for the final write. For
            // example, 10 units, a 50 by 40 map and 4 objectives give 5+10+2000+4+30 = 2069.
            // Map[0].Count treats the map as rectangular.
            SaveLoadStruct = new SaveLoadStructClass(5 + Units.Count + (Map.Count * Map[0].Count) + Objectives.Count + 30, true, slot);
            SaveLoadThread = new System.Threading.Thread(SaveGameThread);
            // Start returns at once; the file is written on the new thread while the game keeps
            // running.
            SaveLoadThread.Start();
            Logg("Saving game to " + slot + "...");
        }

        /// <summary>
        /// Builds the save text: three unlabelled header lines followed by "Key=value" lines. It
        /// then writes the ".sav" file and its ".png" screenshot, and only after both are written
        /// marks SavingFinished.
        /// </summary>
        public void SaveGameThread()
        {
            StringBuilder contents = new StringBuilder();
            contents.AppendLine(presentLevel.Name);
            contents.AppendLine(System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());
            contents.AppendLine(Difficulty.ToString());
            // Difficulty is written twice: once unlabelled as the third header line for the slot
            // list, and once as a keyed line.
            contents.AppendLine("Difficulty=" + Difficulty.ToString());
            contents.AppendLine("LevelID=" + presentLevel.ID);
            contents.AppendLine("MapViewX=" + (int)StartingAtFieldX);
            contents.AppendLine("MapViewY=" + (int)StartingAtFieldY);
            contents.AppendLine("SayBox=" + SayBox);
            contents.AppendLine("TutorialProgress=" + TutorialProgress);
            contents.AppendLine("FinalePatience=" + Finale_TurnWhenTestOfPatienceEnds);
            contents.AppendLine("YourKilled=" + YourKilled);
            contents.AppendLine("EnemiesKilled=" + EnemiesKilled);
            contents.AppendLine("TurnsElapsed=" + TurnsElapsed);
            // Every progress update is made under a lock on SaveLoadStruct itself. SaveGame
            // creates a fresh object for each save.
            lock (SaveLoadStruct)
            {
                SaveLoadStruct.ArticlesLoaded += 5;
            }
            foreach (Unit u in Units)
            {
                contents.AppendLine("Unit=" + u.Serialize());
                lock (SaveLoadStruct)
                {
                    SaveLoadStruct.ArticlesLoaded += 1;
                }
            }
            foreach (List<Node> row in Map)
            {
                foreach (Node nd in row)
                {
                    // Only revealed nodes are written, but every node still counts toward
                    // progress.
                    if (!nd.Shrouded)
                    {
                        contents.AppendLine("Deshroud=" + nd.X + "," + nd.Y);
                    }
                    lock (SaveLoadStruct)
                    {
                        SaveLoadStruct.ArticlesLoaded += 1;
                    }
                }
            }
            foreach (Objective obj in Objectives)
            {
                // Objectives are written by codename, one line per flag that is set. An objective
                // that is neither visible nor completed writes nothing.
                if (obj.Visible)
                {
                    contents.AppendLine("ObjectiveVisible=" + obj.Codename);
                }
                if (obj.Completed)
                {
                    contents.AppendLine("ObjectiveCompleted=" + obj.Codename);
                }
                lock (SaveLoadStruct)
                {
                    SaveLoadStruct.ArticlesLoaded += 1;

                }
            }
            string path = AppDataPath + "Saves/";
            string fileName = path + "Savegame" + SaveLoadStruct.Slot.ToString() + ".sav";
            File.WriteAllText(fileName, contents.ToString());
            // SaveLoadScreenshot is the frame captured in InGameMenuClick before the dialogue
            // opened. The ".png" name is the one LoadSaveLoadPositions reads back.
            SaveLoadScreenshot.Save(fileName + ".png", ImageFileFormat.Png);

            lock (SaveLoadStruct)
            {
                // This adds the 30 reserved in SaveGame, so the counter reaches exactly its total
                // when SavingFinished is set.
                SaveLoadStruct.ArticlesLoaded += 30;
                SaveLoadStruct.SavingFinished = true;
            }
        }

        /// <summary>
        /// Renders one frame with a fresh GameTime and copies the back buffer into a texture of the
        /// same size.
        /// </summary>
        private ResolveTexture2D Screenshot()
        {
            Draw(new GameTime());
            // The rendered frame comes from resolving the back buffer right after Draw.
            ResolveTexture2D resolveTexture = new ResolveTexture2D(graphics.GraphicsDevice, graphics.GraphicsDevice.PresentationParameters.BackBufferWidth, graphics.GraphicsDevice.PresentationParameters.BackBufferHeight, 1, SurfaceFormat.Color);
            graphics.GraphicsDevice.ResolveBackBuffer(resolveTexture);
            return resolveTexture;
        }

        /// <summary>
        /// Records an achievement type once. The file is re-read each time, and each entry is
        /// stored wrapped in colons, giving text such as ":A::B:".
        /// </summary>
        private void AddAchievement(string achievetype)
        {
            string achievements = "";
            
            try
            {
                achievements = System.IO.File.ReadAllText(AppDataPath + "Achievements.dat");
            }
            catch
            {
                achievements = "";
            }
            if (!achievements.Contains(achievetype))
            {
                // The in-memory Achievements string and the file text are extended separately with
                // the same ":type:" suffix.
                Achievements = Achievements + ":" + achievetype + ":";
                achievements = achievements + ":" + achievetype + ":";
                System.IO.File.WriteAllText(AppDataPath + "Achievements.dat", achievements);
            }
        }

        //The menu in a game
        private void InGameMenuClick() {
            if (IsMouseOver(rectInGameMenuExitToWindows)) {
                Exit();
            }
            if (IsMouseOver(rectInGameMenuResume)) {
                InGameMenuOpen = false;
            }
            // Surrender leaves for the campaign screen with a return transition. It clears the
            // selection and reachability overlay and switches to the looping menu song.
            if (IsMouseOver(rectInGameMenuSurrender)) {
                InGameMenuOpen = false;
                Screen = Screen.Campaign;
                TransitionNextScreen = Screen.Campaign;
                TransitionInProgress = true;
                TransitionPhase = 1;
                TransitionReturning = true;
                selectedUnit = null;
                DestroyReachability();
                MediaPlayer.Stop();
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(songMenu);
                BeginScreen(Screen);
            }
            // Restart goes through the loading screen with the same transition settings.
            if (IsMouseOver(rectInGameMenuRestart)) {
                InGameMenuOpen = false;
                Screen = Screen.LoadingLevel;
                TransitionNextScreen = Screen.LoadingLevel;
                TransitionInProgress = true;
                TransitionPhase = 1;
                TransitionReturning = true;
                BeginScreen(Screen);
            }
            if (IsMouseOver(rectInGameMenuSave)) {
                // The menu flag is cleared before Screenshot runs Draw, and the dialogue flag is
                // set after it, so the frame is captured with neither open.
                InGameMenuOpen = false;
                SaveLoadScreenshot = Screenshot();
                SaveLoadDialogueIsSave = true;
                SaveLoadDialogue = true;
            }
            // Loading takes no screenshot. The dialogue opens straight away.
            if (IsMouseOver(rectInGameMenuLoad)) {
                SaveLoadDialogueIsSave = false;
                SaveLoadDialogue = true;
                InGameMenuOpen = false;
            }
        }
        /// <summary>
        /// Proceed saves or loads the selected slot, and Cancel closes the dialogue. Otherwise the
        /// click goes to a slot: SaveLoadPositionViewed is -1 when no slot is under the pointer.
        /// </summary>
        private void SaveLoadClick() {
            if (IsMouseOver(rectSaveLoadProceed)) {
                if (SaveLoadDialogueIsSave) {
                    SaveGame(SaveLoadPositionSelected);
                } else {
                    LoadGame(SaveLoadPositionSelected);
                }
                return;
            }
            if (IsMouseOver(rectSaveLoadCancel)) {
                SaveLoadDialogue = false;
                return;
            }
            if (SaveLoadPositionViewed != -1) {
                // A first click on a slot selects it. A second click on the same slot loads it at
                // once, but only in load mode. In save mode, the player must press Proceed.
                if (SaveLoadPositionSelected == SaveLoadPositionViewed) {
                    if (!SaveLoadDialogueIsSave) {
                        LoadGame(SaveLoadPositionSelected);
                    }
                }
                else {
                    SaveLoadPositionSelected = SaveLoadPositionViewed;
                }
            }
        }
    }
}
