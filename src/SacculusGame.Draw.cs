/*
 * Draws one frame, layering everything inside a single sprite batch so that later draws cover
 * earlier ones. On the level screen the layers run in this order: the visible window of tiles with
 * terrain transitions, then cave-wall outlines, glows and auras, and the movement or attack
 * overlay. Objects, fog, units, animations, the context menu, the HUD panels, tooltips, dialogue,
 * the end-of-level sequence and the objectives window follow; any other screen is handed to
 * DrawMenu. The save/load dialogue, in-game menu, saving overlay and cursor are then drawn over
 * either screen. Along the way it resets and refills per-frame hover state (fieldNode, ToolTipBar,
 * ContextMenuSelected, SaveLoadPositionViewed) kept on the class, and it removes expired entries
 * from SimultaneousAnimations.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


#endregion

namespace SacculusStrategy
{
    public partial class SacculusGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The order of the blocks in this method is the z-order on screen. A block placed after
        /// another is drawn over it, so moving a block changes what hides what.
        /// </summary>
        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Anything not covered by a tile, the HUD or the menu stays black, including the area
            // past the map edges.
            graphics.GraphicsDevice.Clear(Color.Black);
            // Only counts frames here; no value is read or reset in this method.
            CurrentFPS++;
            // A single Begin/End pair covers the whole frame, so every draw below must stay before
            // the End call at the bottom.
            spriteBatch.Begin();

            // Only the level screen draws the map and HUD; every other screen goes to DrawMenu.
            // The overlays after this if/else run for both.
            if (this.Screen == Screen.Level)
            {
                // Converts the mouse position to map tile indices. Tiles are 40 pixels square and
                // the map is drawn 24 pixels lower, below the upper bar, so that offset is
                // removed from Y first. For example, with ms.X = 130 and StartingAtFieldX = 2.5,
                // the column is (int)(3.25 + 2.5) = 5.
                int fieldX = (int)((ms.X / 40f) + StartingAtFieldX);
                // For the row, with ms.Y = 104 and StartingAtFieldY = 0 the result is (104 - 24) /
                // 40 = 2. The cast truncates toward zero, so a small negative such as -0.4 (cursor
                // over the top bar) becomes row 0, not -1.
                int fieldY = (int)((ms.Y - 24) / 40f + StartingAtFieldY);

                // fieldNode is rebuilt every frame and stays null whenever the cursor is off the
                // map. Every later use checks it for null first.
                fieldNode = null;
                if (fieldX >= 0 && fieldY >= 0 && fieldX < MAPWIDTH && fieldY < MAPHEIGHT)
                    fieldNode = Map[fieldX][fieldY];

                // These hover results start empty each frame and are set by the hover checks
                // below. Because ToolTipBar is plain assignment, the last matching check in draw
                // order wins.
                ToolTipDisplayed = false;
                ToolTipBar = "";
                ContextMenuSelected = null;

                // The frame is 10 pixels thick and starts 10 pixels before the first tile on each
                // axis, adding 20 to the map's pixel size. With StartingAtFieldX = 0 it starts at
                // x = -10 and spans MAPWIDTH * 40 + 20 pixels.
                if (CONFIGURATION_ShowMapBorder)
                    DrawRectangle(new Microsoft.Xna.Framework.Rectangle((int)(-(StartingAtFieldX * 40f)) - 10,
                        (int)(-(StartingAtFieldY * 40f)) + 24 - 10, MAPWIDTH * 40 + 20, MAPHEIGHT * 40 + 20), Color.White, 10);

                // The drawn window starts two columns left of the view and is clamped to at least
                // column 1. Its end (exclusive) is clamped to MAPWIDTH - 1, so the outer ring of
                // the map is never drawn here. That also keeps every UT - 1 and UT + 1 neighbour
                // lookup below inside the map. For example, StartingAtFieldX = 0.7 gives -2, which
                // is raised to 1.
                int I = (int)(StartingAtFieldX) - 2;
                if (I < 1) I = 1;
                int IM = I + SCREENWIDTH + 4;
                if (IM > MAPWIDTH - 1) IM = MAPWIDTH - 1;
                // Rows use the same window and clamping as columns, so UT2 - 1 and UT2 + 1 also
                // stay in range.
                int J = (int)(StartingAtFieldY) - 2;
                if (J < 1) J = 1;
                int JM = J + SCREENHEIGHT + 4;
                if (JM > MAPHEIGHT - 1) JM = MAPHEIGHT - 1;

                int UT, UT2;
                Microsoft.Xna.Framework.Rectangle NR;

                // First tile pass: each tile draws its base image, then overlays chosen by its own
                // type and its eight neighbours.
                for (UT = I; UT < IM; UT++)
                    for (UT2 = J; UT2 < JM; UT2++)
                    {
                        // A tile's screen position is its offset from the fractional scroll
                        // position times 40. For example, UT = 5 with StartingAtFieldX = 2.5 gives
                        // x = 100; y adds the 24-pixel bar offset.
                        NR = new Microsoft.Xna.Framework.Rectangle((int)((UT - StartingAtFieldX) * 40f), (int)((UT2 - StartingAtFieldY) * 40f) + 24, 40, 40);
                        spriteBatch.Draw(Map[UT][UT2].Image, NR, Color.White);

                        // A sandstorm tile is drawn a second time over its base image with the
                        // configured tint, which darkens it.
                        if (Map[UT][UT2].TypeName == "SANDSTORM")
                            spriteBatch.Draw(Map[UT][UT2].Image, NR, CONFIGURATION_GFX_DarkerSandstormColor);

                        // Non-grass tiles of these types get a grass edge or corner overlay for
                        // each grass neighbour. A tile with grass on several sides stacks several
                        // overlays.
                        if (Map[UT][UT2].TypeName == "WATER" || Map[UT][UT2].TypeName == "DEEPESTWATER" ||
                            Map[UT][UT2].TypeName == "DARKFLOOR" || Map[UT][UT2].TypeName == "SAND" || Map[UT][UT2].TypeName == "SANDTREES" || Map[UT][UT2].TypeName == "SWAMP")
                        {
                            // No bounds checks are needed here because the window clamping keeps
                            // UT and UT2 between 1 and the map size minus 2.
                            if (Map[UT - 1][UT2].IsGrassType) spriteBatch.Draw(imageTransitionGrassLeft, NR, Color.White);
                            if (Map[UT][UT2 - 1].IsGrassType) spriteBatch.Draw(imageTransitionGrassUp, NR, Color.White);
                            if (Map[UT + 1][UT2].IsGrassType) spriteBatch.Draw(imageTransitionGrassRight, NR, Color.White);
                            if (Map[UT][UT2 + 1].IsGrassType) spriteBatch.Draw(imageTransitionGrassDown, NR, Color.White);
                            if (Map[UT - 1][UT2 - 1].IsGrassType) spriteBatch.Draw(imageTransitionGrassUL, NR, Color.White);
                            if (Map[UT + 1][UT2 - 1].IsGrassType) spriteBatch.Draw(imageTransitionGrassUR, NR, Color.White);
                            if (Map[UT - 1][UT2 + 1].IsGrassType) spriteBatch.Draw(imageTransitionGrassLL, NR, Color.White);
                            if (Map[UT + 1][UT2 + 1].IsGrassType) spriteBatch.Draw(imageTransitionGrassLR, NR, Color.White);
                        }

                        // Water and lava tiles get cave edges and corners from each cave-type
                        // neighbour, in the same way as the grass overlays above.
                        if (Map[UT][UT2].TypeName == "WATER" || Map[UT][UT2].TypeName == "DEEPWATER" ||
                            Map[UT][UT2].TypeName == "DEEPESTWATER" || Map[UT][UT2].TypeName == "LAVA")
                        {
                            if (Map[UT - 1][UT2].IsCaveType) spriteBatch.Draw(imageTransitionCaveLeft, NR, Color.White);
                            if (Map[UT][UT2 - 1].IsCaveType) spriteBatch.Draw(imageTransitionCaveTop, NR, Color.White);
                            if (Map[UT - 1][UT2 - 1].IsCaveType) spriteBatch.Draw(imageTransitionCaveUL, NR, Color.White);
                            if (Map[UT + 1][UT2 - 1].IsCaveType) spriteBatch.Draw(imageTransitionCaveUR, NR, Color.White);
                            if (Map[UT - 1][UT2 + 1].IsCaveType) spriteBatch.Draw(imageTransitionCaveLL, NR, Color.White);
                            if (Map[UT + 1][UT2 + 1].IsCaveType) spriteBatch.Draw(imageTransitionCaveLR, NR, Color.White);
                            if (Map[UT + 1][UT2].IsCaveType) spriteBatch.Draw(imageTransitionCaveRight, NR, Color.White);
                            if (Map[UT][UT2 + 1].IsCaveType) spriteBatch.Draw(imageTransitionCaveDown, NR, Color.White);
                        }

                        // Desert tiles next to a sandstorm get a tinted sandstorm fringe on that
                        // side, so the storm seems to spill over its border.
                        if (Map[UT][UT2].TypeName == "SAND")
                        {
                            if (Map[UT - 1][UT2].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormL, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT][UT2 - 1].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormU, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT - 1][UT2 - 1].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormUL, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT + 1][UT2 - 1].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormUR, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT - 1][UT2 + 1].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormDL, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT + 1][UT2 + 1].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormDR, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT + 1][UT2].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormR, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                            if (Map[UT][UT2 + 1].TypeName == "SANDSTORM") spriteBatch.Draw(imageSandstormD, NR, CONFIGURATION_GFX_DarkerSandstormColor);
                        }

                        // The innermost drawn row and column on each side get a darkness strip,
                        // shading the map edge. A corner tile gets two strips.
                        if (UT == 1) spriteBatch.Draw(imageDarknessLeft, NR, Color.White);
                        if (UT2 == 1) spriteBatch.Draw(imageDarknessTop, NR, Color.White);
                        if (UT == MAPWIDTH - 2) spriteBatch.Draw(imageDarknessRight, NR, Color.White);
                        if (UT2 == MAPHEIGHT - 2) spriteBatch.Draw(imageDarknessBottom, NR, Color.White);
                    }

                // Wall outlines use a separate pass because each line extends one pixel into the
                // neighbouring tile. Drawn during the first pass, that overhang would be painted
                // over by the neighbour's base image.
                int UTA, UT2A;
                Microsoft.Xna.Framework.Rectangle NRA;

                for (UTA = I; UTA < IM; UTA++)
                    for (UT2A = J; UT2A < JM; UT2A++)
                        if (Map[UTA][UT2A].TypeName == "DARKWALL")
                        {
                            // Same tile rectangle as in the first pass, rebuilt for the outline
                            // pass.
                            NRA = new Microsoft.Xna.Framework.Rectangle((int)((UTA - StartingAtFieldX) * 40f), (int)((UT2A - StartingAtFieldY) * 40f) + 24, 40, 40);

                            // Each 2-pixel line straddles the shared edge (from x - 1 to x + 1).
                            // It is drawn only on sides where the Same* flag says the neighbour is
                            // not the same kind of tile.
                            if (!Map[UTA][UT2A].SameOnLeft)
                                FillRectangle(new Microsoft.Xna.Framework.Rectangle(NRA.X - 1, NRA.Y, 2, NRA.Height), Color.Gray);
                            if (!Map[UTA][UT2A].SameOnTop)
                                FillRectangle(new Microsoft.Xna.Framework.Rectangle(NRA.X, NRA.Y - 1, NRA.Width, 2), Color.Gray);
                            if (!Map[UTA][UT2A].SameOnDown)
                                FillRectangle(new Microsoft.Xna.Framework.Rectangle(NRA.X, NRA.Y + NRA.Height - 1, NRA.Width, 2), Color.Gray);
                            if (!Map[UTA][UT2A].SameOnRight)
                                FillRectangle(new Microsoft.Xna.Framework.Rectangle(NRA.X + NRA.Width - 1, NRA.Y, 2, NRA.Height), Color.Gray);
                        }

                Microsoft.Xna.Framework.Rectangle AN;
                int I1, J1;

                // This pass visits every node on the map, not only the visible window, so tiles
                // off screen are also drawn. Map is indexed Map[x][y], and each inner list holds
                // one column.
                foreach (System.Collections.Generic.List<Node> NL in Map)
                    foreach (Node NN in NL)
                    {
                        // AN is this node's on-screen tile rectangle, reused by the range overlays
                        // below.
                        AN = new Microsoft.Xna.Framework.Rectangle((int)((NN.X - StartingAtFieldX) * 40f), (int)((NN.Y - StartingAtFieldY) * 40f) + 24, 40, 40);

                        // Glows are drawn only when the water-glow option is on; lava and water
                        // are handled separately below.
                        if (CONFIGURATION_GFX_WaterGlow)
                        {
                            if (NN.TypeName == "LAVA")
                            {
                                // The 100-pixel aura is centred on the 40-pixel tile: 20 - 50 =
                                // -30 on both axes. The +24 is the map's vertical offset, as in
                                // the tile passes. The two identical draws
                                // stack the blended red, which makes lava glow stronger than
                                // water.
                                spriteBatch.Draw(imageAura100, new Microsoft.Xna.Framework.Rectangle((int)((NN.X - StartingAtFieldX) * 40f - 30f), (int)((NN.Y - StartingAtFieldY) * 40f + 24f - 30f), 100, 100), Color.Red);
                                spriteBatch.Draw(imageAura100, new Microsoft.Xna.Framework.Rectangle((int)((NN.X - StartingAtFieldX) * 40f - 30f), (int)((NN.Y - StartingAtFieldY) * 40f + 24f - 30f), 100, 100), Color.Red);
                            }

                            // Water gets a single blue aura. Its offsets match the lava aura:
                            // centred on the tile and shifted by the bar height.
                            if (NN.TypeName == "WATER" || NN.TypeName == "DEEPWATER" || NN.TypeName == "DEEPESTWATER")
                                spriteBatch.Draw(imageAura100Blue, new Microsoft.Xna.Framework.Rectangle((int)((NN.X - StartingAtFieldX) * 40f - 30f), (int)((NN.Y - StartingAtFieldY) * 40f + 24f - 30f), 100, 100), Color.Blue);
                        }

                        // On the ANCIENT level only, cave walls get a red aura and cave floors get
                        // a pre-tinted red texture. The floor texture is drawn untinted with
                        // White.
                        if (presentLevel.ID == "ANCIENT" && CONFIGURATION_GFX_AdditionalAura)
                        {
                            if (NN.TypeName == "DARKWALL")
                                spriteBatch.Draw(imageAura100, new Microsoft.Xna.Framework.Rectangle((int)((NN.X - StartingAtFieldX) * 40f - 30f), (int)((NN.Y - StartingAtFieldY) * 40f + 24f - 30f), 100, 100), Color.Red);
                            else if (NN.TypeName == "DARKFLOOR")
                                spriteBatch.Draw(imageAura30Red, new Microsoft.Xna.Framework.Rectangle((int)((NN.X - StartingAtFieldX) * 40f - 30f), (int)((NN.Y - StartingAtFieldY) * 40f + 24f - 30f), 100, 100), Color.White);
                        }

                        // The range overlay appears only while a unit is selected. Holding Shift
                        // shows the attack range; otherwise the movement range is shown.
                        if (selectedUnit != null)
                        {
                            // The node's own coordinates index Map again for itself and its four
                            // neighbours.
                            I1 = NN.X; J1 = NN.Y;

                            // Attack view: tiles out of attack range are reddened, and tiles in
                            // range get a white line on every side that borders a tile out of
                            // range, tracing the range boundary.
                            if (shiftHeld)
                            {
                                if (!Map[I1][J1].ReachableAttack)
                                    spriteBatch.Draw(imageReddenTile, AN, Color.White);

                                // Unlike the first pass, this loop reaches the map's outer ring,
                                // so each neighbour lookup is guarded against index 0 and the far
                                // edge.
                                if (Map[I1][J1].ReachableAttack)
                                {
                                    // Left line: 2 pixels wide, starting one pixel left of the
                                    // tile so it straddles the edge.
                                    if (I1 != 0 && !Map[I1 - 1][J1].ReachableAttack)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f) - 1, (int)((J1 - StartingAtFieldY) * 40f) + 24, 2, 40), Color.White);
                                    if (J1 != 0 && !Map[I1][J1 - 1].ReachableAttack)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f), (int)((J1 - StartingAtFieldY) * 40f) + 24 - 1, 40, 2), Color.White);
                                    // The right and bottom lines start at offset 39, so they cover
                                    // the last pixel of this tile and the first of the next.
                                    if (I1 + 1 < MAPWIDTH && !Map[I1 + 1][J1].ReachableAttack)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f) + 39, (int)((J1 - StartingAtFieldY) * 40f) + 24, 2, 40), Color.White);
                                    if (J1 + 1 < MAPHEIGHT && !Map[I1][J1 + 1].ReachableAttack)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f), (int)((J1 - StartingAtFieldY) * 40f) + 24 + 39, 40, 2), Color.White);
                                }
                            }
                            else
                            {
                                // Tiles out of movement range are darkened unless they are both in
                                // attack range and occupied, so a unit that can be attacked stays
                                // bright. For example, an empty tile in attack range but not
                                // reachable is still darkened. The continue moves on to the next
                                // node.
                                if (!Map[I1][J1].Reachable)
                                    if (!Map[I1][J1].ReachableAttack || !Map[I1][J1].Occupied)
                                    {
                                        spriteBatch.Draw(imageDarkenTile, AN, Color.White);
                                        continue;
                                    }
                                // Movement view: reachable tiles are outlined where they border
                                // unreachable ones, just like the attack view above.
                                if (Map[I1][J1].Reachable)
                                {
                                    if (I1 != 0 && !Map[I1 - 1][J1].Reachable)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f) - 1, (int)((J1 - StartingAtFieldY) * 40f) + 24, 2, 40), Color.White);
                                    if (J1 != 0 && !Map[I1][J1 - 1].Reachable)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f), (int)((J1 - StartingAtFieldY) * 40f) + 24 - 1, 40, 2), Color.White);
                                    if (I1 + 1 < MAPWIDTH && !Map[I1 + 1][J1].Reachable)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f) + 39, (int)((J1 - StartingAtFieldY) * 40f) + 24, 2, 40), Color.White);
                                    if (J1 + 1 < MAPHEIGHT && !Map[I1][J1 + 1].Reachable)
                                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((I1 - StartingAtFieldX) * 40f), (int)((J1 - StartingAtFieldY) * 40f) + 24 + 39, 40, 2), Color.White);
                                }
                            }
                        }
                    }

                // On the DESERT level, once objective HELP is complete, each DEVICE object gets a
                // 160-pixel aura centred on its tile: (40 - 160) / 2 = -60 on each axis.
                if (presentLevel.ID == "DESERT" && ObjectiveIsCompleted("HELP"))
                    foreach (Objekt NO in Objects)
                        if (NO.ID == "DEVICE")
                            spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)((NO.onNode.X - StartingAtFieldX) * 40f - 60f), (int)((NO.onNode.Y - StartingAtFieldY) * 40f + 24f - 60f), 160, 160), Color.White);

                // Unit auras are drawn before any unit image so units appear on top of them. onX
                // and onY are pixel positions, so only StartingAtFieldX and StartingAtFieldY are
                // scaled by 40 here.
                foreach (Unit UA in Units)
                {
                    // Enemy units on shrouded tiles get no aura, as the unit pass hides them.
                    if (UA.Owner == Unit.ENEMY && UA.onNode.Shrouded) continue;
                    // Each aura is centred on the 40-pixel unit: 200 pixels gives an offset of
                    // -80, 160 gives -60, 350 gives -155 and 60 gives -10.
                    if (UA.Type.Name == "Dark Ghost")
                        spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f - 80f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 80f), 200, 200), Color.Black);
                    if (UA.Type.Name == "Master Healer")
                        spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f - 60f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 60f), 160, 160), Color.White);
                    if (UA.Type.Name == "God")
                        spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f - 155f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 155f), 350, 350), Color.Yellow);
                    if (UA.Type.Name == "Water Elemental")
                        spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f - 60f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 60f), 160, 160), Color.Blue);
                    // A paralyzed unit gets a small yellow glow just larger than its tile. A
                    // visibly infected unit gets a lime one of the same size below.
                    if (UA.Paralyzed)
                        spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f - 10f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 10f), 60, 60), Color.Yellow);
                    if (UA.P_Parasited && UA.P_Visible)
                        spriteBatch.Draw(imageAura, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f - 10f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 10f), 60, 60), Color.Lime);
                }

                // Third pass over the inner map (1 to size minus 2). For each tile it draws
                // objects, level landmarks, shroud or fog, an enemy target box and units. Work is
                // done tile by tile, so anything large drawn at one tile can be covered by the fog
                // or units of tiles visited later.
                int IB, JB;
                Microsoft.Xna.Framework.Rectangle AML;

                for (IB = 1; IB < MAPWIDTH - 1; IB++)
                    for (JB = 1; JB < MAPHEIGHT - 1; JB++)
                    {
                        // AN now holds this tile's rectangle for the shroud, fog and target-box
                        // draws below.
                        AN = new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f), (int)((JB - StartingAtFieldY) * 40f) + 24, 40, 40);

                        // Every object is tested against every tile, so this costs tiles times
                        // objects per frame. Objects on shrouded tiles are not drawn.
                        foreach (Objekt NO in Objects)
                            if (NO.onNode == Map[IB][JB] && !Map[IB][JB].Shrouded)
                            {
                                // Objects are drawn 32 pixels square and inset by 4. The y value
                                // 28 is the 24-pixel bar offset plus the 4-pixel inset.
                                spriteBatch.Draw(NO.Image, new Microsoft.Xna.Framework.Rectangle((int)(NO.onNode.X * 40 - StartingAtFieldX * 40f + 4f), (int)(NO.onNode.Y * 40 - StartingAtFieldY * 40f + 28f), 32, 32), Color.White);
                                // Hovering a tile that holds an object sets the status-bar text
                                // from the object's name. A later object on the same tile
                                // overwrites it.
                                if (fieldNode == Map[IB][JB])
                                {
                                    ToolTipBar = "";
                                    // Known names get a fixed description, and "Standing Stone" is
                                    // shown as "Portal Stone". Any other name gets " (object)"
                                    // appended.
                                    switch (NO.Name)
                                    {
                                        case "Ancient Star": ToolTipBar = NO.Name + " (Collect this star and then win the level to gain access to bonus features from the main menu.)"; break;
                                        case "Ancient Skeleton Statue": ToolTipBar = NO.Name + " (This statue seems to be very old, yet remarkably well preserved. Your magicians sense power emanate from it.)"; break;
                                        case "Spell Device": ToolTipBar = NO.Name + " (Collect this device to get skeleton reinforcements promised by the statue.)"; break;
                                        case "Standing Stone": ToolTipBar = "Portal Stone (Cast the Activate Portal power of your spellcasters on this stone to transport all nearby units to another portal stone.)"; break;
                                        case "Ancient Writings": ToolTipBar = "Ancient Writings (These are written in a language only Salldronin understands.)"; break;
                                        case "Flag": ToolTipBar = "Flag"; break;
                                        default: ToolTipBar = NO.Name + " (object)"; break;
                                    }
                                }
                            }

                        // On WHIRLWELL the whirlpool image is anchored at two fixed tiles and is
                        // 200 pixels square. It spreads five tiles right and down from each
                        // anchor.
                        if (presentLevel.ID == "WHIRLWELL")
                        {
                            if ((IB == 16 && JB == 23) || (IB == 54 && JB == 24))
                                spriteBatch.Draw(imageWhirlwell, new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f), (int)((JB - StartingAtFieldY) * 40f) + 24, 200, 200), Color.White);
                        }

                        // On NOVANYALO the library image at tile (9, 9) is 120 by 240 pixels:
                        // three tiles wide and six tall.
                        if (presentLevel.ID == "NOVANYALO" && IB == 9 && JB == 9)
                            spriteBatch.Draw(imageGreatLibrary, new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f), (int)((JB - StartingAtFieldY) * 40f) + 24, 120, 240), Color.White);

                        // A shrouded tile is filled solid black. Unshrouded tiles next to shroud
                        // get soft fog edges on those sides instead, unless the Back key is held,
                        // which hides those edges.
                        if (Map[IB][JB].Shrouded)
                            FillRectangle(AN, Color.Black);
                        else if (!ks.IsKeyDown(Keys.Back))
                        {
                            if (IB < MAPWIDTH - 1 && Map[IB + 1][JB].Shrouded) spriteBatch.Draw(imageFogRight, AN, Color.Black);
                            if (JB < MAPHEIGHT - 1 && Map[IB][JB + 1].Shrouded) spriteBatch.Draw(imageFogBottom, AN, Color.Black);
                            if (IB > 0 && Map[IB - 1][JB].Shrouded) spriteBatch.Draw(imageFogLeft, AN, Color.Black);
                            if (JB > 0 && Map[IB][JB - 1].Shrouded) spriteBatch.Draw(imageFogTop, AN, Color.Black);
                            if (IB > 0 && JB > 0 && Map[IB - 1][JB - 1].Shrouded) spriteBatch.Draw(imageFogUL, AN, Color.Black);
                            if (IB < MAPWIDTH - 1 && JB > 0 && Map[IB + 1][JB - 1].Shrouded) spriteBatch.Draw(imageFogUR, AN, Color.Black);
                            if (IB > 0 && JB < MAPHEIGHT - 1 && Map[IB - 1][JB + 1].Shrouded) spriteBatch.Draw(imageFogLL, AN, Color.Black);
                            if (IB < MAPWIDTH - 1 && JB < MAPHEIGHT - 1 && Map[IB + 1][JB + 1].Shrouded) spriteBatch.Draw(imageFogLR, AN, Color.Black);
                        }

                        // An enemy-occupied tile in attack range gets a red box in both range
                        // views. OccupiedBy is only reached after Occupied is true, thanks to
                        // short-circuit evaluation.
                        if (selectedUnit != null && Map[IB][JB].ReachableAttack && Map[IB][JB].Occupied && OccupiedBy(Map[IB][JB]).Owner == Unit.ENEMY)
                        {
                            FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f) - 1, (int)((JB - StartingAtFieldY) * 40f) + 24, 2, 40), Color.Red);
                            FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f), (int)((JB - StartingAtFieldY) * 40f) + 24 - 1, 40, 2), Color.Red);
                            FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f) + 39, (int)((JB - StartingAtFieldY) * 40f) + 24, 2, 40), Color.Red);
                            FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((IB - StartingAtFieldX) * 40f), (int)((JB - StartingAtFieldY) * 40f) + 24 + 39, 40, 2), Color.Red);
                        }

                        // Units standing on this tile are drawn here. Enemies on shrouded tiles
                        // are skipped, matching the aura pass above.
                        foreach (Unit UA in Units)
                            if (UA.onNode == Map[IB][JB])
                                if (!(UA.Owner == Unit.ENEMY && UA.onNode.Shrouded))
                                {
                                    // Paralyzed units are tinted orange; all others are drawn
                                    // untinted.
                                    Color LC3 = Color.White; if (UA.Paralyzed) LC3 = Color.Orange;

                                    spriteBatch.Draw(UA.Type.Image, new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f), (int)(UA.onY - StartingAtFieldY * 40f + 24f), 40, 40), LC3);
                                    // The life bar sits 6 pixels above the tile, 4 pixels tall,
                                    // and its width scales with HP. For example, HP 15 of MaxLife
                                    // 20 gives 30 pixels. Its fill is red for enemies, green for
                                    // the player and yellow for any other owner.
                                    AML = new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 6f), (int)(40f * ((float)UA.HP / UA.Type.MaxLife)), 4);
                                    DrawBorderedRectangle(AML, (UA.Owner == Unit.ENEMY) ? Color.Red : (UA.Owner == Unit.PLAYER) ? Color.Green : Color.Yellow,
                                        Color.Lime, 1);
                                    if (UA.Owner == Unit.PLAYER)
                                    {
                                        // Player units also get an energy bar 3 pixels above the
                                        // tile, scaled by Energy over the type's maximum energy.
                                        DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f), (int)(UA.onY - StartingAtFieldY * 40f + 24f - 3f), (int)(40f * ((float)UA.Energy / UA.Type.Energy)), 4),
                                            Color.Blue, Color.Cyan, 1);

                                        // One red 4-pixel pip is drawn for each full attack's
                                        // worth of energy, spaced 6 pixels apart and starting 2
                                        // pixels in. For example, Energy 25 with AttackCost 10
                                        // gives pips at +2 and +8, leaving 5.
                                        int EG = (int)(UA.onX - StartingAtFieldX * 40f + 2f);
                                        float EnergyC = UA.Energy;

                                        while (EnergyC >= UA.Type.AttackCost)
                                        {
                                            FillRectangle(new Microsoft.Xna.Framework.Rectangle(EG, (int)(UA.onY - StartingAtFieldY * 40f + 24f - 3f), 4, 4), Color.Red);
                                            EnergyC -= UA.Type.AttackCost;
                                            EG += 6;
                                        }
                                    }

                                    // A small lime square marks a visibly infected unit at the
                                    // top-left corner of its tile.
                                    if (UA.P_Parasited && UA.P_Visible)
                                        DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle((int)(UA.onX - StartingAtFieldX * 40f), (int)(UA.onY - StartingAtFieldY * 40f + 24f) - 6, 7, 7), Color.Lime, Color.Green, 1);
                                }
                    }

                // Parasite projectiles are drawn at full tile size. Other missiles are inset by 10
                // pixels and drawn 20 pixels square.
                if (AnimationInProgress && AnimationType == AnimType.MissileShot)
                    if (MovingProjectile.Image == imageParasite)
                        spriteBatch.Draw(MovingProjectile.Image, new Microsoft.Xna.Framework.Rectangle((int)((MovingProjectile.X - StartingAtFieldX) * 40f), (int)((MovingProjectile.Y - StartingAtFieldY) * 40f) + 24, 40, 40), Color.White);
                    else
                        spriteBatch.Draw(MovingProjectile.Image, new Microsoft.Xna.Framework.Rectangle((int)((MovingProjectile.X - StartingAtFieldX) * 40f) + 10, (int)((MovingProjectile.Y - StartingAtFieldY) * 40f) + 24 + 10, 20, 20), Color.White);

                // I2 advances only when the current animation stays. When one is removed, continue
                // re-reads the same index, which now holds the next entry.
                int I2 = 0;
                while (I2 < SimultaneousAnimations.Count)
                {
                    if (SimultaneousAnimations[I2].Type == AnimType.Delighten)
                    {
                        Animation animation = SimultaneousAnimations[I2];

                        Microsoft.Xna.Framework.Rectangle QR = new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f), (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24, 40, 40);
                        // The alpha comes from Duree through the float overload of Color, so the
                        // red overlay's strength follows that value.
                        Color QC = new Color(Color.Red, animation.Duree);
                        FillRectangle(QR, QC);

                        // CompareTo returns -1 once End is earlier than now, so the animation is
                        // drawn one last time and then dropped.
                        if (animation.End.CompareTo(System.DateTime.Now) == -1) // if expired
                        { SimultaneousAnimations.Remove(animation); continue; } // get rid of this animation
                    }

                    // Explosion size rises from 0 to full over the first half of Duree seconds,
                    // then shrinks back. With Duree 1, 0.25 s gives a factor of 0.5, and 0.75 s
                    // gives 1.5, turned into 2 - 1.5 = 0.5.
                    if (SimultaneousAnimations[I2].Type == AnimType.Explosion)
                    {
                        Animation animation = SimultaneousAnimations[I2];

                        DateTime nowTime = DateTime.Now;
                        TimeSpan timeDifference = nowTime.Subtract(animation.Start);

                        float elapsedSeconds = (float)timeDifference.TotalSeconds;

                        float factor = elapsedSeconds / (animation.Duree / 2f);
                        if (factor > 1) factor = 2 - factor;

                        // The rectangle is centred on the tile centre (+20). Position.X and
                        // Position.Y are tile coordinates, and Width and Height are the largest
                        // half-size in pixels.
                        Microsoft.Xna.Framework.Rectangle QR = new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f + 20f - factor * animation.Position.Width), (int)((animation.Position.Y - StartingAtFieldY) * 40f + 24f + 20f - factor * animation.Position.Height), (int)(factor * animation.Position.Width * 2f), (int)(factor * animation.Position.Height * 2f));
                        spriteBatch.Draw(animation.Image, QR, animation.Color);

                        if (animation.End.CompareTo(System.DateTime.Now) == -1) // if expired
                        { SimultaneousAnimations.Remove(animation); continue; } // get rid of this animation
                    }

                    // Floating text is drawn four times in black, offset one pixel diagonally each
                    // way, then once in its own colour on top to give it an outline. It rises by
                    // Duree pixels and is removed once Duree passes 100.
                    if (SimultaneousAnimations[I2].Type == AnimType.Fadetext)
                    {
                        Microsoft.Xna.Framework.Rectangle QR;
                        Animation animation = SimultaneousAnimations[I2];

                        // The 140-pixel box starts 50 pixels left of the tile, so its centre (-50
                        // + 70 = 20) lines up with the tile centre.
                        DrawSuperString(spriteBatch, fontNormal, animation.TextData, new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f) - 50 + 1, (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24 - 1 - (int)(animation.Duree), 140, 20), Color.Black, TextAlignment.Middle, false, new Vector2(0, 0), out QR);
                        DrawSuperString(spriteBatch, fontNormal, animation.TextData, new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f) - 50 - 1, (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24 - 1 - (int)(animation.Duree), 140, 20), Color.Black, TextAlignment.Middle, false, new Vector2(0, 0), out QR);
                        DrawSuperString(spriteBatch, fontNormal, animation.TextData, new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f) - 50 - 1, (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24 + 1 - (int)(animation.Duree), 140, 20), Color.Black, TextAlignment.Middle, false, new Vector2(0, 0), out QR);
                        DrawSuperString(spriteBatch, fontNormal, animation.TextData, new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f) - 50 + 1, (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24 + 1 - (int)(animation.Duree), 140, 20), Color.Black, TextAlignment.Middle, false, new Vector2(0, 0), out QR);
                        DrawSuperString(spriteBatch, fontNormal, animation.TextData, new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f) - 50, (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24 - (int)(animation.Duree), 140, 20), animation.Color, TextAlignment.Middle, false, new Vector2(0, 0), out QR);
                        if (animation.Duree > 100) { SimultaneousAnimations.Remove(animation); continue; }

                    }

                    // Fade-in then fade-out: alpha climbs from 0 to 1 over the first half of Duree
                    // seconds and falls back over the second half. With Duree 4, both 1 s and 3 s
                    // give 0.5.
                    if (SimultaneousAnimations[I2].Type == AnimType.Fadeaway)
                    {
                        Animation animation = SimultaneousAnimations[I2];

                        double FadeFactor = 1.0;

                        DateTime nowTime = DateTime.Now;
                        TimeSpan timeDifference = nowTime.Subtract(animation.Start);

                        if (timeDifference.TotalSeconds / animation.Duree < 0.5)
                        {
                            nowTime = DateTime.Now;
                            timeDifference = nowTime.Subtract(animation.Start);

                            FadeFactor = timeDifference.TotalSeconds * 2.0 / animation.Duree;
                        }
                        else
                        {
                            double timeLeft = animation.Duree - timeDifference.TotalSeconds;

                            FadeFactor = timeLeft / (animation.Duree / 2f);
                        }

                        // Here Position.Width and Height count tiles and are multiplied by 40,
                        // unlike the explosion, which uses them as pixels.
                        spriteBatch.Draw(SimultaneousAnimations[I2].Image, new Microsoft.Xna.Framework.Rectangle((int)((animation.Position.X - StartingAtFieldX) * 40f), (int)((animation.Position.Y - StartingAtFieldY) * 40f) + 24, animation.Position.Width * 40, animation.Position.Height * 40), new Color(Color.White, (float)FadeFactor));
                        if (animation.End.CompareTo(System.DateTime.Now) == -1) // if expired
                        { SimultaneousAnimations.Remove(animation); continue; } // get rid of this animation
                    }

                    // Reached only when the current animation was kept, so the loop moves on to
                    // the next one.
                    I2++;
                }

                // The context menu opens at tile ContextMenuPoint. It is 90 pixels tall and 82
                // pixels wide per option plus 10 for margins, so three options make it 256 pixels
                // wide.
                if (ContextMenuVisible)
                {
                    DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle((int)((ContextMenuPoint.X - StartingAtFieldX) * 40f), (int)((ContextMenuPoint.Y - StartingAtFieldY) * 40f + 24f), ContextMenuOptions.Count * 82 + 10, 90), new Color(Color.Maroon, 0.6f), Color.Black, 1);
                    // I3 is the x-offset of the next icon: 5 pixels of margin, then 82 pixels per
                    // 80-pixel icon.
                    int I3 = 5;

                    foreach (Superpower LSuperpower in ContextMenuOptions)
                    {
                        FillRectangle(new Microsoft.Xna.Framework.Rectangle((int)((ContextMenuPoint.X - StartingAtFieldX) * 40f) + I3, (int)((ContextMenuPoint.Y - StartingAtFieldY) * 40f + 24f + 5f), 80, 80), Color.Black);
                        spriteBatch.Draw(LSuperpower.Image, new Microsoft.Xna.Framework.Rectangle((int)((ContextMenuPoint.X - StartingAtFieldX) * 40f) + I3, (int)((ContextMenuPoint.Y - StartingAtFieldY) * 40f + 24f + 5f), 80, 80), Color.White);

                        // The hovered icon becomes ContextMenuSelected for this frame and raises a
                        // tooltip with its name and description.
                        if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle((int)((ContextMenuPoint.X - StartingAtFieldX) * 40f) + I3, (int)((ContextMenuPoint.Y - StartingAtFieldY) * 40f + 24f + 5f), 80, 80)))
                        {
                            ContextMenuSelected = LSuperpower;
                            ToolTip(LSuperpower.Name, LSuperpower.Description);
                        }

                        I3 += 82;
                    }
                }

                // The HUD image covers the whole screen after the map, hiding map pixels under the
                // top and bottom bars.
                spriteBatch.Draw(imageHUD, ScreenRectangle, Color.White);

                // The enemy count is recomputed from Units every frame. It is reused by both army
                // counters and the enemy-turn percentage.
                Enemies_NumberOf = 0;
                foreach (Unit UA in Units) if (UA.Owner == Unit.ENEMY) Enemies_NumberOf++;

                spriteBatch.Draw(imageIdentity, new Microsoft.Xna.Framework.Rectangle(15, 4, 16, 16), Color.White);
                // Every unit that is not an enemy counts on the player side, other owners
                // included. The right number adds YourKilled: 12 units, 5 of them enemies, and 2
                // losses shows "7 / 9".
                spriteBatch.DrawString(fontSmall, (Units.Count - Enemies_NumberOf) + " / " + (Units.Count - Enemies_NumberOf + YourKilled), new Microsoft.Xna.Framework.Vector2(36, 4), Color.Black);
                // These hover zones match the top-bar fields: armies, turns, terrain and menu.
                // Each one only sets the status-bar text.
                if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(13, 0, 200, 23)))
                    ToolTipBar = "Armies. The numbers to the left of the slashes represent the number of units you and the enemy control. The numbers to the right of the slashes show the number of units with whom you and the enemy have begun the game.";

                if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(215, 0, 200, 23)))
                    ToolTipBar = "Turns. This shows the current turn of the game, and, in levels where your task is to survive, the number of turns you must survive.";

                if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(610, 0, 200, 23)))
                    ToolTipBar = "Terrain type and its difficulty. The number within parantheses shows the amount of energy it takes to walk into the terrain type. Some units ignore this number for some terrains (e.g. Water Elemental moves faster in water).";

                if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(890, 0, 120, 23)))
                    ToolTipBar = "Menu [Esc]. In the in-game menu, you can save or load the game. You can also restart it or quit Sacculus: The Wargame.";

                spriteBatch.Draw(imageIdentity, new Microsoft.Xna.Framework.Rectangle(108, 4, 16, 16), Color.Red);
                // The enemy starting strength is rebuilt as the enemies left plus EnemiesKilled.
                spriteBatch.DrawString(fontSmall, Enemies_NumberOf + " / " + (EnemiesKilled + Enemies_NumberOf), new Microsoft.Xna.Framework.Vector2(129, 4), Color.Black);

                string StringX = "";
                // The terrain readout looks up the node through GetNode with the same indices. A
                // null result, or a shrouded tile, leaves the text empty.
                Node NodeLook = GetNode(fieldX, fieldY);
                if (NodeLook != null)
                {
                    if (NodeLook.Shrouded) StringX = "";
                    else
                    {
                        // A type name not listed here leaves StringX empty, so only the " (n)"
                        // cost suffix is shown.
                        switch (NodeLook.TypeName)
                        {
                            case "NONE": StringX = "Unknown"; break;
                            case "WALL": StringX = "Wall"; break;
                            case "GRASS": StringX = "Plains"; break;
                            case "TREES": StringX = "Forest"; break;
                            case "WATER": StringX = "Shallow Water"; break;
                            case "ROAD": StringX = "Road"; break;
                            case "DEEPWATER": StringX = "Deep Water"; break;
                            case "DEEPESTWATER": StringX = "Impassable Water"; break;
                            case "SWAMP": StringX = "Swamps"; break;
                            case "HOUSE": StringX = "Building"; break;
                            case "DARKWALL": StringX = "Cave Wall"; break;
                            case "DARKFLOOR": StringX = "Cave Floor"; break;
                            case "LAVA": StringX = "Lava"; break;
                            case "SAND": StringX = "Desert"; break;
                            case "SANDTREES": StringX = "Desert Trees"; break;
                            case "STRANGE": StringX = "Unknown"; break;
                            case "WHIRLWELL": StringX = "Whirlwell"; break;
                            case "SANDSTORM": StringX = "Sandstorm"; break;
                        }
                        // A walk difficulty of 9999 or 1000 is shown as "n/a"; any other value is
                        // printed as is.
                        StringX = StringX + " (" + (NodeLook.Walkdifficulty == 9999 || NodeLook.Walkdifficulty == 1000 ? "n/a" : NodeLook.Walkdifficulty.ToString()) + ")";
                    }
                }
                spriteBatch.DrawString(fontSmall, StringX, new Microsoft.Xna.Framework.Vector2(620, 4), Color.Black);

                // Only NOVANYALO and DESERT show a turn limit after the slash, taken from their
                // survival counters.
                string StringN2 = "Turn " + TurnsElapsed.ToString();
                if (presentLevel.ID == "NOVANYALO")
                    StringN2 = StringN2 + " / " + RealTurnsToSurviveInNoVanyalo;
                if (presentLevel.ID == "DESERT")
                    StringN2 = StringN2 + " / " + RealTurnsToSurviveInSandstorm;

                spriteBatch.DrawString(fontSmall, StringN2, new Microsoft.Xna.Framework.Vector2(240, 4), Color.Black);
                spriteBatch.DrawString(fontSmallBold, "Menu", new Microsoft.Xna.Framework.Vector2(900, 4), Color.Black);

                // Left panel of the lower bar, describing the selected unit. The frame is drawn
                // even when no unit is selected.
                DrawRectangle(rectLowerBarSelectedUnit, Color.Black, 1);

                if (selectedUnit != null)
                {
                    spriteBatch.Draw(selectedUnit.Type.BigImage, new Microsoft.Xna.Framework.Rectangle(rectLowerBarSelectedUnit.X + 3, rectLowerBarSelectedUnit.Y + 7, 128, 128), Color.White);
                    spriteBatch.DrawString(fontNormal, selectedUnit.Name, new Microsoft.Xna.Framework.Vector2(150, 610), Color.Black);
                    spriteBatch.DrawString(fontSmall, "Life:   " + selectedUnit.HP + " / " + selectedUnit.Type.MaxLife, new Microsoft.Xna.Framework.Vector2(150, 635), Color.Black);
                    spriteBatch.DrawString(fontSmall, "Energy: " + (int)selectedUnit.Energy + " / " + selectedUnit.Type.Energy, new Microsoft.Xna.Framework.Vector2(150, 650), Color.Black);

                    if (selectedUnit.Type.CanAttack)
                    {
                        spriteBatch.DrawString(fontSmall, "Attack: " + selectedUnit.Type.AttackStrength + " damage", new Microsoft.Xna.Framework.Vector2(150, 665), Color.Black);
                        // A RangedAttackRange of -1 marks melee. Other values are divided by 10
                        // with integer division, so 35 is shown as 3.
                        if (selectedUnit.Type.RangedAttackRange != -1)
                            spriteBatch.DrawString(fontSmall, "Range: " + selectedUnit.Type.RangedAttackRange / 10, new Microsoft.Xna.Framework.Vector2(150, 680), Color.Black);
                        else
                            spriteBatch.DrawString(fontSmall, "(melee)", new Microsoft.Xna.Framework.Vector2(150, 680), Color.Black);
                    }
                    spriteBatch.DrawString(fontSmallBold, "Abilities: ", new Microsoft.Xna.Framework.Vector2(150, 695), Color.Black);

                    // LX is the y of the next ability name (from 710, in steps of 15 pixels). LX2
                    // is the x of the next icon in the row at y = 723 (from 5, in steps of 42
                    // pixels).
                    int LX = 710;
                    int LX2 = 5;
                    // REGENERATION and IMMUNITY are shown as icons in the icon row rather than as
                    // named lines.
                    foreach (Superpower LSuperpower in selectedUnit.Type.Superpowers)
                        if (LSuperpower.Codename != "REGENERATION" && LSuperpower.Codename != "IMMUNITY")
                        {
                            spriteBatch.DrawString(fontSmall, LSuperpower.Name, new Microsoft.Xna.Framework.Vector2(165, LX), Color.Black);
                            if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(160, LX, 200, 15)))
                                ToolTipBar = LSuperpower.Name + @"\n" + LSuperpower.Description;
                            LX += 15;
                        }
                        else
                        {
                            if (LSuperpower.Codename == "IMMUNITY")
                            {
                                spriteBatch.Draw(imageIconImmune, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                                if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40)))
                                    ToolTipBar = @"Permanent immunity\nThis unit cannot be infected or paralyzed.";
                            }

                            if (LSuperpower.Codename == "REGENERATION")
                            {
                                // The Puissance value picks the icon: 1 and 5 have their own, and
                                // any other value uses the level-3 icon.
                                switch (LSuperpower.Puissance)
                                {
                                    case 1: spriteBatch.Draw(imageIconRegeneration1, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White); break;
                                    case 5: spriteBatch.Draw(imageIconRegeneration5, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White); break;
                                    default: spriteBatch.Draw(imageIconRegeneration3, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White); break;
                                }
                                if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40)))
                                    ToolTipBar = @"Regeneration\nIf this unit doesn't move for an entire turn, it regains " + LSuperpower.Puissance + " life points.";
                            }
                            LX2 += 42;
                        }

                    // Status icons continue the same row after the ability icons, each adding 42
                    // pixels to LX2.
                    if (selectedUnit.P_Parasited && selectedUnit.P_Visible)
                    {
                        spriteBatch.Draw(imageIconInfected, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40)))
                            ToolTipBar = @"Infected\nThis unit is infected with parasites. It will lose life points every turn and may pass the infection to nearby units (friendly or enemy). Eventually, this unit will either die or become immune to the disease.";
                        LX2 += 42;
                    }

                    if (selectedUnit.Paralyzed)
                    {
                        spriteBatch.Draw(imageIconParalyzed, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40)))
                            ToolTipBar = @"Paralyzed\nThis unit cannot move or attack this turn. It will recover automatically at end of turn.";
                        LX2 += 42;
                    }

                    // A P_ImmunityEndsIn of int.MaxValue is excluded, so only immunity with an end
                    // gets the temporary icon.
                    if (selectedUnit.P_Immune && selectedUnit.P_ImmunityEndsIn != int.MaxValue)
                    {
                        spriteBatch.Draw(imageIconTemporarilyImmune, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40)))
                            ToolTipBar = @"Temporarily immune\nThis unit was infected by a disease and survived. It is now temporarily immune to all diseases.";
                        LX2 += 42;
                    }

                    if (selectedUnit.LeadershipValue > 0)
                    {
                        spriteBatch.Draw(imageIconLed, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40)))
                            ToolTipBar = @"Under effect of Leadership\nThis unit is led by a Paladin. It deals " + selectedUnit.LeadershipValue + @" more damage and receives " + selectedUnit.LeadershipValue + " less damage.";
                        LX2 += 42;
                    }
                }

                // Right panel of the lower bar, describing the hovered unit. It is filled only
                // when the hovered tile is occupied and not shrouded.
                DrawRectangle(rectLowerBarMouseOverUnit, Color.Black, 1);

                if (fieldNode != null && fieldNode.Occupied && !fieldNode.Shrouded)
                {
                    Unit LUnit = OccupiedBy(fieldNode);

                    spriteBatch.Draw(LUnit.Type.BigImage, new Microsoft.Xna.Framework.Rectangle(rectLowerBarMouseOverUnit.X + 7, rectLowerBarMouseOverUnit.Y + 7, 128, 128), Color.White);
                    spriteBatch.DrawString(fontNormal, LUnit.Name, new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 610), Color.Black);
                    spriteBatch.DrawString(fontSmall, LUnit.Type.Name, new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 635), Color.Black);

                    Color LUnitColorBy = Color.White;
                    if (LUnit.Owner == Unit.ENEMY) LUnitColorBy = Color.Red;
                    // Any owner other than PLAYER is labelled "Enemy unit", but only ENEMY units
                    // get red text.
                    spriteBatch.DrawString(fontSmallBold, (LUnit.Owner == Unit.PLAYER) ? "Friendly unit" : "Enemy unit", new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 650), LUnitColorBy);
                    spriteBatch.DrawString(fontSmall, "Life:   " + LUnit.HP + " / " + LUnit.Type.MaxLife, new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 665), Color.Black);
                    spriteBatch.DrawString(fontSmall, "Energy: " + (int)LUnit.Energy + " / " + LUnit.Type.Energy, new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 680), Color.Black);

                    if (LUnit.Type.CanAttack)
                    {
                        spriteBatch.DrawString(fontSmall, "Attack (" + ((LUnit.Type.RangedAttackRange == -1) ? "melee" : "ranged") + "): " + LUnit.Type.AttackStrength + " damage", new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 695), Color.Black);
                        if (LUnit.Type.RangedAttackRange != -1)
                            spriteBatch.DrawString(fontSmall, "Range: " + LUnit.Type.RangedAttackRange / 10, new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 710), Color.Black);
                    }

                    // The AI stance is shown only for enemy units.
                    if (LUnit.Owner == Unit.ENEMY)
                        spriteBatch.DrawString(fontSmall, "Stance: " + LUnit.AI.Aitype.ToString(), new Microsoft.Xna.Framework.Vector2(rectLowerBarMouseOverUnit.X + 140, 735), Color.Black);

                    // Icons start two pixels inside this panel. Unlike the selected-unit panel,
                    // they raise no tooltips.
                    int LX2 = rectLowerBarMouseOverUnit.X + 2;
                    if (LUnit.P_Parasited && LUnit.P_Visible)
                    {
                        spriteBatch.Draw(imageIconInfected, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        LX2 += 42;
                    }

                    if (LUnit.Paralyzed)
                    {
                        spriteBatch.Draw(imageIconParalyzed, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        LX2 += 42;
                    }

                    if (LUnit.LeadershipValue > 0)
                    {
                        spriteBatch.Draw(imageIconLed, new Microsoft.Xna.Framework.Rectangle(LX2, 723, 40, 40), Color.White);
                        LX2 += 42;
                    }
                }

                if (Objectives.Count > 0)
                {
                    // The button is drawn 3 pixels larger on every side while hovered, or while
                    // flashing on even values of the elapsed-seconds component. That makes it
                    // pulse once a second.
                    if ((FlashObjectives && System.DateTime.Now.Subtract(FlashStart).Seconds % 2 == 0) || IsMouseOver(rectLowerBarObjectivesButton))
                        spriteBatch.Draw(image2Objectives, new Microsoft.Xna.Framework.Rectangle(rectLowerBarObjectivesButton.X - 3, rectLowerBarObjectivesButton.Y - 3, rectLowerBarObjectivesButton.Width + 6, rectLowerBarObjectivesButton.Height + 6), Color.White);
                    else spriteBatch.Draw(image2Objectives, rectLowerBarObjectivesButton, Color.White);

                    if (IsMouseOver(rectLowerBarObjectivesButton))
                        ToolTipBar = "Objectives [O]. Click to see the list of tasks you need to fulfill.";
                }
                // The minimap is drawn by DrawMiniMap; this code only adds its hover text.
                DrawMiniMap();
                if (IsMouseOver(rectRealMiniMap))
                    ToolTipBar = "In the minimap you can see the position of your units (in yellow) and enemy units (in red) as well as terrain features. Unexplored territory remains black. By dragging the mouse accross the minimap or clicking at the minimap, you may move yourself around the battlefield quickly.";


                // The End Turn and Next Unit buttons grow by 3 pixels per side while hovered and
                // set their status-bar help.
                if (IsMouseOver(rectLowerBarEndTurn))
                {
                    spriteBatch.Draw(image2EndTurn, new Microsoft.Xna.Framework.Rectangle(rectLowerBarEndTurn.X - 3, rectLowerBarEndTurn.Y - 3, rectLowerBarEndTurn.Width + 6, rectLowerBarEndTurn.Height + 6), Color.White);
                    ToolTipBar = "Ends your current turn [T]. Then, your enemy will move his units and then the energy of your units will refill to maximum and you will be able to move your units again.";
                }
                else
                    spriteBatch.Draw(image2EndTurn, rectLowerBarEndTurn, Color.White);

                if (IsMouseOver(rectLowerBarNextUnit))
                {
                    spriteBatch.Draw(imageButtonNextUnit, new Microsoft.Xna.Framework.Rectangle(rectLowerBarNextUnit.X - 3, rectLowerBarNextUnit.Y - 3, rectLowerBarNextUnit.Width + 6, rectLowerBarNextUnit.Height + 6), Color.White);
                    ToolTipBar = "Next unit [N]. Selects a unit you control that can still move or attack.";
                }
                else
                    spriteBatch.Draw(imageButtonNextUnit, rectLowerBarNextUnit, Color.White);




                // The tooltip text is drawn once to measure its box through LTipSquare. Then the
                // translucent background (17 pixels higher, to fit the caption), the caption and
                // the text again are drawn, so the text ends up above its background.
                if (ToolTipDisplayed)
                {
                    Rectangle LTipSquare;

                    DrawSuperString(spriteBatch, fontSmall, ToolTipText, new Rectangle(ToolTipPoint.X + 2, ToolTipPoint.Y + 15, 300, 800), Color.White, TextAlignment.TopLeft, true, new Vector2(0, 0), out LTipSquare);

                    FillRectangle(new Rectangle(LTipSquare.X - 2, LTipSquare.Y - 17, LTipSquare.Width + 4, LTipSquare.Height + 19), new Color(Color.Black, (byte)200));
                    spriteBatch.DrawString(fontSmallBold, ToolTipCaption, new Vector2(LTipSquare.X, LTipSquare.Y - 15), Color.White);
                    DrawSuperString(spriteBatch, fontSmall, ToolTipText, new Rectangle(ToolTipPoint.X + 2, ToolTipPoint.Y + 15, 300, 800), Color.White, TextAlignment.TopLeft, true, new Vector2(0, 0), out LTipSquare);
                }


                Microsoft.Xna.Framework.Rectangle BTB = new Microsoft.Xna.Framework.Rectangle();
                // The speech text is first laid out at x = CONST_ScreenWidth only to measure its
                // height in BTB. The box is then placed so its bottom stays at 595: for a height
                // of 40 it runs from 545 to 595.
                if (SayBox != "" && TurnPhase == Turn.Player)
                {
                    DrawSuperString(spriteBatch, fontNormal, SayBox, new Microsoft.Xna.Framework.Rectangle(CONST_ScreenWidth, 0, 988, 300), Color.Black, TextAlignment.TopLeft, true, new Vector2(0, 0), out BTB);
                    DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle(10, 585 - BTB.Height, 1004, BTB.Height + 10), new Color(Color.LightBlue, (byte)200), Color.Blue, 2);
                    DrawMultiLine(fontNormal, SayBox, new Microsoft.Xna.Framework.Rectangle(18, 590 - BTB.Height, 988, BTB.Height), Color.Black);
                }

                Microsoft.Xna.Framework.Rectangle TST;
                // The status-bar tip is hidden while a dialogue is open or the enemy turn is
                // running, so the two do not overlap.
                if (ToolTipBar != "" && dialogueDisplayed == null && TurnPhase == Turn.Player)
                {
                    // Same measure-then-draw approach as the speech box. The white strip always
                    // ends at y = 603, whatever the text height.
                    DrawSuperString(spriteBatch, fontSmall, ToolTipBar, new Microsoft.Xna.Framework.Rectangle(CONST_ScreenWidth, 0, 988, 300), Color.Black, TextAlignment.TopLeft, true, new Vector2(0, 0), out TST);
                    FillRectangle(new Microsoft.Xna.Framework.Rectangle(0, 597 - TST.Height, CONST_ScreenWidth, TST.Height + 6), new Color(Color.White, (byte)200));
                    DrawMultiLine(fontSmall, ToolTipBar, new Microsoft.Xna.Framework.Rectangle(3, 600 - TST.Height, 1018, TST.Height), Color.Black);
                }

                // During the enemy turn, progress is units with AI.AlreadyMoved times 100 divided
                // by the enemy count, using integer division. For example, 3 of 8 shows 37%. Zero
                // enemies prints a message instead of dividing.
                if (TurnPhase == Turn.Enemy)
                {
                    int LX = 0;
                    for (int I4 = 0; I4 < Units.Count; I4++)
                        if (Units[I4].AI.AlreadyMoved) LX++;

                    spriteBatch.Draw(imageEnemysTurnClouds, rectLowerBar, Color.White);
                    if (Enemies_NumberOf > 0)
                        spriteBatch.DrawString(fontNormal, (LX * 100 / Enemies_NumberOf) + "%", new Vector2(10, 740), Color.Black);
                    else
                        spriteBatch.DrawString(fontNormal, "(No enemies)", new Vector2(10, 740), Color.Black);
                }

                // dialogueAtAction indexes the current entry of the open dialogue. Action entries
                // draw only the dialogue HUD, with no portrait or text.
                if (dialogueDisplayed != null)
                {
                    Rectangle ManDestination = new Rectangle(40, 615, 128, 128);
                    Vector2 NameDestination = new Vector2(190, 605);

                    spriteBatch.Draw(imageHUDDialogue, ScreenRectangle, Color.White);
                    if (!dialogueDisplayed.Text[dialogueAtAction].IsAction)
                    {
                        // A null speaker on DESERT is shown as the statue, and the Stone speaker
                        // on COESTUS as the writings. Any other entry uses its speaker unit's
                        // portrait and name.
                        if (presentLevel.ID == "DESERT" && dialogueDisplayed.Text[dialogueAtAction].Speaker == null)
                        {
                            // npc image
                            spriteBatch.Draw(imageLichStatue, ManDestination, Color.White);
                            spriteBatch.DrawString(fontNormal, "Stone Statue", NameDestination, Color.White);
                        }
                        else
                            if (presentLevel.ID == "COESTUS" && dialogueDisplayed.Text[dialogueAtAction].Speaker == Stone)
                        {
                            // npc image
                            spriteBatch.Draw(imagePortal, ManDestination, Color.White);
                            spriteBatch.DrawString(fontNormal, "Ancient Writings", NameDestination, Color.White);
                        }
                        else
                        {
                            // npc image
                            spriteBatch.Draw(dialogueDisplayed.Text[dialogueAtAction].Speaker.Type.BigImage, ManDestination, Color.White);
                            spriteBatch.DrawString(fontNormal, dialogueDisplayed.Text[dialogueAtAction].Speaker.Name, NameDestination, Color.White);
                        }

                        DrawMultiLine(fontVerdana, dialogueDisplayed.Text[dialogueAtAction].Sentence, new Microsoft.Xna.Framework.Rectangle(180, 630, 600, 400), Color.White);
                        spriteBatch.DrawString(fontNormal, "Left-click to proceed.", new Vector2(800, 725), Color.White);
                    }
                }

                // A second animation loop runs after the HUD, so fades and the end-of-level
                // sequence cover the bars. After a removal, QI-- cancels the loop's QI++ so the
                // entry that moved into the slot is not skipped.
                int QI = 0;
                for (; QI < SimultaneousAnimations.Count; QI++)
                {
                    Animation animation = SimultaneousAnimations[QI];
                    if (animation.Type == AnimType.Deblacken)
                    {
                        Microsoft.Xna.Framework.Rectangle QR = animation.Position;
                        Color QC = Color.Black;

                        // Black alpha is the time left over the total time: with 2 s in total and
                        // 0.5 s left it is 0.25, so the overlay fades out.
                        TimeSpan t = animation.End.Subtract(System.DateTime.Now);
                        double left = t.TotalSeconds;

                        t = animation.End.Subtract(animation.Start);

                        FillRectangle(QR, new Color(QC, (float)(left / t.TotalSeconds)));

                        System.DateTime now = System.DateTime.Now;
                        if (now.CompareTo(animation.End) > 0)
                        {
                            SimultaneousAnimations.Remove(animation);
                            QI--;
                        }
                    }

                    // The end sequence uses Position.X as a stage counter. Stage 0 becomes 1 once
                    // Start has passed, playing "Victory"; 3.5 s later stage 2 plays the won or
                    // lost sound chosen by currentEndType.
                    if (animation.Type == AnimType.Finish)
                    {
                        // The lower bar is painted over in gray and the minimap redrawn, hiding
                        // the unit panels during the sequence.
                        DrawBorderedRectangle(rectLowerBar, Color.Gray, Color.Black, 2);
                        DrawMiniMap();

                        if (animation.Start.AddSeconds(0).CompareTo(System.DateTime.Now) == -1 && animation.Position.X == 0)
                        {
                            animation.Position.X = 1;
                            Play("Victory");
                        }

                        if (animation.Position.X == 1)
                            if (animation.Start.AddSeconds(3.5).CompareTo(System.DateTime.Now) == -1)
                            {
                                animation.Position.X = 2;
                                if (currentEndType == EndType.Victory) Play("youwon");
                                else Play("youlost");
                            }

                        if (animation.Position.X == 1 || animation.Position.X == 2)
                        {
                            Microsoft.Xna.Framework.Rectangle QR = ScreenRectangle;
                            Color QC = Color.Black;

                            // The darkening alpha is elapsed seconds over 15, reaching full black
                            // at the 15-second mark when the sequence ends.
                            FillRectangle(QR, new Color(QC, (float)((System.DateTime.Now - animation.Start).TotalSeconds / 15)));

                            spriteBatch.Draw(animation.Image, ScreenRectangle, Color.White);
                            spriteBatch.DrawString(fontNormal, "Left click to continue", new Microsoft.Xna.Framework.Vector2(450, 710), Color.White);
                        }

                        // After 15 seconds the animation is removed and the game returns to the
                        // campaign screen, with the transition flags set before BeginScreen is
                        // called.
                        if (animation.Start.AddSeconds(15).CompareTo(System.DateTime.Now) == -1)
                        {
                            SimultaneousAnimations.Remove(animation);
                            QI--;
                            this.Screen = Screen.Campaign;
                            TransitionNextScreen = Screen.Campaign; TransitionInProgress = true; TransitionPhase = 1; TransitionReturning = true;
                            BeginScreen(this.Screen);
                        }
                    }
                }
                // The objectives window lists one row per objective, 22 pixels apart. Hovering a
                // visible row highlights it and shows its description in a fixed box below the
                // list; hidden objectives show only "Unknown".
                if (ObjectiveWindowDisplayed)
                {
                    Rectangle LRectangle = new Microsoft.Xna.Framework.Rectangle(rectInGameMenu.X + 30, rectInGameMenu.Y + 300, 530, 100);

                    spriteBatch.Draw(imageInGameMenu, rectInGameMenu, Color.White);
                    spriteBatch.DrawString(fontSemiBig, "Mission Objectives", new Microsoft.Xna.Framework.Vector2(rectInGameMenu.X + 40, rectInGameMenu.Y + 25), Color.White);
                    spriteBatch.Draw(imageMenu2Button, rectSaveLoadCancel, Color.White);
                    spriteBatch.DrawString(fontNormal, "Close", new Microsoft.Xna.Framework.Vector2(rectSaveLoadCancel.X + 40, rectSaveLoadCancel.Y + 13), Color.Black);

                    int LY = rectInGameMenu.Y + 100;
                    foreach (Objective LObjective in Objectives)
                    {
                        if (LObjective.Visible)
                        {
                            DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle(rectInGameMenu.X + 30, LY, 20, 20), Color.LimeGreen, Color.Black, 1);
                            spriteBatch.DrawString(fontVerdana, LObjective.Name, new Microsoft.Xna.Framework.Vector2(rectInGameMenu.X + 60, LY), Color.White);
                            if (LObjective.Completed)
                                spriteBatch.Draw(imageTick, new Microsoft.Xna.Framework.Rectangle(rectInGameMenu.X + 31, LY + 1, 18, 18), Color.White);

                            if (IsMouseOver(new Microsoft.Xna.Framework.Rectangle(rectInGameMenu.X + 30, LY, 600, 20)))
                            {
                                FillRectangle(new Microsoft.Xna.Framework.Rectangle(rectInGameMenu.X + 30, LY, 600, 20), new Color(Color.Yellow, (byte)50));
                                DrawMultiLine(fontVerdana, LObjective.Description, LRectangle, Color.White);
                            }
                        }
                        else
                        {
                            DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle(rectInGameMenu.X + 30, LY, 20, 20), Color.DarkGreen, Color.Black, 1);
                            spriteBatch.DrawString(fontVerdana, "Unknown", new Microsoft.Xna.Framework.Vector2(rectInGameMenu.X + 60, LY), Color.Black);
                        }
                        LY += 22;
                    }
                }
            }
            else
                DrawMenu();

            // The save/load dialogue is drawn for every screen, not only levels, over whatever was
            // drawn before it.
            if (SaveLoadDialogue)
            {
                Microsoft.Xna.Framework.Rectangle LFolderImageDestination = new Microsoft.Xna.Framework.Rectangle(140, 387, 205, 153);
                spriteBatch.Draw(imageInGameMenu, rectInGameMenu, Color.White);
                spriteBatch.DrawString(fontSemiBig, SaveLoadDialogueIsSave ? "Save game" : "Load game", new Microsoft.Xna.Framework.Vector2(rectInGameMenu.X + 40, rectInGameMenu.Y + 25), Color.White);

                spriteBatch.Draw(imageMenu2Button, rectSaveLoadProceed, Color.White);
                spriteBatch.DrawString(fontNormal, SaveLoadDialogueIsSave ? "Save game" : "Load game", new Microsoft.Xna.Framework.Vector2(rectSaveLoadProceed.X + 40, rectSaveLoadProceed.Y + 13), Color.Black);

                spriteBatch.Draw(imageMenu2Button, rectSaveLoadCancel, Color.White);
                spriteBatch.DrawString(fontNormal, "Cancel", new Microsoft.Xna.Framework.Vector2(rectSaveLoadCancel.X + 40, rectSaveLoadCancel.Y + 13), Color.Black);

                for (int LK = 0; LK < SAVELOADPOSITIONS; LK++)
                {
                    // Each slot row is 25 pixels tall, starting at y = 137. Hovering a row records
                    // it in SaveLoadPositionViewed for this frame.
                    Microsoft.Xna.Framework.Rectangle N = new Microsoft.Xna.Framework.Rectangle(135, 139 + LK * 25 - 2, 600, 25);
                    string LN = "";
                    // A slot whose LevelName is empty is listed as "Empty slot"; otherwise the
                    // name and save time are shown.
                    if (SaveLoadPositions[LK].LevelName == "") LN = "Empty slot";
                    else LN = SaveLoadPositions[LK].LevelName + " (" + SaveLoadPositions[LK].DateTime + ")";
                    spriteBatch.DrawString(fontVerdana, LN, new Microsoft.Xna.Framework.Vector2(150, 139 + LK * 25), Color.Black);
                    if (IsMouseOver(N))
                    {
                        DrawBorderedRectangle(N, new Color(Color.White, (byte)50), Color.White, 1);
                        SaveLoadPositionViewed = LK;
                    }

                    // The selected slot is highlighted and shows its thumbnail, when one exists,
                    // with level, difficulty and time beside it.
                    if (SaveLoadPositionSelected == LK)
                    {
                        FillRectangle(N, new Color(Color.Yellow, (byte)50));
                        if (SaveLoadPositions[LK].Image != null)
                            spriteBatch.Draw(SaveLoadPositions[LK].Image, LFolderImageDestination, Color.White);

                        spriteBatch.DrawString(fontSmallBold, SaveLoadPositions[LK].LevelName, new Microsoft.Xna.Framework.Vector2(LFolderImageDestination.X + 215, LFolderImageDestination.Y), Color.Black);
                        spriteBatch.DrawString(fontSmall, SaveLoadPositions[LK].Difficulty, new Microsoft.Xna.Framework.Vector2(LFolderImageDestination.X + 215, LFolderImageDestination.Y + 15), Color.Black);
                        spriteBatch.DrawString(fontSmall, SaveLoadPositions[LK].DateTime, new Microsoft.Xna.Framework.Vector2(LFolderImageDestination.X + 215, LFolderImageDestination.Y + 30), Color.Black);
                    }
                }
            }

            // The in-game menu shows six buttons; their rectangles come from class fields, and
            // this code only draws them.
            if (InGameMenuOpen)
            {
                spriteBatch.Draw(imageInGameMenu, rectInGameMenu, Color.White);
                spriteBatch.DrawString(fontSemiBig, "In-game menu", new Microsoft.Xna.Framework.Vector2(rectInGameMenu.X + 40, rectInGameMenu.Y + 25), Color.White);

                spriteBatch.Draw(imageMenu2Button, rectInGameMenuLoad, Color.White);
                spriteBatch.DrawString(fontNormal, "Load game", new Microsoft.Xna.Framework.Vector2(rectInGameMenuLoad.X + 79, rectInGameMenuLoad.Y + 13), Color.Black);

                spriteBatch.Draw(imageMenu2Button, rectInGameMenuSave, Color.White);
                spriteBatch.DrawString(fontNormal, "Save game", new Microsoft.Xna.Framework.Vector2(rectInGameMenuSave.X + 79, rectInGameMenuSave.Y + 13), Color.Black);

                spriteBatch.Draw(imageMenu2Button, rectInGameMenuSurrender, Color.White);
                spriteBatch.DrawString(fontNormal, "Return to Campaign menu", new Microsoft.Xna.Framework.Vector2(rectInGameMenuSurrender.X + 10, rectInGameMenuSurrender.Y + 13), Color.Black);

                spriteBatch.Draw(imageMenu2Button, rectInGameMenuRestart, Color.White);
                spriteBatch.DrawString(fontNormal, "Restart game", new Microsoft.Xna.Framework.Vector2(rectInGameMenuRestart.X + 72, rectInGameMenuRestart.Y + 13), Color.Black);

                spriteBatch.Draw(imageMenu2Button, rectInGameMenuExitToWindows, Color.White);
                spriteBatch.DrawString(fontNormal, "Exit to Windows", new Microsoft.Xna.Framework.Vector2(rectInGameMenuExitToWindows.X + 62, rectInGameMenuExitToWindows.Y + 13), Color.Black);

                spriteBatch.Draw(imageMenu2Button, rectInGameMenuResume, Color.White);
                spriteBatch.DrawString(fontNormal, "Resume game", new Microsoft.Xna.Framework.Vector2(rectInGameMenuResume.X + 68, rectInGameMenuResume.Y + 13), Color.Black);
            }

            // While saving, a nearly opaque black layer (alpha 220 of 255) dims everything drawn
            // so far under the message box.
            if (SaveLoadStruct.SavingInProgress)
            {
                FillRectangle(ScreenRectangle, new Color(Color.Black, (byte)220));
                DrawBorderedRectangle(new Microsoft.Xna.Framework.Rectangle(312, 334, 400, 100), Color.Green, Color.White, 2);
                spriteBatch.DrawString(fontNormal, "Saving game...", new Microsoft.Xna.Framework.Vector2(340, 370), Color.White);
            }

            if (CONFIGURATION_GraphicMouseCursor)
            {
                // The red cursor appears over an enemy in attack range of a selected player unit.
                // It also appears when a Master Healer hovers another player unit it can heal and
                // has the energy for it. The open context menu suppresses it.
                if (fieldNode != null && fieldNode.Occupied && selectedUnit != null && selectedUnit.Owner == Unit.PLAYER && !ContextMenuVisible &&
                    ((
                        (OccupiedBy(fieldNode).Owner == Unit.ENEMY && fieldNode.ReachableAttack) ||
                        (OccupiedBy(fieldNode).Owner == Unit.PLAYER && selectedUnit.Type.Name == "Master Healer" && selectedUnit != OccupiedBy(fieldNode) &&
                        CanSuperpowerBeUsed(selectedUnit, GeneralSuperPowers["Heal"], fieldNode) && selectedUnit.Energy >= GeneralSuperPowers["Heal"].Cost)
                    )
                    ))
                    spriteBatch.Draw(imageMouseCursorRed, new Microsoft.Xna.Framework.Rectangle(ms.X, ms.Y, 32, 32), Color.White);
                else spriteBatch.Draw(imageMouseCursor, new Microsoft.Xna.Framework.Rectangle(ms.X, ms.Y, 32, 32), Color.White);
            }
            // Every draw in this frame is flushed here. Nothing may be drawn with spriteBatch
            // after End without a new Begin.
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
