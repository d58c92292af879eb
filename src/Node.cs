/*
 * Represents one map tile: grid coordinates, terrain name and image, sight and walk costs, fog and
 * reachability flags, neighbour-match flags and pathfinding scratch fields (AG, AParent). The full
 * constructor derives cave or grass flags from the terrain name.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SacculusStrategy
{
    public class Node
    {
        public bool IsGrassType;
        public bool AI_OccupiedByPlayer = false;
        public bool IsCaveType;
        public int X;
        public int Y;
        public float AG;
        public Node AParent;
        public bool Occupied;
        public bool Shrouded = true;
        public bool Reachable;
        public bool ReachableAttack;
        public bool SameOnLeft;
        public bool SameOnRight;
        public bool SameOnTop;
        public bool SameOnDown;
        public int Seedifficulty = 10;
        public int Walkdifficulty = 10;
        public Texture2D Image;
        public string TypeName;

        public int GetWalkDifficulty(Unit u)
        {
            // Looks up the unit type's TileSpeeds by TypeName: a TREES entry of 20 gives 20;
            // otherwise the tile's own cost is returned (10 by default). TypeName must be non-null
            // for the lookup.
            if (u.Type.TileSpeeds.ContainsKey(this.TypeName))
                return u.Type.TileSpeeds[this.TypeName];
            else
                return this.Walkdifficulty;
        }
        public Node Clone()
        {
            // Copies only position, occupancy, costs and type name. The image, the flags (Shrouded
            // goes back to true) and the pathfinding fields are not carried over.
            Node nd = new Node(this.X,this.Y);
            nd.AI_OccupiedByPlayer = false; //new created nodes temporarily cant contain units for pathfinding
            nd.Occupied = this.Occupied;
            nd.Seedifficulty = this.Seedifficulty;
            nd.Walkdifficulty = this.Walkdifficulty;
            nd.TypeName = this.TypeName;
            return nd;
        }
        public Node(int x, int y)
        {
            X = x;
            Y = y;
        }
        public Node(int x, int y, Texture2D image, string typename, int seediff, int walkdiff)
        {
            X = x;
            Y = y;
            Image = image;
            TypeName = typename;
            Seedifficulty = seediff;
            Walkdifficulty = walkdiff;
            if (TypeName == "DARKFLOOR" || TypeName == "DARKWALL")
                IsCaveType = true;
            if (TypeName == "GRASS" || TypeName == "TREES" || TypeName == "HOUSE")
                IsGrassType = true;
        }
    }
}
