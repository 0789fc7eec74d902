/*
 * Paints a Mondrian-style grid of black lines and red, yellow, blue and black rectangles on white,
 * using the source image only for its size, then passes source and painting to ApplyBrush for the
 * final result. Apply draws a fixed layout, allowed only while defaultMondriaan is still true, or
 * else builds a random layout on an enlarged canvas and crops it back. In the random layout the
 * Intersection overloads extend each line until both ends meet another line or the canvas edge, so
 * no line stops in empty space.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class Mondriaan : Filter
    {
        /// <summary>
        /// Cleared by SetParam and never set back, so once any parameter is chosen Apply always
        /// uses the random layout.
        /// </summary>
        private bool defaultMondriaan = true;

        public Mondriaan()
        {
            Init();
        }

        public override void Init()
        {
            effectType = EffectType.Mondriaan;
            info.Initialize(effectType, false, false, true);
        }

        public override IFilter Clone()
        {
            return base.Clone(new Mondriaan());
        }

        public override int GetParamCount()
        {
            // 24 numbered presets; since SetParam ignores the index, they differ only by the
            // random draws made in Apply.
            return 24;
        }

        public override void SetParam(int index)
        {
            defaultMondriaan = false;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            // Names are the effect name followed by a 1-based number, e.g. index 0 ends in " 1".
            return LP.Name(language, EffectType.Mondriaan) + " " + (index + 1).ToString();
        }
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap destImg;
            Graphics g;
            Pen pen;
            // These are shared system brushes and are not disposed with the pen and Graphics
            // below.
            Brush brushB = Brushes.Black;
            Brush brushR = Brushes.Red;
            Brush brushY = Brushes.Yellow;
            Brush brushBl = Brushes.Blue;

            int w = srcImg.Width;
            int h = srcImg.Height;
            // Pen width is a fortieth of the shorter side, e.g. 800x600 gives 15.
            int pw = Math.Min(w, h) / 40;

            // The fixed layout is taken only while defaultMondriaan holds and the random draw is a
            // multiple of 10.
            if (defaultMondriaan && Utility.Rand(rand, 101) % 10 == 0)
            {
                // Cloning gives a canvas of the source's size; its pixels are cleared to white
                // right after.
                destImg = (Bitmap)srcImg.Clone();
                g = Graphics.FromImage(destImg);
                g.SmoothingMode = SmoothingMode.None;

                g.Clear(Color.White);
                pen = new Pen(brushB, pw);

                // Columns at 10, 35, 60 and 95 percent of the width and rows at 10, 35, 60, 75, 85
                // and 95 percent of the height, with integer division; e.g. w = 800 gives 80, 280,
                // 480 and 760.
                int d1 = w / 10;
                int d2 = w * 35 / 100;
                int d3 = w * 6 / 10;
                int d4 = w * 95 / 100;

                int h1 = h / 10;
                int h2 = h * 35 / 100;
                int h3 = h * 6 / 10;
                int h4 = h * 3 / 4;
                int h5 = h * 85 / 100;
                int h6 = h * 95 / 100;

                L a = new L(d1, h1, d1, h);
                L b = new L(w / 5, 0, w / 5, h1);
                L c = new L(d2, h3, d2, h);
                L d = new L(d4, 0, d4, h);

                L e = new L(w * 155 / 200, h2, w * 155 / 200, h3);

                L f = new L(0, h1, d4, h1);
                L g1 = new L(0, h2, d1, h2);
                L h11 = new L(d3, h2, d4, h2);
                L i = new L(0, h4, w, h4);
                L j = new L(d2, h6, d4, h6);
                L k = new L(d1, h5, d3, h5);
                L l = new L(d3, 0, d3, h6);
                L m = new L(d1, h3, d4, h3);

                // Rectangles are filled before the lines so the black strokes cover their edges.
                g.FillRectangle(brushR, d1, h1, d3 - d1, h3 - h1);
                g.FillRectangle(brushY, d3, 0, d4 - d3, h2);
                g.FillRectangle(brushY, 0, h4, d1, h - h4);
                g.FillRectangle(brushBl, d3, h4, d4 - d3, h6 - h4);
                g.FillRectangle(brushR, d4, h4, w - d4, h - h4);
                g.FillRectangle(brushB, d1, h3, d2 - d1, h5 - h3);
                g.FillRectangle(brushB, d2, h5, d3 - d2, h6 - h5);

                g.DrawLine(pen, a.p1, a.p2);
                g.DrawLine(pen, b.p1, b.p2);
                g.DrawLine(pen, c.p1, c.p2);
                g.DrawLine(pen, d.p1, d.p2);
                g.DrawLine(pen, e.p1, e.p2);
                g.DrawLine(pen, f.p1, f.p2);
                g.DrawLine(pen, g1.p1, g1.p2);
                g.DrawLine(pen, h11.p1, h11.p2);
                g.DrawLine(pen, i.p1, i.p2);
                g.DrawLine(pen, j.p1, j.p2);
                g.DrawLine(pen, k.p1, k.p2);
                g.DrawLine(pen, l.p1, l.p2);
                g.DrawLine(pen, m.p1, m.p2);

            }
            else
            {
                // The canvas is enlarged by pw on the right and bottom; the final crop to the
                // source size drops that strip, so strokes snapped to x = w or y = h of the
                // enlarged canvas land outside the result.
                Bitmap largeImg = MyImage.NewImage(srcImg, w + pw, h + pw);
                w = largeImg.Width;
                h = largeImg.Height;

                g = Graphics.FromImage(largeImg);
                g.SmoothingMode = SmoothingMode.None;

                g.Clear(Color.White);

                // pw is recomputed from the enlarged size, e.g. 800x600 becomes 815x615 and pw
                // stays 615 / 40 = 15.
                pw = Math.Min(w, h) / 40;
                pen = new Pen(brushB, pw);

                // Each position is a percentage: 5 plus either a default or a multiple of 5 from
                // Utility.Rand(rand, 18). The defaults give 10, 35, 60 and 90 across and 10, 35,
                // 60, 75, 85 and 90 down; part4x and part6y take their default on a draw below 20
                // out of 100, the others on a coin flip.
                int part1x = 5 + (Utility.Rand(rand, 2) == 0 ? 5 : Utility.Rand(rand, 18) * 5);
                int part2x = 5 + (Utility.Rand(rand, 2) == 0 ? 30 : Utility.Rand(rand, 18) * 5);
                int part3x = 5 + (Utility.Rand(rand, 2) == 0 ? 55 : Utility.Rand(rand, 18) * 5);
                int part4x = 5 + (Utility.Rand(rand, 100) < 20 ? 85 : Utility.Rand(rand, 18) * 5);

                int part1y = 5 + (Utility.Rand(rand, 2) == 0 ? 5 : Utility.Rand(rand, 18) * 5);
                int part2y = 5 + (Utility.Rand(rand, 2) == 0 ? 30 : Utility.Rand(rand, 18) * 5);
                int part3y = 5 + (Utility.Rand(rand, 2) == 0 ? 55 : Utility.Rand(rand, 18) * 5);
                int part4y = 5 + (Utility.Rand(rand, 2) == 0 ? 70 : Utility.Rand(rand, 18) * 5);
                int part5y = 5 + (Utility.Rand(rand, 2) == 0 ? 80 : Utility.Rand(rand, 18) * 5);
                int part6y = 5 + (Utility.Rand(rand, 100) < 20 ? 85 : Utility.Rand(rand, 18) * 5);

                // Percentages become pixels on the enlarged canvas, e.g. 35 percent of 815 is 285.
                // The draws are independent, so positions can come out in any order, which is why
                // the rectangles below use Math.Min and Math.Abs.
                part1x = part1x * w / 100;
                part2x = part2x * w / 100;
                part3x = part3x * w / 100;
                part4x = part4x * w / 100;
                part1y = part1y * h / 100;
                part2y = part2y * h / 100;
                part3y = part3y * h / 100;
                part4y = part4y * h / 100;
                part5y = part5y * h / 100;
                part6y = part6y * h / 100;

                // Every line is built from the shared part values, so endpoints meet other lines
                // at exactly equal integer coordinates, which the exact comparisons in
                // Intersection depend on.
                L l1 = new L((int)part1x, part1y, part1x, h);
                L l2 = new L((int)(w / 5), 0, (int)(w / 5), part1y);
                L l3 = new L(part2x, part3y, part2x, h);
                L l4 = new L(part4x, 0, part4x, part3y);

                L l5 = new L(0, part1y, part4x, part1y);
                L l6 = new L(0, part2y, part1x, part2y);
                L l7 = new L(part3x, part2y, part4x, part2y);

                L l8 = new L(0, part4y, w, part4y);

                L l9 = new L(part2x, part6y, part4x, part6y);
                L l10 = new L((int)part1x, part5y, (int)part3x, part5y);

                L l11 = new L(part3x, 0, part3x, part6y);
                L l12 = new L((int)part1x, part3y, (int)part4x, part3y);

                // Each line is checked against the other eleven. Lines are updated in place in
                // this order, so later checks see the already extended earlier lines.
                Intersection(ref l1, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l2, w, h, l1, l3, l4, l5, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l3, w, h, l2, l1, l4, l5, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l4, w, h, l2, l3, l1, l5, l6, l7, l8, l9, l10, l11, l12);

                Intersection(ref l5, w, h, l2, l3, l4, l1, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l6, w, h, l2, l3, l4, l5, l1, l7, l8, l9, l10, l11, l12);
                Intersection(ref l7, w, h, l2, l3, l4, l5, l6, l1, l8, l9, l10, l11, l12);

                Intersection(ref l8, w, h, l2, l3, l4, l5, l6, l7, l1, l9, l10, l11, l12);

                Intersection(ref l9, w, h, l2, l3, l4, l5, l6, l7, l8, l1, l10, l11, l12);
                Intersection(ref l10, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l1, l11, l12);

                Intersection(ref l11, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l10, l1, l12);
                Intersection(ref l12, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l10, l11, l1);

                // Red block spans columns 1 to 3 and rows 1 to 3, filled then outlined.
                g.FillRectangle(brushR, Math.Min(part1x, part3x), Math.Min(part1y, part3y), Math.Abs((int)part3x - (int)part1x), Math.Abs((int)part3y - (int)part1y));
                g.DrawRectangle(pen, Math.Min(part1x, part3x), Math.Min(part1y, part3y), Math.Abs((int)part3x - (int)part1x), Math.Abs((int)part3y - (int)part1y));

                g.FillRectangle(brushY, Math.Min(part3x, part4x), 0, Math.Abs((int)part4x - (int)part3x), Math.Abs(part2y));
                // The outline starts at -pw and is pw taller, so its top edge falls outside the
                // canvas and the yellow block stays open to the border.
                g.DrawRectangle(pen, Math.Min(part3x, part4x), -pw, Math.Abs((int)part4x - (int)part3x), Math.Abs(part2y) + pw);

                // The yellow bottom-left block appears when the draw is a multiple of 4 and the
                // red bottom-right one when it is even; each check makes its own draw.
                if (Utility.Rand(rand, 101) % 4 == 0)
                {
                    g.FillRectangle(brushY, 0, part4y, Math.Abs((int)part1x), Math.Abs(h - part4y));
                    g.DrawRectangle(pen, -pw, part4y, Math.Abs((int)part1x) + pw, Math.Abs(h - part4y));
                }
                if (Utility.Rand(rand, 101) % 2 == 0)
                {
                    g.FillRectangle(brushR, part4x, part4y, Math.Abs(w - part4x), Math.Abs(h - part4y));
                    g.DrawRectangle(pen, part4x, part4y, Math.Abs(w - part4x), Math.Abs(h - part4y));
                }

                // Blue and black blocks are capped at half the canvas width and height.
                g.FillRectangle(brushBl, Math.Min(part3x, part4x), Math.Min(part4y, part6y),
                    Math.Min(w / 2, Math.Abs((int)part4x - (int)part3x)), Math.Min(h / 2, Math.Abs((int)part6y - (int)part4y)));

                g.DrawRectangle(pen, Math.Min(part3x, part4x), Math.Min(part4y, part6y),
                    Math.Min(w / 2, Math.Abs((int)part4x - (int)part3x)), Math.Min(h / 2, Math.Abs((int)part6y - (int)part4y)));

                g.FillRectangle(brushB, Math.Min(part1x, part2x), Math.Min(part3y, part5y),
                    Math.Min(w / 2, Math.Abs((int)part2x - (int)part1x)), Math.Min(h / 2, Math.Abs((int)part5y - (int)part3y)));

                g.DrawRectangle(pen, Math.Min(part1x, part2x), Math.Min(part3y, part5y),
                    Math.Min(w / 2, Math.Abs((int)part2x - (int)part1x)), Math.Min(h / 2, Math.Abs((int)part5y - (int)part3y)));

                // Lines go on last so they overlay all the fills.
                g.DrawLine(pen, l1.p1, l1.p2);
                g.DrawLine(pen, l2.p1, l2.p2);
                g.DrawLine(pen, l3.p1, l3.p2);
                g.DrawLine(pen, l4.p1, l4.p2);

                g.DrawLine(pen, l5.p1, l5.p2);
                g.DrawLine(pen, l6.p1, l6.p2);
                g.DrawLine(pen, l7.p1, l7.p2);

                g.DrawLine(pen, l8.p1, l8.p2);

                g.DrawLine(pen, l9.p1, l9.p2);
                g.DrawLine(pen, l10.p1, l10.p2);

                g.DrawLine(pen, l11.p1, l11.p2);
                g.DrawLine(pen, l12.p1, l12.p2);

                // Crops back to the source size from the top-left corner, then frees the enlarged
                // canvas.
                destImg = MyImage.Clone(largeImg, new Rectangle(0, 0, srcImg.Width, srcImg.Height));

                Utility.DisposeImage(ref largeImg);
            }

            // Both branches leave g and pen set, so they are released once here.
            g.Dispose();
            g = null;
            pen.Dispose();
            pen = null;

            return ApplyBrush(srcImg, destImg);
        }


        /// <summary>
        /// Tests each end of aLine against the eleven other lines. An end that lies on none of them
        /// and not on the canvas edge is pushed to an edge. A horizontal line (equal Y) moves p1 to
        /// x = 0 when p1 is left of p2, or to w when it is right, and moves p2 the other way; a
        /// vertical line does the same with y, 0 and h. E.g. a horizontal line from (0, 100) to
        /// (300, 100) whose right end meets nothing becomes (0, 100) to (w, 100).
        /// </summary>
        private void Intersection(ref L aLine, int w, int h, L line1, L line2, L line3, L line4, L line5, L line6, L line7, L line8, L line9, L line10, L line11)
        {
            if (!Intersection(aLine.p1, aLine, line1, w, h) && !Intersection(aLine.p1, aLine, line2, w, h) && !Intersection(aLine.p1, aLine, line3, w, h) && !Intersection(aLine.p1, aLine, line4, w, h)
                 && !Intersection(aLine.p1, aLine, line5, w, h) && !Intersection(aLine.p1, aLine, line6, w, h) && !Intersection(aLine.p1, aLine, line7, w, h) && !Intersection(aLine.p1, aLine, line8, w, h)
                 && !Intersection(aLine.p1, aLine, line9, w, h) && !Intersection(aLine.p1, aLine, line10, w, h) && !Intersection(aLine.p1, aLine, line11, w, h))
            {
                if (aLine.p1.Y == aLine.p2.Y)
                {
                    if (aLine.p1.X > aLine.p2.X)
                        aLine.p1.X = w;
                    else
                        aLine.p1.X = 0;
                }
                else
                {
                    if (aLine.p1.Y > aLine.p2.Y)
                        aLine.p1.Y = h;
                    else
                        aLine.p1.Y = 0;
                }
            }

            if (!Intersection(aLine.p2, aLine, line1, w, h) && !Intersection(aLine.p2, aLine, line2, w, h) && !Intersection(aLine.p2, aLine, line3, w, h) && !Intersection(aLine.p2, aLine, line4, w, h)
                && !Intersection(aLine.p2, aLine, line5, w, h) && !Intersection(aLine.p2, aLine, line6, w, h) && !Intersection(aLine.p2, aLine, line7, w, h) && !Intersection(aLine.p2, aLine, line8, w, h)
                && !Intersection(aLine.p2, aLine, line9, w, h) && !Intersection(aLine.p2, aLine, line10, w, h) && !Intersection(aLine.p2, aLine, line11, w, h))
            {
                // Mirror of the p1 case: p2 goes to the edge opposite the one p1 would take,
                // compared against the p1 already updated above.
                if (aLine.p1.Y == aLine.p2.Y)
                {
                    if (aLine.p1.X > aLine.p2.X)
                        aLine.p2.X = 0;
                    else
                        aLine.p2.X = w;
                }
                else
                {
                    if (aLine.p1.Y > aLine.p2.Y)
                        aLine.p2.Y = 0;
                    else
                        aLine.p2.Y = h;
                }
            }

        }

        /// <summary>
        /// Returns true when p is on the canvas border, or when p lies strictly inside the span of
        /// a perpendicular line2 at the same coordinate. Parallel lines never count, and touching
        /// line2 exactly at one of its ends does not count either.
        /// </summary>
        private bool Intersection(Point p, L line1, L line2, int w, int h)
        {
            // A point already at x 0 or w, or y 0 or h, counts as anchored, so border ends are
            // never moved.
            if (p.X != 0 && p.X != w && p.Y != 0 && p.Y != h)
            {
                if (line1.p1.Y == line1.p2.Y)
                {
                    if (line2.p1.Y == line2.p2.Y)
                        return false;
                    if ((p.X == line2.p1.X && p.Y > line2.p1.Y && p.Y < line2.p2.Y) || (p.X == line2.p1.X && p.Y > line2.p2.Y && p.Y < line2.p1.Y))
                        return true;
                }
                if (line1.p1.X == line1.p2.X)
                {
                    if (line2.p1.X == line2.p2.X)
                        return false;
                    if ((p.Y == line2.p1.Y && p.X > line2.p1.X && p.X < line2.p2.X) || (p.Y == line2.p1.Y && p.X > line2.p2.X && p.X < line2.p1.X))
                        return true;
                }
                return false;
            }
            return true;
        }
    }
}
