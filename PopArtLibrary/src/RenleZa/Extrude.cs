/*
 * Splits the picture into square blocks and redraws each one pushed away from the centre, with two
 * darker side faces joining it to its original place. Pixelate supplies a per-block colour map.
 * Apply visits blocks ring by ring from the outside in, so blocks nearer the centre, which move
 * less, are drawn over outer ones. DrawBlock computes each displacement, fills the side faces and
 * then the top face.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace RenleZa
{
    public class Extrude : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Extrude;
            // Int1 is the block size in pixels and Int2 the side strength in percent; Bool1 uses
            // random instead of brightness-based depth, and Bool2 draws flat block colours instead
            // of source pixels.
            info.Initialize(effectType, false, false, true,
                new IntParameter[]
                {
                    new IntParameter(LanguageItem.BrickSize, 25, 1, 200, LanguageItem.Pixel, "px"),
                    new IntParameter(LanguageItem.SideEffect, 30, 0, 100, LanguageItem.Gradient, "%")
                },
                new BoolParameter[]
                {
                    new BoolParameter(LanguageItem.AddBrightness, false, LanguageItem.RandomColorBrightness),
                    new BoolParameter(LanguageItem.SquareDots, false, LanguageItem.ShowSquaresInsteadOfOriginalColors)
                });
        }

        public override void RandomValues() //used when applying random filter
        {
            info.RandomValues(rand);
            // Random runs keep block size and side strength in narrower ranges than the parameter
            // limits.
            info.Int1 = Utility.Rand(rand, 10, 41);
            info.Int2 = Utility.Rand(rand, 10, 51);
        }

        public override IFilter Clone()
        {
            return Clone(new Extrude());
        }

        public override int GetParamCount()
        {
            return 3 * 10;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }

        public override void SetParam(int index)
        {
            // Thirty presets in three groups of ten, each with sizes 8 to 26 in steps of 2: plain,
            // random depth (Bool1), then flat squares (Bool2).
            info.Int2 = 20;
            if (index < 10)
            {
                info.Int1 = 8 + 2 * index;
                info.Bool1 = false;
                info.Bool2 = false;
            }
            else if (index < 20)
            {
                info.Int1 = 8 + 2 * (index - 10);
                info.Bool1 = true;
                info.Bool2 = false;
            }
            else if(index < 30)
            {
                info.Int1 = 8 + 2 * (index - 20);
                info.Bool1 = false;
                info.Bool2 = true;
            }
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1Bool2(language, 1, 1, 2);
        }

        private Pixelate pixelate = new Pixelate();

        public Extrude()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int s = info.Int1; //block size
            int d = info.Int2; //side effect percent
            pixelate.info.Int1 = s;
            // map is indexed [column, row, channel] in blocks: channels 0..2 are red, green and
            // blue, and channel 3 must be at least 64 for a block to be drawn.
            byte[,,] map = pixelate.GetMap(srcImg); //map
            int len0 = map.GetLength(0), len1 = map.GetLength(1);
            int len = Math.Max(len0, len1);
            // mi0 and mj0 round the half up and bound the rings visited; mi and mj round down and
            // name the centre block, the only one drawn without sides.
            int mi0 = len0 % 2 == 0 ? len0 / 2 : len0 / 2 + 1, mj0 = len1 % 2 == 0 ? len1 / 2 : len1 / 2 + 1;
            int mi = len0 / 2, mj = len1 / 2;
            // With Bool2, the canvas starts as a pixelated copy, so the area under moved blocks
            // already shows flat block colours.
            Bitmap dstImg = info.Bool2 ? pixelate.Apply(srcImg) : (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(dstImg);
            SolidBrush solidBrush = new SolidBrush(Color.Black);
            // Ring j draws columns j and len0 - j and rows j and len1 - j, with inclusive inner
            // ranges. The out-of-range index len0 or len1 at j = 0 is rejected inside DrawBlock,
            // and corner blocks are visited more than once.
            for (int j = 0; j < len; j++)
            {
                if (j <= mi0)
                {
                    for (int i = j; i <= len1 - j; i++)
                    {
                        DrawBlock(srcImg, g, solidBrush, map, s, d, j, i, mi, mj, len0, len1);
                        if (len0 - j > j)
                        {
                            DrawBlock(srcImg, g, solidBrush, map, s, d, len0 - j, i, mi, mj, len0, len1);
                        }
                    }
                }
                if (j <= mj0)
                {
                    for (int i = j; i <= len0 - j; i++)
                    {
                        DrawBlock(srcImg, g, solidBrush, map, s, d, i, j, mi, mj, len0, len1);
                        if (len1 - j > j)
                        {
                            DrawBlock(srcImg, g, solidBrush, map, s, d, i, len1 - j, mi, mj, len0, len1);
                        }
                    }
                }
            }
            return ApplyBrush(srcImg, dstImg);
        }

        private void DrawBlock(Bitmap srcImg, Graphics g, SolidBrush brush, byte[,,] map, int s, int d, int x, int y, int mi, int mj, int len0, int len1)
        {
            try
            {
                // Skips indices past the map and blocks whose channel 3 is below 64.
                if (x >= map.GetLength(0) || y >= map.GetLength(1) || map[x, y, 3] < 64)
                {
                    return;
                }
                ColorSpace.HSB hsb = ColorSpace.ColorSpaceConverter.RGB2HSB(Color.FromArgb(map[x, y, 0], map[x, y, 1], map[x, y, 2]));
                // xx, yy is the block's place in the source; x2, y2 start there and move only for
                // non-centre blocks.
                float xx = x * s, yy = y * s, x2 = xx, y2 = yy;
                if (x != mi || y != mj)
                {
                    try
                    {
                        float argh = (1);
                        // The depth factor is a random 0.20..1.00 with Bool1, otherwise the
                        // block's brightness, so brighter blocks move further.
                        if (info.Bool1)
                        {
                            argh = (20 + rand.Next(81)) / 100f;
                        }
                        else
                        {
                            argh = (float)hsb.B;
                        }
                        // The displacement grows with the square of the block's distance from the
                        // centre and points away from it: d 30, factor 1, len0 20, mi 10 and x 2
                        // give 2 * 30 * 64 / 20 = 192 px to the left.
                        x2 = xx - ((2 * d * argh * (mi - x) * (mi - x) * Math.Sign(mi - x)) / len0);
                        y2 = yy - ((2 * d * argh * (mj - y) * (mj - y) * Math.Sign(mj - y)) / len1);
                        Color color1 = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb.H, hsb.S, hsb.B * 0.9);
                        Color color2 = ColorSpace.ColorSpaceConverter.HSB2RGB(hsb.H, hsb.S, hsb.B * 0.7);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        PointF[] fs = new PointF[4];
                        // Vertical side face joining the block edge that faces the centre (the
                        // right edge for blocks left of it) to the same edge of the moved block,
                        // at 90% brightness.
                        float temp = 0; if (x < mi) temp = s; fs[0] = new PointF(xx + temp, yy);
                        fs[1] = new PointF(xx + temp, yy + s);
                        fs[2] = new PointF(x2 + temp, y2 + s);
                        fs[3] = new PointF(x2 + temp, y2);
                        brush.Color = color1;
                        g.FillPolygon(brush, fs);
                        // Horizontal side face built the same way at 70% brightness, so the two
                        // sides read as differently lit.
                        temp = 0; if (y < mj) temp = s; fs[0] = new PointF(xx, yy + temp);
                        fs[1] = new PointF(xx + s, yy + temp);
                        fs[2] = new PointF(x2 + s, y2 + temp);
                        fs[3] = new PointF(x2, y2 + temp);
                        brush.Color = color2;
                        g.FillPolygon(brush, fs);
                    }
                    catch
                    {
                    }
                }
                try
                {
                    // The top face goes last so it covers its own sides: a flat block colour with
                    // Bool2, otherwise the original block's source pixels copied to the moved
                    // place. Drawing failures only drop this block's face or sides.
                    if (info.Bool2)
                    {
                        brush.Color = Color.FromArgb(map[x, y, 0], map[x, y, 1], map[x, y, 2]);
                        g.SmoothingMode = SmoothingMode.None;
                        g.FillRectangle(brush, x2, y2, s, s);
                    }
                    else
                    {
                        g.DrawImage(srcImg, new RectangleF(x2, y2, s, s), new RectangleF(xx, yy, s, s), GraphicsUnit.Pixel);
                    }
                }
                catch
                {
                }
            }
            catch
            {

            }
        }
    }
}
