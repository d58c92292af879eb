/*
 * Routes game events, named by a string key, to reactions scripted for each level. The events are
 * a finished move, a unit selection, a unit's death, the end or start of a turn, and a node being
 * revealed. Each branch casts parameter (and parameter2 for deaths) to the type it expects. It
 * then runs checks on presentLevel.ID that compare the unit's node, owner or name with fixed map
 * coordinates. These checks advance TutorialProgress, complete objectives, spawn units, clear
 * shroud or start dialogues. The checks run in source order on shared state such as Units,
 * Objects, Map and TutorialProgress, so one call can pass several stages when an earlier check
 * sets a value that a later one tests.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
    public partial class SacculusGame : Game
    {
        /// <summary>
        /// triggered selects the branch. parameter is a Unit for MOVECOMPLETE, UNITSELECTED and
        /// UNITKILLED and a Node for DESHROUDED, and parameter2 is read only by UNITKILLED, as the
        /// killer, which may be null. Keys are compared with ==, so a key with any other spelling
        /// or case matches no branch and the call does nothing.
        /// </summary>
        private void TriggerEvents(string triggered, object parameter, object parameter2)
        {
            // Both start null and are filled by the branch that needs them; killer is assigned
            // only in UNITKILLED.
            Unit movedUnit = null, killer = null;

            if (triggered == "MOVECOMPLETE")
            {
                // The cast throws InvalidCastException if parameter is not a Unit. Every check
                // below reads movedUnit.onNode as the node the unit finished on.
                movedUnit = (Unit)parameter;
                // The footstep sound stops and leadership is recomputed before the AI call and
                // before any level script runs.
                Stop(footStepSound);
                CalculateLeadership();

                //Spouštění AI pro jednotky nepřítele
                if (TurnPhase == Turn.Enemy)
                {
                    // In NOVANYALO, a unit ending its move on node (10,15) does not call
                    // TriggerAI; the owner is not tested here. For every other move in the enemy
                    // phase, the AI is called before any of the level checks below.
                    if (!(presentLevel.ID == "NOVANYALO" && movedUnit.onNode.X == 10 && movedUnit.onNode.Y == 15)) //Ochrana aktivace enemákové jednotky, aby plnila úkol
                        TriggerAI();
                }

                // i advances only when nothing is removed, because List.Remove shifts the later
                // items down into slot i. Example: with BONES at index 0 and a star at index 1,
                // removing the bones moves the star to index 0, which the next pass tests.
                for (int i = 0; i < Objects.Count; )
                {
                    // 0.OBJEKT KOST - oživí se kostlivec
                    Objekt obj = Objects[i];
                    List<Node> cesta;
                    // A path is searched from the moved unit to every object, not only to bones. A
                    // distance of -1 marks a failed search, and the next test rejects it.
                    float distance = FindPath(Map, movedUnit.onNode, obj.onNode, movedUnit, 70, out cesta, false);
                    // Bones wake only for a player unit whose path to them is shorter than 50;
                    // enemy moves never wake them.
                    if (obj.ID == "BONES" && movedUnit.Owner == Unit.PLAYER && distance < 50 && distance != -1)
                    {
                        SimultaneousAnimations.Add(new Animation(AnimType.Explosion, imageAura, new Rectangle(obj.onNode.X, obj.onNode.Y, 100, 100), 
                            DateTime.Now, DateTime.Now.AddSeconds(5), 5));
                        // Tints the animation just added, which is the last item in the list.
                        SimultaneousAnimations[SimultaneousAnimations.Count - 1].Color = Color.Black;
                        SpawnUnit("Skeleton", 1, new Point(obj.onNode.X, obj.onNode.Y));
                        Objects.Remove(obj);
                    }
                    // 1.OBJEKT ANCIENT STAR - hráč získá hvězdu pokud je zrovna tam
                    else if (obj.ID == "ANCIENTSTAR" && movedUnit.Owner == Unit.PLAYER && movedUnit.onNode == obj.onNode && presentLevel.ID != "NOVANYALO")
                    {
                        Fadetext(obj.onNode, 5, "Ancient Star Gained", Color.Yellow);
                        // In a level outside the four listed, the star still shows its text and is
                        // removed, but no achievement is added.
                        switch (presentLevel.ID)
                        {
                            case "TUTORIAL":
                                AddAchievement("STAR-TUTORIAL"); break;
                            case "CAVE":
                                AddAchievement("STAR-CAVE"); break;
                            case "DESERT":
                                AddAchievement("STAR-DESERT"); break;
                            case "BATTLEFIELD":
                                AddAchievement("STAR-BATTLEFIELD"); break;
                        }
                        Objects.Remove(obj);
                    }
                    // 2.OBJEKT ANCIENT STAR NA NOVÉ V ANYALE - hráč získá hvězdu pokud je zrovna tam
                    else if (obj.ID == "ANCIENTSTAR" && movedUnit.Owner == Unit.PLAYER && movedUnit.onNode == obj.onNode && presentLevel.ID == "NOVANYALO")
                    {
                        Fadetext(obj.onNode, 5, "Ancient Star Gained", Color.Yellow);
                        // Pokud je hvězda v jižní části
                        if (obj.onNode.Y > 20)
                        {
                            AddAchievement("STAR-VANYALOSOUTH");
                            ObjectiveCompleted("OASISSOUTH");
                        }
                        else
                        {
                            AddAchievement("STAR-VANYALONORTH");
                            ObjectiveCompleted("OASISNORTH");
                        }
                        // The star dialogue starts after the achievement and objective are
                        // recorded, with the unit that took the star passed to ReturnDialogue.
                        InvokeDialogue(ReturnDialogue("6-STAR", movedUnit));
                        Objects.Remove(obj);
                    }
                    else
                        i++;
                }

                //TUTORIAL
                if (presentLevel.ID == "TUTORIAL")
                {
                    // The else binds to the inner if, so at stage 1 any move that does not end on
                    // Map[12][3] shows the reminder. Map is indexed as [x][y], matching onNode.X
                    // and onNode.Y.
                    if (TutorialProgress == 1) // pohyb z kopce dolů
                        if (movedUnit.onNode == Map[12][3])
                        {
                            TutorialProgress = 2;
                            SayBox = "Good. Now move on to the second flag. The black area will disappear as you go. (Hint: To refill movement points, click \"End Turn\".)";
                            Map[29][3].Shrouded = false;
                            FieldOfVision(Map[29][3], 10, false, null);
                            CenterOn(Map[20][3]);
                        }
                        else
                            SayBox = "That is not the flag. If you run out of energy, click \"End Turn\" and continue to the flag.";

                    // This runs right after the stage 1 check in the same call. It can't fire on
                    // that same move, because the unit is then on Map[12][3], not Map[29][3].
                    if (TutorialProgress == 2) // dojití k druhé vlajce
                        if (movedUnit.onNode == Map[29][3])
                        {
                            SpawnUnit("Archer", 0, new Point(35, 5));
                            SpawnUnit("Archer", 0, new Point(35, 6));
                            TutorialProgress = 3;
                            SayBox = "Excellent! You have been now given command of three archers. To select a unit (a warrior or an archer), left-click on it, then right-click to move it or attack with it. Now, use archers to attack the enemy warriors on the island.";
                            SpawnUnit("Archer", 0, new Point(35, 7));
                            // These two island nodes are the ones whose occupancy UNITKILLED tests
                            // to decide that stage 3 is over.
                            Map[26][11].Shrouded = false;
                            Map[27][11].Shrouded = false;
                        }
                    // Stage 5 is set in UNITKILLED once no enemy is left. The first later move
                    // past X 21 and Y 14 then advances to stage 6.
                    if (TutorialProgress == 5 && movedUnit.onNode.X > 21 && movedUnit.onNode.Y > 14) // pohyb po mapě až k finální vlajce
                    {
                        TutorialProgress = 6;
                        // The doubled backslash puts a literal backslash followed by n into the
                        // text, not a line break.
                        SayBox = "Move one of your units to the finish flag.\\n\\nHowever, before you reach the flag, you can pick up the Ancient Star. Some levels contain Ancients Stars, such as this one. The Ancient Stars you collect in levels unlock special features in the main menu.";
                    }
                    // Only stage 6 accepts the finish flag, so reaching Map[38][19] earlier does
                    // nothing.
                    if (TutorialProgress == 6 && movedUnit.onNode == Map[38][19]) // dojití k finální vlajce
                    {
                        SayBox = "";
                        LevelEnded(EndType.Victory);
                    }
                }

                //TUTORIAL 1
                if (presentLevel.ID == "TUTORIAL1")
                {
                    // Stage 1 is set by the first selection, so the first move after that passes
                    // it.
                    if (TutorialProgress == 1)
                    {
                        SayBox = "Good! Now move your soldier as far to the right as possible, then, when his energy (the blue bar) is depleted, click End Turn.";
                        TutorialProgress = 2;
                    }
                    // Stage 3 comes from ENDTURN. Because the checks run in order in one call, a
                    // stage 3 move ending at (12,5) meets Y > 2 and then X > 10, reaching stage 5
                    // and placing the flag in a single step.
                    if (TutorialProgress == 3 && movedUnit.onNode.Y > 2)
                    {
                        SayBox = "You are able to move your soldier now. I will give you now another soldier. Move both of them to the right of the map and explore the unexplored. Every turn, you may use both of your soldiers.";
                        TutorialProgress = 4;
                        SpawnUnit("Warrior", 0, new Point(1, 8));
                    }
                    if (TutorialProgress == 4 && movedUnit.onNode.X > 10)
                    {
                        SayBox = "You are nearing the finish. One of your units must reach the flag";
                        TutorialProgress = 5;
                        Objects.Add(new Objekt("Vlajka", "FLAG", imageFlag, Map[15][3]));
                        Map[15][3].Shrouded = false;
                    }
                    if (TutorialProgress == 5 && movedUnit.onNode == Map[15][3])
                    {
                        SayBox = "";
                        LevelEnded(EndType.Victory);
                    }
                }

                //TUTORIAL 2
                if (presentLevel.ID == "TUTORIAL2")
                {
                    // Each terrain stage advances only from the stage before it, so moving onto a
                    // road at stage 0 does nothing.
                    if (TutorialProgress == 0 && movedUnit.onNode.TypeName == "WATER")
                    {
                        SayBox = "Good.\\n\\n Now move a soldier to a trees tile. Trees form forests, the most difficult terrain. You cannot cross trees easily nor you can easily see through them.";
                        TutorialProgress = 1;
                    }
                    if (TutorialProgress == 1 && movedUnit.onNode.TypeName == "TREES")
                    {
                        SayBox= "Good.\\n\\n Now move a soldier to a road tile. (The road is located to the right of your soldiers.) Road is a good terrain - you can see through it and you can walk on it fast.";
                        TutorialProgress = 2;
                    }
                    if (TutorialProgress == 2 && movedUnit.onNode.TypeName == "ROAD")
                    {
                        SayBox = "Warning!!! As you can see on the mini-map, a Golem has appeared between two flags. To beat the monster, you will need a bigger army. Go on the island or through the forest (or both). There, you will find additional soldiers with whom you can defeat the enemy.";
                        TutorialProgress = 3;
                        SpawnUnit("Golem", 1, new Point(6,26));
                        Objects.Add(new Objekt("Flag", "FLAG", imageFlag, Map[4][26]));
                        Objects.Add(new Objekt("Flag", "FLAG", imageFlag, Map[8][26]));
                        // Reveals the row from the first flag at x 4 to the second at x 8, with
                        // the golem spawned at x 6 between them.
                        Map[4][26].Shrouded = false;
                        Map[5][26].Shrouded = false;
                        Map[6][26].Shrouded = false;
                        Map[7][26].Shrouded = false;
                        Map[8][26].Shrouded = false;
                    }
                    // The two reinforcement areas can be entered in either order. Stage 3 means
                    // neither has been used, 4 means only this one, 5 means only the other, and 6
                    // means both. Entering here at stage 3 gives 4 and at stage 5 gives 6; at
                    // stage 4 or 6 nothing spawns.
                    if (TutorialProgress == 3 || TutorialProgress == 5)
                        if (movedUnit.onNode.X >= 4 && movedUnit.onNode.X <= 11 && movedUnit.onNode.Y >= 13 && movedUnit.onNode.Y <= 17)
                        {
                            SpawnUnit("Archer", 0, new Point(8, 16));
                            SpawnUnit("Warrior", 0, new Point(9, 16));
                            SpawnUnit("Archer", 0, new Point(10, 16));
                            SayBox = "Approach the monster. Then right-click on it to make soldiers attack it. Attacking takes energy required also for moving but you can attack multiple times a turn. Your archers can shoot at the monster from distance.";
                            if (TutorialProgress == 5)
                                TutorialProgress = 6;
                            else
                                TutorialProgress = 4;
                        }
                    // The second area spans X 26..31 and Y 6..15. Its X range does not overlap the
                    // first area, so one move can't set off both.
                    if (TutorialProgress == 3 || TutorialProgress == 4)
                        if (movedUnit.onNode.X >= 26 && movedUnit.onNode.X <= 31 && movedUnit.onNode.Y >= 6 && movedUnit.onNode.Y <= 15)
                        {
                            SayBox = "Approach the monster. Then right-click on it to make soldiers attack it. Attacking takes energy required also for moving but you can attack multiple times a turn. Your archers can shoot at the monster from distance.";
                            SpawnUnit("Warrior", 0, new Point(28, 10));
                            SpawnUnit("Warrior", 0, new Point(29, 10));
                            SpawnUnit("Archer", 0, new Point(30, 10));
                            if (TutorialProgress == 4)
                                TutorialProgress = 6;
                            else
                                TutorialProgress = 5;
                        }
                }

                //TUTORIAL 3
                if (movedUnit.onNode.X == 44 && movedUnit.onNode.Y == 15 && presentLevel.ID == "TUTORIAL3") // pohyb do cíle - vlajka
                {
                    LevelEnded(EndType.Victory);
                }

                // INVESTIGATE MELLOS
                if (presentLevel.ID == "INVESTIGATE")
                {
                    // 2. CIL - Zprava Lukiana od mostu
                    if (movedUnit.Owner == Unit.PLAYER)
                        if (movedUnit.onNode == Map[7][17] || (movedUnit.onNode.X > 0 && movedUnit.onNode.Y > 17 && movedUnit.onNode.Y < 26 && movedUnit.onNode.X < 15))
                            if (!ObjectiveIsCompleted("BRIDGE"))
                                InvokeDialogue(ReturnDialogue("1-BRIDGE", movedUnit));
                }

                // INVESTIGATE HELLORG CAVE
                if (presentLevel.ID == "CAVE")
                {
                    // 2. CÍL - Najití jeskyně - lepší výhled
                    if (!ObjectiveIsCompleted("CAVE") && movedUnit.Owner == Unit.PLAYER && movedUnit.onNode.X >= 13)
                    {
                        // Reveals x 17..18, y 10..13. Neither this nor the dialogue completes
                        // CAVE, so both repeat on every player move with X of 13 or more until
                        // CAVE counts as completed.
                        Map[17][10].Shrouded = false;
                        Map[17][11].Shrouded = false;
                        Map[17][12].Shrouded = false;
                        Map[17][13].Shrouded = false;
                        Map[18][10].Shrouded = false;
                        Map[18][11].Shrouded = false;
                        Map[18][12].Shrouded = false;
                        Map[18][13].Shrouded = false;
                        InvokeDialogue(ReturnDialogue("2-ENTRANCE", movedUnit));
                    }
                        
                    // 4. CÍL - Informace v jeskyni - lepší výhled
                    if (!ObjectiveIsCompleted("INFO") && movedUnit.Owner == Unit.PLAYER && movedUnit.onNode.X >= 20 && movedUnit.onNode.X <= 51 && movedUnit.onNode.Y >= 32 && movedUnit.onNode.Y <= 38)
                    {
                        // Reveals the whole map. Like the entrance above, it repeats on each
                        // qualifying move until INFO counts as completed.
                        for (int i = 0; i < MAPWIDTH; i++)
                            for (int j = 0; j < MAPHEIGHT; j++)
                                Map[i][j].Shrouded = false;
                        InvokeDialogue(ReturnDialogue("2-INFO", movedUnit));
                    }
                }

                // INVESTIGATE ANCIENT PLACE
                if (presentLevel.ID == "ANCIENT")
                {
                    // 6. CÍL - Naleznutí kůže a konec levelu
                    if (movedUnit.onNode == Map[31][31] && movedUnit.Owner == Unit.PLAYER)
                    {
                        ObjectiveCompleted("EXIT");
                    }
                }

                // INVESTIGATE ELF FOREST
                if (presentLevel.ID == "FOREST")
                {
                    // 5. CÍL - Dostat se k poustevníkovi v druidském klášteře
                    if (movedUnit.Owner == Unit.PLAYER && !ObjectiveIsCompleted("DRUID"))
                        if (movedUnit.onNode.X >= 11 && movedUnit.onNode.X <= 13 && movedUnit.onNode.Y >= 45 && movedUnit.onNode.Y <= 47)
                            InvokeDialogue(ReturnDialogue("4-HERMIT", movedUnit));
                }

                // INVESTIGATE WHIRLWEEL
                if (presentLevel.ID == "WHIRLWELL")
                {
                    // TELEPORTACE společně všech vlastních postav na jinou pozici
                    if (movedUnit.Owner == Unit.PLAYER)
                        if (movedUnit.onNode.X >= 16 && movedUnit.onNode.X <= 20 && movedUnit.onNode.Y >= 23 && movedUnit.onNode.Y <= 27)
                        {
                            // Only the moved unit is relocated, shifted by a fixed offset. X
                            // 16..20 maps to 54..58 and Y 23..27 maps to 24..28, so (18,25) lands
                            // on Map[56][26].
                            DeplaceUnit(movedUnit, Map[54 + movedUnit.onNode.X - 16][24 + movedUnit.onNode.Y - 23]);
                            // Reads movedUnit.onNode after DeplaceUnit, so the view follows the
                            // unit's node as it stands after the relocation.
                            CenterOn(movedUnit.onNode);
                        }

                    // 4. CÍL - mapa!
                    if (movedUnit.Owner == Unit.PLAYER && !ObjectiveIsCompleted("FIND"))
                        if (movedUnit.onNode.X >= 10 && movedUnit.onNode.X <= 24 && movedUnit.onNode.Y >= 20 && movedUnit.onNode.Y <= 29)
                        {
                            // The tests from here on also read movedUnit.onNode after the
                            // relocation above. If DeplaceUnit updated it, a unit that just
                            // teleported stands at X 54..58, Y 24..28. That is outside this area
                            // but inside the GETINNOVANYALO test below.
                            InvokeDialogue(ReturnDialogue("5-FOUND", movedUnit));
                            ObjectiveCompleted("FIND");
                        }

                    // 5. CÍL - dostat se k Vanyalo
                    if (movedUnit.Owner == Unit.PLAYER)
                        if (movedUnit.onNode.X >= 53 && movedUnit.onNode.Y  > 23 && !ObjectiveIsCompleted("GETINNOVANYALO"))
                        {
                            // The objective completed next is the same one the test above requires
                            // to be open.
                            InvokeDialogue(ReturnDialogue("5-ENEMIESTALK", movedUnit));
                            ObjectiveCompleted("GETINNOVANYALO");
                        }

                    // WIN LEVEL
                    if (movedUnit.onNode.X >= 38 && movedUnit.onNode.Y <= 6) 
                        InvokeDialogue(ReturnDialogue("5-WIN", movedUnit));
                }

                // INVESTIGATE NOVA VANYALO
                if (presentLevel.ID == "NOVANYALO")
                {
                    // Unlike the other level scripts, this one reacts to an enemy move. An enemy
                    // ending on (10,15), the node that skips TriggerAI above, starts 6-LOST.
                    if (movedUnit.Owner == Unit.ENEMY)
                        if (movedUnit.onNode == Map[10][15])
                            InvokeDialogue(ReturnDialogue("6-LOST", movedUnit));
                }

                // INVESTIGATE DESERT
                if (presentLevel.ID == "DESERT")
                {
                    // 3. CÍL - Potkání tří druidů při SUPERSTORMU
                    if (movedUnit.Owner == Unit.PLAYER && movedUnit.onNode == Map[12][25] && !ObjectiveIsCompleted("HELP"))
                    {
                        // Completing HELP opens the DEVICE pickup below and makes the SPELLS
                        // objective visible.
                        ObjectiveCompleted("HELP");
                        ObjectiveVisible("SPELLS");
                        InvokeDialogue(ReturnDialogue("7-HELP", movedUnit));
                    }

                    // 4.CÍL - Zbytek filmu
                    if (movedUnit.Owner == Unit.PLAYER)
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            // The device is picked up only by a player unit on its exact node, and
                            // only after HELP is completed.
                            Objekt obj = Objects[i];
                            if (obj.ID == "DEVICE" && ObjectiveIsCompleted("HELP"))
                                if (obj.onNode == movedUnit.onNode)
                                {
                                    // Forces six Skeleton-type units named Fallen Warrior onto
                                    // Map[10][27], each with owner argument 0, the value the
                                    // tutorials pass when granting units.
                                    for(int y = 0; y < 6; y++)
                                    {
                                        ForceSpawnUnit(new Unit("Fallen Warrior", UnitTypes["Skeleton"], Map[10][27], 0));
                                    }
                                    // The loop breaks right after the removal, so the index shift
                                    // caused by Remove does not matter here.
                                    Objects.Remove(obj);
                                        InvokeDialogue(ReturnDialogue("7-SPELL", movedUnit));
                                    break;
                                }
                        }
                }

                // INVESTIGATE BATTLEFIELD
                if (presentLevel.ID == "BATTLEFIELD")
                {
                    // 1.CÍL - Najetí na místo s Salldroninem
                   if (movedUnit.Name == "Salldronin" && movedUnit.onNode == Map[53][13] && !ObjectiveIsCompleted("SALLDRONIN"))
                            InvokeDialogue(ReturnDialogue("8-WIN", movedUnit));

                }

                // INVESTIGATE COESTUS
                if (presentLevel.ID == "COESTUS")
                {
                    // TESTOVÁNÍ MYSLI - SALLDRONIN DO HLAVY
                    if (movedUnit.Name == "Salldronin")
                    {
                        // 4. CÍL - WAITING
                        if (movedUnit.onNode == Map[16][16])
                        {
                            // Each start dialogue is gated on its objective being invisible rather
                            // than completed, so it repeats on every arrival until that objective
                            // becomes visible.
                            if (!ObjectiveIsVisible("WAITING"))
                                InvokeDialogue(ReturnDialogue("9-WAIT", movedUnit));
                        }

                        // 3. CÍL - WISDOM START
                        if (movedUnit.onNode == Map[9][21])
                        {
                            if (!ObjectiveIsVisible("WISDOM"))
                                InvokeDialogue(ReturnDialogue("9-WISDOMSTART", movedUnit));
                        }

                        // 1. CÍL - SKILL START
                        if (movedUnit.onNode == Map[11][38])
                        {
                            if (!ObjectiveIsVisible("SKILL"))
                                InvokeDialogue(ReturnDialogue("9-SKILLSTART", movedUnit));
                        }

                        // 2. CÍL - FRIENDSHIP START
                        if (movedUnit.onNode == Map[37][34])
                        {
                            if (!ObjectiveIsVisible("FRIENDSHIP"))
                                InvokeDialogue(ReturnDialogue("9-FRIENDSHIPSTART", movedUnit));
                        }

                        // ZY - MINIHINTS
                        if (movedUnit.onNode == Map[3][13])
                            InvokeDialogue(ReturnDialogue("9-CLUE1", movedUnit));
                        // The hint, wall and ending nodes have no guard, so their dialogue starts
                        // again on every arrival.
                        if (movedUnit.onNode == Map[3][17])
                            InvokeDialogue(ReturnDialogue("9-CLUE2", movedUnit));
                        if (movedUnit.onNode == Map[3][21])
                            InvokeDialogue(ReturnDialogue("9-CLUE3", movedUnit));
                        if (movedUnit.onNode == Map[3][25])
                            InvokeDialogue(ReturnDialogue("9-CLUE4", movedUnit));

                        // ZY - ZEĎ VYNÁLEZŮ
                        if (movedUnit.onNode == Map[36][28])
                            InvokeDialogue(ReturnDialogue("9-WALLOFINVENTIONS", movedUnit));

                        // KONEC
                        if (movedUnit.onNode == Map[21][18])
                            InvokeDialogue(ReturnDialogue("9-WIN", movedUnit));
                    }

                    // 2. CÍL - FRIENDSHIP END
                    if (movedUnit.onNode == Map[18][37])
                        if (ObjectiveIsVisible("FRIENDSHIP") && !ObjectiveIsCompleted("FRIENDSHIP"))
                            InvokeDialogue(ReturnDialogue("9-FRIENDSHIPEND", movedUnit));

                    // 3. CÍL - WISDOM
                    // Špatné odpovědi ubírají životy
                    if (ObjectiveIsVisible("WISDOM"))
                        if (movedUnit.onNode == Map[9][23] || movedUnit.onNode == Map[13][23] || movedUnit.onNode == Map[15][23] || movedUnit.onNode == Map[16][22] || movedUnit.onNode == Map[16][20] || movedUnit.onNode == Map[16][18])
                        {
                            // Any unit, not only Salldronin, loses 8 HP on one of the six wrong
                            // nodes while WISDOM is visible, even after it is completed. Example:
                            // a unit at 5 HP drops to -3 and goes through UNITKILLED with no
                            // killer.
                            movedUnit.HP -= 8;
                            Fadetext(movedUnit.onNode, 3, "Wrong answer! -8 HP", Color.Red);
                            // The nested call removes the unit and runs all death checks,
                            // including defeat if Salldronin dies. Control then returns here, and
                            // the check for the correct node still reads movedUnit.
                            if (movedUnit.HP <= 0)
                                TriggerEvents("UNITKILLED", movedUnit, null);
                        }

                    // Správná cesta
                    if (ObjectiveIsVisible("WISDOM") && movedUnit.onNode == Map[11][23] && !ObjectiveIsCompleted("WISDOM"))
                        InvokeDialogue(ReturnDialogue("9-WISDOMGOOD", movedUnit));
                }
            }

            if (triggered == "UNITSELECTED")
            {
                // Selection stores the unit and computes its reachable nodes before the tutorial
                // hints run.
                movedUnit = (Unit)parameter;
                selectedUnit = movedUnit;
                SetReachabilityForUnit(selectedUnit);

                // Stage 0 of both tutorials ends on the first selection of any unit.
                if (presentLevel.ID == "TUTORIAL" && TutorialProgress == 0)
                {
                    SayBox = "Now right-click the flag to move your warrior.";
                    TutorialProgress = 1;
                }
                if (presentLevel.ID == "TUTORIAL1" && TutorialProgress == 0)
                {
                    SayBox = "Good work. Now, left-click any field to move your soldier in there or right-click anywhere to drop focus.";
                    TutorialProgress = 1;
                }
            }

            if (triggered == "UNITKILLED")
            {
                movedUnit = (Unit)parameter;
                // killer is null when the death comes from a wrong answer in COESTUS, and may be
                // null from other callers too.
                killer = (Unit)parameter2;

                // The unit leaves Units before leadership is recomputed and before the scans
                // below, so none of the "is any left" loops counts it.
                Units.Remove(movedUnit);
                CalculateLeadership();
                // Frees the node. onNode itself is kept and is still read by the log line and the
                // checks that follow.
                movedUnit.onNode.Occupied = false;
                Logg(movedUnit.Name + " (" + movedUnit.onNode.X + ":" + movedUnit.onNode.Y + ") dies.");
                if (movedUnit.Owner == Unit.ENEMY)
                    EnemiesKilled++;
                if (movedUnit.Owner == Unit.PLAYER)
                    YourKilled++;
                // Clears both selection fields and the reachability overlay if either field points
                // at the dead unit.
                if (movedUnit == selectedUnit || movedUnit == formerSelectedUnit)
                {
                    selectedUnit = null;
                    formerSelectedUnit = null;
                    DestroyReachability();
                }

                // Clears the wolf link on the first unit whose SummonedWolf is this wolf; the
                // break stops after one match.
                if (movedUnit.Name == "Summoned Wolf")
                    foreach (Unit u in Units)
                        if (u.SummonedWolf == movedUnit)
                        {
                            u.SummonedWolf = null;
                            break;
                        }

                if (movedUnit.Owner == Unit.PLAYER)
                {
                    // Example: when the last player unit dies, the scan finds no PLAYER in Units,
                    // IsEmpty stays true, and the level is lost.
                    bool IsEmpty = true;
                    foreach (Unit un in Units)
                    {
                        if (un.Owner == Unit.PLAYER)
                        {
                            IsEmpty = false;
                            break;
                        }
                    }
                    if (IsEmpty)
                        LevelEnded(EndType.Defeat);
                }

                if (presentLevel.ID == "TUTORIAL")
                {
                    // The death of the Master Healer type loses the tutorial, whoever owns the
                    // unit.
                    if (movedUnit.Type.Name == "Master Healer")
                        LevelEnded(EndType.Defeat);
                    if (movedUnit.Owner == Unit.ENEMY)
                    {
                        // Stage 3 ends when both island nodes revealed at stage 2 are empty. A
                        // Master Healer is then forced onto Map[20][6].
                        if (TutorialProgress == 3 && !Map[26][11].Occupied && !Map[27][11].Occupied) // pokud nejsou vypuštěni všichni nepřátelé v ostrovní chodbě
                        {
                            TutorialProgress = 4;
                            ForceSpawnUnit(new Unit("Master Healer", UnitTypes["Master Healer"], Map[20][6], 0));
                            SayBox = "You can now see a Master Healer join your squad. Not only can Master Healer refill your units' life points, it can also activate the portal on the peninsula to the West. The portal stone is guarded by enemy fighters. Before the fight begins, you can save your game using F4. Then kill the enemies.";
                        }

                        // This scan has no break, unlike the one above, but gives the same answer.
                        bool IsEmpty = true;
                        foreach (Unit un in Units)
                            if (un.Owner == Unit.ENEMY)
                                IsEmpty = false;

                        // Example: killing the last enemy at stage 3 passes the test above to
                        // reach 4 and then this one to reach 5, in the same call. At stage 5 or
                        // above nothing changes.
                        if (IsEmpty && TutorialProgress < 5)
                        {
                            TutorialProgress = 5;
                            SayBox = "Now activate the portal with your Master Healer. All nearby units will be transported near the finish flag. Only units adjacent to the portal will be teleported.";
                        }
                    }
                }

                // In TUTORIAL2, the first enemy death wins the level.
                if (presentLevel.ID == "TUTORIAL2" && movedUnit.Owner == Unit.ENEMY) // jakýkoli nepřítel zabit -> win
                    LevelEnded(EndType.Victory);

                if (presentLevel.ID == "TUTORIAL3")
                {
                    // The first enemy death at stage 0 opens the rest of the level. It reveals a
                    // tile, grants three units, places the goal flag at (44,15) and reveals x
                    // 21..32, y 3..16.
                    if (movedUnit.Owner == Unit.ENEMY && TutorialProgress == 0) // startPortal - hint, pomocné jednotky, zpřískat vidění, spawn
                    {
                        SayBox = "You must get to the other side of the island. Unfortunately, some evil spell split it apart. Get to the magical portal and use Magician's Activate Portal to teleport to the other side. Warning! Enemies may be hiding nearby.";
                        Map[16][11].Shrouded = false;
                        SpawnUnit("Warrior", 0, new Point(4, 6));
                        SpawnUnit("Archer", 0, new Point(4, 7));
                        SpawnUnit("Warrior", 0, new Point(4, 8));
                        Objects.Add(new Objekt("Flag", "FLAG", imageFlag, Map[44][15]));
                        Map[44][15].Shrouded = false;
                        for (int i = 21; i < 33; i++)
                            for (int j = 3; j < 17; j++)
                                Map[i][j].Shrouded = false;
                        // j takes 4, 6, 8, 10, 12 and 14, so six nodes in column 12 are replaced
                        // by new grass Node objects. State held on the old node objects is not
                        // carried over.
                        for (int j = 4; j < 16; j=j+2)
                            Map[12][j] = new Node(12, j, imageVelrevikGrass, "GRASS", 10, 10);
                        // Runs after the replacement, so vision is computed on the nodes now
                        // stored in Map.
                        DeshroudByAllUnits();
                        TutorialProgress = 1;
                    }
                    // Losing a player unit of the Wizard type ends the tutorial in defeat.
                    if (movedUnit.Owner == Unit.PLAYER && movedUnit.Type.Name == "Wizard") // konec pokud se mág rozdělí -> prohra
                        LevelEnded(EndType.Defeat);
                }

                if (presentLevel.ID == "INVESTIGATE")
                {
                    string unitType = movedUnit.Type.Name;
                    bool empty = true;
                    // Objectives follow the dead enemy's type: when no enemy of that type remains,
                    // its objective is completed. Example: killing the last enemy Wolf completes
                    // FOREST, while killing one of two Wolves leaves empty false.
                    if (movedUnit.Owner == Unit.ENEMY)
                    {
                        foreach (Unit u in Units)
                            if (u.Type.Name == unitType && u.Owner == Unit.ENEMY)
                                empty = false;
                        if (empty)
                            switch (unitType)
                            {
                                // 3. CÍL - Brána zlodějů
                                case "Wolf":
                                    ObjectiveCompleted("FOREST"); break;
                                // 4. CÍL - Posly pro Nissona
                                case "Monster":
                                    {
                                        ObjectiveCompleted("REINFORCEMENTS");
                                        SpawnUnit("Warrior", 0, new Point(37, 24));
                                        SpawnUnit("Warrior", 0, new Point(37, 25));
                                        SpawnUnit("Warrior", 0, new Point(37, 26));
                                        SpawnUnit("Archer", 0, new Point(39, 24));
                                        // The healer is built as its own object so that the same
                                        // object is passed to ReturnDialogue.
                                        Unit healer = new Unit("Master Healer", UnitTypes["Master Healer"], Map[39][25], 0);
                                        SpawnUnit(healer);
                                        SpawnUnit("Archer", 0, new Point(39, 26));
                                        InvokeDialogue(ReturnDialogue("1-REINFORCEMENTS", healer));
                                        break;
                                    }
                                // 1. CÍL - Zbavit neplecha
                                case "Bandit":
                                    {
                                        ObjectiveCompleted("ISLE");
                                        break;
                                    }
                            }
                    }
                }

                if (presentLevel.ID == "CAVE")
                {
                    // Runs on every death in CAVE and counts Bandit Chiefs of any owner. Once none
                    // remain, KILL is completed again on each later death.
                    bool empty = true;
                    foreach (Unit u in Units)
                        if (u.Name == "Bandit Chief")
                            empty = false;
                    if (empty)
                        ObjectiveCompleted("KILL");
                }

                if (presentLevel.ID == "ANCIENT")
                {
                    if (movedUnit.Name == "Skeletal King")
                        InvokeDialogue(ReturnDialogue("3-KILL", movedUnit));
                }

                if (presentLevel.ID == "FOREST")
                {
                    if (movedUnit.Name == "Arch Priest of Baa")
                    {
                        // The dead priest is stored in dialoguesUnit before the dialogue starts.
                        dialoguesUnit = movedUnit;
                        // A null killer is replaced by the first player unit found in Units. If no
                        // player unit is left, LevelEnded(Defeat) is called.
                        if (killer == null)
                        {
                            foreach (Unit u in Units)
                                if (u.Owner == Unit.PLAYER)
                                {
                                    killer = u;
                                    break;
                                }
                            if (killer == null)
                                LevelEnded(EndType.Defeat);
                        }
                        InvokeDialogue(ReturnDialogue("4-WIN", killer));
                    }
                }

                if (presentLevel.ID == "WHIRLWELL")
                {
                    // Only the type name is checked, not the dying unit's owner, while the count
                    // of survivors includes only enemy Bandits. The star is given when that count
                    // reaches zero.
                    if (movedUnit.Type.Name == ("Bandit"))
                    {
                        bool empty = true;
                        foreach (Unit u in Units)
                            if (u.Owner == Unit.ENEMY && u.Type.Name == "Bandit")
                                empty = false;
                        if (empty)
                        {
                            ObjectiveCompleted("THUGS");
                            Fadetext(movedUnit.onNode, 5, "Ancient Star Gained", Color.Yellow);
                            AddAchievement("STAR-WHIRLWELL");
                        }
                    }
                }

                // This and the first test inside the next block both end the level on Salldronin's
                // death. The second runs only while the level has not ended, so LevelEnded(Defeat)
                // is called once for the death.
                if (presentLevel.ID == "COESTUS" && movedUnit.Name == "Salldronin")
                    LevelEnded(EndType.Defeat);

                if (presentLevel.ID == "COESTUS")
                {
                    if (movedUnit.Name == "Salldronin" && currentEndType == EndType.None)
                        LevelEnded(EndType.Defeat);

                    if (movedUnit.Name == "Simulated Enemy")
                    {
                        // When the last enemy named Simulated Enemy dies, 9-SKILLEND starts with
                        // no unit passed.
                        bool empty = true;
                        foreach (Unit u in Units)
                            if (u.Name == "Simulated Enemy" && u.Owner == Unit.ENEMY)
                                empty = false;
                        if (empty)
                            InvokeDialogue(ReturnDialogue("9-SKILLEND", null));
                    }
                    // Simulated Allies are counted regardless of owner. Losing the last one before
                    // SKILL is completed loses the level.
                    if (movedUnit.Name == "Simulated Ally" && !ObjectiveIsCompleted("SKILL"))
                    {
                        bool empty = true;
                        foreach (Unit u in Units)
                            if (u.Name == "Simulated Ally")
                                empty = false;
                        if (empty)
                            LevelEnded(EndType.Defeat);
                    }
                }
                // Each of four named units completes an objective of its own when it dies, with no
                // owner check.
                if (presentLevel.ID == "HEAVENREALM")
                {
                    if (movedUnit.Name == "Alden Voss")
                        ObjectiveCompleted("ALDEN");
                    if (movedUnit.Name == "Bram Keller")
                        ObjectiveCompleted("BRAM");
                    if (movedUnit.Name == "Corin Dale")
                        ObjectiveCompleted("CORIN");
                    if (movedUnit.Name == "Dorian Pike")
                        ObjectiveCompleted("DORIAN");
                }
                // Leaves the method. The branches below test other keys, so this only skips their
                // comparisons.
                return;
            }

            if (triggered == "ENDTURN")
            {
                // Stage 2 is set by the first move. The next End Turn advances to 3, which the
                // move handler needs before it grants the second soldier.
                if (presentLevel.ID == "TUTORIAL1" && TutorialProgress == 2)
                {
                    SayBox = "That's correct! Now move your soldier to explore as yet unexplored territories of the map.";
                    TutorialProgress = 3;
                }
            }

            if (triggered == "BEGINTURN")
            {
                // The equality test fires only on that exact turn; neither TurnsElapsed nor the
                // threshold is changed in this method.
                if (presentLevel.ID == "NOVANYALO" && TurnsElapsed == RealTurnsToSurviveInNoVanyalo)
                {
                    ObjectiveCompleted("SURVIVE");
                    ObjectiveCompleted("LIBRARY");
                }

                if (presentLevel.ID == "DESERT" && TurnsElapsed == RealTurnsToSurviveInSandstorm)
                    ObjectiveCompleted("SURVIVE");

                // Because of >=, this fires again at the start of every turn past the threshold
                // while WAITINGSTART is completed and WAITING is not.
                if (presentLevel.ID == "COESTUS" && TurnsElapsed >= Finale_TurnWhenTestOfPatienceEnds)
                    if (!ObjectiveIsCompleted("WAITING") && ObjectiveIsCompleted("WAITINGSTART"))
                        InvokeDialogue(ReturnDialogue("9-WAITFINISHED", null));
            }

            if (triggered == "DESHROUDED")
            {
                // Here parameter is the revealed Node; a parameter of any other type makes the
                // cast throw.
                Node deshrouded = (Node)parameter;

                // A revealed node holding a GAIA unit has that unit changed to owner argument 0
                // the first time the node is seen.
                if (deshrouded.Occupied)
                {
                    Unit unit = OccupiedBy(deshrouded);
                    if (unit.Owner == Unit.GAIA)
                        ChangeOwnership(unit, 0);
                }

                if (presentLevel.ID == "WHIRLWELL")
                {
                    // The first revealed STRANGE tile starts 5-FIND and completes FIND. The area
                    // test in the move handler also completes FIND, and whichever happens first
                    // blocks the other.
                    if (deshrouded.TypeName == "STRANGE" && !ObjectiveIsCompleted("FIND"))
                    {
                        InvokeDialogue(ReturnDialogue("5-FIND", null));
                        ObjectiveCompleted("FIND");
                    }
                }
            }
        }
    }
}
