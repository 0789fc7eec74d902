/*
 * Paints random splatter stamps onto an image while a stroke is active. The two-argument Apply
 * draws once on every third call, and Draw picks a pattern from the style and random draws. The
 * count-based DrawSplatter overloads place spots around the brush rectangle size along a line,
 * around a ring, or at random polar points from GetXY. Each spot goes to the rectangle overload,
 * which draws an optional drip, a wobbly blob and a ring of droplets. hardness and foreColor are
 * changed temporarily and restored by the callers, and the Graphics transform is overwritten as
 * each piece is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using FractalLibrary;

namespace Velnefen
{
    /// <summary>
    /// Splatter brush.
    /// </summary>
    public class SplatterBrush : BasicBrush
    {
		/// <summary>
		/// initialize brush.
		/// </summary>		
		public override void Init()
		{
			// Only the effect type is set here; the constructor calls Init before setting any
			// brush fields.
			effectType = EffectType.Splatter_Brush;
		}
		
		/// <summary>
		/// To creat a new filter.
		/// </summary>
		/// <returns></returns>
		public override IFilter Clone()
		{
		    // The copy is rebuilt from the current brush fields, including style, and not from
		    // info.
		    return new SplatterBrush(hardness, size, foreColor, backColor, solid, hatchStyle, randomColors, style);
		}
		
		/// <summary>
		/// load parameters
		/// </summary>
		/// <param name="file"></param>
		public override void Open(string file)
		{
		}
		
		/// <summary>
		/// Save parameters.
		/// </summary>
		/// <returns></returns>
		public override string Save()
		{
			return "";
		}
		
		/// <summary>
		/// Regular Constructor.
		/// </summary>
		public SplatterBrush(int h, Rectangle fillSize, Color foreColor, Color backColor,
            bool solid, HatchStyle hatchStyle, bool randomColors, int style)
			: base(true, h, 0, Color.White)
		{
			Init();
			FillSize = fillSize;
			SetColors(foreColor, backColor, solid, hatchStyle);
			RandomColors = randomColors;
			// The Style setter ignores values outside 0 to STYLE_COUNT - 1, so an invalid style
			// leaves the field at its default of 0.
			this.Style = style;
		}

        /// <summary>
        /// Valid styles run from 0 to 6, and Draw and the DrawSplatter overloads branch on each of
        /// them; changing this public field changes the range the setter accepts.
        /// </summary>
        public static int STYLE_COUNT = 7;
        private int style;

        /// <summary>
        /// Get or set style.
        /// </summary>
        public int Style
        {
            get
            {
                return style;
            }
            set
            {
                // Out-of-range values are silently dropped and the previous style is kept.
                if (value >= 0 && value < STYLE_COUNT)
                    style = value;
            }
        }

        /// <summary>
        /// Get coordinate(x,y) for spot.
        /// </summary>
        private PointF GetXY(Rectangle size, float spatterSize)
        {
            // size.Width / 2 is integer division, so r is half the width rounded down.
            double r = size.Width / 2;
            // The radius starts at a quarter of r and adds up to 3r/4 minus the spot size; for
            // width 80 and spot 10, r is 40 and the radius falls in 10 to 29. Math.Max keeps the
            // argument to rand.Next at least 1.
            r = r / 4 + rand.Next(Math.Max(1, (int)(3 * r / 4 - spatterSize)));

            int angle = rand.Next(360);
            float x = (float)(size.X + size.Width / 2 + r * Math.Cos(angle * System.Math.PI / 180));
            float y = (float)(size.Y + size.Height / 2 + r * Math.Sin(angle * System.Math.PI / 180));
            return new PointF(x, y);
        }

        /// <summary>
        /// This overload only returns a copy; painting happens in the overload that takes the
        /// original image.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            return (Bitmap)srcImg.Clone();
        }

        /// <summary>
        /// Implement the filter.
        /// </summary>
        /// <param name="srcImg">The source image.</param>
        /// <returns></returns>
        public override void Apply(Bitmap srcImg, Bitmap orgImg)
        {
            // Nothing is drawn until start is set.
            if (!start)
                return;

            count++;
            // Stamps on calls 1, 4, 7 and so on, which thins out the spots along a stroke.
            if (count == 1 || (count - 1) % 3 == 0)
            {
                try
                {
                    Graphics g = Graphics.FromImage(srcImg);
                    Draw(g);
                    g.Dispose(); g = null;
                }
                catch (System.Exception e) { MyMsgBox.ErrorBoxDev(e); }
            }
        }

        /// <summary>
        /// Draw splatter brush.
        /// </summary>
        public void Draw(Graphics g)
        {
            // Both values are saved because the color change below and the DrawSplatter overloads
            // overwrite them.
            int oldHardness = hardness;
            Color oldForeColor = foreColor;
            try
            {
                //改变笔刷的颜色
                if (solid)
                {
                    // With random colors, half the stamps take a random PMS color. Otherwise the
                    // current color is scaled.
                    if (randomColors && rand.Next(2) == 0)
                    {
                        SetColors(ColorSpace.PMS.RandomColor(rand), backColor, solid, hatchStyle);
                    }
                    else
                    {
                        // rand.Next(21) gives 0 to 20, so dc is 0.90 to 1.10. Each channel is
                        // clamped to 0 to 255, so a red of 240 at 1.10 gives 264, stored as 255.
                        float dc = (float)(90 + rand.Next(21)) / 100;   //90%-110%
                        SetColors(Color.FromArgb(255, Math.Max(0, Math.Min(255, (int)(oldForeColor.R * dc))),
                                                 Math.Max(0, Math.Min(255, (int)(oldForeColor.G * dc))),
                                                 Math.Max(0, Math.Min(255, (int)(oldForeColor.B * dc)))),
                                  backColor, solid, hatchStyle);
                    }
                }
            }
            catch (System.Exception e) { MyMsgBox.ErrorBoxDev(e); }

            //绘图
            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // && binds tighter than ||, and the branches are tried in order. Style 0 takes
                // each branch by its own random draw. Styles 5 and 6 take the first branch half
                // the time and otherwise the third. Style 4 takes the fourth and style 3 the
                // fifth. Style 2 takes the sixth half the time and otherwise the last, which style
                // 1 always takes.
                if (style == 0 && rand.Next(8) == 0 ||
                    (style == 5 || style == 6) && rand.Next(2) == 0)
                {
                    // Places 20 to 30 small spots, a tenth of the brush width, along a line or
                    // ring, with drip 0 so none of them drips.
                    DrawSplatter(g, 20 + rand.Next(11), size.Width / 10f, true, 0);
                }
                else if (style == 0 && rand.Next(8) == 0)
                {
                    DrawSplatter(g, 3 + rand.Next(4), size.Width / 2f, true, 6);
                }
                else if (style == 0 && rand.Next(6) == 0 ||
                        (style == 5 || style == 6))
                {
                    DrawSplatter(g, 6 + rand.Next(7), size.Width / 4f, true, 8);
                }
                else if (style == 0 && rand.Next(4) == 0 || style == 4)
                {
                    // In the non-line overload each of the count attempts draws only on a coin
                    // flip, so 8 attempts give about 4 spots.
                    DrawSplatter(g, 8, size.Width / 4f, 8);
                    DrawSplatter(g, 40, size.Width / 8f, 0);
                    DrawSplatter(g, 40, size.Width / 16f, 0);
                }
                else if (style == 0 && rand.Next(3) == 0 || style == 3)
                {
                    DrawSplatter(g, 8, size.Width / 2f, 8);
                    DrawSplatter(g, 8, size.Width / 4f, 8);
                    DrawSplatter(g, 20, size.Width / 8f, 8);
                    DrawSplatter(g, 40, size.Width / 16f, 0);
                }
                else if (style == 0 && rand.Next(3) == 0 || style == 2 && rand.Next(2) == 0)
                {
                    if (style == 0)
                    {
                        // The inner square is offset by a quarter of the width on both axes and is
                        // three quarters of the width wide, using size.Width for both dimensions.
                        DrawSplatter(g, new RectangleF(size.X + size.Width / 4, size.Y + size.Width / 4, size.Width * 3 / 4, size.Width * 3 / 4), 1);
                        DrawSplatter(g, new RectangleF(size.X + size.Width / 4, size.Y + size.Width / 4, size.Width * 3 / 4, size.Width * 3 / 4), 1);
                    }
                    else
                    {
                        DrawSplatter(g, size, 1);
                        DrawSplatter(g, size, 1);
                    }
                }
                else if (style == 0 || style == 1 || style == 2)
                {
                    if (style == 0)
                    {
                        DrawSplatter(g, new RectangleF(size.X + size.Width / 4, size.Y + size.Width / 4, size.Width * 3 / 4, size.Width * 3 / 4), 6);
                        DrawSplatter(g, 2, size.Width / 8f, 6);
                        DrawSplatter(g, 4, size.Width / 16f, 6);
                    }
                    else
                    {
                        DrawSplatter(g, size, 1);
                    }
                }
            }
            catch (System.Exception e) { MyMsgBox.ErrorBoxDev(e); }

            // Restores the hardness that the DrawSplatter overloads changed per spot.
            hardness = oldHardness;
            // With randomColors the new or scaled color is kept, so the next stamp varies from it
            // and colors drift across a stroke.
            if (!randomColors && solid)
                SetColors(oldForeColor, backColor, solid, hatchStyle);
        }
        
        /// <summary>
        /// Paint splatter.
        /// </summary>
        private void DrawSplatter(Graphics g, int count, float spatterSize, int drip)
        {
            // Places spots with the scattered, non-line layout.
            DrawSplatter(g, count, spatterSize, false, drip);
        }
        
        /// <summary>
        /// Paint splatter.
        /// </summary>
        private void DrawSplatter(Graphics g, int count, float spatterSize, bool line, int drip)
        {
            // Each spot sets its own hardness, so the caller's value is saved here and put back at
            // the end.
            int oldHardness = hardness;
            try
            {
                if (line)
                {
                    // Style 6 always uses a line, style 0 does so half the time or whenever count
                    // is 24 or more, and the rest use the ring branch.
                    if (style == 0 && (rand.Next(2) == 0 || count >= 24) || style == 6)
                    {
                        float dx = (size.Width - spatterSize) / (float)count;
                        float sx = 0;
                        float sy = Random(size.Width - spatterSize),
                            dy = Random(size.Width - sy) / (float)count;
                        // Swapping the start and step values of the two axes half the time turns a
                        // horizontal run into a vertical one.
                        if (rand.Next(2) == 0)
                        {
                            float t = sx; sx = sy; sy = t;
                            t = dx; dx = dy; dy = t;
                        }

                        for (int i = 0; i < count; ++i)
                        {
                            PointF xy = new PointF(size.X + sx + i * dx + rand.Next((int)dx), size.Y + sy + i * dy + rand.Next((int)dy));
                            float r = spatterSize / 2 + Random(spatterSize / 2);
                            // The first and last spots are doubled in size half the time.
                            if (i == 0 || i == count - 1)
                            {
                                if (rand.Next(2) == 0)
                                    r *= 2;
                            }
                            // Smaller spots get softer: old hardness 60, r 10 and width 80 give
                            // (60 + 7.5) / 2, stored as 33.
                            hardness = (int)((oldHardness + oldHardness * r / size.Width) / 2);
                            DrawSplatter(g, new RectangleF(xy.X, xy.Y, r, r), drip);
                        }
                    }
                    else
                    {
                        // The total arc is 90 to 200 degrees split over count spots; count 10
                        // gives a step of 9 to 20 degrees, plus jitter.
                        int angle = rand.Next(360);
                        float d = (float)(90 + rand.Next(111)) / (float)count;
                        for (int i = 0; i < count; ++i)
                        {
                            // Keeps spots near the outer edge; width 80 and spot size 8 give a
                            // radius of 36 to 39.
                            float r = size.Width / 2 - spatterSize / 2 + Random(spatterSize / 2);
                            float a = (angle + i * d + rand.Next((int)d)) % 360;
                            PointF xy = new PointF((float)(size.X + size.Width / 2 + r * Math.Cos(a * System.Math.PI / 180)),
                                (float)(size.Y + size.Height / 2 + r * Math.Sin(a * System.Math.PI / 180)));

                            float r2 = spatterSize / 2 + Random(spatterSize / 2);
                            hardness = (int)((oldHardness + oldHardness * r2 / size.Width) / 2);
                            DrawSplatter(g, new RectangleF(xy.X, xy.Y, r2, r2), drip);
                        }
                    }
                }
                else
                {
                    // Each attempt draws only on a coin flip, at a random point from GetXY.
                    for (int i = 0; i < count; ++i)
                    {
                        if (rand.Next(2) == 0)
                        {
                            PointF xy = GetXY(size, spatterSize);
                            hardness = (int)((oldHardness + oldHardness * spatterSize / size.Width) / 2);
                            DrawSplatter(g, new RectangleF(xy.X, xy.Y, spatterSize, spatterSize), drip);
                        }
                    }
                }
            }
            catch (System.Exception e) { MyMsgBox.ErrorBoxDev(e); }
            // Runs after the catch too, so hardness is restored even when drawing throws.
            hardness = oldHardness;
        }

        /// <summary>
        /// Draw splatter.
        /// </summary>
        private void DrawSplatter(Graphics g, RectangleF rect, int drip)
        {
            try
            {
                float x, y, w, h;
                float ew = 0, eh = 0;
                PointF[] gPoints;
                bool havadrip = false;

                // Style 1 never drips and style 2 always does; other styles drip with a 1-in-drip
                // chance, and drip 0 means no drip.
                if (style == 1)
                    havadrip = false;
                else if (style == 2)
                    havadrip = true;
                else
                    havadrip = (drip > 0 && rand.Next(drip) == 0);
                
                //绘制拖线形状
                if (havadrip)
                {
                    // The drip starts three eighths of the way across the spot, at its top edge.
                    x = rect.X + rect.Width * 3 / 8f;
                    y = rect.Y;

                    // sw is the drip width, about a quarter of the spot width. sh and x1 are its
                    // left and right edges, ew1 and eh1 size its end, and y2 will hold its length.
                    float sw = Math.Max(1, rect.Width / 4f + Random(rect.Width / 12f)),
                        sh = Math.Max(1, x + sw / 10f + Random(3 * sw / 4)),
                        yo = Math.Max(1, sw / 2), xo = Math.Max(1, sw / 10),
                        ew1 = Math.Max(1, sw / 20f + Random(sw / 20f)),
                        eh1 = Math.Max(1, ew1 / 2),
                        x1 = sh + ew1, y1 = y + yo, y2 = yo;
                    
                    // Long drips reaching up to the spot height minus sw occur 1 time in 4, and
                    // always for styles 2 and 3, which also double them 1 time in 10. Other drips
                    // reach up to a third of the height.
                    if (rand.Next(4) == 0 || style == 2 || style == 3)
                    {
                        y2 += Random(rect.Height - sw);
                        if ((style == 2 || style == 3) && rand.Next(10) == 0)
                            y2 = 2 * y2;
                    }
                    else
                    {
                        y2 += Random(rect.Height / 3);
                    }
                    // Length scales with hardness: a length of 40 at hardness 50 gives (40 + 20) /
                    // 2 = 30, and hardness 0 halves it.
                    y2 = (y2 + y2 * hardness / 100) / 2;

                    // A drip no longer than its top offset is not drawn, and the blob keeps the
                    // original rectangle.
                    if (y2 > yo)
                    {
                        // Points 0 and 1 are the top, 2 to 5 run down the right side, 6 is the
                        // tip, and 7 to 10 run back up the left side. a jitters each level
                        // sideways and b widens it.
                        gPoints = new System.Drawing.PointF[11];
                        gPoints[0] = new PointF(sh, y1);
                        gPoints[1] = new PointF(x1, y1);

                        float a = xo * (-20 + rand.Next(40)) / 100, b = eh1 * (100 + rand.Next(60)) / 100;
                        gPoints[10] = new PointF(sh + a - b, y1 + y2 / 5);
                        gPoints[2] = new PointF(x1 + a + b, y1 + y2 / 5);

                        a = xo * (-40 + rand.Next(80)) / 100; b = eh1 * (80 + rand.Next(40)) / 100;
                        gPoints[9] = new PointF(sh + a, y1 + y2 / 2);
                        gPoints[3] = new PointF(x1 + a + b, y1 + y2 / 2);

                        a = xo * (-40 + rand.Next(20)) / 100; b = eh1 * (80 + rand.Next(40)) / 100;
                        gPoints[8] = new PointF(sh + a, y1 + 4 * y2 / 5);
                        gPoints[4] = new PointF(x1 + a + b, y1 + 4 * y2 / 5);

                        a = xo * (-40 + rand.Next(10)) / 100; b = eh1 * (100 + rand.Next(20)) / 100;
                        gPoints[7] = new PointF(sh + a, y1 + y2);
                        gPoints[5] = new PointF(x1 + a + b, y1 + y2);
                        gPoints[6] = new PointF(sh + a + eh1 + b / 2, y1 + y2 + ew1);
                        
                        // The transform is cleared because earlier blobs left a rotation on the
                        // Graphics.
                        g.ResetTransform();
                        g.FillClosedCurve(brush, gPoints, FillMode.Winding, 0.6f);

                        // After a drip, the blob is redrawn as a square of about sw at the drip's
                        // top. The nonzero ew and eh skip the default sizing below.
                        rect = new RectangleF(x, y, sw, sw);
                        ew = sw + Random(sw / 4);
                        eh = sw + Random(sw / 4);
                    }
                }
                
                //绘制泼溅形状
                if (ew == 0 || eh == 0)
                {
                    ew = rect.Width / 6f + Random(rect.Width / 4f);
                    eh = ew;
                    if (rand.Next(4) != 0)
                        eh = ew * 3 / 4 + Random(ew / 2);
                }
                // Centers the blob inside the rectangle.
                x = rect.X + (rect.Width - ew) / 2;
                y = rect.Y + (rect.Height - eh) / 2;

                // Rotates about the blob's center, so the random angle turns the shape without
                // moving it.
                Matrix matrix = new Matrix();
                float angle = rand.Next(360);
                matrix.RotateAt(angle, new PointF(x + ew / 2, y + eh / 2));
                g.ResetTransform();
                g.Transform = matrix;
                
                // Insets the outline by a twentieth on each side; Math.Max keeps each dimension at
                // least 1.
                RectangleF innerRect = new RectangleF(x + ew / 20, y + eh / 20, Math.Max(1, 18 * ew / 20), Math.Max(1, 18 * eh / 20));
                float hw = innerRect.Width / 2, hh = innerRect.Height / 2;
                PointF c = new PointF(innerRect.X + hw, innerRect.Y + hh);
                // 36 outline points spaced every 10 degrees around the ellipse.
                double v = 10 * System.Math.PI / 180;
                gPoints = new PointF[36];
                bool small = false;
                float d = 1, bangle = angle;
                for (int i = 0; i < gPoints.Length; ++i)
                {
                    // After a bulge, half the time the bulge ends and the previous factor d is
                    // kept, and bangle records the angle where it ended.
                    if (small && (rand.Next(2) == 0))
                    {
                        small = false;
                        bangle = i * 10f;
                    }
                    else
                    {
                        if (rand.Next(20) == 0 || (small && rand.Next(4) != 0))
                        {
                            d = 100 + rand.Next(60);
                            small = true;
                            bangle = i * 10;
                        }
                        else if (rand.Next(4) == 0)
                        {
                            d = 80 + rand.Next(40);
                            small = false;
                        }
                        else
                        {
                            d = 90 + rand.Next(20);
                            small = false;
                        }
                        // The deviation from 100 is scaled by (25 + hardness) / 125: d 150 at
                        // hardness 50 gives 100 + 50 * 75 / 125 = 130, so 1.3. Hardness 0 keeps a
                        // fifth of the deviation.
                        d = (100 + (d - 100) * (25 + hardness) / 125) / 100f;
                    }
                    gPoints[i] = new PointF((float)(c.X + hw * System.Math.Cos(i * v) * d), (float)(c.Y + hh * System.Math.Sin(i * v) * d));
                }
                g.FillClosedCurve(brush, gPoints, FillMode.Winding, 0.8f);

                // R is the mean of the half-width and half-height, about the blob's radius.
                float R = (ew + eh) / 4;
                angle = bangle;
                // Droplet count grows with hardness and brush width: hardness 60 and width 50 give
                // 90 + 45 = 135.
                int dcount = 3 * hardness / 2;
                dcount += (dcount * size.Width) / 100;
                for (int i = 0; i < dcount; ++i)
                {
                    // Droplets start at 90% of R plus up to R * hardness / 200; half of them are
                    // round, with h1 equal to w1.
                    float r = R * 9 / 10 + Random(R * hardness / 200);
                    float w1 = Random(R * hardness / 200), h1 = Random(R * hardness / 200);
                    if (rand.Next(2) == 0) h1 = w1;
                    // Each case pushes the droplet out by up to r more. One time in 4 both sizes
                    // shrink by separate factors of 1 to 4; 3 times in 16 only w1 shrinks by 6 to
                    // 16, giving a streak; otherwise both shrink by the same factor.
                    if (rand.Next(4) == 0)
                    {
                        r += rand.Next((int)r);
                        w1 /= 1 + rand.Next(4); h1 /= 1 + rand.Next(4);
                    }
                    else if (rand.Next(4) == 0)
                    {
                        r += rand.Next((int)r);
                        w1 /= 6 + rand.Next(11);
                    }
                    else
                    {
                        r += rand.Next((int)r);
                        float v2 = 6 + rand.Next(11);
                        w1 /= v2; h1 /= v2;
                    }

                    // Half the time the previous angle is kept, so droplets cluster along one ray.
                    // Otherwise one time in 8 the angle is within 30 degrees of bangle, and the
                    // rest are random.
                    if (rand.Next(2) != 0)
                        if (rand.Next(8) == 0)
                            angle = bangle - 30 + rand.Next(60);
                        else
                            angle = rand.Next(360);
                    // Positions are measured from the center of rect, which after a drip is the
                    // square at the drip's top.
                    x = rect.X + rect.Width / 2 + (float)(r * Math.Cos((2 * System.Math.PI) * angle / 360));
                    y = rect.Y + rect.Height / 2 + (float)(r * Math.Sin((2 * System.Math.PI) * angle / 360));

                    // w1 is made the smaller size, so the droplet is longer on its height axis.
                    if (w1 > h1)
                    {
                        float tv = w1; w1 = h1; h1 = tv;
                    }

                    matrix.Reset();
                    // Rotating by angle + 90 around the droplet lays its height axis along the ray
                    // from the blob's center.
                    matrix.RotateAt(angle + 90, new PointF(x, y));
                    g.ResetTransform();
                    g.Transform = matrix;

                    // One time in 3 a non-round droplet becomes a three-point teardrop curve
                    // instead of an ellipse.
                    if (rand.Next(3) == 0 && h1 != w1)
                    {
                        gPoints = new PointF[3] { new PointF(x + w1 / 4 + rand.Next((int)w1 / 4), y + h1),
											      new PointF(x + w1, y - rand.Next((int)h1 / 4)),
											      new PointF(x, y - rand.Next((int)h1 / 4))};
                        g.FillClosedCurve(brush, gPoints, FillMode.Winding, 0.8f);
                    }
                    else
                    {
                        g.FillEllipse(brush, new RectangleF(x, y, w1, h1));
                    }
                }
            }
            catch (System.Exception e) { MyMsgBox.ErrorBoxDev(e); }
        }

        /// <summary>
        /// Truncates max to an integer: Random(7.9) gives 0 to 6, and a max between 0 and 1 gives
        /// rand.Next(0), which returns 0.
        /// </summary>
        private float Random(float max)
        {
            // Zero or negative limits still give a value of 0 or 1, so callers never pass a
            // negative bound to rand.Next here.
            if (max <= 0) return rand.Next(2);
            return rand.Next((int)max);
        }
    }
}
