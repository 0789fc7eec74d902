/*
 * Renders a grid of square cells sized from the source width and passes it, along with the source,
 * to ApplyBrush. Init registers a cell count, a random-color switch, a stretch switch and two
 * colors. RandomValues and the 40 presets of SetParam only write the info fields that Apply reads,
 * so they must run before Apply to change the result. Apply either paints Color2 over alternate
 * cells or paints every cell in its own random color.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PopArtLibrary
{
    public class Checkerboard : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Checkerboard;

            info.Initialize(effectType, /*swap*/true, true, true,
                new IntParameter(LanguageItem.SIZE, 8, 1, 200, LanguageItem.NORMALIZE, ""),
                new BoolParameter(LanguageItem.RANDOM_COLOR, false, LanguageItem.TOOLTIP_CHECKERBOARD_RANDOM),
                new BoolParameter(LanguageItem.STRETCH, false, LanguageItem.STRETCH_TOOLTIP),
                new ColorParameter(Color.Black, LanguageItem.COLOR1),
                new ColorParameter(Color.White, LanguageItem.COLOR2));
        }

        public override void RandomValues()
        {
            info.RandomValues(rand);

            // Int1 is the number of cells across the width, not a pixel size; Apply derives the
            // pixel size from it.
            info.Int1 = Utility.Rand(rand, 1, 20);
            // One color is dark and one is light so the checker pattern keeps its contrast; the
            // coin flip only decides which of the two gets the dark color.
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
        }

        public override IFilter Clone()
        {
            return base.Clone(new Checkerboard());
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
            // Presets 0-19 give plain checkers with 1 to 20 cells across and fresh colors. Presets
            // 20-39 give the same counts with random per-cell colors and leave the colors
            // unchanged.
            if (index < 20)
            {
                info.Int1 = 1 + index;
                info.Bool1 = false;
                info.Color1 = ColorSpace.PMS.RandomColor(rand, false);
                info.Color2 = ColorSpace.PMS.GetLightColor(rand);
            }
            else
            {
                info.Int1 = 1 + (index - 20);
                info.Bool1 = true;
            }
        }

        public override string GetParamName(int language, int index)
        {
            return info.TextInt1Bool1(language, 1, 1);
        }



        public Checkerboard() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width, h = srcImg.Height;
            // Cell edge in whole pixels, at least 1. For example, w=800 and Int1=8 give size=100.
            int size = Math.Max(1, w / info.Int1);
            // x counts cells across and y counts rows, keeping the aspect ratio. With 800x600 and
            // Int1=8, y = 8*600/800 = 6.
            int x = info.Int1, y = Math.Max(1, x * h / w);
            // Stretch makes the grid square using the larger count, so 8x6 becomes 8x8 and the
            // output is 800x800.
            if (info.Bool2)
                x = y = Math.Max(x, y);

            // The output is x*size by y*size and can be a few pixels narrower than the source. For
            // example, w=810 with Int1=8 gives size 101 and width 808.
            Bitmap dstImg = MyImage.NewImage(srcImg, x * size, y * size, info.Color1);
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(dstImg);
            graph.SmoothingMode = SmoothingMode.None;

            SolidBrush brush = new SolidBrush(info.Color2);
            // row walks horizontally and col walks vertically. Cells the loop leaves unpainted
            // keep what NewImage created with Color1.
            for (int row = 0; row < x; row++)
            {
                for (int col = 0; col < y; col++)
                {
                    if (info.Bool1)
                    {
                        brush.Color = ColorSpace.PMS.RandomColor(rand, false);

                        graph.FillRectangle(brush, row * size, col * size, size, size);
                    }
                    else
                    {
                        // Only cells whose indices sum to an odd number get Color2, which produces
                        // the alternating pattern.
                        if ((row + col) % 2 == 1)
                            graph.FillRectangle(brush, row * size, col * size, size, size);
                    }
                }
            }
            brush.Dispose();
            brush = null;
            graph.Dispose();
            graph = null;
            return ApplyBrush(srcImg, dstImg);
        }
    } // class Checkerboard

} // namespace PopArtLibrary
