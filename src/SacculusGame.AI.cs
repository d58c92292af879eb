using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Timers;
using System.Xml.Serialization;
using System.Xml.XPath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SacculusStrategy
{
    public partial class SacculusGame : Game
    {

        #region AIMethods

        /// <summary>
        /// Sets the AIThreadResult that was modified during this cycle
        /// </summary>
        public void CalculateAI()
        {
            // Chooses at most one action for one enemy unit per call and publishes it through
            // AIThreadResult under the mutex, then returns. Units with AI.AlreadyMoved set are
            // skipped, so each call moves on to the next unit that has not acted yet. When no
            // enemy unit can act, the final "nothing to do" result is written instead.
            foreach (Unit unit in Units)
            {
                // Owner 1 is the AI side and owner 0 is the player. The same split is used in the
                // turn and spawn code below.
                if (unit.Owner == Unit.ENEMY && !unit.AI.AlreadyMoved)
                {
                    // The multipliers below scale the unit's Energy into a search budget. For
                    // example, an Aggressive unit with 20 Energy searches up to 40 AR away, while
                    // an Idle one searches 0, so it only reacts to an enemy it can reach at no
                    // cost.
                    float initiativeFactor = 1;                    //How much of the theoretical AR should be used for traveling
                    List<Node> pathToOpponent = new List<Node>(); //Nodes on the way to the nearest opponent

                    Node opponentNode = null;
                    //0. setting initiative factor
                    if (unit.AI.Aitype == AIType.Idle)
                    {
                        initiativeFactor = 0f;
                    }
                    if (unit.AI.Aitype == AIType.Defensive)
                    {
                        initiativeFactor = 0.5f;
                    }
                    if (unit.AI.Aitype == AIType.Normal)
                    {
                        initiativeFactor = 1f;
                    }
                    if (unit.AI.Aitype == AIType.Aggressive)
                    {
                        initiativeFactor = 2f;
                    }
                    if (unit.AI.Aitype == AIType.Provoked)
                    {
                        initiativeFactor = 4f;
                    }
                    if (unit.AI.Aitype == AIType.SingleMinded)
                    {
                        initiativeFactor = 30f;
                    }


                    // limitAR is only the search radius for FindNearestEnemy. The actual movement
                    // further down is still capped by unit.Energy.
                    float limitAR = initiativeFactor * unit.Energy;
                    float arNeeded = 0;

                    // This assignment is overwritten by the out parameter below. The list is only
                    // valid after FindNearestEnemy returns.
                    pathToOpponent = null;

                    //Special case: in the Novan Yalow campaign, any type of unit apart from the Oasis Guardian attacks the player free for all
                    if (presentLevel.ID == "NOVANYALO" && unit.Name != "Oasis Guardian")
                    {
                        // 9998 lets the search reach any opponent on the map, whatever the AI
                        // type.
                        limitAR = 9998;
                    }


                    opponentNode = FindNearestEnemy(AIMap, unit.onNode, unit, limitAR,
                        out pathToOpponent, out arNeeded, true);

                    // arNeeded of -1 is the search's signal that no opponent lies within limitAR.
                    // In that case the unit does nothing this call and the loop goes on to the
                    // next unit.
                    if (opponentNode != null && arNeeded != -1)/*Meaning a enemy unit can be reached whithin*/
                    {                                    /*the AIs provocation level */
                        // This starts at the unit's own node, so if step 3 finds no affordable
                        // node, the comparison at the end of step 3 sees no move.
                        Node furthestNode = unit.onNode;

                        #region 1.stay-shoot
                        //1. if unit has range and no move is needed: Shoot (no move)
                        if (unit.Type.RangedAttackRange != -1 && //if ranged unit (actually no melee unit should stand here)
                            unit.Energy >= unit.Type.AttackCost && //with enough energy
                            IsInVisualRange(AIMap, unit.onNode, opponentNode, unit.Type.RangedAttackRange)) //and the enemy in visual range
                        {
                            // On this level, the opponent standing on node (10,15) is never shot
                            // at from range. In that case control falls through to the camping and
                            // melee steps instead.
                            if (!(presentLevel.ID == "NOVANYALO" && opponentNode.X == 10 && opponentNode.Y == 15))//To spare the easter egg character... to death
                            {
                                lock (mutex)
                                {
                                    AIThreadResult = new AIThreadResultStruct(true, false, true, null, unit, null, opponentNode, true);
                                }
                                return;
                            }
                        }
                        #endregion
                        #region 1.stay-camp in novan yalow
                        //1 and a half. means it's novan yalow and the last opponent left (seneth the racquetball champ who is a melee character
                        if (presentLevel.ID == "NOVANYALO")
                        {
                            // A path count of 1 means the target is adjacent. The unit is also
                            // within one field of (10,15) on both axes.
                            if (pathToOpponent.Count == 1 && Math.Abs(unit.onNode.X - 10) <= 1 && Math.Abs(unit.onNode.Y - 15) <= 1)
                            {
                                // The two diagonal positions (9,16) and (11,16) cost 1.42 times
                                // the walk difficulty, which approximates a diagonal step. For
                                // example, a walk difficulty of 10 needs 14.2 Energy from those
                                // fields and 10 from the others.
                                if (unit.Energy >= AIMap[10][15].GetWalkDifficulty(unit) *
                                            (unit.onNode.X == 9 && unit.onNode.Y == 16 || unit.onNode.X == 11 && unit.onNode.Y == 16 ? 1.42f : 1))
                                {
                                    lock (mutex)
                                    {
                                        AIThreadResult = new AIThreadResultStruct(true, false, false, null, unit, null, AIMap[10][15]);
                                    }
                                    return;
                                }
                                // If the unit cannot afford the step, it skips its turn instead of
                                // falling through to attack the character on (10,15).
                                continue;
                            }

                        }
                        #endregion
                        #region 2.stay-attack
                        //2. if melee ready to strike: attack (no move)
                        if (pathToOpponent.Count == 1 && unit.Type.RangedAttackRange == -1 && unit.Energy >= unit.Type.AttackCost)
                        {
                            lock (mutex)
                            {
                                AIThreadResult = new AIThreadResultStruct(true, false, true, null, unit, null, opponentNode, false);
                            }
                            return;

                        }
                        #endregion




                        #region 3.move-do-action
                        //3. if enemy accessable: traverse and possibly strike 

                        foreach (Node node in pathToOpponent)
                        {
                            //a move is needed, check if attacking is possible from this node
                            if (unit.Type.RangedAttackRange != -1 && unit.Energy - node.AG >= unit.Type.AttackCost &&
                                IsInVisualRange(AIMap, node, opponentNode, unit.Type.RangedAttackRange))
                            {
                                lock (mutex)
                                {
                                    AIThreadResult = new AIThreadResultStruct(true, false, false, null, unit, null, node);
                                }
                                return;
                            }
                            // The path ends on the opponent's own node. The unit must never move
                            // onto it, so the walk stops here.
                            if (node == opponentNode)
                            {
                                break;
                            }
                            // The condition is strictly below Energy, so a node that costs exactly
                            // all the remaining Energy is not chosen as the destination.
                            if (node.AG < unit.Energy)
                            {
                                furthestNode = node;
                            }
                            // The path is ordered by rising cost, so once a node is too expensive,
                            // every later node is too.
                            if (node.AG > unit.Energy)
                            {
                                break;
                            }
                        }

                        // This catches the case where no node on the path was affordable, and the
                        // unit stays put.
                        if (furthestNode != unit.onNode)
                        {
                            lock (mutex)
                            {
                                AIThreadResult = new AIThreadResultStruct(true, false, false, null, unit, null, furthestNode);
                            }
                            return;
                        }

                        #endregion
                    }

                    //No targeting of enemy possible, nothing more to do
                }
            }




            //Nothing to be done        (Failsave so that if the AI has done all it can, there will be soon another jump into the thread,
            //                           so the map data can be updated, otherwise a deadlock may result

            lock (mutex)
            {
                // This is the result of "all AI units are done". It keeps the consumer thread
                // cycling so the map data can be refreshed, instead of waiting forever.
                AIThreadResult = new AIThreadResultStruct(true, true, false, null, null, null, null);
            }
            return;


        }


        /// <summary>
        /// Another heuristic feature, returns the minimum difference of X and Y distance between a unit and its enemies (Gives the due amount of movement points needed in gain) 
        /// nevermind charging, bee-lining cost of movement rather than travelling rods
        /// </summary>
        /// <param name="currentNode"></param>
        /// <returns></returns>
        private float MultipleGoalAStarHeuristics(Node currentNode)
        {
            float result = float.PositiveInfinity;
            float curr;

            foreach (Unit unit in Units)
            {
                if (unit.Owner == Unit.PLAYER)
                {
                    // Each step costs 10 in Manhattan distance, the same scale as a straight move.
                    // For example, a player unit 3 fields to the side and 2 fields up or down
                    // gives (3+2)*10 = 50. The result is the smallest value over all player units,
                    // or PositiveInfinity if there are none.
                    curr = Math.Abs(unit.onNode.X - currentNode.X) * 10 + Math.Abs(unit.onNode.Y - currentNode.Y) * 10;


                    if (curr < result)
                    {
                        result = curr;
                    }

                }
            }
            return result;
        }



        /// <summary>
        /// Sets the AI mode of all nearby enemy units that are not SINGLEMINDED already.
        /// On the battlefield level above Easy difficulty, the attacked unit and its neighbours become SINGLEMINDED
        /// </summary>
        private void SetAllNearEnemyUnitsTo(Node node, int distance, AIType aIType)
        {
            // On BATTLEFIELD above Easy, the requested aIType is replaced, so all nearby units
            // become SingleMinded.
            if (presentLevel.ID == "BATTLEFIELD")
            {
                if (Difficulty != DifficultyLevel.Easy)
                {
                    aIType = AIType.SingleMinded;
                    //Escalation of the attacked unit:
                    OccupiedBy(node).AI.Aitype = AIType.SingleMinded;
                }
            }
            // This scans a square of side 2*distance+1 around the node, clamped to the map, so a
            // node near a map edge scans only the part that lies on the map.
            for (int x = Math.Max(0, node.X - distance); x <= Math.Min(MAPWIDTH - 1, node.X + distance); x++)
            {
                for (int y = Math.Max(0, node.Y - distance); y <= Math.Min(MAPHEIGHT - 1, node.Y + distance); y++)
                {
                    if (Map[x][y].Occupied)
                    {
                        Unit unit = OccupiedBy(Map[x][y]);
                        if (unit.Owner == Unit.ENEMY && unit.Name != "Oasis Guardian")
                        {
                            // SingleMinded is never downgraded by this method, and the Oasis
                            // Guardian is never changed.
                            if (unit.AI.Aitype != AIType.SingleMinded)
                            {
                                unit.AI.Aitype = aIType;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Turn Methods


        //Player gets the charge now
        private void EndTurnEnemy()
        {
            Logg("*** Player's turn begins ***");
            TurnPhase = Turn.Player;
            AnimationInProgress = false; //safety measure

            /* AR Loop: Charging of Energy for all units */
            int i = 0;
            // The loop uses an index so that a unit killed here can leave Units. Every kill path
            // calls continue without ++i, on the assumption that the UNITKILLED handler removes
            // the unit, so the next unit moves into slot i.
            while (i < Units.Count)
            {
                Unit present = Units[i];
                if (present.Owner == Unit.PLAYER)
                {
                    // Only player units recharge. AI units keep whatever energy they have.
                    present.Energy = present.Type.Energy; //Charging

                    //difficulty levels
                    if (Difficulty == DifficultyLevel.TrueMaster)
                    {
                        // On TrueMaster, player units get 90% of their full energy, for example 20
                        // becomes 18.
                        present.Energy *= 0.9f;
                    }
                }



                //Paralyzation passes, unless the paralyzed unit isn't owned by the player ending his turn
                if (present.Paralyzed)
                {
                    // An AI unit's paralysis ends right away. A player unit's paralysis lasts one
                    // full player turn: the first pass sets ShouldEndParalysis, and the next pass
                    // clears both flags.
                    if (present.Owner == Unit.ENEMY || present.ShouldEndParalysis)
                    {
                        present.Paralyzed = false;
                        present.ShouldEndParalysis = false;
                    }
                }

                // The unit is still paralysed, so it gets no energy this turn. This runs after the
                // recharge on purpose, so it overrides it.
                if (present.Paralyzed)
                {
                    present.Energy = 0;
                    present.ShouldEndParalysis = true;
                }




                if (present.onNode.TypeName == "SWAMP")
                {
                    // There is a 25% chance per turn on a swamp field of catching a hidden
                    // infection with a severity of 3 to 5.
                    if (rgen.NextDouble() < 0.25 && !present.P_Immune && !present.P_Parasited)
                    {
                        present.P_Parasited = true;
                        present.P_Visible = false;
                        present.P_InfectionTurns = 0;
                        present.P_Severity = rgen.Next(3, 6);
                    }
                }

                if (present.onNode.TypeName == "SANDSTORM")
                {
                    // Random.Next has an exclusive upper bound, so the damage is 1 or 2.
                    int damage = rgen.Next(1, 3);
                    present.HP -= damage;
                    Fadetext(present.onNode, 3, "Sandstorm damage: -" + damage + " HP", Color.Orange);

                    if (present.HP <= 0)
                    {
                        TriggerEvents("UNITKILLED", present);
                        continue;
                    }
                }

                // int.MaxValue marks a permanent immunity that never counts down.
                if (present.P_Immune && present.P_ImmunityEndsIn != int.MaxValue)
                {
                    present.P_ImmunityEndsIn--;
                    if (present.P_ImmunityEndsIn <= 0)
                    {
                        present.P_Immune = false;
                    }
                }


                if (present.P_Parasited)
                {
                    present.P_InfectionTurns++;
                    if (present.P_Visible)
                    {

                        // The change is -1 to +5, so the severity usually rises. It is then
                        // clamped to at least 1.
                        present.P_Severity += rgen.Next(-1, 6);//Disease has a small chance of becoming a little more severe

                        if (present.P_Severity < 1)
                        {
                            present.P_Severity = 1;
                        }
                        // The chance of healing grows with the infection's age: Turns out of 20.
                        // From turn 20 on it is certain. For example, at turn 5 the chance is 5/20
                        // = 25%.
                        int UnluckyBreak = rgen.Next(1, 21);
                        int Turns = present.P_InfectionTurns;
                        if (UnluckyBreak <= Turns)
                        {
                            Logg(present.Name + " (" + present.onNode.X + ":" + present.onNode.Y + ") has gained an immunity against the disease.");
                            present.P_Parasited = false;
                            present.P_Immune = true;
                            present.P_ImmunityEndsIn = rgen.Next(10, 16);
                            Fadetext(present.onNode, 3, "Immunity Response: Healed", Color.Lime);
                        }
                        else
                        {
                            present.HP -= present.P_Severity;
                            Logg(present.Name + " (" + present.onNode.X + ":" + present.onNode.Y + ")'s disease costs him " + present.P_Severity + " life points.");
                            if (present.HP <= 0) //Unit dies from the disease
                            {
                                TriggerEvents("UNITKILLED", present);
                                continue;
                            }
                            Fadetext(present.onNode, 3, "Disease ( - " + present.P_Severity + " )", Color.Orange);
                        }
                    }
                    else
                    {
                        // The roll is 1 to 14 and is compared with Turns*3. For example, at turn 2
                        // the disease surfaces if the roll is below 6, which is a 5/14 chance.
                        // From turn 5 on it is certain.
                        int UnluckyBreak = rgen.Next(1, 15);
                        int Turns = present.P_InfectionTurns * 3;
                        if (UnluckyBreak < Turns)//Disease stops hiding
                        {
                            present.P_Visible = true;
                            present.HP -= present.P_Severity;
                            Logg(present.Name + " (" + present.onNode.X + ":" + present.onNode.Y + ") becomes infected and takes " + present.P_Severity + " damage.");
                            if (present.HP <= 0) //Unit dies from the disease
                            {
                                TriggerEvents("UNITKILLED", present);
                                continue;
                            }
                            Fadetext(present.onNode, 3, "Disease Onset ( - " + present.P_Severity + " )", Color.Red);

                        }
                    }
                    // Each carrier, hidden or visible, gives every non-immune, uninfected unit a
                    // 40% chance of infection. Which units count as in range is decided by
                    // DistanceXplusYonefield returning something other than -1. The new severity
                    // is the source's severity plus -3 to +1, and never less than 1.
                    foreach (Unit unitaround in Units)//Disease is spread
                    {
                        int a = DistanceXplusYonefield(present.onNode, unitaround.onNode);
                        if (a != -1 && !unitaround.P_Parasited && !unitaround.P_Immune)
                        {
                            int UnluckyBreak = rgen.Next(1, 11);
                            if (UnluckyBreak <= 4)
                            {
                                unitaround.P_Parasited = true;
                                unitaround.P_InfectionTurns = 0;
                                unitaround.P_Severity = present.P_Severity + rgen.Next(-3, 2);
                                if (unitaround.P_Severity < 1)
                                {
                                    unitaround.P_Severity = 1;
                                }
                                unitaround.P_Visible = false;
                            }
                        }
                    }

                }


                ++i;
            }



            if (presentLevel.ID == "NOVANYALO")
            {
                if (TurnsElapsed % 5 == 0)
                {

                    // Every fifth turn, about 1.8 times TurnsElapsed units spawn, reduced for each
                    // oasis objective completed. For example, at turn 10: 18 units with none
                    // closed, 12 with one closed (18*0.7=12.6), and 9 with both (18*0.55=9.9).
                    float SpawnCount = TurnsElapsed;

                    int OasisSpawnHolesClosed = 0;
                    if (ObjectiveIsCompleted("OASISSOUTH"))
                    {
                        OasisSpawnHolesClosed++;
                    }
                    if (ObjectiveIsCompleted("OASISNORTH"))
                    {
                        OasisSpawnHolesClosed++;
                    }

                    SpawnCount *= 1.8f;

                    if (OasisSpawnHolesClosed == 1)
                    {
                        SpawnCount *= 0.7f;
                    }
                    if (OasisSpawnHolesClosed == 2)
                    {
                        SpawnCount *= 0.55f;
                    }



                    for (int swing = 0; swing < (int)SpawnCount; swing++)
                    {
                        // The spawn field is x 38..57 and y 1..37. Spawning does not check whether
                        // the field is already occupied or what terrain it is.
                        int x = rgen.Next(38, 58);
                        int y = rgen.Next(1, 38);
                        // Bandit appears 4 times out of 9 and Fire Elemental twice, which weights
                        // the random pick.
                        string[] opts = { "Bandit", "Archer", "Fire Elemental", "Arch Priest of Baa", "Red Battlemage", "Bandit", "Bandit", "Bandit", "Fire Elemental" };
                        string type = opts[rgen.Next(0, opts.Length)];
                        this.ForceSpawnUnit(new Unit(type, UnitTypes[type], Map[x][y], 1));
                    }

                    //Needs to reset the Guardians hide under normal conditions (was reset during oasis cleanse but in hiding)
                    foreach (Unit unit in Units)
                    {
                        if (unit.Name == "Oasis Guardian")
                        {
                            unit.onNode.Shrouded = false;
                            this.InvokeDialogue(this.ReturnDialogue("6-WAVE", unit));
                            break;
                        }
                    }

                }
            }

            if (presentLevel.ID == "DESERT")
            {
                // The budget is TurnsElapsed times a difficulty multiplier. Each rogue costs 3, 4
                // or 7 points, and units are spawned on the 3x3 block x 5..7, y 44..46 while the
                // budget stays positive.
                if (TurnsElapsed > 2)
                {
                    float difficultymultiplier = 1;
                    if (Difficulty == DifficultyLevel.Easy)
                    {
                        difficultymultiplier = 0.6f;
                    }
                    if (Difficulty == DifficultyLevel.Difficult)
                    {
                        difficultymultiplier = 1.3f;
                    }
                    if (Difficulty == DifficultyLevel.TrueMaster)
                    {
                        difficultymultiplier = 1.6f;
                    }
                    // For example, at turn 5 on Difficult the budget is (int)(5*1.3) = 6.
                    int DifficultyBonusPointsForEnemies = (int)(TurnsElapsed * difficultymultiplier);
                    for (int x = 5; x < 8; x++)
                    {
                        for (int y = 44; y < 47; y++)
                        {
                            if (DifficultyBonusPointsForEnemies > 0)
                            {
                                string[] Options = { "Bandit", "Archer", "Armored Warrior", "Fire Elemental", "Monster", "Knight" };
                                string CompositionType = Options[rgen.Next(0, Options.Length)];

                                if (CompositionType == "Bandit" || CompositionType == "Archer" || CompositionType == "Monster")
                                {
                                    DifficultyBonusPointsForEnemies -= 3;
                                }
                                if (CompositionType == "Fire Elemental")
                                {
                                    DifficultyBonusPointsForEnemies -= 4;
                                }

                                if (CompositionType == "Knight" || CompositionType == "Armored Warrior")
                                {
                                    DifficultyBonusPointsForEnemies -= 7;
                                }
                                // Outside Easy, the last unit is spawned even if its cost
                                // overdraws the budget. On Easy, a unit that would bring the
                                // budget to zero or below is not spawned.
                                if (Difficulty != DifficultyLevel.Easy || DifficultyBonusPointsForEnemies > 0)
                                {
                                    Unit SpawnRogue = new Unit("Rogue " + CompositionType, UnitTypes[CompositionType], Map[x][y], 1);
                                    SpawnRogue.AI.Aitype = AIType.SingleMinded;
                                    this.ForceSpawnUnit(SpawnRogue);
                                }


                            }
                        }
                    }
                }
            }


            // This restores the selection held before the enemy turn, then recomputes its
            // reachability and centres the view when there is a selection.
            this.selectedUnit = formerSelectedUnit;
            this.SetReachabilityForUnit(selectedUnit);
            if (selectedUnit != null)
            {
                this.CenterOn(selectedUnit.onNode);
            }

            // This runs after the disease and energy passes, so regeneration is applied to the new
            // turn's values.
            RegenerationEffects(1);



            this.TriggerEvents("BEGINTURN", null);


        }



        #endregion

        #region Graphical Methods


        private void NextUnit() //Goes to the next player controlled Unit with at least 10 AR
        {
            if (TurnPhase == Turn.Enemy)
            {
                return;
            }
            // Searching starts after the selected unit, or after index 0 if nothing is selected,
            // and wraps around once.
            int i = 0; //startcounter
            int CurrentUnit = 0;
            if (selectedUnit != null)
            {
                i = Units.IndexOf(selectedUnit);
            }
            CurrentUnit = i;


            i++;
            // If CurrentUnit is 0, reaching the end of the list ends the search. Otherwise the
            // search stops when it comes back to the starting index.
            while (i != CurrentUnit)
            {
                if (i == Units.Count)
                {
                    i = 0;//Loop
                    if (CurrentUnit == 0)//Startposition catcher
                    {
                        break;
                    }
                }


                Unit present = Units[i];
                if (present.Owner == Unit.PLAYER && present.Energy >= 10)//Match
                {
                    break;

                }

                i++;

            }
            // If no other match was found, nothing new is selected, but the view still centres on
            // Units[i]. This needs Units to be non-empty.
            if (i != CurrentUnit)
            {
                TriggerEvents("UNITSELECTED", Units[i]);
            }
            this.CenterOn(Units[i].onNode, false);
        }




        public void DrawMiniMap()
        {
            int x = rectRealMiniMap.X;
            int y = rectRealMiniMap.Y;
            DrawRectangle(rectRealMiniMap, Color.Black, 1);//Outer border
            // SCREENWIDTH by SCREENHEIGHT is the main view's size in fields. The frame is scaled by
            // pixelratio and then clipped to the minimap rectangle below.
            Rectangle windowbound = new Rectangle(x + (int)(StartingAtFieldX * pixelratio), y + (int)(pixelratio * StartingAtFieldY), (int)(SCREENWIDTH * pixelratio), (int)(SCREENHEIGHT * pixelratio));
            if (windowbound.X < rectRealMiniMap.X)
            {
                windowbound.Width = windowbound.Width - (rectRealMiniMap.X - windowbound.X);
                windowbound.X = rectRealMiniMap.X;
            }
            if (windowbound.Y < rectRealMiniMap.Y)
            {
                windowbound.Height = windowbound.Height - (rectRealMiniMap.Y - windowbound.Y);
                windowbound.Y = rectRealMiniMap.Y;
            }
            if (windowbound.X + windowbound.Width > rectRealMiniMap.X + rectRealMiniMap.Width)
            {
                windowbound.Width = (rectRealMiniMap.X + rectRealMiniMap.Width) - windowbound.X;
            }
            if (windowbound.Y + windowbound.Height > rectRealMiniMap.Y + rectRealMiniMap.Height)
            {
                windowbound.Height = (rectRealMiniMap.Y + rectRealMiniMap.Height) - windowbound.Y;
            }
            Rectangle InnerBorder = new Rectangle(windowbound.X + 1, windowbound.Y + 1, windowbound.Width - 2, windowbound.Height - 2);
            for (int x2 = 0; x2 < MAPWIDTH; x2++)
            {
                for (int y2 = 0; y2 < MAPHEIGHT; y2++)
                {
                    Node node = Map[x2][y2];
                    // Ceiling keeps fractional ratios from leaving gaps between the cells.
                    Rectangle present = new Rectangle(x + (int)(pixelratio * x2), y + (int)(pixelratio * y2), (int)Math.Ceiling(pixelratio), (int)Math.Ceiling(pixelratio));
                    // A terrain name not listed here leaves that cell unfilled.
                    switch (node.TypeName)
                    {
                        case "GRASS":
                            FillRectangle(present, Color.Green);
                            break;
                        case "WALL":
                            FillRectangle(present, Color.Black);
                            break;
                        case "TREES":
                            FillRectangle(present, Color.DarkGreen);
                            break;
                        case "WATER":
                            FillRectangle(present, Color.LightBlue);
                            break;
                        case "DEEPWATER":
                            FillRectangle(present, Color.Blue);
                            break;
                        case "DEEPESTWATER":
                            FillRectangle(present, Color.DarkBlue);
                            break;
                        case "ROAD":
                            FillRectangle(present, Color.BurlyWood);
                            break;
                        case "SWAMP":
                            FillRectangle(present, Color.Violet);
                            break;
                        case "HOUSE":
                            FillRectangle(present, Color.Black);
                            break;
                        case "DARKWALL":
                            FillRectangle(present, Color.Black);
                            break;
                        case "DARKFLOOR":
                            FillRectangle(present, Color.Gray);
                            break;
                        case "LAVA":
                            FillRectangle(present, Color.Orange);
                            break;
                        case "SAND":
                            FillRectangle(present, Color.SandyBrown);
                            break;
                        case "SANDTREES":
                            FillRectangle(present, Color.GreenYellow);
                            break;
                        case "SANDSTORM":
                            FillRectangle(present, Color.Maroon);
                            break;
                    }

                    //Units Marked
                    if (node.Occupied)
                    {
                        foreach (Unit unit in Units)
                        {
                            if (unit.onNode == node)
                            {

                                if (unit.Owner == Unit.PLAYER)
                                {

                                    FillRectangle(present, Color.Yellow);
                                }
                                else
                                {
                                    FillRectangle(present, Color.Red);
                                }
                            }
                        }
                    }
                    // A shroud is painted last so it hides both the terrain and the unit markers.
                    if (node.Shrouded)
                    {
                        FillRectangle(present, Color.Black);
                    }
                }
            }
            DrawRectangle(windowbound, Color.Black, 1);
            DrawRectangle(InnerBorder, Color.White, 1);

        }



        /// <summary>
        /// Draws multi-line text according to a specified rectangle, drawing is clipped to the size of the rectangle
        /// </summary>
        /// <remarks>
        /// This is really just a simple utility method, if you frequently need to draw multi-line text it may be
        /// more efficient to define a custom renderer that can draw the portion of text in the region, and then just
        /// render that region of text instead of the entire string and letting SpriteBatch clip the string
        /// </remarks>
        public void DrawMultiLine(SpriteFont font, string text, Rectangle r, Color c)
        {
            Rectangle discard;
            DrawSuperString(this.spriteBatch, font, text, r, c, TextAlignment.TopLeft, true, new Vector2(0, 0), out discard);
        }



        /// <summary>
        /// In-depth draw string method that supports the display of multi-line text and multi-line text boxes with the ability to clip the results to a specified bounds
        /// </summary>
        /// <param name="sb">SpriteBatch to draw string onto</param>
        /// <param name="fnt">Font to draw with</param>
        /// <param name="text">Text to draw</param>
        /// <param name="r">Rect bounds to draw text inside of</param>
        /// <param name="col">Color</param>
        /// <param name="align">Alignment of text within bounds</param>
        /// <param name="performWordWrap">True to perform word wrapping or false to ignore rect bounds horizontally and instead allow text to draw however long it is</param>
        /// <param name="offsett">Vector to move results by (can be useful to temporarily override alignment or apply the matrix push method taking into account the set offset)</param>
        /// <param name="textBounds">Bounds of the text resulting from rendering this string</param>
        public static void DrawSuperString(SpriteBatch sb, SpriteFont fnt, string text, Rectangle r, Color col, TextAlignment align, bool performWordWrap, Vector2 offsett, out Rectangle textBounds)
        {
            textBounds = r;

            // textBounds stays as r when the text is null or empty.
            if (text == null) { return; }
            if (text == string.Empty) { return; }


            StringCollection strCol = new StringCollection();

            // The split is on the two characters backslash and n, not on a real newline.
            strCol.AddRange(text.Split(new string[] { "\\n" }, StringSplitOptions.None));//Custom new line handling

            //Determine what the strings actual width will be
            Rectangle strMeasure = SacculusGame.ProcessLines(fnt, r, performWordWrap, strCol);

            //Based on size of strings determine area to draw them
            Vector2 pos = new Vector2(r.X, r.Y);//Default top left
            // 0 means left, 1 means centre and 2 means right, as read by the line loop below.
            int alignType = 0;//Left of center
            switch (align)
            {
                case TextAlignment.Bottom:
                    pos.Y = r.Bottom - strMeasure.Height;
                    alignType = 1;
                    break;
                case TextAlignment.BottomLeft:
                    pos.Y = r.Bottom - strMeasure.Height;
                    alignType = 0;
                    break;
                case TextAlignment.BottomRight:
                    pos.Y = r.Bottom - strMeasure.Height;
                    alignType = 2;
                    break;
                case TextAlignment.Left:
                    pos.Y = r.Y + ((r.Height / 2) - (strMeasure.Height / 2));
                    alignType = 0;
                    break;
                case TextAlignment.Middle:
                    pos.Y = r.Y + ((r.Height / 2) - (strMeasure.Height / 2));
                    alignType = 1;
                    break;
                case TextAlignment.Right:
                    pos.Y = r.Y + ((r.Height / 2) - (strMeasure.Height / 2));
                    alignType = 2;
                    break;
                case TextAlignment.Top:
                    alignType = 1;
                    break;
                case TextAlignment.TopLeft:
                    alignType = 0;
                    break;
                case TextAlignment.TopRight:
                    alignType = 2;
                    break;
            }

            //Draw each line
            for (int i = 0; i < strCol.Count; i++)
            {
                string strLine = strCol[i];
                Vector2 lineMeasure = fnt.MeasureString(strLine);
                switch (alignType)
                {
                    case 0://Left
                        pos.X = r.X;
                        break;
                    case 1://Center
                        pos.X = r.X + ((r.Width / 2) - (lineMeasure.X / 2));
                        break;
                    case 2://Right
                        pos.X = r.Right - lineMeasure.X;
                        break;
                }

                sb.DrawString(fnt, strLine, pos + offsett, col);
                pos.Y += fnt.LineSpacing;//Advance
            }
            textBounds = strMeasure;
        }


        ///<summary> Method to process wrapping of a StringCollection filled with string lines (so it can be reused between measure and draw operations
        /// </summary>
        ///<param name="fnt">SpriteFont being used (to measure the width of strings)</param>
        ///<param name="r">Rectangle the text needs be kept within</param>
        ///<param name="performWordWrap">If true will process word wrapping lines that end up flowing off the edge of r.Width</param>
        /// <param name="lines">Lines of text (this can be modified when wrapping is performed)</param>
        ///<returns>Size of the strings after processing</returns>
        internal static Rectangle ProcessLines(SpriteFont fnt, Rectangle r, bool performWordWrap, StringCollection lines)
        {
            //This is probably the only real custom 'calculation' portion of this entire method
            //It determines width/height needed for each line, and also performs word wrapping if needed
            Rectangle results = r;
            // The size starts at zero and grows per line: width is the widest line and height is
            // the line count times LineSpacing.
            results.Width = 0;
            results.Height = 0;

            int i = 0;
            bool newLinePerformed = false;//Flag used to determine if we need to insert new lines instead of modifying existing ones

            while (i < lines.Count)
            {
                string strLine = lines[i];
                Vector2 lineMeasure = fnt.MeasureString(strLine);

                // One trailing word at a time is moved to the following line, and the same index
                // is measured again until it fits.
                if (performWordWrap && lineMeasure.X > r.Width)
                {
                    //Process wrapping
                    //measure with linemeasure
                    //if to big, need to split string somehow
                    //Algorithmically speaking we need to remove words from the end of the line until the line is short enough
                    //Words are removed, because we dont want to break said word into half, when splitting
                    string suffixRemovedAmount = string.Empty;//Amount of chars to advance to get to rest of string
                    // A trailing space is carried along with the moved word, so when a word is
                    // prepended to the next line, words stay separated.
                    if (strLine.EndsWith(" "))
                    {
                        suffixRemovedAmount = " ";
                        strLine = strLine.TrimEnd();//Need to kill this here to ensure we dont insert incorrect empty lines at end of function
                    }

                    int wordBoundIndex = strLine.LastIndexOf(' ');
                    if (wordBoundIndex != -1)
                    {
                        string remainder = strLine.Substring(wordBoundIndex + 1);//Splitting at the end of the line now

                        // On the last line, the moved word becomes a new line.
                        if (i == lines.Count - 1)
                        {
                            //Last line, create another
                            lines.Add(remainder);
                            newLinePerformed = true;
                        }
                        else
                        {
                            // In the same wrap sequence, later words are prepended to the line
                            // created earlier, rather than each getting a line of its own.
                            if (newLinePerformed)
                            {
                                //Insert this on the next line
                                lines[i + 1] = remainder + suffixRemovedAmount + lines[i + 1];
                            }
                            else
                            {
                                //Create another unique line and prepend with this string
                                lines.Insert(i + 1, remainder);
                                newLinePerformed = true;
                            }
                        }
                        //Ok now truncate current string to new length
                        lines[i] = strLine.Substring(0, wordBoundIndex + 1);
                    }
                    else
                    {
                        //Found no word boundary, we better move to next line to prevent endless loop anyways
                        newLinePerformed = false;
                        // A single word too wide to split is kept as it is and allowed to
                        // overflow. It is not counted in results.Width.
                        lineMeasure = fnt.MeasureString(lines[i]);
                        i++;
                        results.Height += fnt.LineSpacing;
                    }
                }
                else
                {
                    // The line fits, so the next line that overflows starts a new wrap sequence.
                    newLinePerformed = false;
                    lineMeasure = fnt.MeasureString(lines[i]);

                    if (lineMeasure.X > results.Width)
                    {
                        results.Width = (int)lineMeasure.X;
                    }
                    results.Height += fnt.LineSpacing;
                    i++;
                }
            }

            return results;
        }

        #endregion

    }

}
