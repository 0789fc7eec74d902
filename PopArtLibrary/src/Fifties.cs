/*
 * Tiles the image with one of seven retro patterns chosen by List1, using the five colors in info.
 * Int1 sets how many tiles span the width and therefore the tile size. Bool1 makes the output a
 * square of the source width instead of matching the source height. Apply draws the chosen pattern
 * with five brushes through three DrawCircle overloads: a nine-layer striped arch, a single inset
 * arch layer, and a half-size circle with a strip beside it. SetParam's 42 presets combine six
 * tile counts with the seven patterns.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PopArtLibrary
{
    public class Fifties : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Fifties;

            info.Initialize(effectType, /*swap*/false, true, true,
                new IntParameter[] { new IntParameter(LanguageItem.COLOR_COUNT, 6, 1, 100, LanguageItem.NORMALIZE, "") },
                new BoolParameter[] { new BoolParameter(LanguageItem.RANDOM_SIZE, false, LanguageItem.RANDOMCOLOR) },
                new ColorParameter[] {
                    new ColorParameter(Color.White, LanguageItem.COLOR1),
                    new ColorParameter(Color.FromArgb(246,145,27), LanguageItem.COLOR2),
                    new ColorParameter(Color.FromArgb(253,192,13), LanguageItem.COLOR3),
                    new ColorParameter(Color.FromArgb(200,218,41), LanguageItem.COLOR4),
                    new ColorParameter(Color.FromArgb(162, 59, 26), LanguageItem.COLOR5) },
                new ListParameter[] { new ListParameter(LanguageItem.OPTION, 0, 0, 6, LanguageItem.OPTIONS, "") });
        }

        public override void RandomValues()
        {
            info.RandomValues(rand);

            info.Int1 = Utility.Rand(rand, 1, 10);
            info.Bool1 = Utility.Rand(rand, 100) > 90;

            // The random palette goes straight into the five color parameters, so Color1..Color5
            // change together.
            Color[] colors = ColorSpace.MyPaletteList.RandomPalette(rand, 5);
            for (int i = 0; i < 5; i++)
                info.colorPar[i].Value = colors[i];
        }

        public override IFilter Clone()
        {
            return base.Clone(new Fifties());
        }

        public override int GetParamCount()
        {
            return 6 * 7;
        }

        public override int GetParamMainIndex()
        {
            return 3;
        }

        public override void SetParam(int index)
        {
            // Each preset first randomizes everything, then fixes the tile count to 1-6 from index
            // % 6 and the pattern to 0-6 from index / 6. For example, index 20 gives Int1=3 with
            // pattern 3.
            info.RandomValues(rand);
            info.Int1 = 1 + index % 6;
            info.Bool1 = false;
            info.List1 = index / 6;
        }

        public override string GetParamName(int language, int index)
        {
            // The name shows the option label and the pattern number only, not the tile count.
            return ((FilterParameter)info.listPar[0]).GetName(language) + " = " + (index / 6);
        }


 
        public Fifties() { Init(); }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width, h = srcImg.Height;
            int x = info.Int1, y = x;
            // Tile edge as a float, at least 1. For example, w=600 and Int1=6 give size=100.
            float size = Math.Max(1, (float)w / (float)x);

            Bitmap dstImg;
            if (info.Bool1)
            {
                // In square mode y stays equal to x, so x by x tiles cover the w-by-w output.
                dstImg = MyImage.NewImage(srcImg, w, w, info.Color1);
            }
            else
            {
                // Rows needed to reach the bottom, plus one extra row for the partial tile. For
                // example, h=400 and size 100 give y=5.
                y = (int)Math.Max(1, (float)h / size) + 1;
                dstImg = MyImage.NewImage(srcImg, info.Color1);
            }
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(dstImg);
            graph.SmoothingMode = SmoothingMode.AntiAlias;

            SolidBrush brush1 = new SolidBrush(info.Color1);
            SolidBrush brush2 = new SolidBrush(info.Color2);
            SolidBrush brush3 = new SolidBrush(info.Color3);
            SolidBrush brush4 = new SolidBrush(info.Color4);
            SolidBrush brush5 = new SolidBrush(info.Color5);

            int index = info.List1;
            // size2 is a half tile and size8 an eighth of a tile. The eight-argument DrawCircle
            // uses a circle of size2 and steps of size8.
            float size2 = size / 2, size8 = size / 8;

            if (index == 2 || index == 3)
            {
                for (int j = 0; j < y; j++)
                {
                    for (int i = 0; i < x; i++)
                    {
                        float px = i * size;
                        float py = j * size;
                        //1
                        DrawCircle(graph, brush2, px, py, size2, size8, 4, 1);
                        DrawCircle(graph, brush3, px, py, size2, size8, 3, 1);
                        DrawCircle(graph, brush4, px, py, size2, size8, 2, 1);
                        DrawCircle(graph, brush5, px, py, size2, size8, 1, 1);
                        DrawCircle(graph, brush1, px, py, size2, size8, 0, 1);
                        //2
                        py = j * size + size2;
                        DrawCircle(graph, brush5, px, py, size2, size8, 0, 2);
                        DrawCircle(graph, brush4, px, py, size2, size8, 1, 2);
                        DrawCircle(graph, brush3, px, py, size2, size8, 2, 2);
                        DrawCircle(graph, brush2, px, py, size2, size8, 3, 2);
                        DrawCircle(graph, brush1, px, py, size2, size8, 4, 2);

                        if (index == 2)
                        {
                            // Pattern 2 adds two bullseyes, one in the top-left quarter and one in
                            // the bottom-right quarter. For example, size 90 gives d = 45*8/9 =
                            // 40, inset by 2.5 px, with rings at 13/20, 8/20 and 4/20 of d in
                            // reversed color orders.
                            float d = size2 * 8 / 9;
                            px = i * size + (size2 - d) / 2;
                            py = j * size + (size2 - d) / 2;
                            graph.FillEllipse(brush2, px, py, d, d);
                            graph.FillEllipse(brush3, px + d * 7 / 40, py + d * 7 / 40, d * 13 / 20, d * 13 / 20);
                            graph.FillEllipse(brush4, px + d * 6 / 20, py + d * 6 / 20, d * 8 / 20, d * 8 / 20);
                            graph.FillEllipse(brush5, px + d * 8 / 20, py + d * 8 / 20, d * 4 / 20, d * 4 / 20);
                            px += size2;
                            py += size2;
                            graph.FillEllipse(brush5, px, py, d, d);
                            graph.FillEllipse(brush4, px + d * 7 / 40, py + d * 7 / 40, d * 13 / 20, d * 13 / 20);
                            graph.FillEllipse(brush3, px + d * 6 / 20, py + d * 6 / 20, d * 8 / 20, d * 8 / 20);
                            graph.FillEllipse(brush2, px + d * 8 / 20, py + d * 8 / 20, d * 4 / 20, d * 4 / 20);
                        }
                        
                    }
                }
            }
            else if (index == 4)
            {
                SolidBrush[] brushList = { brush1, brush2, brush3, brush4, brush5 };
                for (int j = 0; j < y; j++)
                {
                    float py = j * size;
                    int idx = 0;

                    // Pattern 4 sweeps each upper half-row from the right edge leftward in
                    // eighth-tile steps until the circles are fully off the left edge, cycling the
                    // five colors.
                    float px = w;
                    for (; px >= -size2; px -= size8)
                    {
                        DrawCircle(graph, brushList[idx % 5], px, py, size2, size8, 0, 1);
                        idx++;
                    }

                    py = j * size + size2;
                    // idx becomes the index of the last color used. The reversed lookup 4 - idx %
                    // 5 then starts the lower half-row with that same color and cycles backwards.
                    // For example, a last color of 2 gives idx=2, then lookups of 2, 1, 0, 4 and
                    // so on.
                    idx = (idx - 1) % 5;
                    idx = 4 - idx;
                    // px resumes just left of the image and walks rightward back to w, mirroring
                    // the upper half-row.
                    for (; px <= w; px += size8)
                    {
                        DrawCircle(graph, brushList[4 - idx % 5], px, py, size2, size8, 0, 2);
                        idx++;
                    }
                }
            }
            else if (index == 5 || index == 6)
            {
                // Starting at -1 covers the top and left edges with the offset circles. Those
                // circles are shifted by a half tile plus their inset, which centers them on tile
                // corners.
                for (int j = -1; j < y; j++)
                {
                    for (int i = -1; i < x; i++)
                    {
                        float d = size * 96 / 100;
                        float px = i * size + size2 + (size - d) / 2;
                        float py = j * size + size2 + (size - d) / 2;
                        graph.FillEllipse(brush2, px, py, d, d);

                        d = size * 45 / 60;
                        px = i * size + size2 + (size - d) / 2;
                        py = j * size + size2 + (size - d) / 2;
                        graph.FillEllipse(brush3, px, py, d, d);

                        // Only real tiles get the two corner bullseyes. Their rings shrink toward
                        // the top-left and bottom-right corners instead of staying concentric.
                        if (j >= 0 && i >= 0)
                        {
                            d = size * 84 / 122;
                            px = i * size;
                            py = j * size;
                            graph.FillEllipse(brush5, px, py, d, d);

                            d = size * 58 / 122;
                            px = i * size + size * 8 / 122;
                            py = j * size + size * 8 / 122;
                            graph.FillEllipse(brush2, px, py, d, d);

                            d = size * 36 / 122;
                            px = i * size + size * 14 / 122;
                            py = j * size + size * 14 / 122;
                            graph.FillEllipse(brush3, px, py, d, d);

                            d = size * 22 / 122;
                            px = i * size + size * 18 / 122;
                            py = j * size + size * 18 / 122;
                            graph.FillEllipse(brush1, px, py, d, d);


                            d = size * 56 / 122;
                            px = i * size + size * 66 / 122;
                            py = j * size + size * 66 / 122;
                            // Patterns 5 and 6 differ only in the colors of this lower-right
                            // bullseye.
                            graph.FillEllipse(index == 5 ? brush5 : brush4, px, py, d, d);

                            d = size * 36 / 122;
                            px = i * size + size * 80 / 122;
                            py = j * size + size * 80 / 122;
                            graph.FillEllipse(index == 5 ? brush2 : brush1, px, py, d, d);

                            d = size * 22 / 122;
                            px = i * size + size * 90 / 122;
                            py = j * size + size * 90 / 122;
                            graph.FillEllipse(index == 5 ? brush1 : brush5, px, py, d, d);
                        }
                    }

                }
            }
            else
            {
                // Patterns 0 and 1 draw full arches on the grid plus a second arch set shifted
                // half a tile left and down, which gives a staggered layout. Starting at row -1
                // and running one extra column fills the shifted gaps at the edges.
                for (int j = -1; j < y; j++)
                {
                    for (int i = 0; i < x + 1; i++)
                    {
                        if (j >= 0 && i < x)
                            DrawCircle(graph, brush1, brush2, brush3, brush4, i * size, j * size, size);
                        // Pattern 0 swaps brush2 and brush4 on the shifted arches. Pattern 1 and
                        // any other value use the same colors as the grid arches.
                        if (index == 0)
                        {
                            DrawCircle(graph, brush1, brush4, brush3, brush2, i * size - size2, j * size + size2, size);
                        }
                        else
                        {
                            DrawCircle(graph, brush1, brush2, brush3, brush4, i * size - size2, j * size + size2, size);
                        }
                    }
                }
            }
            
            brush1.Dispose();
            brush2.Dispose();
            brush3.Dispose();
            brush4.Dispose();
            brush5.Dispose();
            graph.Dispose();
            graph = null;
            return ApplyBrush(srcImg, dstImg);
        }

        private void DrawCircle(System.Drawing.Graphics g, SolidBrush brush1, SolidBrush brush2, SolidBrush brush3, SolidBrush brush4, float x, float y, float s)
        {
            // Nine nested arch layers alternate brush1 bands with colored bands. Each call insets
            // the shape further by the given percentage, so later calls paint inside earlier ones.
            DrawCircle(g, brush1, x, y, s, 0/*0*/);
            DrawCircle(g, brush2, x, y, s, 8/*8*/);
            DrawCircle(g, brush1, x, y, s, 30/*30*/);
            DrawCircle(g, brush3, x, y, s, 35/*35*/);
            DrawCircle(g, brush1, x, y, s, 45/*45*/);
            DrawCircle(g, brush3, x, y, s, 50/*50*/);
            DrawCircle(g, brush1, x, y, s, 66/*66*/);
            DrawCircle(g, brush4, x, y, s, 70/*70*/);
            DrawCircle(g, brush1, x, y, s, 78/*78*/);
        }

        private void DrawCircle(System.Drawing.Graphics g, SolidBrush solidBrush, float x, float y, float size, float percentage)
        {
            // s1 is the total inset. For example, size 100 at 30 percent gives an ellipse at +15,
            // 70 wide, plus a rectangle from its vertical middle reaching size px down, which
            // forms an arch. The next row, drawn later, paints over the tails.
            float s1 = size * percentage / 100;
            float s2 = s1 / 2;
            g.FillEllipse(solidBrush, x + s2, y + s2, size - s1, size - s1);
            g.FillRectangle(solidBrush, x + s2, y + s2 + (size - s1) / 2, size - s1, size);
        }

        private void DrawCircle(System.Drawing.Graphics g, SolidBrush solidBrush, float x, float y, float s2, float s8, int d1, int d2)
        {
            // The half-pixel lift and the extra pixel of height make each half-row overlap its
            // neighbours. The strip sits d2 eighths to the right of the circle's left edge, inside
            // its width.
            g.FillEllipse(solidBrush, x + d1 * s8, y - .5f, s2, s2 + 1);
            g.FillRectangle(solidBrush, x + d1 * s8 + d2 * s8, y - .5f, s8, s2 + 1);
        }
    }
}
