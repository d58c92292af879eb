/*
 * Declares four difficulty levels and two save/load records. The first tracks an operation's
 * progress: items loaded out of a total, slot, in-progress and finished flags, and accumulated
 * text. The second describes a saved position by level name, date-time text, difficulty text, data
 * and a screen image.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SacculusStrategy
{
    public enum DifficultyLevel { Easy,Standard,Difficult,TrueMaster };
    #region Subclasses
    public class SaveLoadStructClass
    {
        public int ArticlesLoaded;
        public int ArticlesTotal;
        public int Slot;
        public bool SavingFinished;
        public bool SavingInProgress;
        public string Data;
        /// <summary>
        /// Starts with empty Data, zero items loaded and finished set to false; only the
        /// in-progress flag comes from the caller.
        /// </summary>
        public SaveLoadStructClass(int total, bool progress, int slot)
        {
            this.Data= "";
            Slot = slot;
            SavingFinished = false;
            ArticlesLoaded = 0;
            ArticlesTotal = total;
            SavingInProgress = progress;
        }
    }
    public class SaveLoadPosition
    {
        public string Data;
        public string LevelName;
        public string DateTime;
        public string Difficulty;
        public Texture2D Image;
        public SaveLoadPosition(string levelname, string datetime, string difficulty, string data, Texture2D screen)
        {
            Data = data;
            LevelName = levelname;
            DateTime = datetime;
            Image = screen;
            Difficulty = difficulty;
        }
    }
    #endregion
}
