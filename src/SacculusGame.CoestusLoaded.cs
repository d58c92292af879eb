/*
 * Rebuilds parts of the map from objective state. For each objective that is visible or completed,
 * it swaps in new Node tiles, unshrouds them, and clears the Same* flag on the sides of
 * neighbouring tiles that face them. The blocks run top to bottom against the same Map, so a later
 * block overwrites an earlier one wherever they share cells. The Left/Right and Top/Down neighbour
 * pairs show that the first index is horizontal and the second vertical.
 */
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
        public void CoestusLoaded()
        {
            if (ObjectiveIsCompleted("WAITING"))
            {
                Map[12][17] = new Node(12, 17, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                Map[12][17].Shrouded = false;
                // The neighbours on either side along the first index lose the flag facing the new
                // tile: column 11 loses SameOnRight and column 13 loses SameOnLeft.
                Map[11][17].SameOnRight = false;
                Map[13][17].SameOnLeft = false;
            }

            if (ObjectiveIsVisible("WISDOM"))
            {
                // This tile is grass rather than cave floor. Its changed neighbours differ in the
                // second index, so SameOnDown on (8,19) and SameOnTop on (8,21) are the sides
                // bordering (8,20).
                Map[8][20] = new Node(8, 20, imageVelrevikGrass, "GRASS", 10, 10);
                Map[8][20].Shrouded = false;
                Map[8][19].SameOnDown = false;
                Map[8][21].SameOnTop = false;
            }

            if (ObjectiveIsCompleted("WISDOM"))
            {
                Map[12][24] = new Node(12, 24, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                Map[12][24].Shrouded = false;
                Map[11][24].SameOnRight = false;
                Map[13][24].SameOnLeft = false;
            }

            if (ObjectiveIsCompleted("SKILL"))
            {
                Map[14][34] = new Node(14, 34, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                Map[14][35] = new Node(14, 35, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                // The two new tiles form a strip along the second index, so only the cells beyond
                // its ends, (14,33) and (14,36), have a flag cleared.
                Map[14][33].SameOnDown = false;
                Map[14][36].SameOnTop = false;
                Map[14][34].Shrouded = false;
                Map[14][35].Shrouded = false;
            }

            if (ObjectiveIsVisible("FRIENDSHIP"))
            {
                Map[18][37] = new Node(18, 37, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                Map[18][37].Shrouded = false;
                // The writings object is attached to the node that was just created, so it must be
                // added after Map[18][37] is replaced.
                Objects.Add(new Objekt("Ancient Writings", "WRITINGS", imagePortal, Map[18][37]));
                // Fills a block of columns 18 to 35 and rows 34 and 35 with lava, 36 cells in all;
                // no neighbour flags are changed here.
                for (int i = 18; i <= 35; i++)
                {
                    for (int j = 34; j <= 35; j++)
                    {
                        Map[i][j] = new Node(i, j, imageLava, "LAVA", 4, 1000);
                        Map[i][j].Shrouded = false;
                    }
                }
            }

            if (ObjectiveIsCompleted("FRIENDSHIP"))
            {
                // This block runs after the visibility block, so when FRIENDSHIP is both visible
                // and completed, those same 36 cells end as cave floor, not lava.
                for (int i = 18; i <= 35; i++)
                {
                    for (int j = 34; j <= 35; j++)
                    {
                        Map[i][j] = new Node(i, j, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                        Map[i][j].Shrouded = false;
                    }
                }
                Map[36][30] = new Node(36, 30, imageSeldadorCaveFloor, "DARKFLOOR", 13, 10);
                Map[36][30].Shrouded = false;
                // Columns 35 and 37 flank the new column-36 strip on rows 30 to 32. Each of those
                // six neighbours loses the flag on its side that faces the strip.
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
            }
        }
    }
}
