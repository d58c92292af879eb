/*
 * Models units at three levels. TemplateUnit holds the stats shared by one kind of unit, Unit is a
 * live instance on a map node that copies its starting energy and life from that template, and
 * Superpower describes an ability a template can list. A Unit carries its owner, AI state,
 * leadership, paralysis and parasite status, and a pixel position kept beside its node. Serialize
 * writes that state as one brace-delimited text record.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SacculusStrategy
{
    public class Unit
    {
        public const int PLAYER=0;
        public const int ENEMY=1;
        public const int GAIA=2;
        /// <summary>
        /// Each unit gets its own AI object starting as Normal; the five-argument constructor then
        /// sets its type.
        /// </summary>
        public AI AI = new AI(AIType.Normal);
        public int LeadershipValue = 0;
        public Unit SummonedWolf=null;
        public bool IsLeader=false;
        public bool P_Parasited = false;
        public bool P_Immune = false;
        public int P_InfectionTurns = 0;
        public bool P_Visible = true;
        public int P_Severity;
        public int P_ImmunityEndsIn = 0;
        public Node onNode;
        public bool Paralyzed = false;
        public bool ShouldEndParalysis = false;
        public int Owner;
        public float onX;
        public float onY;
        public string Name;
        public TemplateUnit Type;
        public float Energy;
        public int HP;
        /// <summary>
        /// Energy and HP start at the template's maximums. onX and onY are the node's coordinates
        /// times 40, so node (3,5) gives (120,200). Druid, Skeleton and Dark Ghost get immunity
        /// that never ends (ends-in set to int.MaxValue), and Paladin becomes leader. startPos and
        /// type must be non-null.
        /// </summary>
        public Unit(string name, TemplateUnit type, Node startPos, int owner)
        {
            Name = name;
            onNode = startPos;
            Type = type;
            Energy = Type.Energy;
            HP = Type.MaxLife;
            onX = onNode.X * 40;
            onY = onNode.Y * 40;
            Owner = owner;
            if (type.Name == "Druid" || type.Name == "Skeleton" || type.Name == "Dark Ghost")
            {
                P_Immune = true;
                P_ImmunityEndsIn = int.MaxValue;
            }
            if (type.Name == "Paladin")
                IsLeader = true;
        }
        /// <summary>
        /// Repeats the first constructor's setup and also sets the AI type, so a change to one
        /// constructor belongs in both.
        /// </summary>
        public Unit(string name,TemplateUnit type,Node startPos,int owner, AIType ai)
        {
            Name = name;
            onNode = startPos;
            Type = type;
            Energy=Type.Energy;
            HP = Type.MaxLife;
            onX = onNode.X * 40;
            onY = onNode.Y * 40;
            Owner = owner;
            this.AI.Aitype = ai;
            if (type.Name == "Druid" || type.Name == "Skeleton" || type.Name == "Dark Ghost")
            {
                P_Immune = true;
                P_ImmunityEndsIn = int.MaxValue;
            }
            if (type.Name == "Paladin")
                IsLeader = true;
        }
        internal string Serialize()
        {
            // Emits comma-separated key=value pairs inside braces. Paralysed and
            // ShouldEndParalysis print as True/False, while the later flags print as 1/0. Energy
            // is truncated (7.9 becomes 7), and the wolf coordinate pairs appear only when
            // SummonedWolf is set.
            return "{Paralysed="
                + Paralyzed + ",ShouldEndParalysis="
                + ShouldEndParalysis + ",AI=" 
                + this.AI.Aitype + ",Owner="
                + Owner + ",X=" 
                + this.onNode.X + ",Y=" 
                + this.onNode.Y + ",Name=" 
                + Name + ",Type=" 
                + Type.Name + ",Energy=" 
                + (int)Energy+",HP=" 
                + this.HP+",LeadershipValue=" 
                + LeadershipValue + "," 
                + (this.SummonedWolf == null ? "" : "SummonedWolfX=" + this.SummonedWolf.onNode.X + ",SummonedWolfY=" + this.SummonedWolf.onNode.Y + ",")
                + "IsLeader=" + (IsLeader ? "1" : "0") + ",Parasited=" + (P_Parasited ? "1" : "0") + ",PImmune="
                + (P_Immune ? "1" : "0") + ",PInfectionTurns=" + this.P_InfectionTurns + ",PVisible=" + (P_Visible ? "1" : "0") + ",PSeverity="
                + P_Severity + ",PImmunityEndsIn=" + P_ImmunityEndsIn + "}";
        }
    }
    public class TemplateUnit
    {
        public string Name;
        public Texture2D Image;
        public Texture2D BigImage;
        public int Energy;
        public int MaxLife;
        public int Visibility;
        /// <summary>
        /// Per-terrain walk costs keyed by node TypeName; Node.GetWalkDifficulty uses these in
        /// place of the tile's own cost.
        /// </summary>
        public Dictionary<string, int> TileSpeeds = new Dictionary<string, int>();
        public int AttackCost = 1;
        public int RangedAttackRange = -1;
        public int AttackStrength = -1;
        public bool CanAttack = true;
        public List<Superpower> Superpowers=new List<Superpower>();
        /// <summary>
        /// Uses the same texture for both Image and BigImage.
        /// </summary>
        public TemplateUnit(string name,Texture2D image,int energy,int life,int visibility, int attackstrength, int range, int attackcost):this(name,image,image,energy,life,visibility,attackstrength,range,attackcost)
        {
        }
        public TemplateUnit(string name, Texture2D image, Texture2D bigImage, int energy, int life, int visibility, int attackstrength, int range, int attackcost)
        {
            Name = name;
            Image = image;
            BigImage = bigImage;
            Energy = energy;
            MaxLife = life;
            Visibility = visibility;
            RangedAttackRange = range;
            AttackStrength = attackstrength;
            AttackCost = attackcost;
            // Only a strength of exactly -1 disables attacking; 0 or any other negative strength
            // leaves CanAttack true.
            if (AttackStrength == -1)
                CanAttack = false;
        }

    }
    public class Superpower
    {
        public string Name;
        public string Description;
        public string Codename;
        public int Puissance;
        public int Cost;
        public bool IsRanged;
        public bool TargetsEnemy;
        public Texture2D Image;
        /// <summary>
        /// Parameters come in a different order from the fields: ranged flag, enemy-target flag,
        /// puissance, cost, then codename and image.
        /// </summary>
        public Superpower(string n, string d, bool isranged, bool targetenemy, int puissance, int cost, string code, Texture2D image)
        {
            Name = n;
            Description = d;
            IsRanged = isranged;
            Puissance = puissance;
            Codename = code;
            Cost = cost;
            TargetsEnemy = targetenemy;
            Image = image;
        }
    }
}
