/*
 * Covers the image with a grid of circles or squares of mixed sizes, each spanning a square block
 * of cells, on a new image in Color1 or a copy of the source. Apply records taken cells in a
 * boolean grid and walks it column by column. For each free cell it picks a random block size,
 * shrinks it until it fits among the blocks already placed, draws it in a random palette color and
 * marks its cells. A second pass draws a one-cell shape on any cell still unmarked, and the bitmap
 * then goes to ApplyBrush.
 */
using ColorSpace;
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class RandomSizedDots : Filter
    {
        public override void Init()
        {
            base.effectType = EffectType.RandomSizedDots;
            // Int1 is the column count and Int2 the largest block size in cells. Bool1 draws over
            // the source and Bool2 switches from circles to squares. Color1 is the background and
            // Color2 to Color6 form the dot palette.
            base.info.Initialize(this.effectType, true, true, true, new IntParameter((LanguageItem)756, 50, 1, 200, (LanguageItem)228, ""), new IntParameter((LanguageItem)1373, 5, 1, 20, (LanguageItem)1372, ""), (IntParameter)null, (IntParameter)null, new BoolParameter((LanguageItem)1007, false, (LanguageItem)646), new BoolParameter((LanguageItem)1375, false, (LanguageItem)572), (BoolParameter)null, (BoolParameter)null, new ColorParameter((LanguageItem)714, Color.FromArgb(107, 48, 33), (LanguageItem)150), new ColorParameter(Color.FromArgb(0, 178, 160), (LanguageItem)206), new ColorParameter(Color.FromArgb(252, 7, 79), (LanguageItem)207), new ColorParameter(Color.FromArgb(249, 224, 140), (LanguageItem)208), new ColorParameter(Color.FromArgb(0, 128, 128), (LanguageItem)209), new ColorParameter(Color.FromArgb(0, 0, 0), (LanguageItem)210), (ColorParameter)null);
        }

        public override void RandomValues()
        {
            base.info.RandomValues(base.rand);
            // The column count starts at 11, and the block size is capped both by 10 and by the
            // column count. The source overlay needs a roll above 90 and squares a roll above 75.
            base.info.Int1 = 11 + Utility.Rand(base.rand, 90);
            base.info.Int2 = Utility.Rand(base.rand, 1, Math.Min(10, base.info.Int1));
            base.info.Bool1 = (Utility.Rand(base.rand, 100) > 90);
            base.info.Bool2 = (Utility.Rand(base.rand, 100) > 75);
            this.RandomColors();
        }

        public override IFilter Clone()
        {
            return base.Clone(new RandomSizedDots());
        }

        public override int GetParamCount()
        {
            return 40;
        }

        public override int GetParamMainIndex()
        {
            return 7;
        }

        public override void SetParam(int index)
        {
            // Indices 0 to 19 give circles and 20 to 39 squares, with Int1 = 4 + 2 × (index mod
            // 20), so 4 to 42 columns, and a fixed block size of 4. Example: index 25 gives 14
            // columns of squares, and main preset 7 gives 18 columns of circles.
            if (index < 20)
            {
                base.info.Int1 = 4 + 2 * index;
                base.info.Bool2 = false;
            }
            else
            {
                base.info.Int1 = 4 + 2 * (index - 20);
                base.info.Bool2 = true;
            }
            base.info.Int2 = 4;
            base.info.Bool1 = false;
            this.RandomColors();
        }

        public override string GetParamName(int language, int index)
        {
            return base.info.TextInt1Bool1(language, 1, 3);
        }

        public RandomSizedDots()
        {
            this.Init();
        }

        public override void RandomColors()
        {
            // A coin flip decides between a dark background with a light first dot color and the
            // reverse.
            if (Utility.Rand(base.rand, 100) > 50)
            {
                base.info.Color1 = PMS.GetDarkColor(base.rand);
                base.info.Color2 = PMS.GetLightColor(base.rand);
            }
            else
            {
                base.info.Color1 = PMS.GetLightColor(base.rand);
                base.info.Color2 = PMS.GetDarkColor(base.rand);
            }
            base.info.Color3 = PMS.RandomColor(base.rand, true);
            base.info.Color4 = PMS.GetDarkColor(base.rand);
            base.info.Color5 = PMS.GetLightColor(base.rand);
            base.info.Color6 = PMS.RandomColor(base.rand, true);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Cell size depends only on the image width. Rows follow from the aspect ratio by
            // integer division, with at least one row. Example: 800 × 500 with 16 columns gives 50
            // px cells and 10 rows.
            float cellSize = Math.Max(1f, (float)width / (float)base.info.Int1);
            float gap = cellSize / 4f;
            int columns = base.info.Int1;
            int rows = Math.Max(1, columns * height / width);
            Bitmap bitmap;
            if (base.info.Bool1)
            {
                bitmap = (Bitmap)srcImg.Clone();
            }
            else
            {
                bitmap = MyImage.NewImage(srcImg, base.info.Color1);
            }
            Graphics graphics = Graphics.FromImage(bitmap);
            // Squares get no anti-aliasing and a gap of half a cell; circles keep the quarter-cell
            // gap.
            if (base.info.Bool2)
            {
                graphics.SmoothingMode = SmoothingMode.None;
                gap = cellSize / 2f;
            }
            else
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
            }
            // Half the gap on each side centres a shape in its block. Example: 50 px cells with
            // circles give gap 12.5 and offset 6.25, so a 2-cell circle at column 3, row 1 is
            // drawn at (156.25, 56.25) with diameter 87.5.
            float offset = gap / 2f;
            SolidBrush solidBrush = new SolidBrush(base.info.Color2);
            Color[] colors = new Color[]
            {
                base.info.Color2,
                base.info.Color3,
                base.info.Color4,
                base.info.Color5,
                base.info.Color6
            };
            // A cell is marked once a drawn block covers it, and marked cells are skipped in both
            // passes.
            bool[,] used = new bool[columns, rows];
            for (int i = 0; i < columns; i++)
            {
                int j = 0;
                while (j < rows)
                {
                    if (!used[i, j])
                    {
                        int maxSize = base.info.Int2;
                        float size;
                        // Sometimes the size comes from the upper half: maxSize / 2 in floating
                        // point plus a random integer. An odd maxSize gives a fractional size,
                        // e.g. 5 yields 2.5 plus the roll.
                        if (maxSize > 1 && Utility.Rand(base.rand, 100) > 75)
                        {
                            size = (float)maxSize / 2f + (float)Utility.Rand(base.rand, 1 + maxSize / 2);
                        }
                        else
                        {
                            size = (float)Utility.Rand(base.rand, 1, maxSize);
                        }
                        // Clipping to the grid keeps every k and l used in the overlap loops
                        // inside the array.
                        if (i + size > (float)columns)
                        {
                            size = (float)columns - (float)i;
                        }
                        if (j + size > (float)rows)
                        {
                            size = (float)rows - (float)j;
                        }
                        bool overlap = true;
                        // Shrinks the block one cell at a time until its square of cells is free
                        // or it is down to one cell. With a fractional size the loops test
                        // ceil(size) cells per side.
                        while (size > 1f && overlap)
                        {
                            overlap = false;
                            for (int k = i; k < i + size; k++)
                            {
                                for (int l = j; l < j + size; l++)
                                {
                                    if (used[k, l])
                                    {
                                        overlap = true;
                                        break;
                                    }
                                }
                            }
                            if (overlap)
                            {
                                size = Math.Max(1f, size - 1f);
                            }
                        }
                        solidBrush.Color = colors[Utility.Rand(base.rand, colors.Length)];
                        if (base.info.Bool2)
                        {
                            // The drawn square or circle spans size cells minus one gap, so a
                            // fractional size draws a partial block.
                            graphics.FillRectangle(solidBrush, (float)i * cellSize + offset, (float)j * cellSize + offset, size * cellSize - gap, size * cellSize - gap);
                        }
                        else
                        {
                            graphics.FillEllipse(solidBrush, (float)i * cellSize + offset, (float)j * cellSize + offset, size * cellSize - gap, size * cellSize - gap);
                        }
                        // Marks the cells the block covers, ceil(size) per side, so later blocks
                        // cannot overlap it.
                        for (int k = i; k < i + size; k++)
                        {
                            for (int l = j; l < j + size; l++)
                            {
                                if (k >= 0 && k < columns && l >= 0 && l < rows)
                                {
                                    used[k, l] = true;
                                }
                            }
                        }
                    }
                    j++;
                }
            }
            // Any cell the first pass left unmarked gets a single-cell shape here.
            for (int i = 0; i < columns; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    if (!used[i, j])
                    {
                        solidBrush.Color = colors[Utility.Rand(base.rand, colors.Length)];
                        if (base.info.Bool2)
                        {
                            graphics.FillRectangle(solidBrush, (float)i * cellSize + offset, (float)j * cellSize + offset, cellSize - gap, cellSize - gap);
                        }
                        else
                        {
                            graphics.FillEllipse(solidBrush, (float)i * cellSize + offset, (float)j * cellSize + offset, cellSize - gap, cellSize - gap);
                        }
                    }
                }
            }
            solidBrush.Dispose();
            solidBrush = null;
            graphics.Dispose();
            graphics = null;
            return base.ApplyBrush(srcImg, bitmap);
        }
    }
}
