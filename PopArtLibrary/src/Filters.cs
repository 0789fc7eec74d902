/*
 * Four image filters derived from Filter. Each constructor runs Init, which registers the filter's
 * parameters through info.Initialize. RandomValues, RandomColors and SetParam fill the info
 * fields. Apply reads those fields to render a new bitmap and hands it, with the source, to
 * ApplyBrush. The two retro filters lay a grid of cells sized from Int1 and draw filled or
 * outlined shapes in a five-colour palette. The two techno filters turn tone, taken from the
 * source or from a grey gradient, into halftone dots or checker squares, reusing private Gradient,
 * Halftone and Pixelate instances.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Has two variants chosen by effectType. The PMS variant packs blocks of cells of random size,
    /// each holding a stack of shapes offset at a random angle. The other variant draws one stack
    /// per grid cell, offset along a fixed or random angle. Both use Color1 as the background and
    /// Color2–Color6 as the shape palette.
    /// </summary>
    public class RetroPopCircles : Filter
    {
        public override void Init()
        {
            // The PMS variant leaves the third integer and third boolean slots null. Its branch of
            // Apply never reads Int3 or Bool3, because DrawShape always picks its own random
            // angle.
            if (effectType == EffectType.RetroPopCirclesPMS)
            {
                info.Initialize(effectType, false, true, true,
                    new IntParameter((LanguageItem)1374, 100, 10, 1000, (LanguageItem)556, "px"),
                    new IntParameter((LanguageItem)1377, 5, 1, 20, (LanguageItem)222, ""),
                    null,
                    null,
                    new BoolParameter((LanguageItem)1007, false, (LanguageItem)646),
                    new BoolParameter((LanguageItem)1375, false, (LanguageItem)572),
                    null,
                    null,
                    new ColorParameter((LanguageItem)714, Color.White, (LanguageItem)150),
                    new ColorParameter(Color.FromArgb(107, 74, 74), (LanguageItem)206),
                    new ColorParameter(Color.FromArgb(107, 201, 219), (LanguageItem)207),
                    new ColorParameter(Color.FromArgb(221, 89, 0), (LanguageItem)208),
                    new ColorParameter(Color.FromArgb(186, 182, 110), (LanguageItem)209),
                    new ColorParameter(Color.FromArgb(128, 0, 0), (LanguageItem)210),
                    null);
            }
            else
            {
                info.Initialize(effectType, false, true, true,
                    new IntParameter((LanguageItem)1374, 100, 10, 1000, (LanguageItem)556, "px"),
                    new IntParameter((LanguageItem)1377, 4, 1, 20, (LanguageItem)222, ""),
                    new IntParameter((LanguageItem)710, 45, 0, 360, (LanguageItem)135, ""),
                    null,
                    new BoolParameter((LanguageItem)1007, false, (LanguageItem)646),
                    new BoolParameter((LanguageItem)1375, false, (LanguageItem)572),
                    new BoolParameter((LanguageItem)1379, false, (LanguageItem)494),
                    null,
                    new ColorParameter((LanguageItem)714, Color.FromArgb(75, 136, 52), (LanguageItem)150),
                    new ColorParameter(Color.FromArgb(142, 190, 133), (LanguageItem)206),
                    new ColorParameter(Color.FromArgb(255, 242, 112), (LanguageItem)207),
                    new ColorParameter(Color.FromArgb(246, 162, 65), (LanguageItem)208),
                    new ColorParameter(Color.FromArgb(190, 65, 15), (LanguageItem)209),
                    new ColorParameter(Color.FromArgb(255, 255, 255), (LanguageItem)210),
                    null);
            }
        }
        /// <summary>
        /// info.RandomValues randomises everything first. Size, shape count and the three flags are
        /// then overridden, and the palette is redrawn. Bool1, which draws over a copy of the
        /// source, needs a higher draw than Bool2 or Bool3 to be set.
        /// </summary>
        public override void RandomValues()
        {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 50, 151);
            info.Int2 = Utility.Rand(rand, 1, 10);
            info.Bool1 = Utility.Rand(rand, 100) > 90;
            info.Bool2 = Utility.Rand(rand, 100) > 75;
            info.Bool3 = Utility.Rand(rand, 100) > 75;
            RandomColors();
        }
        public override IFilter Clone()
        {
            // base.Clone receives a fresh instance with the same effectType, so the copy keeps the
            // same variant and Init branch.
            return base.Clone(new RetroPopCircles(effectType));
        }
        public override int GetParamCount()
        {
            // These 40 presets are split by SetParam into two runs of 20 that differ only in
            // antialiasing.
            return 40;
        }
        public override int GetParamMainIndex()
        {
            return 5;
        }
        public override void SetParam(int index)
        {
            // Worked example: index 7 gives Int1 = 40 + 28 = 68 with antialiasing. Index 27 gives
            // the same 68 with antialiasing off. Presets span 40–116, inside the parameter's
            // 10–1000 range.
            if (index < 20)
            {
                info.Int1 = 40 + 4 * index;
                info.Bool2 = false; // true: antialias off, false: antialias on
            }
            else
            {
                info.Int1 = 40 + 4 * (index - 20);
                info.Bool2 = true; // true: antialias off, false: antialias on
            }
            // Every preset draws on a fresh background rather than over the source, and rerolls
            // the palette.
            info.Bool1 = false;
            RandomColors();
        }
        public override string GetParamName(int language, int index)
        {
            return info.TextInt1Bool1(language, 1, 2);
        }
        public RetroPopCircles(EffectType effectType)
        {
            // effectType must be stored before Init, because Init chooses its parameter set from
            // it.
            this.effectType = effectType;
            Init();
        }
        public override void RandomColors()
        {
            // Color1 and Color2 always get opposite lightness, and a coin flip decides which is
            // the dark one. Color1 fills the background and Color2 is the first palette entry, so
            // they contrast.
            if (Utility.Rand(rand, 100) > 50)
            {
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color2 = ColorSpace.PMS.GetLightColor(rand);
            }
            else
            {
                info.Color1 = ColorSpace.PMS.GetLightColor(rand);
                info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
            }
            info.Color3 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color5 = ColorSpace.PMS.GetLightColor(rand);
            info.Color6 = ColorSpace.PMS.RandomColor(rand, false);
        }
        /// <summary>
        /// The palette is built once from Color2–Color6. The PMS branch shares it with every
        /// DrawShape call, while the other branch indexes it directly per cell.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap;
            Color[] colors = new Color[5] {
                info.Color2,
                info.Color3,
                info.Color4,
                info.Color5,
                info.Color6 };
            if (effectType == EffectType.RetroPopCirclesPMS)
            {
				// In the PMS branch a cell is a quarter of Int1 (at least 1 px), and a third of a
				// cell is kept as the gap around each block. hgt is derived from wid so cells
				// follow the image's aspect ratio. Example: Int1 100 on 1000×600 gives dia 25, pad
				// 8.33, wid 40, hgt 40·600/1000 = 24.
				int dia = Math.Max(1, info.Int1 / 4);
				float pad = dia / 3.0f;
				int wid = Math.Max(1, width / dia);
				int hgt = Math.Max(1, wid * height / width);
                // Bool1 draws the shapes over a copy of the source. Otherwise a new image is
                // filled with Color1.
                if (info.Bool1)
                {
                    bitmap = (Bitmap)srcImg.Clone();
                }
                else
                {
                    bitmap = MyImage.NewImage(srcImg, info.Color1);
                }
                Graphics g = Graphics.FromImage(bitmap);
                g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;
                float prad = pad / 2;
                SolidBrush br2 = new SolidBrush(info.Color1);
                SolidBrush br3 = new SolidBrush(info.Color2);

                // map marks cells already covered by a block. Scanning column by column, each
                // uncovered cell becomes the top-left corner of a new block.
                bool[,] map = new bool[wid, hgt];

                for (int ww = 0; ww < wid; ww++)
                {
                    for (int hh = 0; hh < hgt; hh++)
                    {
                        if (map[ww, hh])
                        {
                            continue;
                        }
                        // The block side n, in cells, is clipped at the right and bottom edges so
                        // the n×n area stays inside map. Example: at ww 39 of wid 40, n becomes 1.
                        int n = Utility.Rand(rand, 3, 2);
                        if (ww + n > wid) n = wid - ww;
                        if (hh + n > hgt) n = hgt - hh;
                        // Shrink the block one step at a time until all its n×n cells are free. A
                        // single cell is always free here, so a block shrunk or clipped to 1 is
                        // drawn too.
                        bool retry = true;
                        while (n > 1 && retry)
                        {
                            retry = false;
                            for (int nw = ww; nw < ww + n; nw++)
                            {
                                for (int nh = hh; nh < hh + n; nh++)
                                {
                                    if (map[nw, nh])
                                    {
                                        retry = true;
                                        break;
                                    }
                                }
                            }
                            if (retry)
                                n--;
                        }
                        if (retry && n > 1)
                        {
                            continue;
                        }
                        // Worked example with dia 25: a 2-cell block at (3, 5) starts at x = 75 +
                        // 4.17, y = 125 + 4.17 and is 50 − 8.33 = 41.67 px wide. Half a gap on
                        // each side leaves a full pad between neighbouring blocks.
                        DrawShape(g, colors, ww * dia + prad, hh * dia + prad, n * dia - pad);
			            // Every cell of the drawn block is marked so later cells in the scan skip
			            // it. The bounds test keeps writes inside map.
			            for (int nw = ww; nw < ww + n; nw++)
			            {
				            for (int nh = hh; nh < hh + n; nh++)
				            {
					            if (nw >= 0 && nw < wid && nh >= 0 && nh < hgt)
						            map[nw, nh] = true;
				            }
			            }
                    }
                }
                br2.Dispose(); br2 = null; br3.Dispose(); br3 = null;
                g.Dispose(); g = null;
            }
            else
            {
                // In the other branch a cell is Int1 itself (at least 1 px), with a tenth of it as
                // the gap.
                int dia =  Math.Max(1, info.Int1);
                float pad = dia / 10.0f;
                int wid = Math.Max(1, width / dia);
                int hgt = Math.Max(1, wid * height / width);
                if (info.Bool1)
                {
                    bitmap = (Bitmap)srcImg.Clone();
                }
                else
                {
                    // The new image is requested at wid·dia × hgt·dia, a whole number of cells.
                    // Example: 1050×630 with Int1 100 gives wid 10 and hgt 10·630/1050 = 6, so
                    // 1000×600 is requested.
                    bitmap = MyImage.NewImage(srcImg, wid * dia, hgt * dia, info.Color1);
                }
                Graphics g = Graphics.FromImage(bitmap);
                g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;
                float prad = pad / 2;
                SolidBrush br3 = new SolidBrush(info.Color2);
                for (int ww = 0; ww < wid; ww++)
                {
                    for (int hh = 0; hh < hgt; hh++)
                    {
                        // Each cell restarts at palette index 0. The outer shape is therefore
                        // always Color2, and the colour order repeats identically in every cell.
                        int ci = 0;
                        br3.Color = colors[ci];
                        float ldia = dia - pad;
                        float ldia2 = ldia / 2;
                        RectangleF r = new RectangleF(ww * dia + prad, hh * dia + prad, ldia, ldia);
                        // With Bool2 set, the shapes are squares drawn by
                        // Utility.FillClearRectangle instead of ellipses.
                        if (info.Bool2)
                            Utility.FillClearRectangle(g, br3, r);
                        else
                            g.FillEllipse(br3, r);
                        // Int2 counts the shapes per cell including the outer one, so 1 draws only
                        // the outer shape.
                        if (info.Int2 == 1)
                            continue;
                        double angle;
                        // Bool3 picks a fresh random angle for each cell. Otherwise every cell
                        // uses Int3 degrees. Either way the angle is converted to radians.
                        if (info.Bool3)
                            angle = Utility.Rand(rand, 360) * Math.PI / 180;
                        else
                            angle = info.Int3 * Math.PI / 180;
                        float x = r.X + ldia2;
                        float y = r.Y + ldia2;
                        // The offset vector points opposite the angle and is three quarters of the
                        // outer radius long. It is halved for squares so inner squares stay
                        // further inside. Example: ldia 90, angle 0 gives x2 = −33.75, y2 = 0.
                        float x2 = (float)(-ldia2 * Math.Cos(angle) * 3 / 4);
                        float y2 = (float)(-ldia2 * Math.Sin(angle) * 3 / 4);
                        if (info.Bool2)
                        {
                            x2 /= 2;
                            y2 /= 2;
                        }
                        // This loop draws Int2 − 1 inner shapes. Each step moves the centre a
                        // fraction per of the offset and shrinks the size by ldia·per. Example:
                        // ldia 90, Int2 4, x2 −33.75 gives sizes 67.5, 45 and 22.5, with centres
                        // shifted by −8.4, −16.9 and −25.3.
                        for (int i = 0; i < info.Int2 - 1; i++)
                        {
                            float per = (i + 1.0f) / info.Int2;
                            r = Utility.RectangleFromCenter(x + x2 * per, y + y2 * per, ldia - ldia * per);
                            // The index wraps after five entries, so with Int2 above 5 the colours
                            // repeat.
                            ci++;
                            if (ci == colors.Length)
                                ci = 0;
                            br3.Color = colors[ci];
                            if (info.Bool2)
                                Utility.FillClearRectangle(g, br3, r);
                            else
                                g.FillEllipse(br3, r);
                        }
                    }
                }
                br3.Dispose();
                br3 = null;
                g.Dispose();
                g = null;
            }
            // Both branches end by passing the source and the rendered bitmap to ApplyBrush.
            return ApplyBrush(srcImg, bitmap);
        }
        /// <summary>
        /// Draws one stack of shapes with its top-left at (x, y) and side dia, starting at a random
        /// palette entry. Any exception inside ends the shape silently, leaving whatever was
        /// already painted.
        /// </summary>
        public void DrawShape(Graphics g, Color[] colors, float x, float y, float dia)
        {
            try
            {
                // A null palette is rebuilt from Color2–Color6, so callers may pass null.
                if (colors == null)
                {
                    colors = new Color[5] {
                        info.Color2,
                        info.Color3,
                        info.Color4,
                        info.Color5,
                        info.Color6 };
                }
                SolidBrush br = new SolidBrush(info.Color1);
                SolidBrush br3 = new SolidBrush(info.Color2);
                // Smoothing is set from Bool2 here too, using the same rule as Apply, so the
                // method does not depend on the caller's setting.
                g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;

				// The start index is random, so neighbouring blocks begin in different colours.
				int ci = Utility.Rand(rand, colors.Length);
				br3.Color = colors[ci];
				float adia = dia / 2;
				RectangleF r = new RectangleF(x, y, dia, dia);
				if (info.Bool2)
					Utility.FillClearRectangle(g, br3, r);
				else
					g.FillEllipse(br3, r);
				if (info.Int2 == 1)
					return;
				// Unlike the per-cell branch of Apply, the angle here is always random, and Bool3
				// is ignored.
				double angle = Utility.Rand(rand, 360) * Math.PI / 180;
				float x2 = r.X + adia;
				float y2 = r.Y + adia;
				float x3 = (float)(-adia * Math.Cos(angle) * 3 / 4);
				float y3 = (float)(-adia * Math.Sin(angle) * 3 / 4);
                if (info.Bool2)
				{
					x3 /= 2;
					y3 /= 2;
				}
                for (int i = 0; i < info.Int2 - 1; i++)
				{
					float per = (i + 1.0f) / info.Int2;
					r = Utility.RectangleFromCenter(x2 + x3 * per, y2 + y3 * per, dia - dia * per);
					// The first inner shape, and the fifth when Int2 is at least 6, are filled
					// with Color1 to cut a background-coloured ring. Only the other steps advance
					// the palette. Example: Int2 4 starting at index 2 draws colors[2], then
					// Color1, colors[3] and colors[4].
					if (i == 0 || i == 4)
					{
						if (info.Bool2)
							g.FillRectangle(br, r);
						else
							g.FillEllipse(br, r);
					}
					else
					{
						ci++;
						if (ci == colors.Length)
							ci = 0;
						br3.Color = colors[ci];
						if (info.Bool2)
							Utility.FillClearRectangle(g, br3, r);
						else
							g.FillEllipse(br3, r);
					}
				}
				br3.Dispose();
				br3 = null;
				br.Dispose();
				br = null;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Draws only outlines, squares or ellipses, with one shared Pen on a grid. Blocks are
    /// scattered randomly and may overlap earlier blocks or hang past the image edges.
    /// </summary>
    public class RetroPopSquares : Filter
    {
        /// <summary>
        /// index is the palette cursor shared by DrawShape and the inner outline in Apply. Each
        /// outline advances it by one, and as a field its position carries over between outlines
        /// and between Apply runs.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// This single pen is reused for every outline, and its colour and width are reset before
        /// each draw.
        /// </summary>
        private Pen pen = new Pen(Color.White, 5);

        public override void Init()
        {
            // Init always selects the PMS variant, which is why the constructor takes no
            // effectType and Clone needs none.
            this.effectType = EffectType.RetroPopSquaresPMS;
            info.Initialize(
                this.effectType,
                true, //color effect
                true, //group "color handling"
                true, //group "plus"
                new IntParameter((LanguageItem)1374, 100, 10, 1000, (LanguageItem)556, "px"),
                null,
                null,
                null,
                new BoolParameter((LanguageItem)1007, false, (LanguageItem)646),
                new BoolParameter((LanguageItem)854, true, (LanguageItem)532),
                new BoolParameter((LanguageItem)1376, false, (LanguageItem)196),
                null,
                new ColorParameter((LanguageItem)714, Color.Black, (LanguageItem)150),
                new ColorParameter(Color.FromArgb(0, 98, 178), (LanguageItem)206),
                new ColorParameter(Color.FromArgb(255, 153, 25), (LanguageItem)207),
                new ColorParameter(Color.FromArgb(232, 17, 45), (LanguageItem)208),
                new ColorParameter(Color.FromArgb(128, 0, 128), (LanguageItem)209),
                new ColorParameter(Color.FromArgb(0, 135, 81), (LanguageItem)210),
                null);
        }
        /// <summary>
        /// Bool2 (round line joins) needs only a draw above 25, so it is set more often than Bool1.
        /// </summary>
        public override void RandomValues()
        {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 50, 151);
            info.Bool1 = Utility.Rand(rand, 100) > 90;
            info.Bool2 = Utility.Rand(rand, 100) > 25;
            RandomColors();
        }
        public override IFilter Clone()
        {
            return base.Clone(new RetroPopSquares());
        }
        public override int GetParamCount()
        {
            return 40;
        }
        public override int GetParamMainIndex()
        {
            return 5;
        }
        /// <summary>
        /// Uses the same two runs of 20 sizes as RetroPopCircles, but the second run switches the
        /// shape to ellipses. Example: index 3 gives Int1 52 with rectangles, and index 23 gives 52
        /// with ellipses.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 20)
            {
                info.Int1 = 40 + 4 * index;
                info.Bool3 = false; // true: ellipses, false: rectangles
            }
            else
            {
                info.Int1 = 40 + 4 * (index - 20);
                info.Bool3 = true; // true: ellipses, false: rectangles
            }
            info.Bool1 = false;
            info.Bool2 = true; // true: round line joins
            RandomColors();
        }
        public RetroPopSquares()
        {
            Init();
        }
        public override void RandomColors()
        {
            if (Utility.Rand(rand, 100) > 50)
            {
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
                info.Color2 = ColorSpace.PMS.GetLightColor(rand);
            }
            else
            {
                info.Color1 = ColorSpace.PMS.GetLightColor(rand);
                info.Color2 = ColorSpace.PMS.GetDarkColor(rand);
            }
            info.Color3 = ColorSpace.PMS.RandomColor(rand, false);
            info.Color4 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color5 = ColorSpace.PMS.GetLightColor(rand);
            info.Color6 = ColorSpace.PMS.RandomColor(rand, false);
        }
        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
			// A cell is a quarter of Int1 (at least 1 px), with half a cell as the gap, giving
			// outlines room between blocks. Example: Int1 100 gives dia 25, pad 12.5, prad 6.25.
			int dia = Math.Max(1, info.Int1 / 4);
			float pad = dia / 2.0f;
			int wid = Math.Max(1, width / dia);
			int hgt = Math.Max(1, wid * height / width);
            Bitmap bitmap;
            if (info.Bool1)
            {
                bitmap = (Bitmap)srcImg.Clone();
            }
            else
            {
                bitmap = MyImage.NewImage(srcImg, info.Color1);
            }
            Graphics g = Graphics.FromImage(bitmap);
            float prad = pad / 2;
            Color[] colors = new Color[5] {
                info.Color2,
                info.Color3,
                info.Color4,
                info.Color5,
                info.Color6 };

            // map marks covered cells. Only the anchor cell is tested before drawing, so a block
            // shifted up or left can overlap one drawn earlier.
            bool[,] map = new bool[wid, hgt];

            for (int ww = 0; ww < wid; ww++)
            {
                for (int hh = 0; hh < hgt; hh++)
                {
                    // Most cells are skipped. A cell starts a block only when it is uncovered and
                    // the random draw is 25 or less.
                    if (map[ww, hh] || Utility.Rand(rand, 100) > 25)
                    {
                        continue;
                    }
                    int n = Utility.Rand(rand, 2, 3);
                    // The block is shifted up and left by random cell counts drawn from
                    // Utility.Rand(rand, n). ww2 and hh2 can therefore be negative, putting the
                    // outline partly off the bitmap.
                    int ww2 = ww - Utility.Rand(rand, n);
                    int hh2 = hh - Utility.Rand(rand, n);
                    // Example with dia 25: n 3 at ww2 2, hh2 4 gives x 56.25, y 106.25 and dia2 75
                    // − 12.5 = 62.5.
                    float x = ww2 * dia + prad;
                    float y = hh2 * dia + prad;
                    float dia2 = n * dia - pad;
                    DrawShape(g, colors, x, y, dia2);
                    // Blocks wider than two cells get a second outline of side (n − 2)·dia,
                    // centred in the first. Continuing the example, len 25 is inset by (62.5 −
                    // 25)/2 = 18.75 px, and the pen is max(1, 25/20) = 1.25 px before any random
                    // thickening.
                    if (n > 2)
                    {
                        int inner = n - 2;
                        float len = inner * dia;
                        index = (index + 1) % colors.Length;
                        pen.Color = colors[index];
                        pen.Width = Math.Max(1, len / 20);
                        if (Utility.Rand(rand, 100) > 75)
                            pen.Width = pen.Width * (2 + Utility.Rand(rand, 3));
                        if (info.Bool3)
                            g.DrawEllipse(pen, x + (dia2 - len)/2, y + (dia2 - len)/2, len, len);
                        else
                            g.DrawRectangle(pen, x + (dia2 - len) / 2, y + (dia2 - len) / 2, len, len);
                    }
                    // Marking clips to the grid, because ww2 and hh2 may be negative and a block
                    // may pass the right or bottom edge.
                    for (int nw = ww2; nw < ww2 + n; nw++)
			        {
				        for (int nh = hh2; nh < hh2 + n; nh++)
				        {
					        if (nw >= 0 && nw < wid && nh >= 0 && nh < hgt)
						        map[nw, nh] = true;
				        }
			        }
                }
            }
            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, bitmap);
        }
        /// <summary>
        /// Draws one outline in the box (x, y, dia, dia) and advances the shared colour cursor
        /// first. Pen width is a twentieth of dia (at least 1 px) and is sometimes multiplied.
        /// Antialiasing is always on here, whatever the settings. Exceptions are swallowed.
        /// </summary>
        public void DrawShape(Graphics g, Color[] colors, float x, float y, float dia)
        {
            try
            {
                if (colors == null)
                {
                    colors = new Color[5] {
                        info.Color2,
                        info.Color3,
                        info.Color4,
                        info.Color5,
                        info.Color6 };
                }
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Bool2 requests round corners on rectangle outlines.
                if (info.Bool2)
                    pen.LineJoin = LineJoin.Round;
                index = (index + 1) % colors.Length;
                pen.Color = colors[index];
                pen.Width = Math.Max(1, dia / 20);
                if (Utility.Rand(rand, 100) > 75)
                    pen.Width = pen.Width * (2 + Utility.Rand(rand, 2));
                if (info.Bool3)
                    g.DrawEllipse(pen, x, y, dia, dia);
                else
                    g.DrawRectangle(pen, x, y, dia, dia);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Produces halftone dots. The Rotate variant takes its tone from a grey gradient built by the
    /// Gradient helper. The other variants halftone the source directly. The result passes through
    /// ApplyBrush.
    /// </summary>
    public class TechnoDots : Filter
    {
        /// <summary>
        /// Int3 becomes 0 on a coin flip. List1 is sometimes forced to 0 or 2 and otherwise keeps
        /// the value info.RandomValues gave it. The PMS variant also picks a dark dot colour.
        /// </summary>
        public override void RandomValues()
        {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 8, 33);
            if (effectType == EffectType.TechnoDotsRotate)
                info.Int2 = 100 + Utility.Rand(rand, 100);
            if (effectType == EffectType.TechnoDotsRotate && Utility.Rand(rand, 100) < 25)
                info.Int4 = 0;
            if (Utility.Rand(rand, 2) == 0)
                info.Int3 = 0;
            info.Bool2 = Utility.Rand(rand, 100) > 66;
            if (Utility.Rand(rand, 3) == 0)
                info.List1 = 0;
            else if (Utility.Rand(rand, 2) == 0)
                info.List1 = 2;
            if (effectType == EffectType.TechnoDotsPMS)
            {
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            }
        }
        public override IFilter Clone()
        {
            return base.Clone(new TechnoDots(effectType));
        }
        public override int GetParamCount()
        {
            // The Rotate variant has 60 presets, 15 sizes for each of four gradient styles. The
            // others have only the 15 sizes.
            return effectType == EffectType.TechnoDotsRotate ? 60 : 15;
        }
        public override void SetParam(int index)
        {
            // RandomValues runs first, so any field not overwritten below stays randomised.
            // Example: index 37 gives Int1 4 + 7 = 11 and List1 37/15 = 2. With 15 presets List1
            // is always 0.
            RandomValues();
            info.Bool1 = true;
            info.Bool2 = false; // invert
            info.Int1 = 4 + index % 15;
            info.Int2 = 150;
            info.Int3 = 0;
            info.List1 = index / 15;
        }
        public override string GetParamName(int language, int index)
        {
            // The label repeats SetParam's size formula and appends the style text only for the
            // Rotate variant.
            return info.intPar[0].GetName(language) + " = " + (4 + index % 15).ToString() + " " + info.intPar[0].Unit +
                (effectType == EffectType.TechnoDotsRotate ? ", " + info.listPar[0].Text(language, index / 15) : "");
        }
        /// <summary>
        /// These helper filters are reused across calls. ApplyDots rewrites the settings it needs
        /// in their info before each use.
        /// </summary>
        private Gradient gradient = new Gradient(EffectType.Gradient);
        private Halftone halftone = new Halftone();

        public TechnoDots(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        /// <summary>
        /// Int1 dot size, Int2 halftone angle (rotate: grey level of the gradient), Int3 gradient
        /// angle, Int4 rotation; Bool1 coloured dots, Bool2 invert, Bool3 dots over the photo;
        /// Color1 dots, Color2 background; List1 gradient style.
        /// </summary>
        public override void Init()
        {
            // rotate decides whether the second integer is a grey level (0–255) or a halftone
            // angle (0–90).
            bool rotate = effectType == EffectType.TechnoDotsRotate;
            info.Initialize(effectType, false, true, true,
                new IntParameter[] { new IntParameter(LanguageItem.Size, 8, 2, 100, LanguageItem.Pixels, "px"),
                    rotate ? new IntParameter(LanguageItem.Level, 150, 0, 255) : new IntParameter(LanguageItem.Angle, 45, 0, 90),
                    new IntParameter(LanguageItem.Angle, 0, 0, 360, LanguageItem.Gradient, "", !rotate),
                    new IntParameter(LanguageItem.Rotation, 0, 0, 360, LanguageItem.Angle, "", !rotate) },
                new BoolParameter[] { new BoolParameter(LanguageItem.Colors, false), new BoolParameter(LanguageItem.Invert, false), new BoolParameter(LanguageItem.Colors, false, LanguageItem.Colors, !rotate) },
                new ColorParameter[] { new ColorParameter(LanguageItem.Color, Color.Black, LanguageItem.Dots), new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.Background) },
                new ListParameter(LanguageItem.Style, 0, LanguageItem.Gradient, "", !rotate, LanguageItem.GradientLinear, LanguageItem.GradientBilinear, LanguageItem.GradientRadial, LanguageItem.GradientSquare));
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // The Rotate variant hands ApplyDots and the Int4 angle to RotateEffect. The others
            // call ApplyDots directly.
            if (effectType == EffectType.TechnoDotsRotate)
            {
                return RotateEffect(ApplyDots, srcImg, info.Int4);
            }
            else
            {
                return ApplyDots(srcImg);
            }
        }
        public Bitmap ApplyDots(Bitmap srcImg)
        {
            Bitmap bitmap1 = null;
            if (effectType == EffectType.TechnoDotsRotate)
            {
                // The grey end of the gradient is 255 − Int2, so Int2 150 gives grey 105. Bool2
                // swaps which end of the gradient is grey.
                int acRGB = 255 - info.Int2;
                gradient.info.Int1 = info.Int3;
                gradient.info.List1 = info.List1;
                if (info.Bool2)
                {
                    gradient.info.Color1 = Color.FromArgb(acRGB, acRGB, acRGB);
                    gradient.info.Color2 = Color.White;
                }
                else
                {
                    gradient.info.Color1 = Color.White;
                    gradient.info.Color2 = Color.FromArgb(acRGB, acRGB, acRGB);
                }
                // The gradient is rendered from the source using Int3 as its angle and List1 as
                // its style.
                bitmap1 = gradient.Apply(srcImg);
            }
            halftone.info.Int1 = info.Int1;
            // In Rotate mode Int2 holds the grey level, so the halftone angle is fixed at 0.
            halftone.info.Int2 = effectType == EffectType.TechnoDotsRotate ? 0 : info.Int2;
            halftone.info.Bool2 = info.Bool1;
            // For PMS, invert swaps dot and background colours. In Rotate mode inversion happens
            // through the gradient instead.
            if (effectType == EffectType.TechnoDotsPMS && info.Bool2)
            {
                halftone.info.Color1 = info.Color2;
                halftone.info.Color2 = info.Color1;
            }
            else
            {
                halftone.info.Color1 = info.Color1;
                halftone.info.Color2 = info.Color2;
            }
            if (effectType == EffectType.TechnoDotsRotate)
            {
                // Halftone gets the gradient and the source together, along with the Bool3 flag.
                // The gradient bitmap is disposed once the halftone result exists.
                halftone.info.Bool1 = info.Bool3;
                Bitmap bitmap2 = halftone.Apply(bitmap1, srcImg, 0, 0);
                Utility.DisposeImage(ref bitmap1);
                return ApplyBrush(srcImg, bitmap2);
            }
            else
            {
                // The direct path always clears the halftone's Bool1, whatever Bool3 holds.
                halftone.info.Bool1 = false;
                Bitmap bitmap3 = halftone.Apply(srcImg);
                return ApplyBrush(srcImg, bitmap3);
            }
        }
    }

    /// <summary>
    /// Paints a checkerboard of Color1 and Color2 cells. Cells whose tone is far enough from mid
    /// grey get an inset square of the other colour, sized by that tone.
    /// </summary>
    public class TechnoSquares : Filter
    {
        public override void RandomValues()
        {
            // Square sizes are drawn separately from TechnoDots. Bool1 (invert) needs a draw above
            // 66. List1 and the PMS colour follow the same rules as TechnoDots.
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 5, 16);
            if (effectType == EffectType.TechnoSquaresRotate)
                info.Int2 = 100 + Utility.Rand(rand, 100);
            if (Utility.Rand(rand, 2) == 0)
                info.Int3 = 0;
            info.Bool1 = Utility.Rand(rand, 100) > 66;
            if (Utility.Rand(rand, 3) == 0)
                info.List1 = 0;
            else if (Utility.Rand(rand, 2) == 0)
                info.List1 = 2;
            if (effectType == EffectType.TechnoSquaresPMS)
            {
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            }
        }
        public override IFilter Clone()
        {
            return base.Clone(new TechnoSquares(effectType));
        }
        public override int GetParamCount()
        {
            return effectType == EffectType.TechnoSquaresRotate ? 60 : 15;
        }
        public override void SetParam(int index)
        {
            RandomValues();
            info.Bool1 = false; // invert
            info.Int1 = 4 + index % 15;
            // For Rotate, Int2 is the gradient grey level (220 gives grey 35). For the others it
            // is the rotation angle, set to 0 here.
            info.Int2 = effectType == EffectType.TechnoSquaresRotate ? 220 : 0;
            info.Int3 = 0;
            info.List1 = index / 15;
        }
        public override string GetParamName(int language, int index)
        {
            return info.intPar[0].GetName(language) + " = " + (4 + index % 15).ToString() + " " + info.intPar[0].Unit +
                (effectType == EffectType.TechnoSquaresRotate ? ", " + info.listPar[0].Text(language, index / 15) : "");
        }
        /// <summary>
        /// These helper filters are reused. ApplySquares rewrites their settings before each use in
        /// Rotate mode.
        /// </summary>
        private Gradient gradient = new Gradient(EffectType.Gradient);
        private Pixelate pixelate = new Pixelate();

        public TechnoSquares(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        /// <summary>
        /// Int1 square size, Int2 rotation (rotate: grey level of the gradient), Int3 gradient angle,
        /// Int4 rotation; Bool1 invert; Color1 and Color2 the checker colours; List1 gradient style.
        /// </summary>
        public override void Init()
        {
            bool rotate = effectType == EffectType.TechnoSquaresRotate;
            info.Initialize(effectType, false, true, true,
                new IntParameter[] { new IntParameter(LanguageItem.Size, 10, 2, 100, LanguageItem.Pixels, "px"),
                    rotate ? new IntParameter(LanguageItem.Level, 220, 0, 255) : new IntParameter(LanguageItem.Rotation, 0, 0, 360),
                    new IntParameter(LanguageItem.Angle, 0, 0, 360, LanguageItem.Gradient, "", !rotate),
                    new IntParameter(LanguageItem.Rotation, 0, 0, 360, LanguageItem.Angle, "", !rotate) },
                new BoolParameter[] { new BoolParameter(LanguageItem.Invert, false) },
                new ColorParameter[] { new ColorParameter(LanguageItem.Color, Color.Black), new ColorParameter(LanguageItem.Background, Color.White) },
                new ListParameter(LanguageItem.Style, 0, LanguageItem.Gradient, "", !rotate, LanguageItem.GradientLinear, LanguageItem.GradientBilinear, LanguageItem.GradientRadial, LanguageItem.GradientSquare));
            // Both Pixelate flags are cleared once here, and ApplySquares only ever changes its
            // Int1.
            pixelate.info.Bool1 = false;
            pixelate.info.Bool2 = false;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // RotateEffect receives Int4 for the Rotate variant and Int2 for the others, because
            // in those Int2 is the rotation setting.
            return RotateEffect(ApplySquares, srcImg, effectType == EffectType.TechnoSquaresRotate ? info.Int4 : info.Int2);
        }
        public Bitmap ApplySquares(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap1 = null;
            int acVal = info.Int1;
            if (effectType ==  EffectType.TechnoSquaresRotate)
            {
                // The grey end is 255 − Int2. Here Bool1 puts White first, the reverse order of
                // TechnoDots.
                int num = 255 - info.Int2;
                gradient.info.Int1 = info.Int3;
                gradient.info.List1 = info.List1;
                if (info.Bool1)
                {
                    gradient.info.Color1 = Color.White;
                    gradient.info.Color2 = Color.FromArgb(num, num, num);
                }
                else
                {
                    gradient.info.Color1 = Color.FromArgb(num, num, num);
                    gradient.info.Color2 = Color.White;
                }
                // The gradient is then pixelated in place with the cell size, so sampling one
                // pixel per cell below reads that cell's block.
                bitmap1 = gradient.Apply(srcImg);
                pixelate.info.Int1 = acVal;
                pixelate.Apply(ref bitmap1);
            }
            // The copy of the source only supplies size and format, because it is cleared to the
            // background colour before anything is drawn.
            Bitmap output = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(output);
            g.SmoothingMode = SmoothingMode.None;
            SolidBrush br1 = new SolidBrush(info.Color1);
            SolidBrush br2 = new SolidBrush(info.Color2);
            if (effectType == EffectType.TechnoSquaresPMS && info.Bool1)
            {
                br1.Color = info.Color2;
                br2.Color = info.Color1;
            }
            // wid and hgt count whole cells. The loops run one past them so partial cells at the
            // right and bottom are drawn. Example: width 105 with acVal 10 draws a cell at x 100.
            // With width 100, x 100 fails the bound test.
            int wid = width / acVal;
            int hgt = height / acVal;
            float value = 0.0f;
            // The first pass draws the plain checker: br2 everywhere, then br1 on cells where i +
            // j is even.
            g.Clear(br2.Color);
            int i;
            for (i = 0; i < wid + 1; ++i)
            {
                for (int j = 0; j < hgt + 1; ++j)
                {
                    if ((i + j) % 2 == 0 && i * acVal < width && j * acVal < height)
                    {
                        g.FillRectangle(br1, i * acVal, j * acVal, acVal, acVal);
                    }
                }
            }
            for (i = 0; i < wid + 1; ++i)
            {
                for (int j = 0; j < hgt + 1; ++j)
                {
                    if (i * acVal < width && j * acVal < height)
                    {
                        if (effectType == EffectType.TechnoSquaresRotate)
                        {
                            // Only the cell's top-left pixel is sampled. Its red channel is the
                            // tone, since the gradient is grey.
                            value = bitmap1.GetPixel(i * acVal, j * acVal).R;
                        }
                        else
                        {
                            Color pixel = srcImg.GetPixel(i * acVal, j * acVal);
                            // Rec. 709 luma weights turn the source pixel into a 0–255 brightness.
                            value = 0.2125f * pixel.R + 0.7154f * pixel.G + 0.0721f * pixel.B;
                        }
                        // A dark sample on an odd (background) cell flips it to br1 with a centred
                        // br2 square of side acVal·value/128, so darker means smaller. Example:
                        // acVal 10, value 64 gives a 5 px square at a 2.5 px inset. Outside
                        // Rotate, only values under 100 do this.
                        if ((double)value < 128 && (i + j) % 2 == 1)
                        {
                            if (effectType == EffectType.TechnoSquaresRotate || (double)value < 100)
                            {
                                float num = Math.Max(1, acVal * value / 128);
                                float adjust = (acVal - num) / 2;
                                g.SmoothingMode = SmoothingMode.None;
                                g.FillRectangle(br1, i * acVal, j * acVal, acVal, acVal);
                                g.FillRectangle(br2, i * acVal + adjust, j * acVal + adjust, num, num);
                            }
                        }
                        else if ((double)value > 128 && (i + j) % 2 == 0)
                        {
                            // A bright sample on an even cell flips it to br2 with a br1 square of
                            // side acVal·(255 − value)/128. Example: value 200 gives about 4.3 px.
                            // Outside Rotate only values over 155 count. A value of exactly 128
                            // leaves the cell as plain checker.
                            if (effectType == EffectType.TechnoSquaresRotate || (double)value > 155)
                            {
                                float num = Math.Max(1, acVal * (255 - value) / 128);
                                float adjust = (acVal - num) / 2;
                                g.SmoothingMode = SmoothingMode.None;
                                g.FillRectangle(br2, i * acVal, j * acVal, acVal, acVal);
                                g.FillRectangle(br1, i * acVal + adjust, j * acVal + adjust, num, num);
                            }
                        }
                    }
                }
            }
            br1.Dispose(); br1 = null; br2.Dispose(); br2 = null; g.Dispose(); g = null;
            Utility.DisposeImage(ref bitmap1);
            return ApplyBrush(srcImg, output);
        }
    }
}
