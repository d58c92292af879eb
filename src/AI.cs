/*
 * Holds plain data for unit AI with no logic of its own. It has an enum of behaviour kinds and a
 * result record with flags for finished work, turn end and attack, plus a path, two units, a
 * target node and a ranged flag. It also has per-unit AI state with two turn flags, and a pairing
 * of a distance with a unit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SacculusStrategy
{
    public enum AIType
    {
        Idle, Normal, Defensive, Provoked, Aggressive, SingleMinded
    }
    public class AIThreadResultStruct
    {
        public bool workdone;
        public bool attack;
        public bool endturn;
        public List<Node> path;
        public Unit attacker;
        public Unit defender;
        public bool Ranged;
        public Node targetNode;
        /// <summary>
        /// Leaves Ranged false; the eight-argument overload below is the only constructor that sets
        /// it.
        /// </summary>
        public AIThreadResultStruct(bool WorkDone,bool EndsTurn,bool Attack,List<Node> Path,Unit Attacker,Unit Defender,Node Target) 
        {
            workdone = WorkDone;
            endturn = EndsTurn;
            attack = Attack;
            path = Path;
            attacker = Attacker;
            defender = Defender;
            targetNode=Target;
            Ranged = false;
        }
        public AIThreadResultStruct(bool WorkDone, bool EndsTurn, bool Attack, List<Node> Path, Unit Attacker, Unit Defender, Node Target, bool ranged)
        {
            workdone = WorkDone;
            endturn = EndsTurn;
            attack = Attack;
            path = Path;
            attacker = Attacker;
            defender = Defender;
            targetNode = Target;
            Ranged = ranged;
        }

    }
    public class AI
    {
        /// <summary>
        /// Starts as Normal, but the constructor always overwrites it with its argument.
        /// </summary>
        public AIType Aitype = AIType.Normal;
        public AI(AIType typ)
        {
            Aitype = typ;
        }
        public bool AlreadyMoved;
        public bool ShouldNowAttack;
    }
    public class unitdis
    {
        public int Distance;
        public Unit Unit;
        public unitdis(int dis, Unit unit)
        {
            Distance = dis;
            Unit = unit;
        }
    }
}
