using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Turn counts a unit must survive on the corresponding timed levels.
        /// </summary>
        public const int TurnsToSurviveInNoVanyalo = 24;
        public const int TurnsToSurviveInSandStorm = 20;

        public Level presentLevel;
        Texture2D imagePortal, imageVictorious, imageDefeated, imageVelrevikGrass, imageLava, imageSeldadorCaveFloor;
        Song songMenu;
        Unit selectedUnit;
        /// <summary>
        /// Indexed Map[x][y]; callers such as CoestusLoaded write fixed coordinates, so rows must
        /// be at least that large.
        /// </summary>
        public List<List<Node>> Map;
        public EndType currentEndType;
        public List<Animation> SimultaneousAnimations;
        public string SayBox;
        public List<Objekt> Objects;
    }
}
