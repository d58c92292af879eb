/*
 * Picks background music, builds the tile grid from a text map, loads encyclopedia text and steps
 * through scripted dialogues. AnalyseTextMap reads a "width:height" header and comma-separated
 * tile codes into a column-major grid indexed [x][y]. It then sets MAPWIDTH and MAPHEIGHT, the
 * per-tile neighbour flags and the minimap and big-map rectangles, and it reads presentLevel, so
 * the level must be chosen first. InvokeDialogue stores the dialogue, clears reachability and
 * calls DialogueProceed. Each call to DialogueProceed either runs an action entry and moves
 * straight on, or shows a spoken line; at the end it clears the dialogue and restores
 * reachability.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SacculusStrategy
{
    public partial class SacculusGame : Game
    {
        /// <summary>
        /// MusicLevels must hold at least one song: with an empty list Next(0, 0) returns 0 and
        /// indexing the list throws. With exactly one song the reroll loop is skipped, so that song
        /// plays again.
        /// </summary>
        private void PlayRandomMusic()
        {
            int numToPlay = rgen.Next(0, MusicLevels.Count);
            //Dont play the same song twice in a row
            while (OldMusic == numToPlay && MusicLevels.Count > 1)
            {
                numToPlay = rgen.Next(0, MusicLevels.Count);
            }
            // Recording the index lets the next call reroll whenever it lands on the same song.
            MediaPlayer.Play(MusicLevels[numToPlay]);
            OldMusic = numToPlay;
        }

        /// <summary>
        /// Returns a grid where nodes[x][y] is the tile at column x, row y. For example, "2:1\n2,4"
        /// gives width 2 and height 1, a GRASS node at (0,0) and a WATER node at (1,0). Besides
        /// returning the grid, it sets MAPWIDTH, MAPHEIGHT, pixelratio, pixelsize and the map
        /// rectangles as side effects.
        /// </summary>
        private List<List<Node>> AnalyseTextMap(string source)
        {
            // "\r\n" or "\n" separates lines, and blank lines are dropped, so they do not count as
            // map rows. The first line holds "width:height".
            string[] allLines = source.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            //Read dimensions
            var dims = allLines[0].Split(':');
            // A header without a number throws FormatException; a header without a colon makes
            // dims[1] throw IndexOutOfRangeException.
            int width = int.Parse(dims[0]);
            int height = int.Parse(dims[1]);

            //Create map
            List<List<Node>> nodes = new List<List<Node>>();
            //Fill map with nodes
            for (int curx = 0; curx < width; curx++)
            {
                // The outer list holds columns, so the first index is x and the inner index is y.
                nodes.Add(new List<Node>());
                for (int cury = 0; cury < height; cury++)
                {
                    // Placeholder nodes keep each column at full height, so the read loop can
                    // assign nodes[curx][cury-1] by index instead of appending.
                    nodes[curx].Add(new Node(curx, cury));
                }
            }
            // These are set before the neighbour pass below, which loops over them rather than
            // over the local width and height.
            MAPWIDTH = width;
            MAPHEIGHT = height;

            //Read actual map
            for (int cury = 1; cury <= height; cury++)
            {
                string curLine = allLines[cury];
                for (int curx = 0; curx < width; curx++)
                {
                    //Parse
                    int commaidx = curLine.IndexOf(',');
                    // Each pass takes the first code off the front of curLine and then keeps only
                    // the text after the comma.
                    string curTileCode = "";
                    if (commaidx != -1)
                    {
                        curTileCode = curLine.Substring(0, commaidx).Trim();
                    }
                    else
                    {
                        // With no comma, commaidx is -1 and Substring(0) leaves curLine whole. A
                        // row with fewer codes than width therefore repeats its last code for the
                        // remaining columns.
                        curTileCode = curLine.Trim();
                    }
                    //Take line apart
                    curLine = curLine.Substring(commaidx + 1);
                    //Create node

                    Node curNode = new Node(curx, cury - 1, imageSkeleton,"NONE",1,1);

                    // Codes are matched as trimmed strings. A code matching none of the cases
                    // below, such as "0" or "28", keeps the default "NONE" node built above.
                    if (curTileCode == "1")
                    {
                        curNode = new Node(curx, cury - 1, imageSeldadorBorder, "WALL", 9999, 9999);
                    }

                    if (curTileCode == "2")
                    {
                        curNode = new Node(curx, cury - 1, imageVelrevikGrass, "GRASS", 10, 10);
                    }
                    if (curTileCode == "3")
                    {
                        curNode = new Node(curx,cury - 1,imageTrees2,"TREES",25, 20);
                    }
                    if (curTileCode == "4")
                    {
                        curNode = new Node(curx, cury - 1, imageSeldadorWater, "WATER", 3, 20);
                    }
                    // Every code is parsed as an integer, including those already matched as
                    // strings. An empty cell such as the middle of "2,,3", or any non-numeric
                    // code, throws FormatException.
                    int tileCodeNumber = int.Parse(curTileCode);
                    // Codes 5 to 10 all give a ROAD node with the same numbers and differ only in
                    // image; 5 and 7 share one image, and 8 and 9 share another.
                    if (tileCodeNumber >= 5 && tileCodeNumber <= 10)
                    {
                        curNode = new Node(curx,cury - 1,imageSeldadorRoadH,"ROAD",7,5);
                        if (tileCodeNumber == 5)
                        {
                            curNode.Image = imageSeldadorRoadJD;
                        }
                        if (tileCodeNumber == 6)
                        {
                            curNode.Image = imageSeldadorRoadH;
                        }
                        if (tileCodeNumber == 7)
                        {
                            curNode.Image = imageSeldadorRoadJD;
                        }
                        if (tileCodeNumber == 8)
                        {
                            curNode.Image = imageSeldadorRoadJU;
                        }
                        if (tileCodeNumber == 9)
                        {
                            curNode.Image = imageSeldadorRoadJU;
                        }
                        if (tileCodeNumber == 10)
                        {
                            curNode.Image = imageSeldadorRoadV;
                        }
                    }
                    if (curTileCode == "11")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorWater2,"DEEPWATER",4,30);
                    }
                    if (curTileCode == "12")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorWater3,"DEEPESTWATER",5,9999);
                    }
                    if (curTileCode == "13")
                    {
                        
                        curNode = new Node(curx,cury-1,imageSwamp,"SWAMP",20,25);
                    }
                    if (curTileCode == "14")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorHouse,"HOUSE",9999,9999);
                    }
                    if (curTileCode == "15")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorHouseDestroyed,"HOUSE",9999,9999);
                    }
                    if (curTileCode == "16")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorChurchDestroyed,"HOUSE",4,9999);
                    }
                    if (curTileCode == "17")
                    {
                        curNode = new Node(curx,cury-1,imageCaveWallBlack,"DARKWALL",9999,9999);
                    }
                    if (curTileCode == "18")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorCaveFloor,"DARKFLOOR",13,10);
                        // This reads presentLevel, so it must be set before the map is parsed. On
                        // the DESERT level, cave floor gets 35 and 15 instead of the constructor's
                        // 13 and 10.
                        if (presentLevel.ID == "DESERT")
                        {
                            curNode.Seedifficulty = 35;
                            curNode.Walkdifficulty = 15;
                        }
                    }
                    if (curTileCode == "19")
                    {
                        curNode = new Node(curx,cury-1,imageLava,"LAVA",4,9999);
                    }
                    if (curTileCode == "20")
                    {
                        curNode = new Node(curx,cury - 1,imageDesert,"SAND",10,7);
                    }
                    if (curTileCode == "21")
                    {
                        curNode = new Node(curx,cury-1,imageDesertTree,"SANDTREES",25,20);
                    }
                    if (curTileCode == "22")
                    {
                        curNode = new Node(curx,cury-1,imageSeldadorChurch,"HOUSE",25,25);
                    }
                    if (curTileCode == "23")
                    {
                        curNode = new Node(curx,cury-1,imageEndTurn,"STRANGE",4,1000);
                        // On the WHIRLWELL level, code 23 becomes plain cave floor instead of the
                        // STRANGE tile, so it also gets the random floor variants below.
                        if (presentLevel.ID=="WHIRLWELL")
                        {
                            curNode = new Node(curx,cury-1,imageSeldadorCaveFloor,"DARKFLOOR",13,10);
                        }
                    }
                    // Codes 24, 25 and 26 are desert houses. Every check compares against a
                    // distinct code, so at most one of them matches whatever their order.
                    if (curTileCode == "25")
                    {
                        curNode=new Node(curx,cury-1,imageDesertHouse,"HOUSE",9999,9999);
                    }
                    if (curTileCode == "26")
                    {
                        curNode = new Node(curx,cury-1,imageDesertHouse2,"HOUSE",9999,9999);
                    }
                    if (curTileCode == "24")
                    {
                        curNode=new Node(curx,cury-1,imageDesertHouse3,"HOUSE",9999,9999);
                    }
                    if (curTileCode == "27")
                    {
                        curNode = new Node(curx,cury - 1,imageSandstorm1,"SANDSTORM",60,30);
                    }

                    // choice is uniform over 1 to 10, and each later test overrides the earlier
                    // one. So 8 to 10 keep the base image (3 in 10), 5 to 7 give Grass2, 2 to 4
                    // give Grass3, and 1 gives the flower image. For example, choice 3 passes the
                    // first two tests and fails the third, ending on Grass3.
                    if (curNode.Image == imageVelrevikGrass)
                    {
                        int choice = rgen.Next(1, 11);
                        curNode.Image = imageVelrevikGrass;
                        if (choice < 8)
                        {
                            curNode.Image = imageVelrevikGrass2;
                        }
                        if (choice < 5)
                        {
                            curNode.Image = imageVelrevikGrass3;
                        }
                        if (choice < 2)
                        {
                            curNode.Image = imageVelrevikGrassFlowers;
                        }
                    }
                    // Sand uses the same 3/3/3/1 split over its four images.
                    if (curNode.Image == imageDesert)
                    {
                        int choice = rgen.Next(1,11);

                        if (choice < 8)
                        {
                            curNode.Image = imageDesert2;
                        }
                        if (choice < 5)
                        {
                            curNode.Image = imageDesert3;
                        }
                        if (choice < 2)
                        {
                            curNode.Image = imageDesert4;
                        }
                    }
                    // The test is on the image, not the code, so code 18 and code 23 on WHIRLWELL
                    // both get the cave-floor variants.
                    if (curNode.Image == imageSeldadorCaveFloor)
                    {
                        int choice = rgen.Next(1,11);
                        if (choice < 8)
                        {
                            curNode.Image = imageSeldadorCaveFloor2;
                        }
                        if (choice < 5)
                        {
                            curNode.Image = imageSeldadorCaveFloor3;
                        }
                        if (choice < 2)
                        {
                            curNode.Image = imageSeldadorCaveFloor4;
                        }
                    }

                    // Sandstorm tiles use the same split, which gives neighbouring storm tiles
                    // differing images.
                    if (curNode.Image == imageSandstorm1)
                    {
                        int choice = rgen.Next(1, 11);
                        if (choice < 8)
                        {
                            curNode.Image = imageSandstorm2;
                        }
                        if (choice < 5)
                        {
                            curNode.Image = imageSandstorm3;
                        }
                        if (choice < 2)
                        {
                            curNode.Image = imageSandstorm4;
                        }
                    }

                    // y is cury-1 because file rows are offset by the header line.
                    nodes[curx][cury-1] = curNode;
                }
            }

            // This runs only after every node is built, so each comparison sees the final
            // TypeName. Tiles on the map border count as matching on their outer side. Only
            // TypeName is compared, so two different images with the same type, such as two HOUSE
            // tiles, count as the same.
            for (int curx = 0; curx < MAPWIDTH; curx++)
            {
                for (int cury = 0; cury < MAPHEIGHT; cury++)
                {
                    nodes[curx][cury].SameOnLeft = true;
                    if (curx>0 && nodes[curx-1][cury].TypeName!=nodes[curx][cury].TypeName)
                    {
                        nodes[curx][cury].SameOnLeft = false;
                    }
                    nodes[curx][cury].SameOnTop = true;
                    if (cury>0 && nodes[curx][cury-1].TypeName!=nodes[curx][cury].TypeName)
                    {
                        nodes[curx][cury].SameOnTop = false;
                    }
                    nodes[curx][cury].SameOnRight = true;
                    if (curx+1<MAPWIDTH && nodes[curx+1][cury].TypeName!=nodes[curx][cury].TypeName)
                    {
                        nodes[curx][cury].SameOnRight = false;
                    }
                    nodes[curx][cury].SameOnDown = true;
                    if (cury+1<MAPHEIGHT && nodes[curx][cury+1].TypeName!=nodes[curx][cury].TypeName)
                    {
                        nodes[curx][cury].SameOnDown = false;
                    }
                }
            }
            // The smaller of the two scale factors makes the whole map, at 40 units per tile, fit
            // inside rectMaxMiniMap in both directions. Example: a 200x100 box and a 50x20 map
            // give rat1 = 200/2000 = 0.1 and rat2 = 100/800 = 0.125, so the ratio is 0.1 and the
            // minimap is 200x80.
            float rat1 = (float)rectMaxMiniMap.Width / (40 * MAPWIDTH);
            float rat2 = (float)rectMaxMiniMap.Height / (40 * MAPHEIGHT);
            pixelratio = rat1 < rat2 ? rat1 : rat2;
            rectRealMiniMap.Width = (int)(pixelratio * MAPWIDTH * (40));
            rectRealMiniMap.Height = (int)(pixelratio * MAPHEIGHT * (40));
            // The leftover space is split evenly to centre the minimap; in the example, Y is
            // offset by (100-80)/2 = 10.
            rectRealMiniMap.X = rectMaxMiniMap.X + (rectMaxMiniMap.Width - rectRealMiniMap.Width) / 2;
            rectRealMiniMap.Y = rectMaxMiniMap.Y + (rectMaxMiniMap.Height - rectRealMiniMap.Height) / 2;

            // After this, pixelratio is minimap pixels per tile: 0.1 * 40 = 4 in the example.
            pixelratio *= 40;

            // The big map is three times the minimap and is centred on the point (512, 384).
            rectRealBigMap.Width = rectRealMiniMap.Width * 3;
            rectRealBigMap.Height = rectRealMiniMap.Height * 3;
            rectRealBigMap.X = 512 - rectRealBigMap.Width / 2;
            rectRealBigMap.Y = 384 - rectRealBigMap.Height / 2;

            // A 40x40 rectangle sits 5 pixels to the right of the minimap, aligned with its top.
            rectShowBigMap = new Rectangle(rectRealMiniMap.X + rectRealMiniMap.Width + 5, rectRealMiniMap.Y, 40, 40);
            
            // Rounding up gives a whole pixel count of at least the fractional ratio; for example,
            // 2.5 becomes 3.
            pixelsize = (int)Math.Ceiling(pixelratio);
            return nodes;
        }

        /// <summary>
        /// Each line starting with "ENTRY " begins a new entry named by the text after its first
        /// space. Later lines are appended to that entry until the next header. Lines before the
        /// first header collect under an empty name and are dropped. With a duplicate name, only
        /// the first entry is kept, and names already in Encyclopedia are not overwritten on a
        /// repeat load.
        /// </summary>
        public void LoadEncyclopedia()
        {
            // The path is relative to the working directory; a missing file throws.
            string[] everything = System.IO.File.ReadAllLines("Encyclopedia.txt");
            string entryname = "";
            string entry = "";
            foreach (string item in everything)
            {
                if (item.StartsWith("ENTRY "))
                {
                    //Add previous entry
                    if (entryname!="" && !Encyclopedia.ContainsKey(entryname))
                    {
                        Encyclopedia.Add(entryname,entry);
                    }
                    //Next one
                    entryname = item.Substring(item.IndexOf(' ')+1);
                    entry = "";
                }
                else
                {
                    // "\\n" appends a backslash and an n, not a line break, so entries are stored
                    // as a single line with escape marks.
                    entry += item + "\\n";
                }
            }
            //Add last entry
            if (entryname != "" && !Encyclopedia.ContainsKey(entryname))
            {
                // Entries are only stored when the next header appears, so the final entry has to
                // be flushed after the loop.
                Encyclopedia.Add(entryname, entry);
            }
        }

        /// <summary>
        /// The index is first incremented, then handled in one of three ways. If it has passed the
        /// end, the dialogue closes and reachability for selectedUnit is rebuilt. An action entry
        /// runs its scripted effect and immediately recurses, so a run of actions executes in one
        /// call without waiting for the player. A spoken entry moves the camera and stops there
        /// until the next call.
        /// </summary>
        public void DialogueProceed()
        {
            dialogueAtAction++;
            // The equality test depends on the index rising by one from -1, as InvokeDialogue sets
            // it. An empty Text list ends the dialogue on the first call.
            if (dialogueAtAction == dialogueDisplayed.Text.Count)
            {
                dialogueDisplayed = null;
                // This restores what InvokeDialogue removed with DestroyReachability.
                SetReachabilityForUnit(selectedUnit);
                return;
            }
            // For action entries, Sentence is used as the script key rather than shown text.
            if (dialogueDisplayed.Text[dialogueAtAction].IsAction)
            {
                switch (dialogueDisplayed.Text[dialogueAtAction].Sentence)
                {
                    case "1-BRIDGE-REVEAL":
                        // The new unit is set as speaker of entries 2 and 4, so this action must
                        // come before those lines in its dialogue.
                        dialoguesUnit = new Unit("Byron, Loenian Spy", UnitTypes["Warrior"], Map[8][17], 0);
                        dialogueDisplayed.Text[2].Speaker = dialoguesUnit;
                        dialogueDisplayed.Text[4].Speaker = dialoguesUnit;
                        ForceSpawnUnit(dialoguesUnit);
                        break;
                    case "1-BRIDGE-DONE":
                        ObjectiveCompleted("BRIDGE");
                        ObjectiveVisible("FOREST");
                        ObjectiveVisible("SWAMP");
                        ObjectiveVisible("ISLE");
                        ObjectiveVisible("REINFORCEMENTS");
                        break;
                    case "2-ENTRANCE":
                        ObjectiveCompleted("CAVE");
                        ObjectiveVisible("INFO");
                        // OccupiedBy must find a unit on each of these nodes; the AI switch then
                        // wakes those units.
                        OccupiedBy(Map[17][10]).AI.Aitype = AIType.Normal;
                        OccupiedBy(Map[17][13]).AI.Aitype = AIType.Normal;
                        break;
                    case "2-INFO":
                        ObjectiveCompleted("INFO");
                        ObjectiveVisible("KILL");
                        OccupiedBy(Map[36][34]).AI.Aitype = AIType.Normal;
                        OccupiedBy(Map[36][35]).AI.Aitype = AIType.Normal;
                        OccupiedBy(Map[36][36]).AI.Aitype = AIType.Normal;

                        OccupiedBy(Map[42][34]).AI.Aitype = AIType.Normal;
                        OccupiedBy(Map[42][35]).AI.Aitype = AIType.Normal;
                        OccupiedBy(Map[42][36]).AI.Aitype = AIType.Normal;

                        // Raising UNITKILLED for the unit at (39,36) runs the same handling as if
                        // it had died.
                        TriggerEvents("UNITKILLED", OccupiedBy(Map[39][36]));
                        break;
                    case "3-KILL":
                        ObjectiveCompleted("KILL");
                        AddAchievement("STAR-ANCIENT");
                        // The reward text fades in at the node of the dialogue's first speaker.
                        Fadetext(dialogueDisplayed.Text[0].Speaker.onNode, 5, "Ancient Star Gained", Color.Yellow);
                        break;
                    case "4-HERMIT-APPEAR":
                        dialoguesUnit = new Unit("Hermit", UnitTypes["Druid"], Map[12][46], 0);
                        dialogueDisplayed.Text[2].Speaker = dialoguesUnit;
                        dialogueDisplayed.Text[4].Speaker = dialoguesUnit;
                        dialogueDisplayed.Text[6].Speaker = dialoguesUnit;
                        ForceSpawnUnit(dialoguesUnit);
                        ObjectiveCompleted("DRUID");
                        break;
                    case "4-WIN":
                        ObjectiveCompleted("CAPTURE");
                        break;
                    case "5-WIN":
                        ObjectiveCompleted("SURFACE");
                        break;
                    case "6-LOST":
                        LevelEnded(EndType.Defeat);
                        break;
                    case "8-WIN":
                        ObjectiveCompleted("SALLDRONIN");
                        break;
                    case "9-WAIT":
                        ObjectiveCompleted("WAITINGSTART");
                        ObjectiveVisible("WAITING");
                        // Three side-1 monsters with SingleMinded AI spawn in the top-left corner.
                        ForceSpawnUnit(new Unit("Monster",UnitTypes["Monster"],Map[2][2],1,AIType.SingleMinded));
                        ForceSpawnUnit(new Unit("Monster",UnitTypes["Monster"],Map[2][3],1,AIType.SingleMinded));
                        ForceSpawnUnit(new Unit("Monster",UnitTypes["Monster"],Map[3][3],1,AIType.SingleMinded));
                        // Next(10, 20) returns 10 to 19, so the waiting phase ends that many turns
                        // after the current one.
                        Finale_TurnWhenTestOfPatienceEnds = TurnsElapsed + rgen.Next(10,20);
                        break;
                    case "9-WAITFINISHED":
                        ObjectiveCompleted("WAITING");
                        // The new tile is replaced and revealed by hand. The edge flags are only
                        // computed in AnalyseTextMap, so the neighbours facing it are cleared here
                        // directly.
                        Map[12][17] = new Node(12,17,imageSeldadorCaveFloor,"DARKFLOOR",13,10);
                        Map[12][17].Shrouded = false;
                        Map[11][17].SameOnRight = false;
                        Map[13][17].SameOnLeft = false;
                        break;
                    case "9-WISDOMSTART":
                        Map[8][20] = new Node(8, 20, imageVelrevikGrass, "GRASS", 10, 10);
                        Map[8][20].Shrouded = false;
                        Map[8][19].SameOnDown = false;
                        Map[8][21].SameOnTop = false;
                        ObjectiveVisible("WISDOM");
                        break;
                    case "9-WISDOMEND":
                        Map[12][24] = new Node(12, 24, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[12][24].Shrouded = false;
                        Map[11][24].SameOnRight = false;
                        Map[13][24].SameOnLeft = false;
                        ObjectiveCompleted("WISDOM");
                        break;
                    case "9-SKILLSTART":
                        // Three side-0 allies with Normal AI face six side-1 enemies with
                        // Defensive AI.
                        SpawnUnit("Warrior", 0, new Point(4, 29),AIType.Normal,"Simulated Ally");
                        SpawnUnit("Armored Warrior", 0, new Point(5, 29),AIType.Normal,"Simulated Ally");
                        SpawnUnit("Warrior", 0, new Point(6, 29),AIType.Normal,"Simulated Ally");
                        SpawnUnit("Warrior", 1, new Point(4, 35),AIType.Defensive,"Simulated Enemy");
                        SpawnUnit("Warrior", 1, new Point(8, 37),AIType.Defensive,"Simulated Enemy");
                        SpawnUnit("Warrior", 1, new Point(2, 38),AIType.Defensive,"Simulated Enemy");
                        SpawnUnit("Warrior", 1, new Point(1, 34),AIType.Defensive,"Simulated Enemy");
                        SpawnUnit("Warrior", 1, new Point(6, 38),AIType.Defensive,"Simulated Enemy");
                        SpawnUnit("Warrior", 1, new Point(7, 38),AIType.Defensive,"Simulated Enemy");
                        ObjectiveVisible("SKILL");
                        break;
                    case "9-SKILLEND":
                        Map[14][34] = new Node(14, 34, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[14][35] = new Node(14, 35, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[14][33].SameOnDown = false;
                        Map[14][36].SameOnTop = false;
                        Map[14][34].Shrouded = false;
                        Map[14][35].Shrouded = false;
                        ObjectiveCompleted("SKILL");
                        break;
                    case "9-FRIENDSHIPSTART":
                        ObjectiveVisible("FRIENDSHIP");
                        Map[18][37] = new Node(18, 37, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[18][37].Shrouded = false;
                        Objects.Add(new Objekt("Ancient Writings", "WRITINGS", imagePortal, Map[18][37]));
                        //Generate lava block
                        for(int curx = 18; curx <= 35; curx++)
                        {
                            // Together with the outer loop, this covers x 18 to 35 and y 34 to 35,
                            // 36 tiles in all.
                            for(int cury = 34; cury <= 35; cury++)
                            {
                                // Any unit standing there gets UNITKILLED before its tile turns
                                // into lava.
                                Unit onnode=OccupiedBy(Map[curx][cury]);
                                //Kill anyone stupid enough to be there
                                if (onnode!=null)
                                {
                                    TriggerEvents("UNITKILLED",onnode);
                                }
                                //Add lava
                                Map[curx][cury] = new Node(curx, cury, imageLava, "LAVA", 4, 1000);
                                Map[curx][cury].Shrouded = false;
                            }
                        }
                        break;
                    case "9-FRIENDSHIPEND":
                        ObjectiveCompleted("FRIENDSHIP");
                        // This reverts the same 36-tile block to revealed cave floor.
                        for (int curx = 18; curx <= 35; curx++)
                        {
                            for (int cury = 34; cury <= 35; cury++)
                            {
                                //Revert terrain
                                Map[curx][cury] = new Node(curx, cury, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                                Map[curx][cury].Shrouded = false;
                            }
                        }
                        // Opening (36,30) to (36,32) clears the facing edge flags on columns 35
                        // and 37 for rows 30 to 32.
                        Map[36][30] = new Node(36, 30, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[36][30].Shrouded = false;
                        Map[35][31].SameOnRight = false;
                        Map[37][31].SameOnLeft = false;
                        Map[35][30].SameOnRight = false;
                        Map[37][30].SameOnLeft = false;
                        Map[35][32].SameOnRight = false;
                        Map[37][32].SameOnLeft = false;
                        Map[36][31] = new Node(36, 31, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[36][31].Shrouded = false;
                        Map[36][32] = new Node(36, 32, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[36][32].Shrouded = false;
                        ObjectiveVisible("WINDOW");
                        break;
                    case "9-WIN":
                        ObjectiveCompleted("WINDOW");
                        ObjectiveCompleted("VICTORY");
                        break;
                }
                // The recursion advances past the action at once. A dialogue ending in an action
                // closes through this call, and each action in a row adds one level of stack
                // depth.
                DialogueProceed();
            }
            else
            {
                // Stone is compared by reference. A line spoken by Stone, or with no speaker, does
                // not follow a unit.
                if (dialogueDisplayed.Text[dialogueAtAction].Speaker!=null && dialogueDisplayed.Text[dialogueAtAction].Speaker!=Stone)
                {
                    CenterOn(dialogueDisplayed.Text[dialogueAtAction].Speaker.onNode, true);
                }
                else
                {
                    // Only on the DESERT level does such a line move the camera, to the fixed tile
                    // (12,25).
                    if (presentLevel.ID=="DESERT")
                    {
                        CenterOn(Map[12][25]);
                    }
                }
            }
        }

        /// <summary>
        /// Starting at -1 makes the first DialogueProceed land on entry 0. Reachability is cleared
        /// first, so it stays hidden while the dialogue is open; any action entries at the start
        /// run during this call.
        /// </summary>
        private void InvokeDialogue(Dialogue dialogue)
        {
            dialogueDisplayed = dialogue;
            dialogueAtAction = -1;
            DestroyReachability();
            DialogueProceed();
        }
    }
}
