/*
 * Draws the source inside a quadrilateral set by four control points, over a blurred shadow, for
 * an out-of-bounds look. The points are stored in their own units and turned into pixels by
 * CalculatePoint. Bool1 chooses the background: the shadow alone, or the silver gradient from
 * filter1 with the shadow drawn over it. The polygon is filled with the source as a texture and
 * outlined in Color1. OpenCSV restores points, colour, flag and gradient settings in that order.
 */
using System;
using System.Linq;
using RenleZa;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class OutOfBounds : BasicDistort
    {
        public override void Init()
        {
            this.effectType = EffectType.EFFECT_OUTOFBOUNDS;

            // One point per corner, four rows of one column each.
            PointF[,] startPoints = new PointF[4, 1];
            this.InitPoints(startPoints);

            info.Initialize(effectType, false, 
                false, true, null, null, 
                new BoolParameter(LanguageItem.THREED, false, LanguageItem.BACKGROUND),
                null, null, null, null, null, 
                new ColorParameter(LanguageItem.LINE_COLOR, Color.White, LanguageItem.BORDER),
                null, startPoints);
            MCGradient mcg = new MCGradient();
            mcg.SilverGradient();
            info.filter1 = mcg;
        }
        public override void InitPoints()
        {
            this.InitPoints(info.points);
        }
        private void InitPoints(PointF[,] points)
        {
            // In order the corners are upper left, upper right, lower left and lower right. Apply
            // swaps the last two to walk the outline.
            points[0, 0] = new PointF(2000, 1000);
            points[1, 0] = new PointF(7000, 500);
            points[2, 0] = new PointF(1000, 9000);
            points[3, 0] = new PointF(9000, 8500);
        }
        public override IFilter Clone()
        {
            return base.Clone(new OutOfBounds());
        }
        public override void OpenCSV(string file)
        {
            try
            {
                if (!file.ValidString())
                    return;
                int index = 0;
                // Fields must come in order: all points, Color1, Bool1, then filter1's own
                // settings. Too few fields throws and is reported by the catch.
                string[] scontent = filterIO.Split(file);
                this.InitPoints();
                for (int i = 0; i < info.points.GetLength(0); i++)
                    SetPointF(i, filterIO.StringToPointF(scontent[index++]));
                info.Color1 = FilterIO.StringToColor(scontent[index++]);

                info.Bool1 = bool.Parse(scontent[index++]);
                info.filter1.OpenCSV(scontent[index++]);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }
        public override int GetParamCount()
        {
            return 20;
        }
        public override void SetParam(int index)
        {
            // Preset 0 uses the shadow-only background, and every other preset draws new gradient
            // colours.
            if (index == 0)
            {
                info.Bool1 = true;
            }
            else
            {
                info.Bool1 = false;
                info.filter1.RandomColors();
            }
        }
        public OutOfBounds()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int srcWidth = srcImg.Width;
            int srcHeight = srcImg.Height;
            PointF[] points = new PointF[4];
            for (int i = 0; i < 4; i++)
            {
                points[i] = CalculatePoint(info.points, i, srcWidth, srcHeight);
            }
            // Swapping the third and fourth corners makes the polygon run around the edge instead
            // of crossing itself.
            PointF temp = points[2];
            points[2] = points[3];
            points[3] = temp;
            // Integer division sets the line width. For example, 800x600 gives 1400/200 = 7, with
            // a minimum of 1.
            float lw = Math.Max(1,(srcWidth + srcHeight) / 200);
            float w3 = lw / 2;
            PointF[] points_light = new PointF[4];
            points_light[0] = new PointF(points[0].X + lw, points[0].Y + lw);
            points_light[1] = new PointF(points[1].X - lw, points[1].Y + lw);
            points_light[2] = new PointF(points[2].X - lw, points[2].Y - lw);
            points_light[3] = new PointF(points[3].X + lw, points[3].Y - lw);
            Pen pOutline = new Pen(Color.FromArgb(0, 0, 0), 3 * lw);
            pOutline.LineJoin = LineJoin.Miter;

            Bitmap depth = MyImage.NewImage(srcImg);
            Graphics g = Graphics.FromImage(depth);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPolygon(shadowBrush, points);
            g.DrawPolygon(pOutline, points); //3 is dikte vd lijn
            g.Dispose();
            g = null;
            // The blur radius is twice the line width but never below 50. For example, a line
            // width of 7 still gives 50.
            Filter f = new GaussianBlur(Math.Max((int) (2*lw), 50));
            f.Apply(ref depth);
            Bitmap img_res = null;
            // With Bool1 the shadow bitmap itself becomes the result canvas.
            if (info.Bool1)
            {
                img_res = depth;
                g = Graphics.FromImage(img_res);
                g.SmoothingMode = SmoothingMode.AntiAlias;
            }
            else
            {
                img_res = info.filter1.Apply(srcImg);
                g = Graphics.FromImage(img_res);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Drawn over the gradient, the shadow is shifted left and down by a quarter line
                // width.
                g.DrawImage(depth, -lw / 4, lw/4);
                Utility.DisposeImage(ref depth);
            }
            // The texture brush tiles the source from the origin, so the polygon shows each source
            // pixel at its own position.
            TextureBrush tBrush = new TextureBrush(srcImg);

            // The black shadow pen is reused in Color1 for the visible outline.
            pOutline.Color = info.Color1;
            g.FillPolygon(tBrush, points);
            g.DrawPolygon(pOutline, points); //3 is dikte vd lijn
            g.Dispose();
            g = null;
            tBrush.Dispose();
            tBrush = null;
            pOutline.Dispose();
            pOutline = null;
            return img_res;
        }
        private void Lijn(PointF p1, PointF p0, ref double rc, ref double c)
        {
            Lijn(p1.X, p1.Y, p0.X, p0.Y, ref rc, ref c);
        }
        /// <summary>
        /// Gives the slope rc and intercept c of the line through two points. A gap in x of 0.1 or
        /// less yields 0 for both. For example, (2,4) and (0,0) give rc 2 and c 0.
        /// </summary>
        private void Lijn(float x1, float y1, float x0, float y0, ref double rc, ref double c)
        {
            if (Math.Abs(x1 - x0) <= 0.1)
            {
                rc = 0;
                c = 0;
            }
            else
            {
                rc = ((double)y1 - y0) / (x1 - x0);
                c = y0 - rc * x0;
            }
        }
        /// <summary>
        /// Intersects y = c1 + rc1·x with y = c2 + rc2·x. Equal intercepts give (0, c1), and equal
        /// slopes give MaxValue for both. For example, c1 0, rc1 2, c2 3, rc2 -1 give x 1 and y 2.
        /// </summary>
        private void Snijpunt(double c1, double rc1, double c2, double rc2, ref double x, ref double y)
        {
            if (c1 == c2)
            {
                x = 0;
                y = c1;
            }
            else if (rc2 == rc1)
            {
                x = double.MaxValue;
                y = double.MaxValue;
            }
            else
            {
                x = (c1 - c2) / (rc2 - rc1);
                y = c1 + rc1 * x;
            }
        }

    }
}
