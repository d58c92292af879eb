/*
 * Closes a level. It reveals the whole map, drops the selected unit and reachability data, records
 * the end type, queues a seven-second finish banner and switches the music back to the looping
 * menu song.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        private void LevelEnded(EndType endType)
        {
            DeshroudAllMap();
            selectedUnit = null;
            this.DestroyReachability();
            Logg("Level ended in " + endType.ToString() + ".");
            currentEndType = endType;

            Texture2D image;
            // Only Victory earns an achievement, keyed by the level ID; an ID of 3 gives
            // "LEVEL-3". Every other end type shows the defeat image.
            if (endType == EndType.Victory)
            {
                image = this.imageVictorious;
                AddAchievement("LEVEL-" + presentLevel.ID);
            }
            else
            {
                image = this.imageDefeated;
            }
            SimultaneousAnimations.Add(new Animation(AnimType.Finish, image, new Rectangle(0, 0, 0, 0), DateTime.Now, DateTime.Now.AddSeconds(7), 7));
            Play("FastDrumBeat");
            // The current song is stopped and repeat is turned on before the menu song starts, so
            // the menu song loops.
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(songMenu);
            SayBox = "";
        }
    }
}
