/*
 * Holds a shot in flight from a sender unit toward a target node and unit, with a strength and
 * code name. The constructor starts it at the origin node's coordinates and picks a velocity aimed
 * at the target.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SacculusStrategy
{
    public class Projectile
    {
        public Texture2D Image;
        public int Halfwidth;
        public float SpeedX;
        public float SpeedY;
        public int Halfheight;
        public float X;
        public float Y;
        public Node Target;
        public Unit Sender;
        public Unit UnitTarget;
        public int Strength;
        public string CODENAME;
        public Projectile(Texture2D image, Node origin, Node target, Unit uorigin, Unit utarget, int strength, string name)
        {
            Strength = strength; 
            CODENAME = name;
            Image = image;
            X = origin.X;
            Y = origin.Y;
            Target = target;
            Sender = uorigin;
            UnitTarget = utarget;
            float dx = Math.Abs(target.X - origin.X);
            float dy = Math.Abs(target.Y - origin.Y);
            if (dy != 0)
            {
                // Gives a speed of 5 along the line to the target: dx=3 and dy=4 yield
                // SpeedY=sqrt(400/25)=4 and SpeedX=3*4/4=3.
                SpeedY = (float)Math.Sqrt(25 * dy * dy / (dx * dx + dy * dy));
                SpeedX = dx * SpeedY / dy;
                if (target.X < origin.X)
                    SpeedX = -SpeedX;
                if (target.Y < origin.Y)
                    SpeedY = -SpeedY;
            }
            else
            {
                // Shots along the same row move at 4 instead; a target on the origin tile gets -4.
                if (target.X > origin.X)
                    SpeedX = 4; else SpeedX = -4;
                SpeedY = 0;

            }
        }
    }
}
