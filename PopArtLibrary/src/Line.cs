/*
 * Draws one pen stroke from p1 to p2, either onto a graphics surface for live feedback or into a
 * bitmap. The P2 setter keeps the previous end in p3. The two-bitmap Apply uses p3 to restore the
 * area the earlier stroke covered from a snapshot, then draws the stroke to the new end.
 */
using System;
using System.Drawing;
using RenleZa;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class Line : Filter
    {
        private Point p1, p2, p3;
        public BrushPen brushPen;
        bool antiAlias;

        public override void Init()
        {
            effectType = EffectType.FilterBrushLine;
        }

        public override IFilter Clone()
        {
            return new Line(p1, p2, brushPen, antiAlias, brushImg);
        }

        Bitmap brushImg = null;
        public Line(Point point1, Point point2, BrushPen brushPen, bool antiAlias, Bitmap orgImg)
        {
            Init();

            this.brushPen = brushPen;
            p1 = point1;
            p2 = point2;
            p3 = point2;
            this.antiAlias = antiAlias;
            // The snapshot is a private copy. Dispose releases it, and Clone passes it to a new
            // Line, which copies it again.
            if(orgImg!=null)brushImg = (Bitmap)orgImg.Clone();
        }

        public Point P2
        {
            set
            {
                p3 = p2;
                p2 = value;
            }
        }

        public override void Dispose()
        {
            Utility.DisposeImage(ref brushImg);
        }

        public void Draw(Graphics g, Point point1, Point point2, float scale)
        {
            P2 = point2;
            if (brushPen != null)
            {
                float bw = brushPen.Width;
                // The width is scaled as a percentage for display, so width 10 at scale 50 draws 5
                // wide. Both the width and the smoothing mode are restored afterwards.
                brushPen.Width = scale * brushPen.Width / 100f;
                SmoothingMode sm = g.SmoothingMode;
                g.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.HighSpeed;
                brushPen.DrawLine(g, point1, point2);
                g.SmoothingMode = sm;
                brushPen.Width = bw;
            }
        }

        public override void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            if (brushImg == null) return;
            Graphics g = Graphics.FromImage(srcImg);

            // The box spans p1 and the previous end, padded by four pen widths on each side. For
            // example, p1 (10,10), p3 (30,20) and width 2 give x 2, y 2, size 36 by 26.
            Region region = new Region(new RectangleF(
                Math.Min(p1.X, p3.X) - 4 * brushPen.Width,
                Math.Min(p1.Y, p3.Y) - 4 * brushPen.Width,
                Math.Abs(p3.X - p1.X) + 8 * brushPen.Width,
                Math.Abs(p3.Y - p1.Y) + 8 * brushPen.Width));

            g.Clip = region;
            // Clear respects the clip, so only the box is made transparent before the snapshot is
            // drawn back over it.
            g.Clear(Color.FromArgb(0, 0, 0, 0));
            g.DrawImage(brushImg, 0, 0);
            g.ResetClip();
            region.Dispose();

            g.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.HighSpeed;
            brushPen.DrawLine(g, p1, p2);
            g.Dispose();
            g = null;
        }

        /// <summary>
        /// Draws the current stroke onto a copy and leaves srcImg untouched.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap tmp = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(tmp);
            
            g.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.HighSpeed;
            brushPen.DrawLine(g, p1, p2);
            g.Dispose();
            g = null;
            return tmp;
        }
    }
}
