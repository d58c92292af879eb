/*
 * Runs grid searches and line-of-sight checks over a tile map of Node rows indexed as map[x][y],
 * with eight-way movement where a diagonal step costs 1.42 times an orthogonal one. FindPath,
 * FindNearestEnemy and FloodFill each expand nodes by lowest accumulated cost with no heuristic,
 * and they keep that cost in each node's shared AG field, so every search overwrites the previous
 * one's values. SetReachabilityForUnit combines FloodFill with FieldOfVision to flag the Reachable
 * and ReachableAttack tiles for a unit. FieldOfVision casts Bresenham rays and spends a visibility
 * budget by each tile's Seedifficulty, either unshrouding tiles or marking attack reach.
 * BresenhamLine builds its list in the shared results field through Plot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SacculusStrategy
{
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
#region Pathfind

        /// <summary>
        /// Returns the cheapest cost from start to finish within maxenergy, or -1 with movement
        /// left null. When attack is true, stepping onto finish costs the unit's AttackCost instead
        /// of walking there, so the result is the cost to reach the tile beside the target plus
        /// AttackCost.
        /// </summary>
        public float FindPath(List<List<Node>> map, Node start, Node finish, Unit u, float maxenergy, out List<Node> movement, bool attack)
        {
            List<Node> unvisited = new List<Node>();
            float result = -1;

            movement = null;
            NodeDiagonal[] neighbors = null;

            Node curNode = null;
            float curbestF = int.MaxValue;
            Node tempNode = null;
            float tentativeCost = 0;

            // Sets every node to int.MaxValue, meaning "not reached", so AG values left by an
            // earlier search cannot block relaxation here.
            foreach (List<Node> row in map)
            {
                foreach (Node NodeInstance in row)
                {
                    NodeInstance.AG = int.MaxValue;
                }
            }

            start.AG = 0;
            unvisited.Add(start);

            while (unvisited.Count != 0)
            {
                // Picks the lowest-cost open node by a linear scan, and curbestF ends up equal to
                // that node's AG, which the neighbor costs below build on.
                curbestF = int.MaxValue;
                foreach (Node node in unvisited)
                {
                    if (node.AG < curbestF)
                    {
                        curbestF = node.AG;
                        tempNode = node;
                    }
                }
                curNode = tempNode;
                unvisited.Remove(curNode);
                // Nodes leave the open list in cost order, so the first time finish is taken its
                // AG is already the cheapest cost.
                if (curNode.X == finish.X && curNode.Y == finish.Y)
                {
                    result = curNode.AG;
                    if (!attack)
                    {
                        break;
                    }
                    else
                    {
                        // Finish was relaxed through the attack branch, so this equals its AG. For
                        // example, a parent at 4.84 with AttackCost 3 gives 7.84.
                        result = curNode.AParent.AG + u.Type.AttackCost;
                        break;
                    }
                }
                else if (curNode.Occupied && curNode != start) 
                {
                    // Occupied tiles other than start are never expanded, so no path passes
                    // through a unit. Because the finish check comes first, an occupied tile can
                    // still be the target.
                    continue;
                }
                else
                {
                    // X±1 and Y±1 are indexed with no bounds check, so an expanded node must not
                    // lie on the outer row or column of map. 1.42 approximates the square root of
                    // 2.
                    neighbors = new NodeDiagonal[8];
                    neighbors[0] = new NodeDiagonal(map[curNode.X - 1][curNode.Y - 1], 1.42f);
                    neighbors[1] = new NodeDiagonal(map[curNode.X][curNode.Y - 1], 1);
                    neighbors[2] = new NodeDiagonal(map[curNode.X + 1][curNode.Y - 1], 1.42f);
                    neighbors[3] = new NodeDiagonal(map[curNode.X - 1][curNode.Y], 1);
                    neighbors[4] = new NodeDiagonal(map[curNode.X + 1][curNode.Y], 1);
                    neighbors[5] = new NodeDiagonal(map[curNode.X - 1][curNode.Y + 1], 1.42f);
                    neighbors[6] = new NodeDiagonal(map[curNode.X][curNode.Y + 1], 1);
                    neighbors[7] = new NodeDiagonal(map[curNode.X + 1][curNode.Y + 1], 1.42f);
#region In-loop Variables
                    //Check adjacent nodes
                    foreach (NodeDiagonal neighbor in neighbors)
                    {
                        if (attack && finish.X == neighbor.N.X && finish.Y == neighbor.N.Y)
                        {
                            // Terrain is ignored for the target tile; only the attack cost counts.
                            tentativeCost = curbestF + u.Type.AttackCost;
                        }
                        else tentativeCost = curbestF + neighbor.N.GetWalkDifficulty(u) * neighbor.Multiplier;

                        // Pruning here keeps the search within maxenergy, which is why an
                        // unreachable finish leaves the result at -1.
                        if (tentativeCost > maxenergy) continue;

                        // A walk difficulty of 2 costs 2 orthogonally and 2.84 diagonally from the
                        // current cost.
                        if (tentativeCost < neighbor.N.AG)
                        {
                            neighbor.N.AG = tentativeCost;
                            neighbor.N.AParent = curNode;
                            // A node already in the list keeps its place and simply carries the
                            // lowered AG into the next scan.
                            if (!unvisited.Contains(neighbor.N))
                            {
                                unvisited.Add(neighbor.N);
                            }
                        }
                    }
#endregion
                }
            }
            // The walk back follows AParent links, so movement excludes start and ends with
            // finish. For example, start→A→finish gives [A, finish].
            if (result != -1)
            {
                movement = new List<Node>();
                while (curNode != start)
                {
                    movement.Insert(0,curNode);
                    curNode = curNode.AParent;
                }
            }
            return result;
        }

        private void SetReachabilityForUnit(Unit u)
        {
            DestroyReachability();

            if (u != null)
            {
                // FloodFill marks the tiles the unit can walk to with its current energy, and also
                // the melee-attackable tiles for units without ranged range.
                FloodFill(u.onNode, u, u.Energy);
            }

            if (u != null && u.Energy >= u.Type.AttackCost)
            {
                // A RangedAttackRange of -1 means the unit has no ranged attack.
                if (u.Type.RangedAttackRange != -1)
                {
                    int combatVisualRange = u.Type.RangedAttackRange;
                    if (u.Type.CanAttack)
                    {
                        FieldOfVision(u.onNode, combatVisualRange, true, null);
                    }
                    else FieldOfVision(u.onNode, combatVisualRange, true, u);
                    // Returning here keeps the adjacent-tile ring below from being applied to
                    // ranged units.
                    return;
                }
 #region MakingReachable
                // Marks the eight tiles around selectedUnit's node. This block is entered when
                // Energy equals AttackCost, unlike FloodFill's strict comparison.
                Map[selectedUnit.onNode.X - 1][selectedUnit.onNode.Y - 1].ReachableAttack = true;
                Map[selectedUnit.onNode.X][selectedUnit.onNode.Y - 1].ReachableAttack = true;
                Map[selectedUnit.onNode.X + 1][selectedUnit.onNode.Y - 1].ReachableAttack = true;
                Map[selectedUnit.onNode.X - 1][selectedUnit.onNode.Y].ReachableAttack = true;
                Map[selectedUnit.onNode.X + 1][selectedUnit.onNode.Y].ReachableAttack = true;
                Map[selectedUnit.onNode.X - 1][selectedUnit.onNode.Y + 1].ReachableAttack = true;
                Map[selectedUnit.onNode.X][selectedUnit.onNode.Y + 1].ReachableAttack = true;
                Map[selectedUnit.onNode.X + 1][selectedUnit.onNode.Y + 1].ReachableAttack = true;
#endregion
            }
        }

        /// <summary>
        /// Searches outward by cost for the first tile whose AI_OccupiedByPlayer is true within
        /// maxenergy, and returns it or null. Track runs from the step after start up to that tile,
        /// and takespower is the cost of walking onto it.
        /// </summary>
        private Node FindNearestEnemy(List<List<Node>> map, Node start, Unit attacker, float maxenergy, out List<Node> track, out float takespower, bool do_attack)
        {
            // Rebinds start to map's own node, so the start comparisons in the loop and path walk
            // match the instances the neighbor lookups return.
            start = map[start.X][start.Y];
            List<Node> unvisited = new List<Node>();
            Node result = null;

            track = null;
            takespower = -1;
            NodeDiagonal[] neighbors = null;

            start.AG = 0;

            Node curNode = null;
            float curbestF = int.MaxValue;
            Node tempNode = null;
            float tentativeCost = 0;

            foreach (List<Node> row in map)
            {
                foreach (Node NodeInstance in row)
                {
                    NodeInstance.AG = int.MaxValue;
                }
            }

            start.AG = 0;
            unvisited.Add(start);

            // A* pathfinding with AI enemy behaviour
            while (unvisited.Count != 0)
            {
                curbestF = int.MaxValue;
                foreach (Node node in unvisited)
                {
                    if (node.AG < curbestF)
                    {
                        curbestF = node.AG;
                        tempNode = node;
                    }
                }
                curNode = tempNode;
                unvisited.Remove(curNode);
                // Occupied tiles not held by the player are skipped without expansion, so they
                // block paths the same way they do in FindPath.
                if (curNode.Occupied && curNode != start) 
                {
                    if (curNode.AI_OccupiedByPlayer)
                    {
                        // This is the walking cost onto the enemy tile; no attack cost is added
                        // here.
                        takespower = curbestF;
                        result = curNode;
                        break;
                    }
                    continue;
                }
                else
                {
                    neighbors = new NodeDiagonal[8];
                    neighbors[0] = new NodeDiagonal(map[curNode.X - 1][curNode.Y - 1], 1.42f);
                    neighbors[1] = new NodeDiagonal(map[curNode.X][curNode.Y - 1], 1);
                    neighbors[2] = new NodeDiagonal(map[curNode.X + 1][curNode.Y - 1], 1.42f);
                    neighbors[3] = new NodeDiagonal(map[curNode.X - 1][curNode.Y], 1);
                    neighbors[4] = new NodeDiagonal(map[curNode.X + 1][curNode.Y], 1);
                    neighbors[5] = new NodeDiagonal(map[curNode.X - 1][curNode.Y + 1], 1.42f);
                    neighbors[6] = new NodeDiagonal(map[curNode.X][curNode.Y + 1], 1);
                    neighbors[7] = new NodeDiagonal(map[curNode.X + 1][curNode.Y + 1], 1.42f);
#region In-loop Variables
                    //Check adjacent nodes
                    foreach (NodeDiagonal neighbor in neighbors)
                    {
                        // Unlike FindPath, the target tile is priced by walk difficulty, since the
                        // target is not known in advance.
                        tentativeCost = curbestF + neighbor.N.GetWalkDifficulty(attacker) * neighbor.Multiplier;

                        if (tentativeCost > maxenergy) continue;

                        if (tentativeCost < neighbor.N.AG)
                        {
                            neighbor.N.AG = tentativeCost;
                            neighbor.N.AParent = curNode;
                            if (!unvisited.Contains(neighbor.N))
                            {
                                unvisited.Add(neighbor.N);
                            }
                        }
                    }
#endregion
                }
            }
            Node AttackPoint;
            // Track ends with the enemy's own tile, so a caller that wants to stop beside it must
            // drop the last entry.
            if (result != null)
            {
                AttackPoint = result;
                track = new List<Node>();
                while (AttackPoint != start)
                {
                    track.Insert(0,AttackPoint);
                    AttackPoint = AttackPoint.AParent;
                }
            }
            return result;
        }

#endregion

        /// <summary>
        /// Uses shroud mode: tiles within the unit's Visibility along the rays are unshrouded.
        /// </summary>
        public void FieldOfVision(Unit seeingunit)
        {
            FieldOfVision(seeingunit.onNode, seeingunit.Type.Visibility, false, null);
        }

        /// <summary>
        /// Casts rays from visibleFrom to every cell on the border of a square reaching 15 tiles
        /// each way. When reach is true, tiles get ReachableAttack instead of being unshrouded.
        /// </summary>
        public void FieldOfVision(Node visibleFrom, int visibleTo, bool reach, Unit caster)
        {
            int rayRadius = 15;
            // Each of the 31 values of i casts one ray per side, giving 124 rays, with corner
            // cells hit twice.
            for (int i = 0; i < rayRadius * 2 + 1; i++)
            {
                LOS(BresenhamLine(Map, visibleFrom.X, visibleFrom.X - rayRadius + i, visibleFrom.Y, visibleFrom.Y - rayRadius), visibleTo, reach, caster);
                LOS(BresenhamLine(Map, visibleFrom.X, visibleFrom.X - rayRadius + i, visibleFrom.Y, visibleFrom.Y + rayRadius), visibleTo, reach, caster);
                LOS(BresenhamLine(Map, visibleFrom.X, visibleFrom.X - rayRadius, visibleFrom.Y, visibleFrom.Y - rayRadius + i), visibleTo, reach, caster);
                LOS(BresenhamLine(Map, visibleFrom.X, visibleFrom.X + rayRadius, visibleFrom.Y, visibleFrom.Y - rayRadius + i), visibleTo, reach, caster);
            }
            // A ray aimed at a farther endpoint can pass through a tile that its own direct line
            // would not reach within the budget, so marks are rechecked against that direct line.
            if (reach)
            {
                foreach (List<Node> outer in Map)
                {
                    foreach (Node node in outer)
                    {
                        if (node.ReachableAttack && !IsInVisualRange(Map, visibleFrom, node, visibleTo))
                        {
                            node.ReachableAttack = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks one ray from its origin and stops once the visibility budget drops below zero;
        /// visibility is a copy, so each ray starts with the full budget.
        /// </summary>
        private void LOS(List<Node> list, int visibility, bool ReachTrueShroudFalse, Unit caster)
        {
            for (int i = 1; i < list.Count; i++)
            {
                Node temp = list[i];

                // The tile is marked before its cost is spent, so the tile that exhausts the
                // budget is itself seen.
                if (ReachTrueShroudFalse) temp.ReachableAttack = true;
                else
                {
                    temp.Shrouded = false;
                    TriggerEvents("DESHROUDED", temp);
                }
#region Visibilitypower
                // A Manhattan distance of 2 between consecutive cells means a diagonal step. For
                // example, Seedifficulty 3 costs (int)4.26 = 4.
                int distance = Math.Abs(temp.X - list[i - 1].X) + Math.Abs(temp.Y - list[i - 1].Y);
                if (distance == 2) visibility -= (int)(temp.Seedifficulty * 1.42);
                else visibility -= temp.Seedifficulty;

                if (visibility < 0) return;
#endregion
            }
        }

        /// <summary>
        /// Walks a prebuilt line from index 1 and reports whether target appears before the budget
        /// runs out.
        /// </summary>
        public bool IsInVisualRange(List<Node> list, Node target, int visibility)
        {
            for (int i = 1; i < list.Count; i++)
            {
                Node temp = list[i];
                int distance = Math.Abs(temp.X - list[i - 1].X) + Math.Abs(temp.Y - list[i - 1].Y);
                if (distance == 2) visibility -= (int)(temp.Seedifficulty * 1.42);
                else visibility -= temp.Seedifficulty;

                // The cost is subtracted before the match, so a target whose own Seedifficulty
                // exhausts the budget still counts as visible.
                if (target == temp) return true;

                if (visibility < 0) break;
            }
            return false;
        }

        public bool IsInVisualRange(List<List<Node>> map, Node source, Node target, int visibility) 
        {
            // If source equals target the line holds one cell and the loop never runs, so the
            // result is false.
            List<Node> list = BresenhamLine(map, source.X, target.X, source.Y, target.Y);
            for (int i = 1; i < list.Count; i++)
            {
                Node temp = list[i];
                int distance = Math.Abs(temp.X - list[i-1].X) + Math.Abs(temp.Y - list[i-1].Y);
                if (distance == 2) visibility -= (int)(temp.Seedifficulty * 1.42);
                else visibility -= temp.Seedifficulty;

                if (target == temp) return true;

                if (visibility < 0) break; 
            }
            return false;
        }

        //http://www.codeproject.com/Articles/15604/Ray-casting-in-a-2D-tile-based-environment
        public List<Node> BresenhamLine(List<List<Node>> map, int x0, int x1, int y0, int y1)
        {
            // Returns the cells of a Bresenham line clipped to the map, ordered from (x0,y0). The
            // parameters are x0, x1, y0, y1, not pairs. Plot appends to the shared results field,
            // which is replaced on each call.
            results = new List<Node>();

            bool reversed = false;
            // A steep line is stepped along y instead, by swapping the axes, so every step moves
            // exactly one unit on the driving axis.
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep)
            {
                SwapInt(ref x0, ref y0);
                SwapInt(ref x1, ref y1);
            }
            if (x0 > x1)
            {
                SwapInt(ref x0, ref x1);
                SwapInt(ref y0, ref y1);
                // The endpoints are swapped so x can increase; reversed makes Plot prepend cells,
                // which restores source-first order.
                reversed = true;
            }
            int deltaX = x1 - x0;
            int deltaY = Math.Abs(y1 - y0);
            float error = 0;
            // When deltaX is 0, float division gives NaN, the threshold test is false, and a
            // single cell is produced.
            float deltaError = ((float)deltaY / deltaX);
            int yStep;
            int y = y0;
            if (y0 < y1) { yStep = 1; } else { yStep = -1; }
            // Tracing (0,0)→(4,2) with deltaError 0.5 plots (0,0),(1,1),(2,1),(3,2),(4,2).
            for (int x = x0; x <= x1; x++)
            {
                if (steep) Plot(y, x, reversed, map);
                else Plot(x, y, reversed, map);
                error = error + deltaError;
                if (error >= 0.5f)
                {
                    y = y + yStep;
                    error = error - 1;
                }
            }
            return results;
        }

        public void Plot(int x, int y, bool reversed, List<List<Node>> map)
        {
            // Cells outside MAPWIDTH×MAPHEIGHT are dropped, so a ray leaving the map is cut short.
            if (x >= 0 && y >= 0 && x < MAPWIDTH && y < MAPHEIGHT)
            {
                if (reversed)
                {
                    results.Insert(0, map[x][y]);
                }
                else results.Add(map[x][y]);
            }
        }

        public void SwapInt(ref int i1, ref int i2)
        {
            int temp = i1;
            i1 = i2;
            i2 = temp;
        }

        /// <summary>
        /// Expands from node by lowest cost with a visited list, marking every tile with a cost up
        /// to UnitEnergy as Reachable. For units without ranged range, it also marks tiles
        /// attackable from any reached tile. It records no AParent, so it yields no paths.
        /// </summary>
        private void FloodFill(Node node, Unit u, float UnitEnergy)
        {
            #region VariablesToControlPathfinding
            List<Node> unvisited = new List<Node>(); 
            List<Node> visited = new List<Node>();
            List<SearchedNode> neighbours = new List<SearchedNode>();
            Node curNode = node;
            // Only the start's AG is set here; other nodes are reset when first seen.
            curNode.AG = 0;
            #endregion
            unvisited.Add(curNode);
            while (unvisited.Count > 0)
            {
                #region LookingForBestG
                // Nodes whose AG is 9999 or more are never picked from the open list.
                float curbestF = 9999;
                foreach (Node node2 in unvisited)
                {
                    if (node2.AG < curbestF)
                    {
                        curbestF = node2.AG;
                        curNode = node2;
                    }
                }
                #endregion 
                unvisited.Remove(curNode);
                visited.Add(curNode);
                neighbours.Clear();
                #region NeighboursSet
                neighbours.Add(new SearchedNode(Map[curNode.X - 1][curNode.Y - 1], true));
                neighbours.Add(new SearchedNode(Map[curNode.X][curNode.Y - 1], false));
                neighbours.Add(new SearchedNode(Map[curNode.X + 1][curNode.Y - 1], true));
                neighbours.Add(new SearchedNode(Map[curNode.X - 1][curNode.Y], false));
                neighbours.Add(new SearchedNode(Map[curNode.X + 1][curNode.Y], false));
                neighbours.Add(new SearchedNode(Map[curNode.X - 1][curNode.Y + 1], true));
                neighbours.Add(new SearchedNode(Map[curNode.X][curNode.Y + 1], false));
                neighbours.Add(new SearchedNode(Map[curNode.X + 1][curNode.Y + 1], true));
                #endregion 
                // node_moving_cost stands for moving to that node
                float node_moving_cost, node_step_cost;
                foreach (SearchedNode neighbour in neighbours)
                {
               
                    if (!visited.Contains(neighbour.N))
                    {
                        if (!unvisited.Contains(neighbour.N))
                        {
                            // This clears any AG left by earlier searches before the first
                            // relaxation of a newly seen node.
                            neighbour.N.AG = 99999;
                        }

                        node_moving_cost = curNode.AG;

                        if (neighbour.Diagonal) node_step_cost = neighbour.N.GetWalkDifficulty(u) * 1.42f;
                        else node_step_cost = neighbour.N.GetWalkDifficulty(u);

                        node_moving_cost += node_step_cost;

#region AttackRangeDisplaying
                        {
                            // The left side minus node_step_cost is the current tile's cost, so
                            // the neighbor is attackable when energy exceeds that plus AttackCost.
                            // For example, with energy 10, current cost 6 and AttackCost 3, 10 > 9
                            // marks it.
                            if (u.Type.RangedAttackRange == -1 && UnitEnergy > node_moving_cost - node_step_cost + u.Type.AttackCost)
                            {
                                neighbour.N.ReachableAttack = true;
                            }
                        }
#endregion
                        // Attack marking runs before this penalty, so an occupied neighbor can be
                        // flagged attackable while it stays unwalkable for any ordinary energy.
                        if (neighbour.N.Occupied) node_moving_cost += 9999; //enemy path cost

                        if (node_moving_cost > UnitEnergy) continue;

                        // Reachable is set even when a cheaper AG already exists, because any cost
                        // within energy proves reachability.
                        neighbour.N.Reachable = true;

                        if (neighbour.N.AG > node_moving_cost)
                        {
                            neighbour.N.AG = node_moving_cost;
                        }

                        if (!unvisited.Contains(neighbour.N))
                        {
                            unvisited.Add(neighbour.N);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parameter shadows the selectedUnit field, so vision is computed for the unit passed
        /// in.
        /// </summary>
        private void TestReachView(Unit selectedUnit)
        {

            FieldOfVision(selectedUnit);
        }
    }
}
