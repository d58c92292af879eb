/*
 * Holds one timed visual effect: its kind, image, screen rectangle, start and end times and a
 * duration.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SacculusStrategy
{
    public class Animation
    {
        public AnimType Type;
        public Texture2D Image;
        public Color Color;
        public float Duree;
        public Rectangle Position;
        public DateTime Start;
        public DateTime End;
        public string TextData;
        /// <summary>
        /// Color and TextData are not set here and keep their defaults until assigned; the int
        /// duration is stored as a float.
        /// </summary>
        public Animation(AnimType typ, Texture2D img, Rectangle pos, DateTime star, DateTime en, int duree)
        {
            Type = typ;
            Image = img;
            Position = pos;
            Start = star;
            End = en;
            Duree = duree;
        }
    }
}
