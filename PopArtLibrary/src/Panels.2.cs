/*
 * Two pop-art filters that each build a new bitmap from the source. Whisky3 enlarges the canvas to
 * 1.5 times the source and paints two preset gradients in alternating vertical stripes. It then
 * adds nested rectangle outlines and a preset shape, places the source centred inside a banded
 * window, and wraps everything in a white outer frame. Panels cuts the source into a grid of up to
 * 20 by 20 cells and runs one sub-filter on each cell, using per-cell values kept in info. It then
 * lays the cells out with a gap between neighbours. Both pass their result, together with the
 * source, to ApplyBrush as the last step.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class Whisky3 : Filter
    {
        #region Init
        /// <summary>
        /// Whisky3 has no user parameters; only the effect type is registered with info.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.Whisky3;
            info.Initialize(effectType, false, false, fill20:true);
        }
        #endregion

        #region public override IFilter Clone()
        public override IFilter Clone()
        {
            return Clone(new Whisky3());
        }
        #endregion

        public Whisky3()
        {
            Init();
        }

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            // The canvas is 1.5 times the source in each direction, using integer division. For
            // example, 600x400 becomes 900x600, which leaves room around the centred source.
            Bitmap dstImg = MyImage.NewImage(srcImg, srcImg.Width * 3 / 2, srcImg.Height * 3 / 2);
            Graphics g = Graphics.FromImage(dstImg);
            g.Clear(Color.White);
            MCGradient mcGradient1 = new MCGradient();
            mcGradient1.OpenCSV(2);
            mcGradient1.Draw(g, new RectangleF(0, 0, dstImg.Width, dstImg.Height));
            // Four black stripes, each one ninth of the canvas width, are placed at the odd
            // ninths. On a 900-pixel canvas they cover x 100-199, 300-399, 500-599 and 700-799.
            int border = dstImg.Width / 9;
            for (int n = 0; n < 4; n++)
            {
                g.FillRectangle(Brushes.Black, (2 * n + 1) * border, 0, border, dstImg.Height);
            }
            g.Dispose();
            g = null;
            // The clone is painted with the second preset gradient. The striped image is then
            // drawn over it with black as a colour key, so the stripes show the second gradient
            // while the rest keeps the first.
            Bitmap dstImg2 = (Bitmap)dstImg.Clone();
            g = Graphics.FromImage(dstImg2);
            mcGradient1.OpenCSV(3);
            mcGradient1.Draw(g, new RectangleF(0, 0, dstImg2.Width, dstImg2.Height));
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorKey(Color.Black, Color.Black);
            g.DrawImage(dstImg, new Rectangle(0, 0, dstImg2.Width, dstImg2.Height), 0, 0, dstImg2.Width, dstImg2.Height, GraphicsUnit.Pixel, imageAttributes);
            // The striped image is no longer needed once it has been composited.
            Utility.DisposeImage(ref dstImg);
            imageAttributes.Dispose();
            imageAttributes = null;

            // Line thickness scales with the smaller source side and is at least 1. For example, a
            // 600x400 source gives 400/150 = 2.
            int thickness = Math.Max(1, Math.Min(srcImg.Width, srcImg.Height) / 150);
            // Three nested outlines (white, blue, white) are drawn, each one thickness further in.
            // They start from a margin of 1/36 of the canvas width, and that same margin is used
            // on the vertical axis too.
            int border2 = dstImg2.Width / 36;
            int border3 = border2;
            int border4 = dstImg2.Width - 2 * border2;
            int border5 = dstImg2.Height - 2 * border3;
            Pen blackLine = new Pen(Color.White, thickness);
            Pen blueLine = new Pen(Color.FromArgb(26, 32, 154), thickness);

            g.DrawRectangle(blackLine, border2, border3, border4, border5);
            g.DrawRectangle(blueLine, border2 + thickness, border3 + thickness, border4 - 2 * thickness, border5 - 2 * thickness);
            g.DrawRectangle(blackLine, border2 + 2 * thickness, border3 + 2 * thickness, border4 - 4 * thickness, border5 - 4 * thickness);
            blackLine.Dispose();
            blueLine.Dispose();

            // Preset shape 43 is drawn over the whole canvas with outlines one thickness wide.
            Shape shape1 = new Shape();
            shape1.OpenCSV(43);
            shape1.BorderWidth = thickness;
            shape1.Draw(g, new RectangleF(0, 0, dstImg2.Width, dstImg2.Height));
            shape1.Dispose();

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            // The window origin is 3/18 of the canvas size, which is a quarter of the source size
            // because the canvas is 1.5 times larger. For a 600-wide source on a 900 canvas the
            // window spans 150-749, leaving 150 pixels on each side.
            border2 = dstImg2.Width * 3 / 18;
            border3 = dstImg2.Height * 3 / 18;
            border4 = srcImg.Width;
            border5 = srcImg.Height;
            SolidBrush blackBrush = new SolidBrush(Color.FromArgb(26, 32, 154));
            // Three fills, each one thickness smaller than the one before, leave one-thickness
            // bands of black, blue and black around the window, outermost first. The brush named
            // blackBrush is actually blue.
            g.FillRectangle(Brushes.Black, border2 - 3 * thickness, border3 - 3 * thickness, border4 + 6 * thickness, border5 + 6 * thickness);
            g.FillRectangle(blackBrush, border2 - 2 * thickness, border3 - 2 * thickness, border4 + 4 * thickness, border5 + 4 * thickness);
            g.FillRectangle(Brushes.Black, border2 - thickness, border3 - thickness, border4 + 2 * thickness, border5 + 2 * thickness);
            blackBrush.Dispose();
            // The window is cleared, and the source is then drawn into it at its own pixel size.
            Rectangle clearRegion = new Rectangle(border2, border3, border4, border5);
            MyImage.Clear(dstImg2, clearRegion);
            g.DrawImage(srcImg, clearRegion, 0, 0, border4, border5, GraphicsUnit.Pixel);
            g.Dispose();
            g = null;
            // The outer white frame is a twentieth of the smaller source side, for example 20 for
            // 600x400.
            thickness = Math.Min(srcImg.Width, srcImg.Height) / 20;
            OutsideFrame outsideFrame = new OutsideFrame(thickness, thickness, Color.White);
            Bitmap returnImg = outsideFrame.Apply(dstImg2);
            outsideFrame.Dispose();
            outsideFrame = null;
            return ApplyBrush(srcImg, returnImg);
        }
        #endregion
    }
    /// <summary>
    /// One class serves several effects. effectType is set by the constructor before Init runs, and
    /// it decides which per-cell tables exist, how RandomColors fills them and which sub-filter
    /// Apply runs on each cell. Any other effect type draws the cells unchanged.
    /// </summary>
    public class Panels : Filter
    {
        /// <summary>
        /// This is the upper bound on columns and rows and the side length of the per-cell tables
        /// filled by RandomColors. Apply also reuses it as the UnsharpMask sub-filter's Int1.
        /// </summary>
        const int MAX_SIZE = 20;

        #region Init
        public override void Init()
        {
            // Int1 is the number of columns and Int2 the number of rows (1-20, default 4). Int3 is
            // the gap in pixels (0-200, default 0), and Color1 is the frame colour passed in when
            // Apply creates the output.
            info.Initialize(effectType, false, false, fill20:true,
            new IntParameter(LanguageItem.IntWidth, 4, 1, MAX_SIZE, LanguageItem.IntColumns),
            new IntParameter(LanguageItem.IntHeight, 4, 1, MAX_SIZE, LanguageItem.IntRows),
            new IntParameter(LanguageItem.IntSpace, 0, 0, 200, LanguageItem.IntPixelsUnit, "px"),
            null,
            null,
            null,
            null,
            null,
            new ColorParameter(Color.White, LanguageItem.ColorFrameColor),
            null,
            null,
            null,
            null);

            // Psyco gets two int tables, the two hue effects one int table each, and the three
            // colour effects two colour tables. Each table is given MAX_SIZE.
            if (effectType == EffectType.Psyco)
            {
                info.SetInts(ref info.ints1, MAX_SIZE);
                info.SetInts(ref info.ints2, MAX_SIZE);
            }
            else if (effectType == EffectType.HSLCorrection || effectType == EffectType.ColorCorrection2)
            {
                info.SetInts(ref info.ints1, MAX_SIZE);
            }
            else if (effectType == EffectType.NeonArt || effectType == EffectType.UnsharpMask || effectType == EffectType.Threshold)
            {
                info.SetColors(ref info.colors1, MAX_SIZE);
                info.SetColors(ref info.colors2, MAX_SIZE);
            }
            // RandomColors must run last here, because it reads the default Int1 and Int2 and
            // writes into the tables set up above.
            RandomColors();
        }
        #endregion

        #region RandomParameters
        public override void RandomValues()
        {
            // Picks a random square grid of 2 to 10 cells per side. A second draw decides whether
            // the gap is 0 or a random value from 0 to 10.
            info.Int1 = info.Int2 = 2 + rand.Next(9);
            info.Int3 = Utility.Rand(rand, 100) > 50 ? 0 : rand.Next(11);
            RandomColors();
        }
        #endregion
        #region RandomColors
        public override void RandomColors()
        {
            // All MAX_SIZE by MAX_SIZE cells are filled, not only the current grid, so a later
            // change of row or column count still finds values. x is the column and y the row,
            // matching the GetInt1(j, i) lookups in Apply.
            int width = info.Int1;
            int height = info.Int2;
            int hue = Utility.Rand(rand, 361);
            for (int y = 0; y < MAX_SIZE; y++)
            {
                for (int x = 0; x < MAX_SIZE; x++)
                {
                    if (effectType == EffectType.Psyco)
                    {
                        info.SetInt1(Utility.Rand(rand, MAX_SIZE, 81), x, y);
                        info.SetInt2(Utility.Rand(rand, 8, info.GetInt1(x, y) > 50 ? 13 : 33), x, y);
                    }
                    else if (effectType == EffectType.HSLCorrection)
                    {
                        // The hue steps with the product (1+x)(1+y) divided over the grid. For a
                        // 4x4 grid with hue 0, cell (0,0) gets 360/16 = 22 and cell (3,3) gets 360
                        // % 360 = 0. Cells outside the grid go past 360 before the modulo wraps
                        // them.
                        info.SetInt1(((hue) + ((1 + x) * (1 + y) * 360 / (width * height))) % 360, x, y);
                    }
                    else if (effectType == EffectType.ColorCorrection2)
                    {
                        // Gives a hue shift centred on zero: -180 plus the random draw.
                        info.SetInt1(-180 + Utility.Rand(rand, 361), x, y);
                    }
                    else if (effectType == EffectType.NeonArt || effectType == EffectType.UnsharpMask || effectType == EffectType.Threshold)
                    {
                        info.SetColor1(ColorSpace.PMS.RandomColor(rand, true), x, y);
                        info.SetColor2(ColorSpace.PMS.RandomColor(rand, true), x, y);
                    }
                }
            }
        }
        #endregion

        #region public override IFilter Clone()
        public override IFilter Clone()
        {
            return Clone(new Panels(effectType));
        }
        #endregion

        #region public override int GetParamCount()
        /// <summary>
        /// There are nine presets, addressed by SetParam and GetParamName with index 0 to 8.
        /// </summary>
        public override int GetParamCount()
        {
            return 9;
        }
        #endregion

        #region public override void SetParam(int index)
        public override void SetParam(int index)
        {
            // Preset k gives a square grid of k+2 cells per side. The gap is 5 pixels for k 0-2, 2
            // for k 3-6 and 1 for k 7-8, so index 4 is 6x6 with a gap of 2.
            info.Int1 = 2 + index;
            info.Int2 = 2 + index;
            info.Int3 = 5;
            if (index > 2)
            {
                info.Int3 = 2;
            }
            if (index > 6)
            {
                info.Int3 = 1;
            }
        }
        #endregion

        #region public override string GetParamName(int language, int index)
        public override string GetParamName(int language, int index)
        {
            // SetParam overwrites Int1 to Int3 on this instance, so asking for a name also selects
            // that preset. The label is then built from the changed info.
            SetParam(index);
            return info.TextInt12(language);
        }
        #endregion

        public Panels(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            int widthx = info.Int1;
            int heighty = info.Int2;
            int space = info.Int3;

            // The output adds one gap between neighbouring cells. For example, a 100x80 source in
            // a 3x2 grid with gap 5 becomes 110x85.
            Bitmap dstImg = MyImage.NewImage(srcImg, srcImg.Width + (widthx - 1) * space, srcImg.Height + (heighty - 1) * space, info.Color1);
            Graphics g = Graphics.FromImage(dstImg);
            Psychedelic psycho = null;
            Hue cp2 = null;
            HSLCorrection cp = null;
            NeonArt neon = null;
            UnsharpMask unsharp = null;
            Threshold threshold = null;

            // Only the sub-filter for the current effect type is created. It is created once and
            // reused for every cell, with that cell's values loaded each time.
            if (effectType == EffectType.Psyco)
            {
                psycho = new Psychedelic();
            }
            else if (effectType == EffectType.ColorCorrection2)
            {
                cp2 = new Hue();
            }
            else if (effectType == EffectType.HSLCorrection)
            {
                cp = new HSLCorrection();
            }
            else if (effectType == EffectType.NeonArt)
            {
                neon = new NeonArt();
            }
            else if (effectType == EffectType.UnsharpMask)
            {
                unsharp = new UnsharpMask(EffectType.Unsharp);
                // These sub-filter settings stay fixed for every cell: Int1 is MAX_SIZE for
                // UnsharpMask and 128 for Threshold.
                unsharp.info.Int1 = MAX_SIZE;
            }
            else if (effectType == EffectType.Threshold)
            {
                threshold = new Threshold();
                threshold.info.Int1 = 128;
            }

            // The cell size is one more than the exact quotient so the cells cover the source. For
            // example, 100 pixels in 3 columns gives 34, and the last column takes the rest, 100 -
            // 68 = 32.
            int width = srcImg.Width / widthx + 1;
            int height = srcImg.Height / heighty + 1;

            Bitmap bmpSrc = null;
            Bitmap bmpc = null;
            for (int i = 0; i < heighty; i++)
            {
                for (int j = 0; j < widthx; j++)
                {
                    // The last column and row take whatever width or height remains. If that is
                    // zero or negative, the check below skips the cell.
                    int wx = (j == widthx - 1) ? srcImg.Width - j * width : width;
                    int hy = (i == heighty - 1) ? srcImg.Height - i * height : height;
                    if (wx > 0 && hy > 0)
                    {
                        bmpSrc = MyImage.Clone(srcImg, new Rectangle(j * width, i * height, wx, hy));

                        if (effectType == EffectType.Psyco)
                        {
                            // Per-cell values are looked up by (column, row).
                            psycho.info.Int1 = info.GetInt1(j, i);
                            psycho.info.Int2 = info.GetInt2(j, i);
                            bmpc = psycho.Apply(bmpSrc);
                        }
                        else if (effectType == EffectType.ColorCorrection2)
                        {
                            cp2.info.Int1 = info.GetInt1(j, i);
                            bmpc = cp2.Apply(bmpSrc);
                        }
                        else if (effectType == EffectType.HSLCorrection)
                        {
                            cp.info.Int1 = info.GetInt1(j, i);
                            bmpc = cp.Apply(bmpSrc);
                        }
                        else if (effectType == EffectType.NeonArt)
                        {
                            neon.Color1 = info.GetColor1(j, i);
                            neon.Color2 = info.GetColor2(j, i);
                            bmpc = neon.Apply(bmpSrc);
                        }
                        else if (effectType == EffectType.UnsharpMask)
                        {
                            unsharp.info.Color1 = info.GetColor1(j, i);
                            bmpc = unsharp.Apply(bmpSrc);
                        }
                        else if (effectType == EffectType.Threshold)
                        {
                            threshold.Color1 = info.GetColor1(j, i);
                            threshold.Color2 = info.GetColor2(j, i);
                            bmpc = threshold.Apply(bmpSrc);
                        }
                        else
                        {
                            // Any other effect type draws the cropped cell unchanged.
                            bmpc = bmpSrc;
                        }
                        if (bmpc != null)
                        {
                            // Each cell goes to its grid origin plus one gap per preceding column
                            // or row; the j > 0 and i > 0 tests only give zero for the first one.
                            // The drawn size is the size of the sub-filter's output.
                            g.DrawImage(bmpc, new Rectangle(j * width + ((j > 0) ? j * space : 0), i * height + ((i > 0) ? i * space : 0), bmpc.Width, bmpc.Height), 0, 0, bmpc.Width, bmpc.Height, GraphicsUnit.Pixel);
                            Utility.DisposeImage(ref bmpc);
                        }
                        Utility.DisposeImage(ref bmpSrc);
                    }
                }
            }
            // Only the one sub-filter that was created is non-null and gets disposed.
            if (psycho != null)
            {
                psycho.Dispose();
            }
            if (cp != null)
            {
                cp.Dispose();
            }
            if (cp2 != null)
            {
                cp2.Dispose();
            }
            if (neon != null)
            {
                neon.Dispose();
            }
            if (unsharp != null)
            {
                unsharp.Dispose();
            }
            if (threshold != null)
            {
                threshold.Dispose();
            }
            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, dstImg);
        }
        #endregion
    }
}
