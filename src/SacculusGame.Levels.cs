/*
 * Loads the campaign by parsing a text file of named map blocks into MapDefinitions, then
 * appending the story levels to Campaign in play order. Each level is built from one of those map
 * texts plus a briefing, a song and a running list of encyclopedia topics. MapDefinitions is
 * filled before any Level is constructed, because each constructor call looks up its map text
 * there. StartLevel takes a Level and begins a screen transition. Story-only levels go to the
 * story screen and all other levels go to level loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
  /// <summary>
  /// Game
  /// </summary>
  public partial class SacculusGame : Game
  {
    /// <summary>
    /// Reads the map file, then builds fourteen levels. Any exception from reading or parsing stops
    /// the method, for example a missing file, a repeated map name or an unknown map key. Campaign
    /// may then be left partly filled, and the final log line is skipped.
    /// </summary>
    public void LoadLevels()
    {
      // Recreated on each call, so definitions from an earlier load are dropped. Campaign is not
      // cleared here and is only appended to below.
      MapDefinitions = new Dictionary<string, string>();

      // A relative path, resolved against the process's current directory. File.ReadAllLines
      // throws if the file does not exist.
      string[] Lines = File.ReadAllLines("level/SacculusTheWargame.map");
      // Parser state. Name is empty while the parser looks for the next key, and non-empty while
      // the lines of its value are gathered into Value.
      string Name = "";
      string Value = "";
      for (int i = 0; i < Lines.Length; ++i)
      {
        string Line = Lines[i];

        // Blank lines are ignored during the key search, so several blank lines in a row between
        // blocks do no harm.
        if (Name == "")
        {
          // Find key
          if (Line != "")
          {
            // Value is reset so that text from the previous block is not carried into this one.
            Name = Line;
            Value = "";
          }
        }
        else if (Line == "")
        {
          // Got value
          MapDefinitions.Add(Name, Value);
          // A blank line has just closed the block, and clearing Name sends the parser back to key
          // search. Example: the lines MapA, row1, row2 and a blank line store row1 + NewLine +
          // row2 + NewLine under MapA. A key followed directly by a blank line is stored with an
          // empty value. A repeated key makes Dictionary.Add throw. A block with no blank line
          // after it before the end of the file is never stored.
          Name = "";
        }
        else
        {
          // Keep filling value
          Value += Line + Environment.NewLine;
        }
      }

      // The same list instance is passed to every Level below and edited between the calls. Each
      // step inserts the new topics at the front, followed by a blank entry that separates them
      // from the older ones. Tutorial and Prelude get only these two base topics.
      List<string> EncyclopediaTopics = new List<string>(new string[] { "Sacculus: The Wargame", "Ancient Star" });
      // The MapDefinitions indexer throws KeyNotFoundException if the map file has no block with
      // this name, which aborts the rest of the load.
      Campaign.Add(new Level("Tutorial", MapDefinitions["MapTutorial"], "In this tutorial, you will learn about moving and controlling your units, casting spells, exploring territory and earning Ancient Stars.", new Point(0, 0), "TUTORIAL", "In this tutorial, you will learn how to work with an army on the field of battle.\n\nGood luck.", songMissionTutorial, EncyclopediaTopics));
      Campaign.Add(new Level("Prelude: The Ancient Prophecy", MapDefinitions["NoVanyalo"], "Introduction to the world of Sacculus.", new Point(0, 0), "INTERLUDE1", "No text here.", songMissionTutorial, EncyclopediaTopics));
      // Each Insert(0, ...) pushes the earlier inserts to the right. Inserting the blank, then
      // Master Healer, The Ancient Prophecy and Loenia gives [Loenia, The Ancient Prophecy, Master
      // Healer, blank, Sacculus: The Wargame, Ancient Star].
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Master Healer");
      EncyclopediaTopics.Insert(0, "The Ancient Prophecy");
      EncyclopediaTopics.Insert(0, "Loenia");
      // From here the briefings contain the two characters backslash and n where the Tutorial text
      // has a real newline.
      Campaign.Add(new Level("1. Terrifying dawn", MapDefinitions["CampaignInvestigateVillage"], "For a strange reason, a village in Loenia is attacked by wild animals en masse. Go there, eliminate the monsters and investigate why this has happenned.", new Point(1, 2), "INVESTIGATE", "The prophecy did not wait long.\\n\\nSoon after the theft of the Sacculus spheres, a peaceful village in eastern parts of Loenia was attacked by wild animals. Those inhabitants who fled described raging wolves and unseemly creatures. They claimed only few villagers had survived this onslaught.\\n\\nDarlion, the Queen of Loenia, is troubled by this event and fears it could happen again. Therefore, she has given you command of a Master Healer and several warriors. Your task is to exterminate these dangerous monsters and, if possible, find the source of their aggression.", songMission1, EncyclopediaTopics));
      // Index 3 holds the blank that follows the three topics inserted for level 1. Removing it
      // merges them into the older group before the next new group is put on top. Each RemoveAt
      // index must equal the number of topics inserted in the previous step. Otherwise a real
      // topic is removed and the old blank stays.
      EncyclopediaTopics.RemoveAt(3);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Loenian outlaws");
      EncyclopediaTopics.Insert(0, "Red Battlemage");
      EncyclopediaTopics.Insert(0, "Cave system");
      Campaign.Add(new Level("2. Hunt in the Dark", MapDefinitions["CampaignAttackersNest"], "After the slaughter of a loenian village, the human bandits fled to a nearby cave. The queen of Loenia suspects more information about the attack can be found there.", new Point(1, 2), "CAVE", "Your mission has been only partly successful. Some of the bandit attackers fled and hid themselves in a nearby cave. In addition, other villages like the one you've just taken back are attacked in a similar fashion. Some of them, however, are instead being destroyed by storms or disease.\\n\\nYou have been given another squad of warriors, now accompanied by a Red Battlemage. Red Battlemage is a strong wizard who can cast fireballs over distance.\\n\\nYou must get in the cave where the attackers are hidden, kill the remaining bandit chiefs and get more information. Why the attacks have happened? What is their purpose?\\n\\nAnswer is hopefully within your reach...\\n\\n", songMission2, EncyclopediaTopics));
      // Three topics were inserted for level 2, so its blank is again at index 3.
      EncyclopediaTopics.RemoveAt(3);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Great Battle of Thrakkar");
      EncyclopediaTopics.Insert(0, "Baa");
      EncyclopediaTopics.Insert(0, "Necromancy");
      Campaign.Add(new Level("3. Ancient Battlefield", MapDefinitions["AncientBattlefield"], "The Arch Priest of Baa who ordered the attack used a secret tunnel to escape. As you follow him, you get to a large underground battlefield where horrors arise...", new Point(0, 0), "ANCIENT", "The tunnel gets hotter and hotter. You can feel the warmth and heat before you. You must be getting close to a magma source, perhaps volcanoes.\\n\\nThen the tunnel opens up to a large area with an underground lake in the middle. It is not empty. You can see silhouettes stand up from the bones on the earth and as they approach, you see they are actually skeletons.\\n\\nYou recognize the place. It's an ancient battlefield where once Thrakkar, a loenian king, defeated Loreos of the Eastern Desert who called necromancers to his help.\\n\\nYou try to remember your lessons. How to fight these horrors... The only thing that stands in your memory is: They fear the water.", songMission3, EncyclopediaTopics));
      // Level 3 also added three topics, which leaves its blank at index 3.
      EncyclopediaTopics.RemoveAt(3);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Magic");
      EncyclopediaTopics.Insert(0, "Parasites");
      EncyclopediaTopics.Insert(0, "Swamp");
      Campaign.Add(new Level("4. Wildlands", MapDefinitions["BorderForest"], "The tunnel led you far to the west, to the very borders of Loenia.", new Point(1, 2), "FOREST", "The tunnel finally ended to reveal an extensive forest. Your subordinates recognized it quickly - it was a part of the forest that encircles all of Loenia. It is this forest that prevents the desertification of Loenia and it is this forest that is full of wild animals.\\n\\nBut you are not here to hunt. The Arch Priest of Baa, responsible for the attacks in eastern Loenia, must have fled in here. He cannot be far.\\n\\nDarlion trusts that you will apprehend this conspirator and interrogate him.\\n\\nA word of caution: Cross the swamps quickly as deadly parasites living there may infect your units.", songMission4, EncyclopediaTopics));
      // Only two topics follow, so the blank for level 5 lands at index 2, which is where the next
      // RemoveAt points.
      EncyclopediaTopics.RemoveAt(3);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Whirlwell");
      EncyclopediaTopics.Insert(0, "No-Vanyalo");
      Campaign.Add(new Level("5. Whirlwell", MapDefinitions["Whirlwell"], "In the ruins of the Temple of Baa, another entrance into the underground has been located. Intelligence suggests that it is a shortcut to No-Vanyalo.", new Point(0, 0), "WHIRLWELL", "No-Vanyalo. The pinnacle of human culture and civilisation. A merchant city in the middle of the Desert, protected from the hostile conditions by a magical field with air-conditioning.\\n\\nThe journey across desert could take weeks, if not months. If half of what the Baa Arch Priest said was true, the city would be doomed. It has virtually no garrison.\\n\\nHowever, explorers found entrances to tunnels in the Temple of Baa. And wizards say a whirlwell, an ancient teleportation device, may be inside.", songMission5, EncyclopediaTopics));
      // This removes the level 5 blank. Insert(1, "") then sets No-Vanyalo apart on its own:
      // [No-Vanyalo, blank, Whirlwell, Swamp, ...]. Level 6 and the interlude both receive this
      // list.
      EncyclopediaTopics.RemoveAt(2);
      EncyclopediaTopics.Insert(1, "");
      Campaign.Add(new Level("6. \"The First Strike\"", MapDefinitions["NoVanyalo"], "Arrived in No-Vanyalo with a limited number of warriors, you must defend the city from the Baa's invaders until reinforcements arrive.", new Point(10, 15), "NOVANYALO", "\"The First Strike\"\\n\\nThat is the name the Baa have chosen for their siege of No-Vanyalo. A fitting name, for if their attack is successful, it will be the first major blow against the world. A blow that will likely provoke a retaliation attack on the Supreme Temple and a full-scale war with thousands of dead and inevitable bloodshed.\\n\\nNo-Vanyalo is the pinnacle of culture and science. The Great Library, a postmodern glass skyscraper, dominates the city and hosts the most revered scientists and magicians of the world. You have some pretty powerful force in the city. However, the enemies are many. Will you be able to keep this oasis in the middle of desert alive for enough time?", songMission6, EncyclopediaTopics));
      // Reuses the NoVanyalo map and plays songMenu. Its INTERLUDE2 ID makes StartLevel route it
      // to the story screen.
      Campaign.Add(new Level("Interlude: Future Sight", MapDefinitions["NoVanyalo"], "After having succesfully defended No-Vanyalo, you finally learn who created the Prophecy and what's it all about. ", new Point(0, 0), "INTERLUDE2", "No text here.", songMenu, EncyclopediaTopics));
      // Removes the blank at index 1. The three new topics put the next blank at index 3.
      EncyclopediaTopics.RemoveAt(1);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Haedralines");
      EncyclopediaTopics.Insert(0, "Voy Sophius");
      EncyclopediaTopics.Insert(0, "Coestus");
      Campaign.Add(new Level("7. Sandstorm", MapDefinitions["Sandstorm"], "On your way to the Coestus, you are caught up in a sandstorm in the middle of the Eastern Desert. Can you survive?", new Point(23, 37), "DESERT", "The Eastern Desert has already claimed many lives. It kills with mirages, dryness, dehydration and sandstorms.\\n\\nAnd sandstorm hit you and your sizeable army you've been given in No-Vanyalo in the very center of the desert. The luck must had been on your side since you managed to spot and arrive at a cave mouth that would protect you from the storm.\\n\\nYour task, however, is not simple. Bandits pursue you and will not cease attacking the cave. You must protect your army for as long as it takes for the storm to cease. You may also try to find allies in the depths of the rock.", songMission7, EncyclopediaTopics));
      // Two new topics follow, so the blank for level 8 lands at index 2.
      EncyclopediaTopics.RemoveAt(3);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Water Folk");
      EncyclopediaTopics.Insert(0, "Salldronin");
      Campaign.Add(new Level("8. Battlefield", MapDefinitions["Battlefield"], "The largest battle in the game. The bulk of Loenia's forces meets the minions of The Wizard Dead.", new Point(0, 0), "BATTLEFIELD", "The rest of your journey proceeded without incident. On the banks of Francia River, you are joined by the rest of Loenia's army and also by the Water Folk, a peaceful people living on an island near this battlefield. You look at both armies, both ready to fight and your mind cannot think of anything but that this is indeed the battle for the fate of the world.\\n\\nBut do not forget the words of Voy Sophius. This battle's sole purpose is to allow Salldronin to enter the Haedralines' storage of weapons inside the Black Stone.\\n\\nYour actions will decide the fate of the world. Choose them well.", songMission8, EncyclopediaTopics));
      // One new topic follows, so the blank sits at index 1. Level 9 and the Epilogue receive this
      // same list.
      EncyclopediaTopics.RemoveAt(2);
      EncyclopediaTopics.Insert(0, "");
      EncyclopediaTopics.Insert(0, "Window of God");
      Campaign.Add(new Level("9. Finale", MapDefinitions["Darkness"], "Salldronin entered the Haedralines' storage of inventions. Now he must succeed at all the entrance tests to be allowed to proceed.", new Point(5, 5), "COESTUS", "Haedralines are an ancient and learned race. For centuries, they were accumulating knowledge, inventions and culture and they kept storing it in a single place - in the Coestus.\\n\\nTo protect their legacy and to ensure the secrets of the Haedralines would not fall to robbers' hands, they estabilished several tests - of Patience, Wisdom, Skill and Friendship - and those must be passed by everyone who wishes to access the Coestus.\\n\\nA single person will now determine the fate of the world. But one person cannot do it alone.", songMission9, EncyclopediaTopics));
      // Reuses the Darkness map, level 9's briefing text and songMission9. The EPILOGUE ID sends
      // it to the story screen rather than to level loading.
      Campaign.Add(new Level("Epilogue: The Change", MapDefinitions["Darkness"], "You have saved the world. But not everything is over.", new Point(5, 5), "EPILOGUE", "Haedralines are an ancient and learned race. For centuries, they were accumulating knowledge, inventions and culture and they kept storing it in a single place - in the Coestus.\\n\\nTo protect their legacy and to ensure the secrets of the Haedralines would not fall to robbers' hands, they estabilished several tests - of Patience, Wisdom, Skill and Friendship - and those must be passed by everyone who wishes to access the Coestus.\\n\\nA single person will now determine the fate of the world. But one person cannot do it alone.", songMission9, EncyclopediaTopics));
      // Removes the last blank, so the bonus level gets every topic in one group, newest first,
      // with no separator.
      EncyclopediaTopics.RemoveAt(1);
      Campaign.Add(new Level("Bonus level: Beat the game authors", MapDefinitions["Heavenrealm"], "If you hate the game for all the dark moments when you were frustrated by defeat and saying 'This game cannot be won', then this is the place to go! Let the authors feel your rage!", new Point(0, 0), "HEAVENREALM", "High above the planes of reality lines Heavenrealm, a beautiful continent levitating in the clouds where gods play their tricks upon the lives of mortal men. It is through combination of luck and skill that you managed to gain access to this realm to make the gods feel your wrath.\\n\\nThe artist, the programmer, the composer, they all must share your pain. Gods or not, you will fight them as equal and as superior you shall return.\\n\\n", songMissionHeavenrealm, EncyclopediaTopics));

      // Reached only when every map lookup and Add above has succeeded.
      Logg("Levels loaded.");
    }

    /// <summary>
    /// Sets the transition fields and returns without changing screens itself. The two branches
    /// differ only in TransitionNextScreen.
    /// </summary>
    public void StartLevel(Level l)
    {
      // An exact, case-sensitive match on the level ID. Example: Prelude (INTERLUDE1) goes to
      // Screen.StoryArc, while level 1 (INVESTIGATE) and the bonus level (HEAVENREALM) go to
      // Screen.LoadingLevel.
      if((l.ID == "INTERLUDE1") || (l.ID == "INTERLUDE2") || (l.ID == "EPILOGUE"))
      {
        TransitionInProgress = true;
        TransitionNextScreen = Screen.StoryArc;
        // The phase is reset to 0, TransitionReturning is cleared and presentLevel is replaced,
        // even if a transition was already running.
        TransitionPhase = 0;
        TransitionReturning = false;
        presentLevel = l;
      }
      else
      {
        TransitionInProgress = true;
        TransitionNextScreen = Screen.LoadingLevel;
        TransitionPhase = 0;
        TransitionReturning = false;
        presentLevel = l;
      }
    }
    /// <summary>
    /// Forwards to the three-argument TriggerEvents overload, passing null as the third argument.
    /// </summary>
    private void TriggerEvents(string triggered, object parameter)
    {
      TriggerEvents(triggered, parameter, null);
    }
  }
}
