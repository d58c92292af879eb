/*
 * Holds level content: a level's map source, texts, start point, voiceover and encyclopedia
 * entries. It also holds a dialogue as an ordered list of phrases, and named objectives with
 * completion and visibility flags.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SacculusStrategy
{
    public class Level
    {
        public List<string> SummaryLines = new List<string>();
        public string MapSource;
        public Song Voiceover;
        public string Name;
        public string Description;
        public Point StartPosition;
        public string StoryText;
        public Texture2D StoryImage;
        public Texture2D StoryBackground;
        public string ID;
        public List<string> EncyclopediaEntries=new List<string>();
        public Level(string name,string map,string desc,Point start,string id,string storyText, Song voiceover,List<string> encyclopedias)
        {
            MapSource = map;
            Name = name;
            Description = desc;
            StartPosition = start;
            ID = id;
            StoryText = storyText;
            // Copies the list, so later changes to the caller's list do not reach this level; a
            // null list throws here.
            EncyclopediaEntries=new List<string>(encyclopedias.ToArray());
            Voiceover = voiceover;
        }

    }
    public class Dialogue
    {
        /// <summary>
        /// Phrases keep insertion order; each one is either a line spoken by a unit or an action.
        /// </summary>
        public List<SpeakPhrase> Text = new List<SpeakPhrase>();
        public Dialogue()
        {

        }
    }
    public class SpeakPhrase
    {
        public bool IsAction = false;
        public Unit Speaker;
        public string Sentence;
        public SpeakPhrase(Unit speaker, string sentence)
        {
            Speaker = speaker;
            Sentence = sentence;

        }    // action
        /// <summary>
        /// In the action form, Sentence holds the action type and Speaker stays null.
        /// </summary>
        public SpeakPhrase(string ActionType)
        {
            IsAction = true;
            Sentence = ActionType;
        }
    }
    public class Objective
    {
        public string Name;
        public string Codename;
        public string Description;
        public bool Completed;
        public bool Visible;
        public Objective(string name,string codename,string desc,bool vis)
        {
            Name = name;
            Codename = codename;
            Description=desc;
            Visible = vis;
            Completed = false;
            // Only an exactly empty description is replaced: the name "Reach the gate" gives
            // "Reach the gate.". A null description stays null.
            if (desc == "")
                Description = name + ".";
        }
    }
}
