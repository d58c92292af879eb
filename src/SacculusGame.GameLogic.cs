/*
 * Holds the campaign's scripted content and the handoff of control to the computer side at the end
 * of a player turn. ReturnDialogue builds the list of phrases for a named story moment, and some
 * cases reassign the shared dialoguesUnit fields or change the map along the way. LoadObjectives
 * refills the shared Objectives list for a level. The Objective helpers find entries by codename,
 * flip their Visible or Completed flags with a sound and a flash, and report victory once every
 * non-optional entry is done. EndTurn calls BeginAI, which refills enemy energy and then calls
 * TriggerAI; TriggerAI copies Map into AIMap and starts CalculateAI on a new thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
		#region GameLogic
		
		/// <summary>
		/// Matches dialogueName by exact, case-sensitive string comparison and returns a freshly
		/// built Dialogue whose phrases play in the order they are added. Speaker slots take the
		/// invoker, the shared dialoguesUnit or dialoguesUnit2 fields, the Stone field or null.
		/// Some cases also change game state before returning, such as reassigning those fields,
		/// unshrouding a tile or revealing an objective.
		/// </summary>
		public Dialogue ReturnDialogue(string dialogueName, Unit invoker)
		{
			// A new Dialogue is built on every call, so callers never share phrase lists between
			// invocations.
			Dialogue return_value = new Dialogue();
			switch (dialogueName) {
				case "1-BRIDGE":
					return_value.Text.Add(new SpeakPhrase(invoker, "Is anybody here?"));
					// This phrase takes only a code string and no speaker, so it sits in the
					// sequence at the exact point between the spoken lines where it appears.
					return_value.Text.Add(new SpeakPhrase("1-BRIDGE-REVEAL"));
					// In this case dialoguesUnit is read but never assigned, so it holds whatever
					// unit was stored in the field before the call. The 4-HERMIT and 4-WIN cases
					// rely on the field the same way.
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "I am. My name is Byron and I am a spy of Loenia. I have been to the nearby village. It's awful."));
					return_value.Text.Add(new SpeakPhrase(invoker, "What did you see, Byron?"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "The village swarms with monsters. Most villagers are dead. Enemies are everywhere. Even we are in danger now."));
					return_value.Text.Add(new SpeakPhrase(invoker, "Then we must proceed and kill all those who ordered this attack."));
					return_value.Text.Add(new SpeakPhrase("1-BRIDGE-DONE"));
					
					return return_value;
				case "1-REINFORCEMENTS":
					return_value.Text.Add(new SpeakPhrase(invoker, "We have arrived. Let's save the village."));
					
					return return_value;
				case "2-ENTRANCE":
					// Both speakers are whatever units occupy fixed tiles, outer index 17 with
					// inner indexes 10 and 13. The field values are overwritten here and stay set
					// after the call returns.
					dialoguesUnit = OccupiedBy(Map[17][10]);
					dialoguesUnit2 = OccupiedBy(Map[17][13]);
					
					return_value.Text.Add(new SpeakPhrase(invoker, "I found the entrance. Follow me!"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Alarm! We have intruders."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit2, "Hold your ground. They won't get inside the cave."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Still, reinforcements would be welcome. We are only two."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit2, "Quiet! Don't say that aloud."));
					return_value.Text.Add(new SpeakPhrase(invoker, "They are but two! We will crush them."));
					return_value.Text.Add(new SpeakPhrase("2-ENTRANCE"));
					
					return return_value;
				case "2-INFO":
					// These are the same kind of fixed-tile lookups as in 2-ENTRANCE. The two
					// fields keep these units afterwards, so any later case that reads them
					// without assigning them will see these speakers.
					dialoguesUnit = OccupiedBy(Map[39][36]);
					dialoguesUnit2 = OccupiedBy(Map[42][36]);
						
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "... You are speaking the truth, Darkon the Bandit. Your attack was successful."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit2, "Yeah. See you what forces we mustered to destroy it? Magic to control wolves and monsters and many men besides. We wanna our gold now."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "And you will get it. But not everything."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit2, "What?? Why not?"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Because you let some villagers live. That must not happen next time."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit2, "Hey! Your wishes were a bit unusual. We don't do village-sized slaughters every day. You must have expected we won't do it without fault."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "I did not expect you to perform flawlessly, that is correct. But I have also not expected to give you all the gold."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Be silent now! I can hear something."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "..."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Somebody is coming. Is it your men?"));
					return_value.Text.Add(new SpeakPhrase(invoker, "Here they are. Kill them all!"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "(whispers) I must leave. It's good thing there's this tunnel here..."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "(before he disappears into the tunnel, he says aloud to the bandits) You have performed well and done your duty to Baa. You will be granted afterlife when you die."));
					return_value.Text.Add(new SpeakPhrase("2-INFO"));
					
					return return_value;
				case "3-KILL":
					return_value.Text.Add(new SpeakPhrase(invoker, "Please stop! I surrender!"));
					return_value.Text.Add(new SpeakPhrase(invoker, "It was the Baa! He forced me to attack you. They awoke us from our slumber to slow you down."));
					return_value.Text.Add(new SpeakPhrase(invoker, "Leave us alone. I'll give you this Ancient Star, but then leave us alone."));
					return_value.Text.Add(new SpeakPhrase("3-KILL"));
					
					return return_value;
				case "4-HERMIT":			
					return_value.Text.Add(new SpeakPhrase(invoker, "There is some kind of a cottage here. Pretty broken."));
					return_value.Text.Add(new SpeakPhrase("4-HERMIT-APPEAR"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Who the hell intrudes in my place?"));
					return_value.Text.Add(new SpeakPhrase(invoker, "Em, sorry, but this place swarms with aggressive wolves."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "And who, pray tell, caused them to act like that, huh? Were it not you who invaded their territory?"));
					return_value.Text.Add(new SpeakPhrase(invoker, "No! It was the Arch Priest of Baa who fled in here. These wolves are not the first enemy he sent against us to slow us down."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "A Baa... I have had bad experience with them too... I will help you, then, in getting rid of this priest."));

					return return_value;
				case "4-WIN":
					return_value.Text.Add(new SpeakPhrase(invoker, "Can you see, Baa? Do you see your fate in my hands?"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "You may have your weapon, but the Spirit of Baa will protect me for as long as it takes to achieve our goal."));
					return_value.Text.Add(new SpeakPhrase(invoker, "What goal?"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "The city of No-Vanyalo, which you call the pinnacle of civilization, will be soon changed into dust. The engines of war are moving to siege as we speak. There is nothing that you can do to prevent it. You are too far away."));
					return_value.Text.Add(new SpeakPhrase(invoker, "And why do you do that? Why do you want to kill all those people?"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "They do not believe the word of the mighty Spirit of Baa. The Book of Baa tells that the theft of the Sacculus spheres marks the end of the world. It says that those who help the Spirit in cleansing the world from unbelievers shall be saved."));
					return_value.Text.Add(new SpeakPhrase(invoker, "Go to hell. (stabs the Arch Priest of Baa)"));
					return_value.Text.Add(new SpeakPhrase(invoker, "Search the temple! Maybe we can find something of use."));
					return_value.Text.Add(new SpeakPhrase("4-WIN"));
					
					return return_value;
				case "5-ENEMIESTALK":
					return_value.Text.Add(new SpeakPhrase(invoker, "The whirlwell worked. I'm inside the abandoned temple of No-Vanyalo!"));
					return_value.Text.Add(new SpeakPhrase(invoker, "Now quickly. I need to get to the city and warn the inhabitants."));
					// The tile is unshrouded before OccupiedBy is asked for its unit. The map
					// change is a side effect of building the dialogue and persists even if the
					// dialogue is never shown.
					Map[39][26].Shrouded = false;
					dialoguesUnit = OccupiedBy(Map[39][26]);
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "Hey guys. Somebody intrudes in our place."));
					return_value.Text.Add(new SpeakPhrase(invoker, "Or perhaps we could get rid of these first... (hint: killing the thugs before reaching the surface gives you an Ancient Star)"));
					// Reveals the optional THUGS objective at the same moment the hint line is
					// added. Through ObjectiveVisible this also plays the bonus sound and starts
					// the flash on the first reveal.
					ObjectiveVisible("THUGS");

					return return_value;
				case "5-FOUND":			
					// Picks the first player-owned unit in Units order that is not the invoker. If
					// the invoker is the only player unit, no assignment happens and dialoguesUnit
					// keeps its previous value.
					foreach (Unit unit in Units) {
						if (unit.Owner == Unit.PLAYER && unit != invoker) {
							dialoguesUnit = unit;
							break;
						}
					}

					return_value.Text.Add(new SpeakPhrase(invoker, "What is this?"));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "It looks like the whirlwell."));
					return_value.Text.Add(new SpeakPhrase(invoker, "I've heard of those - they're able to transport you over long distances."));
					return_value.Text.Add(new SpeakPhrase(dialoguesUnit, "And according to the writings on the walls, this one should take us directly to No-Vanyalo."));
					
					return return_value;
				case "5-WIN":
					return_value.Text.Add(new SpeakPhrase(invoker, "This is it. Surface! I cannot see any enemy in sight. We came soon enough. Now, let's hurry."));
					return_value.Text.Add(new SpeakPhrase("5-WIN"));
					
					return return_value;
				case "6-WAVE":
					// Next(0, 5) returns 0 to 4 inclusive, and each value has its own case, so
					// exactly one random reinforcement line is added every time.
					int whichreinforcement = rgen.Next(0, 5);
					switch (whichreinforcement) {
						case 0:
							return_value.Text.Add(new SpeakPhrase(invoker, "Hey! Backups have arrived!"));
							break;
						case 1:
							return_value.Text.Add(new SpeakPhrase(invoker, "Oh, reinforcements. We appreciate your help."));
							break;
						case 2:
							return_value.Text.Add(new SpeakPhrase(invoker, "Welcome, brothers in Baa. The city is doomed!"));
							break;
						case 3:
							return_value.Text.Add(new SpeakPhrase(invoker, "More fire elementals are on the way. We will burn the city!"));
							break;
						case 4:
							return_value.Text.Add(new SpeakPhrase(invoker, "With these new reinforcements, the city will be ours in no time!"));
							break;
					}
					
					return return_value;
				case "6-LOST":
					return_value.Text.Add(new SpeakPhrase(invoker, "Ha! We have the Library! Nothing can stop us now."));
					return_value.Text.Add(new SpeakPhrase(invoker, "Burn the city! Spare none."));
					return_value.Text.Add(new SpeakPhrase(invoker, "The world will lie at our knees..."));
					return_value.Text.Add(new SpeakPhrase("6-LOST"));
					
					return return_value;
				case "6-STAR":
					return_value.Text.Add(new SpeakPhrase(invoker, "I have the star. The oasis is secure. The flow of enemies will decrease."));
					
					return return_value;
				case "7-HELP":
					// A null speaker is passed for the statue's lines because no unit stands for
					// it.
					return_value.Text.Add(new SpeakPhrase(null, "(the statue comes to life)"));
					return_value.Text.Add(new SpeakPhrase(null, "Hail, pilgrim! I am the guardian of the Warriors Fallen."));
					return_value.Text.Add(new SpeakPhrase(null, "I had been an able spellcaster but I could not overcome the desert. Me and my warriors were stuck in this cave."));
					return_value.Text.Add(new SpeakPhrase(null, "We complained. We wished to be noble heroes, not amateurs who died such a lowly death."));
					return_value.Text.Add(new SpeakPhrase(null, "Therefore, I cast a spell. We are still present here and we will serve he who recovers the spell devices, even unto death."));
					return_value.Text.Add(new SpeakPhrase(null, "In this cave and its vicinity, I have hidden four Spell Devices. For each that you recover, a squadron of warriors shall appear in here and will serve you as it had served me."));
					return_value.Text.Add(new SpeakPhrase(null, "We don't know hunger, we don't know thirst, we're immune to disease, we can protect you from both desert and thugs."));
					return_value.Text.Add(new SpeakPhrase(null, "Use us and then spread the word of the last service we have done."));
					
					return return_value;
				case "7-SPELL":
					return_value.Text.Add(new SpeakPhrase(invoker, "I found a Spell Device! It glows!"));
					return_value.Text.Add(new SpeakPhrase(null, "A squad of six of my warriors will help you now."));
					return return_value;
				case "8-WIN":
					return_value.Text.Add(new SpeakPhrase(invoker, "I am in the entrance. Keep them occupied - I'll go inside."));
					return_value.Text.Add(new SpeakPhrase("8-WIN"));
					return return_value;
				case "9-WAIT":
					// The Stone field is the speaker for every line of the Coestus tests.
					return_value.Text.Add(new SpeakPhrase(Stone, "Welcome to the Coestus - the storage of Haedralines' culture and knowledge. To access the Coestus, you must pass four consecutive tests. The first one is of patience."));
					return_value.Text.Add(new SpeakPhrase(invoker, "Great - I need to wait while there's a battle raging outside."));
					return_value.Text.Add(new SpeakPhrase(invoker, "But I guess it's inevitable."));
					return_value.Text.Add(new SpeakPhrase(invoker, "... What?"));
					return_value.Text.Add(new SpeakPhrase(invoker, "Lori's minions are coming here?"));
					return_value.Text.Add(new SpeakPhrase("9-WAIT"));
					return return_value;
				case "9-WAITFINISHED":
					return_value.Text.Add(new SpeakPhrase(Stone, "Test of Patience is over. You may continue."));
					return_value.Text.Add(new SpeakPhrase("9-WAITFINISHED"));
					return return_value;
				case "9-WISDOMSTART":
					return_value.Text.Add(new SpeakPhrase(Stone, "To your right, you shall find four trees inside sandy areas. Each tree will give you a clue. When you collect all the clues from the trees, move to the correct water pool."));
					return_value.Text.Add(new SpeakPhrase(Stone, "Be warned! If you step in the wrong pool, you will get hurt."));
					return_value.Text.Add(new SpeakPhrase("9-WISDOMSTART"));
					return return_value;
				case "9-CLUE1":
					return_value.Text.Add(new SpeakPhrase(Stone, "(voice echoes in your mind) Do not step in such a pool that to its left lies not a pool."));
					return return_value;
				case "9-CLUE2":
					return_value.Text.Add(new SpeakPhrase(Stone, "(voice echoes in your mind) Do not step in such a pool that to its right lies not a pool."));
					return return_value;
				case "9-CLUE3":
					return_value.Text.Add(new SpeakPhrase(Stone, "(voice echoes in your mind) Step in such a pool that is as closest to where you stand as possible."));
					return return_value;
				case "9-CLUE4":
					return_value.Text.Add(new SpeakPhrase(Stone, "(voice echoes in your mind) If you are not wise in nature, use the Save/Load feature."));
					return return_value;
				case "9-WISDOMGOOD":
					return_value.Text.Add(new SpeakPhrase(Stone, "You are most wise. You have passed the Test of Wisdom. Now shall come the Test of Skill."));
					return_value.Text.Add(new SpeakPhrase("9-WISDOMEND"));
					return return_value;
				case "9-SKILLSTART":
					return_value.Text.Add(new SpeakPhrase(Stone, "To your right, you shall find some imaginary warriors to control and use them to fight imaginary opponents. If you lose all warriors, you shall not be allowed further."));
					return_value.Text.Add(new SpeakPhrase(invoker, "I should save the game now. Or I should be really good."));
					return_value.Text.Add(new SpeakPhrase("9-SKILLSTART"));
					return return_value;
				case "9-SKILLEND":
					return_value.Text.Add(new SpeakPhrase(Stone, "Good! Now prepare for the Test of Friendship."));
					return_value.Text.Add(new SpeakPhrase("9-SKILLEND"));
					return return_value;
				case "9-FRIENDSHIPSTART":
					// Unlike the other cases, the code phrase here comes first and the explanatory
					// lines from Stone follow it.
					return_value.Text.Add(new SpeakPhrase("9-FRIENDSHIPSTART"));
					return_value.Text.Add(new SpeakPhrase(Stone, "You need to touch the stone that appeared on the west of the lava field. You may have noticed the bridge submerged underlava."));
					return_value.Text.Add(new SpeakPhrase(Stone, "If you are two then maybe your friend is on the other side so he can touch the stone to set you free."));
					return_value.Text.Add(new SpeakPhrase(Stone, "But if you are only one or if you were foolish enough to go both to this stone, you will eventually die of dehydration."));
					return return_value;
				case "9-FRIENDSHIPEND":
					return_value.Text.Add(new SpeakPhrase(invoker, "I touch it now."));
					return_value.Text.Add(new SpeakPhrase("9-FRIENDSHIPEND"));
					return return_value;
				case "9-WALLOFINVENTIONS":
					return_value.Text.Add(new SpeakPhrase(invoker, "It reads 'Welcome to the COESTUS. Before you lays the wisdom of the Haedralines.'"));
					return_value.Text.Add(new SpeakPhrase(invoker, "It seems something was written here after the original writing. I can hardly read it but it seems to say:"));
					return_value.Text.Add(new SpeakPhrase(invoker, "'Find Window of God, Archived Invention 164. It is a map of the world and can be manipulated at will. You may easily drop a bomb onto Evil One's armies. Act quickly.'"));
					return_value.Text.Add(new SpeakPhrase(invoker, "That's all."));
					return return_value;
				case "9-WIN":
					return_value.Text.Add(new SpeakPhrase(invoker, "I found it. I order dropping of the bomb... now."));
					return_value.Text.Add(new SpeakPhrase(invoker, "So it is over..."));
					return_value.Text.Add(new SpeakPhrase("9-WIN"));
					return return_value;
				case "9-NOSALL":
					return_value.Text.Add(new SpeakPhrase(invoker, "It's all gibberish to me. You can perhaps read it, Master Salldronin."));
					return return_value;
			}
			
			// Reached only when no case matched, such as a misspelled or unknown name. Every
			// matching case returns before this point.
			throw new Exception("Incorrect dialogue ID.");
		}
		
		/// <summary>
		/// Always empties Objectives first, so a level code that matches no case leaves the list
		/// empty rather than keeping the previous level's entries. The entry order set here is the
		/// order the lookup helpers search in.
		/// </summary>
		public void LoadObjectives(string levelcodename)
		{
			Objectives.Clear();
			switch (levelcodename) {
				case "INVESTIGATE":
					Objectives.Add(new Objective("Reach the bridge in direction of the village", "BRIDGE", "Follow the road up to a bridge and then place a unit onto that bridge. A warrior is supposed to meet you there and give you more information.", true));
					Objectives.Add(new Objective("Destroy all enemies in the village to get reinforcements", "REINFORCEMENTS", "Follow the road to the village and clean it. Then, more warriors will arrive to help you.", false));
					Objectives.Add(new Objective("Destroy all enemies in the western forest", "FOREST", "To the south of the bridge, there is a forest full of raging wolves. Exterminate them.", false));
					Objectives.Add(new Objective("Destroy all enemies on the southern isle", "ISLE", "The humans who are behind this assault should be located on the island to the south. The sources tell they are only three.", false));
					break;
				case "CAVE":
					Objectives.Add(new Objective("Find the cave", "CAVE", "The attackers are hiding in a nearby cave. Its entrance should be guarded and covered by trees.", true));
					Objectives.Add(new Objective("Find information about the attack", "INFO", "Somewhere inside this cave should be a pond near which the coordinators of the attack meet. If you can get there, you can secretly listen to what they say.", false));
					Objectives.Add(new Objective("Kill the bandit chiefs", "KILL", "These six men led the attack on the village. Destroy them.", false));
					break;
				case "ANCIENT":
					Objectives.Add(new Objective("Get to the exit", "EXIT", "One of your units must reach the flag at the end of the cave system.", true));
					Objectives.Add(new Objective("(Optional) Kill the skeletal king", "KILL", "If you kill the leader of the ancient army, you'll get an Ancient Star and you'll learn why you were attacked.", true));
					break;
				case "FOREST":
					Objectives.Add(new Objective("Capture the Arch Priest of Baa", "CAPTURE", "To capture the Arch Priest, attack him until his hitpoints are at 0. Your subordinates will then make him give you more information.", true));
					Objectives.Add(new Objective("(Optional) Enlist the help of the druid in this forest", "DRUID", "It is known a druid is located in this forest. He could help you if you find him.", true));
					break;
				case "WHIRLWELL":
					Objectives.Add(new Objective("Find the Whirlwell", "FIND", "Whirlwell is a device capable of long-range transportation and in theory, it could get you faster in No-Vanyalo.", true));
					Objectives.Add(new Objective("Get in No-Vanyalo", "GETINNOVANYALO", "Use the whirwell to transport your units inside the cave system of No-Vanyalo.", true));
					Objectives.Add(new Objective("Surface", "SURFACE", "At least one of your units must make it to the city of No-Vanyalo, again above the ground level.", true));
					Objectives.Add(new Objective("(Optional) Kill the local thugs", "THUGS", "A group of thugs operating in No-Vanyalo has a meeting in the city's underground. You would be helpful if you could get rid of them. You will be rewarded with an Ancient Star if you get rid of them.", false));
					break;
				case "NOVANYALO":
					// The turn count is concatenated into the title at load time, so a later
					// change to RealTurnsToSurviveInNoVanyalo does not update the title already
					// stored.
					Objectives.Add(new Objective("Survive " + RealTurnsToSurviveInNoVanyalo + " turns", "SURVIVE", "Lord Nomarren's army will reinforce No-Vanyalo soon but until then, it's up to you to defend the city.", true));
					Objectives.Add(new Objective("The Great Library must remain untouched", "LIBRARY", "If an enemy soldier reaches the entrance to the Great Library, you lose.", true));
					Objectives.Add(new Objective("(Optional) Collect Ancient Star of southern oasis", "OASISSOUTH", "If you collect the Ancient Star, less enemies will spawn.", true));
					Objectives.Add(new Objective("(Optional) Collect Ancient Star of northern oasis", "OASISNORTH", "If you collect the Ancient Star, less enemies will spawn.", true));
					break;
				case "DESERT":
					Objectives.Add(new Objective("Survive " + RealTurnsToSurviveInSandstorm + " turns", "SURVIVE", "You cannot escape the bandits while the sandstorm is in effect. Until that happens, at least one of your units must remain alive.", true));
					Objectives.Add(new Objective("(Optional) Find help inside the cave", "HELP", "These caves are ancient. Although some dangers may lurk in here, some treasures may lie here also. Look especially to the west.", true));
					Objectives.Add(new Objective("(Optional) Find as many Spell Devices as possible", "SPELLS", "Find as many Spell Devices as possible. For each that you recover, six skeleton warriors will come to help you.", false));
					break;
				case "BATTLEFIELD":
					Objectives.Add(new Objective("Salldronin must get in the Coestus", "SALLDRONIN", "Salldronin, the Wizard Old, must not die and he must reach the flag that marks the entrance to the storage of the Haedralines. If he does, then your mission is accomplished.", true));
					break;
				case "COESTUS":
					Objectives.Add(new Objective("Activate the Window of God to eliminate all threats", "VICTORY", "Inside the Coestus should be located Window of God, an invention that you can use to bombard Lori's armies and thus defeat him.", true));
					Objectives.Add(new Objective("Find a stone marking the entrance to the Coestus", "WAITINGSTART", "", true));
					Objectives.Add(new Objective("Pass the Test of Patience", "WAITING", "You must pass all of the four tests to gain access to the Coestus.", false));
					Objectives.Add(new Objective("Pass the Test of Wisdom", "WISDOM", "You must pass all of the four tests to gain access to the Coestus.", false));
					Objectives.Add(new Objective("Pass the Test of Skill", "SKILL", "You must pass all of the four tests to gain access to the Coestus.", false));
					Objectives.Add(new Objective("Pass the Test of Friendship", "FRIENDSHIP", "You must pass all of the four tests to gain access to the Coestus.", false));
					Objectives.Add(new Objective("Locate the Window of God", "WINDOW", "Window of God is an invention of the Haedralines that may bring about the end of the war. It is somewhere among all the archived inventions.", false));
					break;
				case "HEAVENREALM":
					Objectives.Add(new Objective("Kill Alden Voss", "ALDEN", "Alden Voss is the game programmer and lead of the project. It is also he who designed all the levels. He deserves death!", true));
					Objectives.Add(new Objective("Kill Bram Keller", "BRAM", "Bram Keller has created all the unit and tile images. Without him there would be no Sacculus. Destroy him!", true));
					Objectives.Add(new Objective("Kill Corin Dale", "CORIN", "Corin Dale made most of the music tracks for this game. He should die now.", true));
					Objectives.Add(new Objective("Kill Dorian Pike", "DORIAN", "Dorian Pike contributed to the game's music. He also needs to be eliminated.", true));
					Objectives.Add(new Objective("You are master", "MASTER", "The game claims you are the best of them all!", true));
					// Completed right after it is added, which plays the completion sound and
					// flash at once. Victory follows only if each of the other, non-optional
					// objectives already reports Completed.
					ObjectiveCompleted("MASTER");
					break;
			}
		}
		
		/// <summary>
		/// Sets Visible on every objective whose codename matches, not just the first one. An
		/// unknown code changes nothing and raises no error.
		/// </summary>
		private void ObjectiveVisible(string code)
		{
			foreach (Objective ob in Objectives) {
				if (ob.Codename == code) {
					// The flash and the bonus sound happen only on the change from hidden to
					// visible, so repeated calls for the same code are silent.
					if (!ob.Visible) {
						FlashObjectives = true;
						FlashStart = DateTime.Now;
						Play("bonus 01");
					}
					ob.Visible = true;
				}
			}
		}
		
		/// <summary>
		/// Returns the flag of the first objective with this codename. A code not present in the
		/// current level's list throws instead of returning false.
		/// </summary>
		private bool ObjectiveIsCompleted(string code)
		{
			foreach (Objective ob in Objectives) {
				if (ob.Codename == code) {
					return ob.Completed;
				}
			}
			
			// Callers must only ask about codenames that LoadObjectives added for the current
			// level.
			throw new Exception("Such an objective does not exist.");
		}
		
		/// <summary>
		/// Looks up in the same way as ObjectiveIsCompleted, including throwing when the codename
		/// is absent.
		/// </summary>
		private bool ObjectiveIsVisible(string code)
		{
			foreach (Objective ob in Objectives) {
				if (ob.Codename == code) {
					return ob.Visible;
				}
			}
			
			throw new Exception("Such an objective does not exist.");
		}
		
		/// <summary>
		/// Marks the matching objectives complete and then checks the whole list for victory in the
		/// same pass. The check runs even when the code matches nothing, so an unknown code can
		/// still end the level if everything required was already done.
		/// </summary>
		private void ObjectiveCompleted(string code)
		{
			// Starts as true and is cleared by any unfinished required objective. Worked example
			// for CAVE, where all three entries are required: with CAVE and INFO done, completing
			// KILL leaves the flag true, and the level ends in victory.
			bool all = true;
			
			// The loop does not break on a match, because it must visit every objective to
			// evaluate the victory condition.
			foreach (Objective ob in Objectives) {
				if (ob.Codename == code) {
					if (!ob.Completed) {
						Play("bonus 04");
						FlashObjectives = true;
						FlashStart = DateTime.Now;
					}
					ob.Completed = true;
				}
				// Whether an objective is optional is decided by the "(Optional)" text in its
				// display Name, not by its Codename. The matched objective has already been set
				// Completed earlier in this iteration, so it counts as finished here.
				if (!ob.Completed && !ob.Name.Contains("(Optional)")) {
					all = false;
				}
			}
			
			// Runs at most once per call; repeated calls after victory will call LevelEnded again
			// if everything is still complete.
			if (all) {
				LevelEnded(EndType.Victory);
			}
		}
		#endregion
		
		/// <summary>
		/// Hands the turn to the enemy. The order matters: reachability is cleared and the phase
		/// switched before the ENDTURN events fire, and the turn counter is raised first, so those
		/// events already see the new TurnsElapsed value.
		/// </summary>
		private void EndTurn()
		{
			DestroyReachability();
			TurnPhase = Turn.Enemy;
			TurnsElapsed++;

			TriggerEvents("ENDTURN", null);
			
			// The argument 0 is passed unchanged as it stands in the call.
			RegenerationEffects(0);
			
			// The selection is remembered in formerSelectedUnit before it is cleared, so that the
			// player's choice is kept while no unit stays selected during the enemy phase.
			formerSelectedUnit = selectedUnit;
			selectedUnit = null;
			// BeginAI runs synchronously up to the point where it starts the background thread.
			// The log line below is written after the AI thread has started.
			BeginAI();
			
			Logg("*** Enemy turn begins ***");
		}
		
		/// <summary>
		/// Sets a half-second deadline from the current time and raises the pause flag. BeginAI
		/// clears both.
		/// </summary>
		void PauseAI()
		{
			AIpauseprogress = true;
			AIpauseEnds = DateTime.Now.AddSeconds(0.5);
		}
		
		/// <summary>
		/// Prepares every enemy unit for a new enemy phase and then starts the calculation through
		/// TriggerAI.
		/// </summary>
		public void BeginAI()
		{
			// Clears any pause left over from an earlier PauseAI call so the new phase starts
			// right away.
			AIpauseprogress = false;
			AIpauseEnds = DateTime.Now;
			
			AI_NothingHasBeenDone = true;

			foreach (Unit unit in Units)
			{
				if (unit.Owner == Unit.ENEMY)
				{
					// Energy is reset from the unit type instead of being added to, so leftover
					// energy never carries over between turns.
					unit.Energy = unit.Type.Energy;
					
					// Only one multiplier applies, since Difficulty holds a single value. For a
					// type energy of 10, the unit gets 13 on Difficult, 14 on TrueMaster and 10 on
					// any other level.
					if (Difficulty == DifficultyLevel.Difficult) {
						unit.Energy *= 1.3f;
					}
					if (Difficulty == DifficultyLevel.TrueMaster) {
						unit.Energy *= 1.4f;
					}
					
					unit.AI.AlreadyMoved = false;
					unit.AI.ShouldNowAttack = false;
				}

				// This check sits outside the owner test, so it applies to player units as well.
				// It runs after the refill, so a paralyzed enemy ends up with 0 energy whatever
				// its difficulty bonus.
				if (unit.Paralyzed == true) {
					unit.Energy = 0f;
				}
			}
			
			TriggerAI();
		}

		/// <summary>
		/// Resets AlreadyMoved for each enemy and sets it back to true when any player unit lies
		/// within a straight-line distance under 8 tiles.
		/// </summary>
		void ResetAI()
		{
			double delka;
			
			foreach (Unit unit in Units)
			{
				if (unit.Owner == Unit.ENEMY)
				{
					unit.AI.AlreadyMoved = false;
					
					foreach (Unit playerUnit in Units) {
						if (playerUnit.Owner == Unit.PLAYER) {
							// Euclidean tile distance between the two units' nodes. For dx 5 and
							// dy 6 the result is sqrt(61), about 7.81, which is under 8. For dx 6
							// and dy 6 the result is about 8.49, which is not.
							delka = Math.Sqrt(Math.Pow(Math.Abs(playerUnit.onNode.X - unit.onNode.X), 2) + Math.Pow(Math.Abs(playerUnit.onNode.Y - unit.onNode.Y), 2));
							// The break ends the search at the first nearby player unit, because
							// one is enough to set the flag.
							if (delka < 8.0) {
								unit.AI.AlreadyMoved = true;
								break;
							}
						}
					}
				}
			}
		}

		#region GameUpdate and others
		/// <summary>
		/// Rebuilds AIMap from scratch each time, row by row in the same shape as Map, and starts
		/// the AI thread only after the copy is complete.
		/// </summary>
		public void TriggerAI()
		{
			// The outer index of AIMap follows the outer index of Map through the counter y, so
			// AIMap[y][x] corresponds to Map[y][x].
			AIMap = new List<List<Node>>();
			int y = 0;
			Node copy;
			
			foreach (List<Node> childlist in Map) {
				AIMap.Add(new List<Node>());
				foreach (Node node in childlist) {
					copy = node.Clone();     // clone everything
					if (copy.Occupied) {    // if necessary, change the data so that it is in alignment with AI rules
						// OccupiedBy is called on the original node, not on the copy, to find who
						// owns the unit standing there.
						copy.AI_OccupiedByPlayer = OccupiedBy(node).Owner == Unit.PLAYER; 
					}
					AIMap[y].Add(copy); // put into final maps that are subject to AI manipulation
				}
				y++;
			}
			
			// Only the AIMap copy is changed here; Map itself keeps the tile as it is. This
			// happens only on the NOVANYALO level and only when the copied tile is not already
			// occupied.
			if (presentLevel.ID == "NOVANYALO" && AIMap[10][15].Occupied == false) {
				AIMap[10][15].Occupied = true;
				AIMap[10][15].AI_OccupiedByPlayer = true;
			}
			
			// After the level has ended, AIMap is still rebuilt but no thread is started.
			if (currentEndType == EndType.None) {
				// The shared result is replaced with an empty one before the thread starts, so the
				// new thread never begins with the previous calculation's values in
				// AIThreadResult.
				AIThreadResult = new AIThreadResultStruct(false, false, false, null, null, null, null);
				AIThread = new System.Threading.Thread(CalculateAI);
				AIThread.Start();
			}
		}
		#endregion
	}
}
