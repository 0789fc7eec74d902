/*
 * Base class for brushes that stamp a shape, drawn by a subclass, along a stroke of points. Each
 * stamp is placed at least Int1 plus Spacing pixels from the previous one. The single-bitmap Apply
 * stamps the whole stroke onto a copy, while the two-bitmap Apply draws at most the newest stamp
 * directly onto srcImg.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public abstract class MagicPen : Filter
    {
        private Point[] p = null;

        /// <summary>
        /// The extra gap in pixels added to the shape size when stamps are spaced out.
        /// </summary>
        private int spacing = 10;
        private bool preview = false;

        public abstract void DrawShape(Graphics g, float x, float y, int w);

        public Point[] Points
        {
            set
            {
                p = value;
            }
        }

        public bool Preview
        {
            get
            {
                return preview;
            }
            set
            {
                preview = value;
            }
        }
        public int Spacing
        {
            get
            {
                return spacing;
            }
            set
            {
                spacing = value;
            }
        }

        private int GetSize()
        {
            // With Bool2 set, sizes vary: a quarter of Int1 plus Utility.Rand over three quarters
            // of it, and never below 10.
            if (info.Bool2)
                return Math.Max(10, info.Int1 / 4 + Utility.Rand(rand, info.Int1 * 3 / 4));
            else
                return info.Int1;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap tmp = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(tmp);

            if (preview)
            {
                // In preview mode, any stored points are replaced with 200 points along a cosine
                // curve across the width. Because w covers 2π in 300 steps, the curve spans two
                // thirds of a period and starts at a quarter of the height.
                p = new Point[200];

                double cx = srcImg.Width / (double)p.Length;
                
                double w = 2 * Math.PI / 300;

                for (int i = 0; i < 200; i++)
                {
                    p[i] = new Point((int)(cx * i), (int)(srcImg.Height / 2 - (srcImg.Height / 4) * Math.Cos(w * i)));
                }
            }

            if (p != null && p.Length != 0)
            {
                int last = 0;

                for (int i = 0; i < p.Length; i++)
                {
                    // The distance is measured from the last stamped point rather than the
                    // previous point, so dense strokes are thinned out.
                    if (i == 0 || MyMath.Pythagoras(p[i].X - p[last].X, p[i].Y - p[last].Y) >= info.Int1 + spacing)
                    {
                        DrawShape(g, i, GetSize());
                        last = i;
                    }
                }
            }
            g.Dispose();
            g = null;

            return tmp;
        }

        public override void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            // Only the final point can trigger a stamp: draw is true at the end only if the last
            // point is far enough from the previous stamp. The size is chosen once, before the
            // scan.
            if (p.Length != 0)
            {
                int e = 0;
                bool draw = true;

                int w = GetSize();
                int s = spacing;

                for (int i = 0; i < p.Length; i++)
                    if (i == 0 || MyMath.Pythagoras(p[i].X - p[e].X, p[i].Y - p[e].Y) >= info.Int1 + s)
                    {
                        e = i;
                        draw = true;
                    }
                    else
                        draw = false;

                if (draw)
                {
                    Graphics g = Graphics.FromImage(srcImg);
                    DrawShape(g, e, w);
                    g.Dispose();
                    g = null;
                }
            }
        }


        private void DrawShape(Graphics g, int i, int w)
        {
            DrawShape(g, p[i].X, p[i].Y, w);
        }

        protected MagicPen() { }
    }
}
