/*
 * Fills a grid with clusters of nested circles or squares, in one of two variants chosen by the
 * effect type given to the constructor. The dots variant packs randomly sized square blocks into a
 * cell grid, marking taken cells in a bool array and handing each block to DrawShape. DrawShape
 * stacks shrinking shapes with a random start colour and a random offset direction. The other
 * variant draws one cluster per cell, with inner shapes shifted along a fixed or per-cell random
 * angle. Both cycle through Color2 to Color6 for the shapes, use Color1 as the background fill,
 * and finish through ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class RetroPopCircles : Filter
    {
        /// <summary>
        /// Init branches on effectType, so the constructor must set it before calling Init. The
        /// dots variant declares no angle or random-angle parameter; the other variant declares
        /// both.
        /// </summary>
        public override void Init()
        {
            if (effectType == EffectType.Retro_Pop_Circles_Dots)
            {
                info.Initialize(effectType, false, true, true, new IntParameter(LanguageItem.Effect_RADIUS, 100, 10, 1000, LanguageItem.LP_UNIT_PIXEL, "px"),
                    new IntParameter(LanguageItem.Effect_LEVELS, 5, 1, 20, LanguageItem.LP_NUM_LEVELS, ""),
                    null, null,
                    new BoolParameter(LanguageItem.Option_NO_BG_COLOR, false, LanguageItem.LP_NO_BG_COLOR),
                    new BoolParameter(LanguageItem.Effect_SHADOW_LEFT, false, LanguageItem.LP_SHADOWS_SHAPES),
                    null, null,
                    new ColorParameter(LanguageItem.Option_BACKGROUND_COLOR, Color.White, LanguageItem.LP_TIP_BACKGROUND_COLOR), new ColorParameter(Color.FromArgb(107, 74, 74), LanguageItem.LP_COLOR_1), new ColorParameter(Color.FromArgb(107, 201, 219), LanguageItem.LP_COLOR_2),
                    new ColorParameter(Color.FromArgb(221, 89, 0), LanguageItem.LP_COLOR_3), new ColorParameter(Color.FromArgb(186, 182, 110), LanguageItem.LP_COLOR_4), new ColorParameter(Color.FromArgb(128, 0, 0), LanguageItem.LP_COLOR_5), null);
            }
            else
            {
                info.Initialize(effectType, false, true, true,
                    new IntParameter(LanguageItem.Effect_RADIUS, 100, 10, 1000, LanguageItem.LP_UNIT_PIXEL, "px"),
                    new IntParameter(LanguageItem.Effect_LEVELS, 4, 1, 20, LanguageItem.LP_NUM_LEVELS, ""),
                    new IntParameter(LanguageItem.Effect_ANGLE, 45, 0, 360, LanguageItem.LP_ANGLE_DEGREES, ""),
                    null,
                    new BoolParameter(LanguageItem.Option_NO_BG_COLOR, false, LanguageItem.LP_NO_BG_COLOR),
                    new BoolParameter(LanguageItem.Effect_SHADOW_LEFT, false, LanguageItem.LP_SHADOWS_SHAPES),
                    new BoolParameter(LanguageItem.Option_RANDOM_ANGLE, false, LanguageItem.LP_RANDOM_ANGLE_PROPORTIONAL),
                    null,
                    new ColorParameter(LanguageItem.Option_BACKGROUND_COLOR, Color.FromArgb(75, 136, 52), LanguageItem.LP_TIP_BACKGROUND_COLOR), new ColorParameter(Color.FromArgb(142, 190, 133), LanguageItem.LP_COLOR_1), new ColorParameter(Color.FromArgb(255, 242, 112), LanguageItem.LP_COLOR_2),
                    new ColorParameter(Color.FromArgb(246, 162, 65), LanguageItem.LP_COLOR_3), new ColorParameter(Color.FromArgb(190, 65, 15), LanguageItem.LP_COLOR_4), new ColorParameter(Color.FromArgb(255, 255, 255), LanguageItem.LP_COLOR_5), null);
            }
        }

        public override void RandomValues()
        {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 50, 151);  // 100
            info.Int2 = Utility.Rand(rand, 1, 10); // 4
            // Bool1 uses a threshold of 90 out of 100 while Bool2 and Bool3 use 75, so keeping the
            // source as background comes up least often; colours are redrawn last.
            info.Bool1 = Utility.Rand(rand, 100) > 90;
            info.Bool2 = Utility.Rand(rand, 100) > 75;
            info.Bool3 = Utility.Rand(rand, 100) > 75;
            RandomColors();
        }

        public override IFilter Clone()
        {
            // Passes effectType so the clone is initialised as the same variant.
            return base.Clone(new RetroPopCircles(effectType));
        }

        public override int GetParamCount()
        {
            return 40;
        }

        public override int GetParamMainIndex()
        {
            return 5;
        }

        public override void SetParam(int index)
        {
            // Indices 0 to 19 give radius 40 to 116 in steps of 4 drawn as circles; indices 20 to
            // 39 give the same radii drawn as squares. Keeping the source is always off here, and
            // colours are redrawn for each entry.
            if (index < 20)
            {
                info.Int1 = 40 + 4 * index;
                info.Bool2 = false;
            }
            else
            {
                info.Int1 = 40 + 4 * (index - 20);
                info.Bool2 = true;
            }
            info.Bool1 = false;
            RandomColors();
        }

        public override string GetParamName(int language, int index)
        {
            return info.TextInt1Bool1(language, 1, 2);
        }

        public RetroPopCircles(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        /// <summary>
        /// One of Color1 and Color2 is dark and the other light, in random order, so the background
        /// and the first shape colour contrast. Color3 and Color6 are unrestricted, Color4 is dark
        /// and Color5 is light.
        /// </summary>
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
            Bitmap dstImg;
            // Five shape colours, Color2 to Color6; Color1 is left out because it serves as the
            // background fill.
            Color[] colors = new Color[] { info.Color2, info.Color3, info.Color4, info.Color5, info.Color6 };
            if (effectType == EffectType.Retro_Pop_Circles_Dots)
            {
                // Dots use a quarter of Int1 as cell size and a third of that as the gap: Int1 =
                // 100 gives 25-pixel cells with gaps of about 8.3 pixels.
                int radius = Math.Max(1, info.Int1 / 4);
                float wD = (float)radius / 3;
                int dotsX = Math.Max(1, width / radius);
                // dotsY follows the image's aspect ratio from dotsX rather than dividing height by
                // the radius; on 800 x 600 with 25-pixel cells that gives 32 x 24 cells.
                int dotsY = Math.Max(1, (dotsX * height) / width);

                // With Bool1 the source itself becomes the background; otherwise a new image the
                // size of the source is filled with Color1.
                if (info.Bool1)
                {
                    dstImg = (Bitmap)srcImg.Clone();
                }
                else
                {
                    dstImg = MyImage.NewImage(srcImg, info.Color1);
                }
                Graphics g = Graphics.FromImage(dstImg);
                // Bool2 switches to square shapes, and anti-aliasing is turned off for them.
                g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;

                float wD2 = wD / 2;
                SolidBrush sb1 = new SolidBrush(info.Color1);
                SolidBrush sb2 = new SolidBrush(info.Color2);
                // test marks cells already covered, so later blocks never overlap earlier ones.
                bool[,] test = new bool[dotsX, dotsY];
                for (int i = 0; i < dotsX; i++)
                {
                    for (int j = 0; j < dotsY; j++)
                    {
                        if (!test[i, j])
                        {
                            // The block side is clipped to stay inside the grid, so near the right
                            // or bottom edge it can shrink to one cell, for example at column 31
                            // of 32.
                            int count = Utility.Rand(rand, 3, 2);
                            if (i + count > dotsX)
                            {
                                count = dotsX - i;
                            }
                            if (j + count > dotsY)
                            {
                                count = dotsY - j;
                            }
                            bool work = true;
                            // Shrinks the count x count block while any of its cells is taken. A
                            // shape is drawn when the last check found every cell free, or as a
                            // single cell.
                            while (count > 1 && work != false)
                            {
                                work = false;
                                for (int k = i; k < i + count; k++)
                                {
                                    for (int l = j; l < j + count; l++)
                                    {
                                        if (test[k, l])
                                        {
                                            work = true;
                                            break;
                                        }
                                    }
                                }
                                if (work)
                                {
                                    count--;
                                }
                            }
                            // A block is drawn with its top-left at the cell corner plus half the
                            // gap, and with side count * radius minus the gap. With 25-pixel
                            // cells, a 2 x 2 block at cell (0, 0) starts at 4.17 and is 41.7
                            // pixels across.
                            if (!work || count == 1)
                            {
                                DrawShape(g, colors, (float)i * radius + wD2, (float)j * radius + wD2, (float)count * radius - wD);
                                // Every cell of the drawn block is marked so that the scan skips
                                // it.
                                for (int k = i; k < i + count; k++)
                                {
                                    for (int l = j; l < j + count; l++)
                                    {
                                        if (k >= 0 && k < dotsX && l >= 0 && l < dotsY)
                                        {
                                            test[k, l] = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                sb1.Dispose();
                sb1 = null;
                sb2.Dispose();
                sb2 = null;
                g.Dispose();
                g = null;
            }
            else
            {
                // Circles use Int1 itself as cell size and a tenth of it as the gap: Int1 = 100
                // gives 90-pixel shapes with a 5-pixel margin on each side.
                int radius = Math.Max(1, info.Int1);
                float wD = (float)radius / 10;
                int dotsX = Math.Max(1, width / radius);
                int dotsY = Math.Max(1, (dotsX * height) / width);
                if (info.Bool1)
                {
                    dstImg = (Bitmap)srcImg.Clone();
                }
                else
                {
                    // The new canvas is cropped to whole cells: on 800 x 600 with Int1 = 150 that
                    // is 5 x 3 cells, or 750 x 450 pixels. With Bool1 the cloned source keeps its
                    // full size instead.
                    dstImg = MyImage.NewImage(srcImg, dotsX * radius, dotsY * radius, info.Color1);
                }
                Graphics g = Graphics.FromImage(dstImg);
                g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;
                float wD2 = wD / 2;

                SolidBrush sb = new SolidBrush(info.Color2);
                for (int i = 0; i < dotsX; i++)
                {
                    for (int j = 0; j < dotsY; j++)
                    {
                        // Every cell starts from colors[0], Color2, so all cells share the same
                        // colour sequence.
                        int colorIndex = 0;
                        sb.Color = colors[colorIndex];

                        float diaD = (float)radius - wD;
                        float diaD2 = diaD / 2;
                        RectangleF rect = new RectangleF((float)i * radius + wD2, (float)j * radius + wD2, diaD, diaD);
                        // Bool2 replaces each FillEllipse with Utility.FillClearRectangle on the
                        // same bounding rectangle, in both variants.
                        if (info.Bool2)
                        {
                            Utility.FillClearRectangle(g, sb, rect);
                        }
                        else
                        {
                            g.FillEllipse(sb, rect);
                        }

                        // With one level only the outer shape is drawn. Each inner shape loses a
                        // further 1/Int2 of the diameter, and its centre moves against the angle's
                        // direction. For radius 100, 4 levels and angle 45, the centres move about
                        // -6, -12 and -18 pixels on each axis, with diameters 67.5, 45 and 22.5.
                        if (info.Int2 != 1)
                        {
                            double angle;
                            if (info.Bool3)
                            {
                                angle = Utility.Rand(rand, 360) * Math.PI / 180;
                            }
                            else
                            {
                                angle = (float)info.Int3 * Math.PI / 180;
                            }
                            float xM = rect.X + diaD2, yM = rect.Y + diaD2;
                            float xD = (float)(-diaD2 * Math.Cos(angle) * 3 / 4), yD = (float)(-diaD2 * Math.Sin(angle) * 3 / 4);
                            // Squares move only half as far as circles for the same angle.
                            if (info.Bool2)
                            {
                                xD /= 2;
                                yD /= 2;
                            }
                            for (int k = 0; k < info.Int2 - 1; k++)
                            {
                                float factor = (float)(k + 1) / info.Int2;
                                rect = Utility.RectangleFromCenter(xM + xD * factor, yM + yD * factor, diaD - diaD * factor);
                                // Colours advance one per level and wrap after the fifth, so a
                                // sixth shape reuses Color2.
                                colorIndex++;
                                if (colorIndex == colors.Length)
                                    colorIndex = 0;
                                sb.Color = colors[colorIndex];
                                if (info.Bool2)
                                {
                                    Utility.FillClearRectangle(g, sb, rect);
                                }
                                else
                                {
                                    g.FillEllipse(sb, rect);
                                }
                            }
                        }
                    }
                }
                sb.Dispose();
                sb = null;
                g.Dispose();
                g = null;
            }
            return ApplyBrush(srcImg, dstImg);
        }

        /// <summary>
        /// Draws one cluster with top-left (x, y) and side dia. A null colour list falls back to
        /// Color2 to Color6. Any exception raised while drawing is caught and ignored, so the grid
        /// loop in Apply goes on.
        /// </summary>
        public void DrawShape(Graphics g, Color[] colors, float x, float y, float dia)
        {
            try
            {
                if (colors == null)
                {
                    colors = new Color[5];
                    colors[0] = info.Color2;
                    colors[1] = info.Color3;
                    colors[2] = info.Color4;
                    colors[3] = info.Color5;
                    colors[4] = info.Color6;
                }

                SolidBrush sb1 = new SolidBrush(info.Color1);
                SolidBrush sb = new SolidBrush(info.Color2);
                g.SmoothingMode = info.Bool2 ? SmoothingMode.None : SmoothingMode.AntiAlias;

                // The start colour is random for each cluster, unlike the circles variant, which
                // always starts at colors[0].
                int colorIndex = Utility.Rand(rand, colors.Length);
                sb.Color = colors[colorIndex];

                float dia2 = dia / 2;
                RectangleF rect = new RectangleF(x, y, dia, dia);
                if (info.Bool2)
                {
                    Utility.FillClearRectangle(g, sb, rect);
                }
                else
                {
                    g.FillEllipse(sb, rect);
                }

                // With one level only the outer shape is drawn.
                if (info.Int2 == 1)
                {
                    return;
                }

                // The offset angle is drawn anew for every cluster, whatever Int3 and Bool3 hold.
                double angle = Utility.Rand(rand, 360) * Math.PI / 180;
                float xM = rect.X + dia2, yM = rect.Y + dia2;
                float xD = (float)(-dia2 * Math.Cos(angle) * 3 / 4), yD = (float)(-dia2 * Math.Sin(angle) * 3 / 4);
                if (info.Bool2)
                {
                    xD /= 2;
                    yD /= 2;
                }
                for (int k = 0; k < info.Int2 - 1; k++)
                {
                    float factor = (float)(k + 1) / info.Int2;
                    rect = Utility.RectangleFromCenter(xM + xD * factor, yM + yD * factor, dia - dia * factor);
                    // The first and fifth inner shapes use Color1, the background fill, while the
                    // others continue the colour cycle from the random start. In square mode these
                    // two are filled with FillRectangle rather than FillClearRectangle.
                    if (k == 0 || k == 4)
                    {
                        if (info.Bool2)
                        {
                            g.FillRectangle(sb1, rect);
                        }
                        else
                        {
                            g.FillEllipse(sb1, rect);
                        }
                    }
                    else
                    {
                        colorIndex++;
                        if (colorIndex == colors.Length)
                            colorIndex = 0;
                        sb.Color = colors[colorIndex];
                        if (info.Bool2)
                        {
                            Utility.FillClearRectangle(g, sb, rect);
                        }
                        else
                        {
                            g.FillEllipse(sb, rect);
                        }
                    }
                }

                sb.Dispose();
                sb = null;
                sb1.Dispose();
                sb1 = null;
            }
            catch
            {
            }
        }
    }
}
