/*
 * Holds a ball's position, speed on each axis, size and color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SacculusStrategy
{
    public class Ball
    {
        public float X;
        public float Y;
        public float XSpeed;
        public float YSpeed;
        public int Size;
        public Color Color;
        /// <summary>
        /// Color is not set here and stays at its default until assigned.
        /// </summary>
        public Ball(float x, float y, float xspeed, float yspeed, int size)
        {
            X = x;
            Y = y;
            XSpeed = xspeed;
            YSpeed = yspeed;
            Size = size;
        }
    }
}
