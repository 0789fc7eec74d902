/*
 * Builds a maze-like pattern image and hands it, with the source image, to ApplyBrush. Apply sizes
 * a grid of cx by cy cells, each s pixels wide, from the image width and the Size parameter. It
 * asks GetMap for a wall/path grid, and GetMap places openings in alternating wall rows through
 * GetIndex and Overlap. The grid is then painted either as filled squares (ApplyMaze, styles 0 and
 * 2) or as stroked runs of cells (ApplyMaze2 and Draw, style 1). With Tile on, each step treats
 * the grid as wrapping at its edges, and with Synthesizer on the finished pattern is repeated four
 * by four.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{	
	public class Maze: RenleZa.Filter
	{
		/// <summary>
		/// Sets the defaults. Int1 is the number of cells across the image (20, within 8 to 200);
		/// Bool1 turns on wrapping and Bool2 the four-by-four synthesizer mode. Color1 paints path
		/// cells, Color2 and Color3 serve as outline or background depending on the style, and
		/// List1 picks style 0, 1 or 2.
		/// </summary>
		public override void Init()
        {
            base.effectType = EffectType.Maze;
            info.Initialize(
                // EffectType effectType
                base.effectType,
                // Bool initUseGradient
                false,
                // Bool initEditGradient
                true,
                // Bool initEditHSB
                true,
                // Parameter initIntPar1 
                new IntParameter(LanguageItem.Size, 20, 8, 200, LanguageItem.Pixels, ""),
                // Parameter initIntPar2 
                null,
                // Parameter initIntPar3 
                null,
                // Parameter initIntPar4 
                null,
                // Parameter initIntPar5 
                null,
                // Parameter initIntPar6 
                null,
                // Parameter initBoolPar1 
                new BoolParameter(LanguageItem.Tile, true, LanguageItem.yes),
				// Parameter initBoolPar2 
                new BoolParameter(LanguageItem.Synthesizer, false, LanguageItem.no),
                // Parameter initBoolPar3 
                null,
                // Parameter initBoolPar4 
                null,
                // Parameter initBoolPar5 
                null,
                // Parameter initBoolPar6 
                null,
                // Parameter initColorPar1 
                new ColorParameter(Color.FromArgb(207, 106, 136), LanguageItem.MainColor),
                // Parameter initColorPar2 
                new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.SpaceColor),
                // Parameter initColorPar3 
                new ColorParameter(Color.FromArgb(144, 53, 114), LanguageItem.SecondColor),
                // Parameter initColorPar4 
                null,
                // Parameter initColorPar5 
                null,
                // Parameter initColorPar6 
                null,
                // Parameter initListPar1 
                new ListParameter(LanguageItem.Style, 0, LanguageItem.Line, "", false, new LanguageItem[] { LanguageItem.Maze, LanguageItem.Mouse, LanguageItem.Sheep }),
                // Parameter initListPar2 
                null,
                // Parameter initListPar3 
                null
            );
        }

        public override IFilter Clone()
        {
            return base.Clone(new Maze());
        }

        /// <summary>
        /// Chooses among four light/dark color schemes by where r falls against 75, 50 and 25;
        /// size, style and switches are left as they are.
        /// </summary>
        public override void RandomValues()
        {
            int r = Utility.Rand(rand, 100);

            if (r > 75)
            {
                info.Color1 = PMS.GetDarkColor(rand);
                info.Color2 = PMS.GetLightColor(rand);
                info.Color3 = PMS.GetDarkColor(rand);
            }
            else if (r > 50)
            {
                info.Color1 = PMS.GetLightColor(rand);
                info.Color2 = PMS.GetDarkColor(rand);
                info.Color3 = PMS.GetLightColor(rand);
            }
            else if (r > 25)
            {
                info.Color2 = PMS.GetLightColor(rand);
                // Color1 is Color2 at half intensity per channel, e.g. (200, 120, 60) becomes
                // (100, 60, 30).
                info.Color1 = Color.FromArgb(info.Color2.R / 2, info.Color2.G / 2, info.Color2.B / 2);
                info.Color3 = PMS.GetDarkColor(rand);
            }
            else
            {
                info.Color1 = PMS.GetLightColor(rand);
                // Halves the channels of whatever Color2 holds at this point, before this branch
                // has assigned it.
                info.Color2 = Color.FromArgb(info.Color2.R / 2, info.Color2.G / 2, info.Color2.B / 2);
                info.Color3 = PMS.GetLightColor(rand);
            }
        }

        /// <summary>
        /// Presets come in three groups of twelve, one group per style, matching the ranges in
        /// SetParam.
        /// </summary>
        public override int GetParamCount()
        {
            return 3 * 12;
        }

        /// <summary>
        /// Under SetParam, preset 5 means style 0 with Int1 = 15.
        /// </summary>
        public override int GetParamMainIndex()
        {
            return 5;
        }

        /// <summary>
        /// Maps a preset index to a style and size: 0–11 give style 0, 12–23 style 1, 24 and up
        /// style 2, and within each group Int1 runs from 10 to 21; e.g. index 17 gives style 1 with
        /// Int1 = 10 + 5 = 15. Colors are randomized first, wrapping is forced on and synthesizer
        /// off.
        /// </summary>
        public override void SetParam(int index)
        {
            RandomValues();
            info.Bool1 = true;
            info.Bool2 = false;
            if (index < 12)
            {
                info.Int1 = 10 + index;
                info.List1 = 0;
            }
            else if (index < 24)
            {
                info.Int1 = 10 + (index - 12);
                info.List1 = 1;
            }
            else
            {
                info.Int1 = 10 + (index - 24);
                info.List1 = 2;
            }
        }

        /// <summary>
        /// Built from the current List1 and Int1 values; index is not read, so the text matches a
        /// preset only once SetParam has set those values.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            return info.TextList1(language) + ", " + info.TextInt1(language, 1);
        }

        public Maze()
		{
            Init();
        }

        /// <summary>
        /// Works in grid units: cx columns and cy rows of s-pixel cells, so the brush is cx*s by
        /// cy*s pixels and can be a little narrower than the source because of integer division.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width;
            int h = srcImg.Height;

            // Synthesizer mode ignores the Size parameter and uses 8 + Rand(rand, 3) columns.
            int cx = info.Bool2 ? 8 + Utility.Rand(rand, 3) : info.Int1;
            int cy = cx;
            // Cell side in pixels, at least 1; e.g. w = 800 and cx = 20 give s = 40.
            int s = Math.Max(1, w / cx);
            if (info.Bool2)
            {
                // Quartered because the finished pattern is later repeated four times in each
                // direction, which brings it back to about the source width.
                s = Math.Max(1, s / 4);
            }

            // Synthesizer always wraps, since its copies are placed edge to edge.
            bool tile = info.Bool1 || info.Bool2;

            // forza cx a pari se tile = true
            if (tile)
            {
                // An even count makes the last row odd-numbered, a path row in GetMap's
                // alternating layout, so the pattern continues across the wrap into wall row 0;
                // rows take the column count, keeping the grid square.
                if (cx % 2 == 1) cx++;
                cy = cx;
            }
            else
            {
                // Without wrapping, rows follow the image height with a floor of 10; e.g. h = 600
                // and s = 40 give 15, rounded up to 16.
                cy = Math.Max(10, h / s);
                if (cy % 2 == 1) cy++;
            }

            // Background is Color2 for styles 1 and 2 and Color3 for style 0.
            Bitmap brushImg = MyImage.NewImage(srcImg, cx * s, cy * s, info.List1 == 1 || info.List1 == 2 ? info.Color2 : info.Color3);

            Graphics g = Graphics.FromImage(brushImg);
            g.SmoothingMode = SmoothingMode.None;

            bool[,] map = GetMap(cx, cy, tile);

            // Style 2 shares ApplyMaze, which draws its outlines and shadows only for style 0.
            if (info.List1 == 0 || info.List1 == 2)
            {
                ApplyMaze(g, map, cx, cy, s, tile);
            }
            else if (info.List1 == 1)
            {
                ApplyMaze2(g, map, cx, cy, s, tile);
            }
            g.Dispose();
            g = null;

            if (info.Bool2)
            {
                // Tiles the brush four by four: j steps across and i down, placing each copy at an
                // exact multiple of the brush size.
                Bitmap tmpImg = MyImage.NewImage(brushImg, brushImg.Width * 4, brushImg.Height * 4);
                g = Graphics.FromImage(tmpImg);
                g.SmoothingMode = SmoothingMode.None;
                for (int j = 0; j < 4; j++)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        g.DrawImage(brushImg, j * brushImg.Width, i * brushImg.Height);
                    }
                }
                g.Dispose();
                g = null;
                // The single tile is released once copied, and the larger image takes its place.
                Utility.DisposeImage(ref brushImg);
                brushImg = tmpImg;
            }

            return ApplyBrush(srcImg, brushImg);
        }

        /// <summary>
        /// Paints path cells (map false) as s-pixel Color1 squares and leaves wall cells in the
        /// background color. For style 0 it first draws Color2 squares enlarged by P on each side,
        /// plus a stack of copies shifted down and right, which read as an outline and drop shadow
        /// once the Color1 squares cover their centres.
        /// </summary>
        private void ApplyMaze(Graphics g, bool[,] map, int cx, int cy, int s, bool tile)
        {
            g.SmoothingMode = SmoothingMode.None;

            SolidBrush brush1 = new SolidBrush(info.Color1);
            SolidBrush brush2 = new SolidBrush(info.Color2);

            const int PADDING_SIZE = 7;
            // P is one seventh of the cell with a floor of 1; e.g. s = 40 gives P = 5, SIZE = 50
            // and SHADOW_SIZE = 15.
            int P = Math.Max(1, s / PADDING_SIZE);
            int SIZE = s + 2 * P;
            int SHADOW_SIZE = 3 * P;

            if (info.List1 == 0)
            {
                for (int x = 0; x < cx; x++) for (int y = 0; y < cy; y++)
                    {
                        if (!map[x, y])
                        {
                            g.FillRectangle(brush2, x * s - P, y * s - P, SIZE, SIZE);

                            // tile
                            if (tile)
                            {
                                // With wrapping, edge cells are repeated one cell beyond the
                                // opposite edge so outlines spilling across a seam appear on both
                                // sides; the bottom row is copied above the top edge.
                                if (x == 0) g.FillRectangle(brush2, cx * s - P, y * s - P, SIZE, SIZE);
                                if (x == cx - 1) g.FillRectangle(brush2, -1 * s - P, y * s - P, SIZE, SIZE);
                                if (y == cy - 1) g.FillRectangle(brush2, x * s - P, -1 * s - P, SIZE, SIZE);
                            }

                            // shadow
                            for (int i = 1; i <= SHADOW_SIZE; i++)
                            {
                                // Each step i moves the enlarged square one more pixel down and
                                // right, building a solid shadow 3P pixels deep.
                                g.FillRectangle(brush2, x * s - P + i, y * s - P + i, SIZE, SIZE);
                                if (tile)
                                {
                                    if (x == cx - 1) g.FillRectangle(brush2, -1 * s - P + i, y * s - P + i, SIZE, SIZE);
                                    if (y == cy - 1) g.FillRectangle(brush2, x * s - P + i, -1 * s - P + i, SIZE, SIZE);
                                }
                            }

                            // estensione laterale
                            if (x == 0)
                            {
                                // Cells in the first column get a Color2 strip reaching P +
                                // SHADOW_SIZE below the cell; cells in the first row get one
                                // reaching that far to the right.
                                g.FillRectangle(brush2, x * s, y * s, s, s + P + SHADOW_SIZE);
                                if (tile)
                                {
                                    if (tile && x == cx - 1) g.FillRectangle(brush2, -1 * s, y * s, s, s + P + SHADOW_SIZE);
                                    if (tile && y == cy - 1) g.FillRectangle(brush2, x * s, -1 * s, s, s + P + SHADOW_SIZE);
                                }
                            }

                            // estensione verticale
                            if (y == 0) g.FillRectangle(brush2, x * s, y * s, s + P + SHADOW_SIZE, s);
                        }
                    }
            }

            // strada
            for (int x = 0; x < cx; x++) for (int y = 0; y < cy; y++)
                {
                    // A separate second pass, so every Color1 square lands on top of all outlines
                    // and shadows, including those spilling from neighbouring cells; done in the
                    // first loop, later shadows would cover earlier paths.
                    if (!map[x, y])
                    {
                        g.FillRectangle(brush1, x * s, y * s, s, s);
                    }
                }

            brush1.Dispose();
            brush1 = null;
            brush2.Dispose();
            brush2 = null;
        }

        /// <summary>
        /// Strokes connected runs of path cells with two round-capped pens, the thick Color3 pen
        /// under the thin Color1 pen. Widths scale with the cell with a 1-pixel floor, e.g. s = 13
        /// gives 6 and 18 pixels.
        /// </summary>
        private void ApplyMaze2(Graphics g, bool[,] map, int cx, int cy, int s, bool tile)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Pen penLime = new Pen(info.Color1, Math.Max(1f, 6f * s / 13f));
            penLime.LineJoin = LineJoin.Round;
            penLime.EndCap = penLime.StartCap = LineCap.Round;

            Pen penGreen = new Pen(info.Color3, Math.Max(1f, 18f * s / 13f));
            penGreen.LineJoin = LineJoin.Round;
            penGreen.EndCap = penGreen.StartCap = LineCap.Round;

            bool[,] done = new bool[cx, cy];
            for (int x = 0; x < cx; x++) for (int y = 0; y < cy; y++)
                {
                    done[x, y] = false;
                }

            // The open-run pass goes first and marks its cells in done, so the second pass only
            // finds the cells left over, those with two or more free neighbours, and closes them
            // as polygons.
            Draw(g, penLime, penGreen, cx, cy, s, map, done, true);
            Draw(g, penLime, penGreen, cx, cy, s, map, done, false);

            penLime.Dispose();
            penLime = null;
            penGreen.Dispose();
            penGreen = null;
        }

        /// <summary>
        /// Returns map[x, y] true for wall cells and false for path cells. It starts with walls on
        /// every even row and paths on every odd row, then picks openings for each even row with
        /// GetIndex. An opening at column x turns x-1 and x+1 of that row into path and blocks
        /// column x in the rows above and below.
        /// </summary>
        private bool[,] GetMap(int cx, int cy, bool tile)
        {
            // calcola la mappa di muri
            bool[,] map = new bool[cx, cy];
            for (int x = 0; x < cx; x++)
            {
                for (int y = 0; y < cy; y++)
                {
                    map[x, y] = (y % 2 == 0);
                }
            }

            // bordi
            int[] firsti = null;
            int[] previ = null;
            int ymax = tile ? cy - 1 : cy;
            for (int y = 0; y < ymax; y++)
            {
                if (y % 2 != 1)
                {
                    // Openings per row: one, plus one per 25 columns, plus Rand(rand, 3); e.g. cx
                    // = 20 gives 1 + 0 + Rand(rand, 3).
                    int hcount = 1 + cx / 25 + Utility.Rand(rand, 3);
                    int[] curi = new int[hcount];

                    // inizializza id ad un valore negativo
                    for (int i = 0; i < hcount; i++) curi[i] = -1;

                    // sblocca i muri
                    for (int index = 0; index < hcount; index++)
                    {
                        // A result of -1 means no position was found, and that opening is left
                        // out.
                        int x = GetIndex(cx, cy, y, index, hcount, curi, previ, firsti, tile);
                        if (x != -1)
                        {
                            if (x > 0) map[x - 1, y] = false;
                            if (x < cx - 1) map[x + 1, y] = false;
                            if (y > 0) map[x, y - 1] = true;
                            if (y < cy - 1) map[x, y + 1] = true;
                            if (tile)
                            {
                                // When wrapping, row 0's upper neighbour is the last row, so
                                // column x is blocked there too.
                                if (y == 0) map[x, cy - 1] = true;
                            }
                            curi[index] = x;
                        }
                    }

                    // previ carries this row's positions to the next even row so GetIndex can keep
                    // openings in consecutive wall rows at least 3 columns apart; firsti keeps row
                    // 0's positions for the row next to the wrap.
                    previ = new int[hcount];
                    for (int i = 0; i < hcount; i++) previ[i] = curi[i];
                    if (tile)
                    {
                        if (y == 0)
                        {
                            firsti = new int[hcount];
                            for (int i = 0; i < hcount; i++) firsti[i] = curi[i];
                        }
                    }


                }
            }
            return map;
        }

        /// <summary>
        /// Chooses a column for opening k of wall row j by drawing candidates until one is at least
        /// 4 columns from this row's earlier openings (curi) and at least 3 from the previous wall
        /// row (previ). When wrapping and j is the row just before the last, it must also be at
        /// least 3 from row 0 (firsti). It gives up with -1 after cx draws.
        /// </summary>
        private int GetIndex(int cx, int cy, int j, int k, int hcount, int[] curi, int[] previ, int[] firsti, bool tile)
        {
            // m limits how far from an edge the first two openings may fall; e.g. cx = 20 and
            // hcount = 2 give m = 6.
            int m = Math.Max(2, cx / (hcount + 1));

            int i = -1;
            int ci = 0;
            while (i == -1 || Overlap(i, curi, 4) || Overlap(i, previ, 3) || (tile && ((j == cy - 2 && Overlap(i, firsti, 3)))))
            {
                if (tile)
                {
                    if (k == 0)
                    {
                        if (info.List1 == 1)
                            i = Utility.Rand(rand, 2, m); // margine SX grande cane
                        else
                            i = Utility.Rand(rand, 1, m); // margine SX
                    }
                    else if (k == 1)
                    {
                        // The second opening is counted back from the right edge, starting one
                        // column further in when the first opening sits at column 1.
                        if (curi[0] == 1)
                            i = cx - 3 - Utility.Rand(rand, (m - 3));
                        else
                            i = cx - 2 - Utility.Rand(rand, m - 2);
                    }
                    else
                    {
                        // Openings after the second fall between the first two, and only when
                        // those are at least 8 apart; otherwise this opening is dropped at once.
                        if (curi[1] - curi[0] >= 8) // 6 x il muro spesso + 2 x margini
                            i = curi[0] + Utility.Rand(rand, (curi[1] - curi[0]));
                        else
                            return -1;
                    }
                }
                else
                {
                    // Without wrapping any column may be drawn.
                    i = Utility.Rand(rand, cx);
                }
                ci++;
                // Caps the retries at cx draws so a crowded row cannot loop forever.
                if (ci == cx)
                {
                    return -1;
                }
            }
            return i;
        }

        /// <summary>
        /// True when i is closer than distance to any recorded position; -1 entries mark unfilled
        /// slots and are skipped, and a null array never overlaps. E.g. i = 5 with an entry 8 and
        /// distance 4 gives |5 - 8| = 3 &lt; 4, an overlap.
        /// </summary>
        private bool Overlap(int i, int[] previ, int distance)
        {
            if (previ != null)
            {
                for (int k = 0; k < previ.Length; k++)
                {
                    if (previ[k] != -1 && Math.Abs(i - previ[k]) < distance)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans the grid for path cells not yet in done and follows each as a chain. It counts a
        /// start cell's free path neighbours n: the lines pass starts only from cells with n of 0
        /// or 1, the ends of runs, and the other pass only from cells with two or more. The walk
        /// steps to the first free neighbour in the order left, right, up, down, marking each
        /// visited cell done, so no cell is stroked twice across both passes.
        /// </summary>
        private void Draw(Graphics g, Pen pen1, Pen pen2, int cx, int cy, int s, bool[,] map, bool[,] done, bool lines)
        {
            List<Point> list = new List<Point>();

            for (int x0 = 0; x0 < cx; x0++)
            {
                for (int y0 = 0; y0 < cy; y0++)
                {
                    if (!done[x0, y0] && !map[x0, y0])
                    {
                        int n = 0;
                        if (x0 - 1 >= 0) { if (!done[x0 - 1, y0] && !map[x0 - 1, y0]) n++; }
                        if (x0 + 1 < cx) { if (!done[x0 + 1, y0] && !map[x0 + 1, y0]) n++; }
                        if (y0 - 1 >= 0) { if (!done[x0, y0 - 1] && !map[x0, y0 - 1]) n++; }
                        if (y0 + 1 < cy) { if (!done[x0, y0 + 1] && !map[x0, y0 + 1]) n++; }

                        if (lines && n > 1) continue;
                        if (!lines && n < 2) continue;

                        list.Clear();

                        int x = x0;
                        int y = y0;
                        list.Add(new Point(x, y));
                        done[x, y] = true;

                        bool drt = true;

                        while (drt)
                        {
                            drt = false;
                            if (x - 1 >= 0 && !done[x - 1, y] && !map[x - 1, y]) { x--; drt = true; }
                            else if (x + 1 < cx && !done[x + 1, y] && !map[x + 1, y]) { x++; drt = true; }
                            else if (y - 1 >= 0 && !done[x, y - 1] && !map[x, y - 1]) { y--; drt = true; }
                            else if (y + 1 < cy && !done[x, y + 1] && !map[x, y + 1]) { y++; drt = true; }
                            if (drt)
                            {
                                list.Add(new Point(x, y));
                                done[x, y] = true;
                            }
                        }

                        // Some ends of an open run get an extra point one cell outside the grid,
                        // so the stroke reaches the seam and meets its counterpart. An end on the
                        // left or right edge whose cell across the horizontal wrap is path gets
                        // one at column -1 or cx. An end on the bottom row whose top-row cell is
                        // path gets one at row cy.
                        if (lines)
                        {
                            // extrema
                            int filTyL = 0;
                            int filTyR = 0;
                            int filTxU = 0;
                            int filTxD = 0;

                            int yL = list[0].Y;
                            if (list[0].X == 0 && !map[cx - 1, yL]) filTyL = 1;
                            else if (list[0].X == cx - 1 && !map[0, yL]) filTyL = 2;

                            int yR = list[list.Count - 1].Y;
                            if (list[list.Count - 1].X == 0 && !map[cx - 1, yR]) filTyR = 1;
                            else if (list[list.Count - 1].X == cx - 1 && !map[0, yR]) filTyR = 2;

                            int xU = list[0].X;
                            if (list[0].Y == cy - 1 && !map[xU, 0]) filTxU = 1;

                            int xD = list[list.Count - 1].X;
                            if (list[list.Count - 1].Y == cy - 1 && !map[xD, 0]) filTxD = 1;

                            // A single-cell run has one point serving as both ends, so at most one
                            // horizontal and one vertical extension are added, giving it a segment
                            // to draw.
                            if (list.Count == 1)
                            {
                                if (filTyL == 1) list.Insert(0, new Point(-1, yL));
                                else if (filTyL == 2) list.Insert(0, new Point(cx, yL));
                                else if (filTyR == 1) list.Insert(0, new Point(-1, yR));
                                else if (filTyR == 2) list.Insert(0, new Point(cx, yR));

                                if (filTxU == 1) list.Add(new Point(xU, cy));
                                else if (filTxD == 1) list.Add(new Point(xD, cy));
                            }
                            else
                            {
                                if (filTyL == 1) list.Insert(0, new Point(-1, yL));
                                else if (filTyL == 2) list.Insert(0, new Point(cx, yL));

                                if (filTyR == 1) list.Add(new Point(-1, yR));
                                else if (filTyR == 2) list.Add(new Point(cx, yR));

                                if (filTxU == 1) list.Insert(0, new Point(xU, cy));
                                if (filTxD == 1) list.Add(new Point(xD, cy));
                            }
                        }

                        // A chain with one point has nothing to stroke and is skipped.
                        if (list.Count > 1)
                        {
                            Point[] points = list.ToArray();
                            for (int i = 0; i < points.Length; i++)
                            {
                                // Grid coordinates become pixels by multiplying by the cell size,
                                // so each point lands on a cell's top-left corner.
                                points[i].X = points[i].X * s;
                                points[i].Y = points[i].Y * s;
                            }

                            if (lines)
                            {
                                // The thick pen goes first and the thin pen over it, giving a
                                // bordered stroke; the polygon branch also joins the last point
                                // back to the first.
                                g.DrawLines(pen2, points);
                                g.DrawLines(pen1, points);
                            }
                            else
                            {
                                g.DrawPolygon(pen2, points);
                                g.DrawPolygon(pen1, points);
                            }
                        }
                    }
                }
            }
        }
    }
}
