/*
 * Fills an image with packed concentric circle or square targets drawn from a five-color palette.
 * Apply chooses a base image, either a new Color1 canvas or, when only Bool1 is set, a copy of the
 * source, and then runs one or more packing passes. Each pass lays a cell grid over the image,
 * claims free square blocks and calls DrawShape for each block. DrawShape uses Color1 for the
 * "hole" rings and Color2..Color6 as the palette, and Bool2 switches the shapes from ellipses to
 * rectangles. RandomValues, SetParam and RandomColors only set info fields that Apply and
 * DrawShape read later.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PopArtLibrary
{
    public class ColoredCircles : Filter
    {
        public override void Init()
        {
            effectType = EffectType.ColoredCircles;

            info.Initialize(effectType, /*swap=*/true, true, true,
                new IntParameter(LanguageItem.DIAMETER, 100, 10, 1000, LanguageItem.PERCENTAGE, "px"),
                null, null, null,
                new BoolParameter(LanguageItem.VERTICAL, false, LanguageItem.TOOLTIP_VERTICAL),
                new BoolParameter(LanguageItem.RANDOM_SHAPE, false, LanguageItem.TOOLTIP_RANDSHAPE),
                new BoolParameter(LanguageItem.RESIZE, false, LanguageItem.TOOLTIP_RESIZE),
                null,
                new ColorParameter(LanguageItem.BACKGROUND, Color.White, LanguageItem.TOOLTIP_BACKGROUND),
                new ColorParameter(Color.FromArgb(0, 114, 153), LanguageItem.COLOR1),
                new ColorParameter(Color.FromArgb(186, 216, 10), LanguageItem.COLOR2),
                new ColorParameter(Color.FromArgb(255, 128, 0), LanguageItem.COLOR3),
                new ColorParameter(Color.FromArgb(153, 0, 0), LanguageItem.COLOR4),
                new ColorParameter(Color.FromArgb(255, 255, 128), LanguageItem.COLOR5),
                null);
        }

        public override void RandomValues()
        {
            info.RandomValues(rand);

            // Int1 is the nominal shape size; Apply divides it by 6 to get the grid pitch.
            info.Int1 = Utility.Rand(rand, 50, 151);
            info.Bool1 = Utility.Rand(rand, 100) > 90;
            info.Bool2 = Utility.Rand(rand, 100) > 75;
            info.Bool3 = Utility.Rand(rand, 100) > 50;

            RandomColors();
        }

        public override IFilter Clone()
        {
            return base.Clone(new ColoredCircles());
        }

        public override int GetParamCount()
        {
            return 10 * 3;
        }

        public override int GetParamMainIndex()
        {
            return 5;
        }

        public override void SetParam(int index)
        {
            // The 30 presets form three groups of ten, each with Int1 from 50 to 95 in steps of 5.
            // The groups are single-pass circles, layered circles (Bool3) and squares (Bool2). For
            // example, index 23 gives Int1=65 with squares.
            if (index < 10)
            {
                info.Int1 = 50 + 5 * index;
                info.Bool2 = false;
                info.Bool3 = false;
            }
            else if (index < 20)
            {
                info.Int1 = 50 + 5 * (index - 10);
                info.Bool2 = false;
                info.Bool3 = true;
            }
            else
            {
                info.Int1 = 50 + 5 * (index - 20);
                info.Bool2 = true;
                info.Bool3 = false;
            }
            // Presets always clear Bool1, so every preset draws on a fresh background instead of
            // the source copy.
            info.Bool1 = false;

            RandomColors();
        }

        public override string GetParamName(int language, int index)
        {
            return info.TextInt1Bool2(language, 1, 2, 3);
        }


        public ColoredCircles() { Init(); }

        public override void RandomColors()
        {
            // Color1 and Color2 always differ in lightness because one is dark and the other
            // light. Color1 is the background and the hole color, and Color2 is the first palette
            // entry.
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
            Bitmap dstImg;
            // Bool3 takes precedence, so Bool1 is ignored in this branch.
            if (info.Bool3)
            {
                dstImg = MyImage.NewImage(srcImg, info.Color1);
                dstImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
                // The first three passes draw on the upside-down canvas with growing sizes, each
                // at least 20. For example, Int1=60 gives 30, 40 and 60.
                Apply(dstImg, Math.Max(20, info.Int1 / 2));
                Apply(dstImg, Math.Max(20, info.Int1 * 2 / 3));
                Apply(dstImg, info.Int1);
                dstImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
                // After the canvas is turned back, two sparse passes (skip=true) scatter further
                // shapes over the earlier layers.
                Apply(dstImg, Math.Max(20, info.Int1 * 2 / 3), true);
                Apply(dstImg, info.Int1, true);
            }
            else
            {
                if (info.Bool1)
                {
                    dstImg = (Bitmap)srcImg.Clone();
                    Apply(dstImg, info.Int1);
                }
                else
                {
                    dstImg = MyImage.NewImage(srcImg, info.Color1);
                    Apply(dstImg, info.Int1);
                }
            }
            return ApplyBrush(srcImg, dstImg);
        }

        /// <summary>
        /// Runs a dense pass in which every free cell may start a shape.
        /// </summary>
        public void Apply(Bitmap dstImg, int Int1)
        {
            Apply(dstImg, Int1, false);
        }

        public void Apply(Bitmap dstImg, int Int1, bool skip)
        {
            int w = dstImg.Width, h = dstImg.Height;

            // Grid pitch in pixels. Int1=100 gives gap=16, padding about 5.33 and a half-padding
            // of about 2.67 on each side of a shape.
            int gap = Math.Max(1, Int1 / 6);
            float padding = gap / 3f;
            // x counts columns across and y counts rows, keeping the aspect ratio. For example,
            // 800x600 with gap 16 gives 50x37.
            int x = Math.Max(1, w / gap);
            int y = Math.Max(1, x * h / w);

            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(dstImg);

            float padd = padding / 2;

            Color[] colorList = new Color[5];
            colorList[0] = info.Color2;
            colorList[1] = info.Color3;
            colorList[2] = info.Color4;
            colorList[3] = info.Color5;
            colorList[4] = info.Color6;

            // paint marks grid cells already covered by a shape so that blocks in one pass never
            // overlap. Each pass starts with an empty grid.
            bool[,] paint = new bool[x, y];
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    // In sparse mode a free cell starts a shape only when the random draw is 25 or
                    // less.
                    if (!paint[i, j] && (!skip || Utility.Rand(rand, 100) <= 25))
                    {
                        // The block edge starts at the random size and is clipped so the block
                        // stays inside the grid.
                        int xx = Utility.Rand(rand, 3, 4);
                        if (i + xx > x)
                            xx = x - i;
                        if (j + xx > y)
                            xx = y - j;

                        bool loop = true;
                        // The block shrinks by one while any of its cells is already painted.
                        while (xx > 1 && loop)
                        {
                            loop = false;
                            for (int row = i; row < i + xx; ++row)
                            {
                                for (int col = j; col < j + xx; ++col)
                                {
                                    if (paint[row, col])
                                        loop = true;
                                }
                            }
                            if (loop)
                                xx--;
                        }
                        // If the block starts at size 1 or has to shrink to 1, loop is still true
                        // and the cell is skipped. As a result, shapes only cover blocks of 2 or
                        // more cells.
                        if (loop)
                            continue;

                        // The shape is inset by half the padding, so neighbouring shapes keep a
                        // gap of one padding between them.
                        DrawShape(graph, colorList,
                            i * gap + padd, j * gap + padd, xx * gap - padding);

                        // Marks the whole block as covered so later cells in this pass cannot
                        // start a shape over it.
                        for (int row = i; row < i + xx; ++row)
                        {
                            for (int col = j; col < j + xx; ++col)
                            {
                                if (row >= 0 && row < x && col >= 0 && col < y)
                                    paint[row, col] = true;
                            }
                        }
                    }
                }
            }
            graph.Dispose();
            graph = null;
        }

        public void DrawShape(System.Drawing.Graphics g, Color[] colors, float x, float y, float dia)
        {
            try
            {
                // When no palette is passed in, it is built from Color2..Color6, in the same order
                // Apply uses.
                if (colors == null)
                {
                    colors = new Color[5];
                    colors[0] = info.Color2;
                    colors[1] = info.Color3;
                    colors[2] = info.Color4;
                    colors[3] = info.Color5;
                    colors[4] = info.Color6;
                }
                SolidBrush b1 = new SolidBrush(info.Color2);
                // b2 uses the background color and draws rings that look like holes.
                SolidBrush b2 = new SolidBrush(info.Color1);

                g.SmoothingMode = (info.Bool2) ?
                                    SmoothingMode.None :
                                    SmoothingMode.AntiAlias;

                // The outer shape gets a random palette color, and cIdx is kept so later rings can
                // step through the palette from it.
                int cIdx = Utility.Rand(rand, colors.Length);
                b1.Color = colors[cIdx];
                float r = dia / 2;
                RectangleF rect = new RectangleF(x, y, dia, dia);

                if (info.Bool2)
                    Utility.FillClearRectangle(g, b1, rect);
                else
                    g.FillEllipse(b1, rect);

                float xx = rect.X + r;
                float yy = rect.Y + r;

                int count = 6; // 圓的數量
                Color clr2 = colors[Utility.Rand(rand, colors.Length)];

                // Six inner layers shrink by 1/7 of dia each. dia=70 gives diameters 60, 50, 40,
                // 30, 20 and 10, all around the same center.
                for (int i = 0; i < count; i++)
                {
                    float percentage = (i + 1f) / (count + 1);
                    rect = Utility.RectangleFromCenter(xx, yy, dia - dia * percentage);

                    // On high draws a ring takes the background color. Otherwise it takes either
                    // the next palette color, wrapping at the end, or a second fixed random color,
                    // clr2.
                    if (Utility.Rand(rand, 100) > 80)
                    {
                        if (info.Bool2)
                            g.FillRectangle(b2, rect);
                        else
                            g.FillEllipse(b2, rect);
                    }
                    else
                    {
                        if (Utility.Rand(rand, 100) > 50)
                        {
                            cIdx++;
                            if (cIdx == colors.Length)
                                cIdx = 0;
                            b1.Color = colors[cIdx];
                        }
                        else
                            b1.Color = clr2;

                        if (info.Bool2)
                            Utility.FillClearRectangle(g, b1, rect);
                        else
                            g.FillEllipse(b1, rect);
                    }
                }
                b1.Dispose(); b1 = null;
                b2.Dispose(); b2 = null;
            }
            catch { }
        }

    } // class ColoredCircles

} // namespace PopArtLibrary
