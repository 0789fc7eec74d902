/*
 * Paints paint-splatter marks into a bitmap with GDI+. The two-argument Apply draws on the first
 * call and every third call after that while the brush is started. Draw varies the fill colour,
 * then picks a pattern of splatters from the style. Each pattern is made by the count-based
 * DrawSplatter overload, which places several drops, or by the rectangle-based overload, which
 * paints one blob with optional drip and small droplets. The overloads share the inherited
 * hardness field: callers temporarily lower it per drop and restore it afterwards. The blob's
 * shape, drip length and droplet count all read that temporary value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Brush whose base is always built with a Sine tip. The painting is driven by Style plus the
    /// inherited size, hardness, colour and random-number fields.
    /// </summary>
    public class SplatterBrush : BasicBrush
    {
        public override void Init()
        {
            base.effectType = EffectType.SplatterBrush;
        }

        public override IFilter Clone()
        {
            // Copies the current settings into a new instance, passing the inherited size as the
            // fill rectangle.
            return new SplatterBrush(hardness, size, foreColor, backColor, solid, hatchStyle, randomColors, style);
        }

        /// <summary>
        /// Upper bound for Style; only 0 through 6 are accepted. Style 0 mixes all patterns at
        /// random, and the other values force particular branches in Draw and DrawSplatter.
        /// </summary>
        public static int STYLE_COUNT = 7;
        private int style = 0;

        /// <summary>
        /// The incoming hardness goes to the base constructor, and the colour and fill arguments
        /// are applied afterwards. Style is assigned through the property, so an out-of-range value
        /// leaves the field at 0.
        /// </summary>
        public SplatterBrush(int h, System.Drawing.Rectangle fillSize,
            System.Drawing.Color foreColor, System.Drawing.Color backColor, bool solid,
            System.Drawing.Drawing2D.HatchStyle hatchStyle, bool randomColors, int style)
            : base(BrushTipType.Sine, h, 0, Color.White, null)
        {
            Init();
            FillSize = fillSize;
            SetColors(foreColor, backColor, solid, hatchStyle);
            Random_Colors = randomColors;
            Style = style;
        }

        public int Style
        {
            get
            {
                return style;
            }
            set
            {
                // Out-of-range values are ignored silently and the previous style is kept.
                if (value >= 0 && value < STYLE_COUNT) style = value;
            }
        }

        /// <summary>
        /// Returns a random point on a ring around the centre of size. With Width 200 and
        /// spatterSize 50, r starts at 100 and becomes 25 plus a random term bounded by Max(1, 75 -
        /// 50) = 25. Larger spatters are therefore kept nearer the inner edge. The vertical centre
        /// uses Height, but the radius comes only from Width.
        /// </summary>
        private PointF GetXY(System.Drawing.Rectangle size, float spatterSize)
        {
            float r = size.Width / 2;
            // The Max keeps the random bound at 1 or more when spatterSize is large compared with
            // the ring.
            r = r / 4 + Utility.Rand(rand, (int)Math.Max(1, 3 * r / 4 - spatterSize));
            float angle = Utility.Rand(rand, 360);
            return new PointF((float)(size.X + size.Width / 2 + r * Math.Cos(angle * Math.PI / 180)), (float)(size.Y + size.Height / 2 + r * Math.Sin(angle * Math.PI / 180)));
        }

        /// <summary>
        /// The one-argument form only returns an untouched copy; painting happens in the overload
        /// that takes two bitmaps.
        /// </summary>
        public override Bitmap Apply(System.Drawing.Bitmap srcImg)
        {
            return (System.Drawing.Bitmap)srcImg.Clone();
        }

        /// <summary>
        /// Runs only while start is set. The call counter makes drawing happen on calls 1, 4, 7 and
        /// so on, so two of every three calls pass without painting.
        /// </summary>
        public override void Apply(System.Drawing.Bitmap srcImg, System.Drawing.Bitmap orgImg)
        {
            if (!start) return;
            count++;
            if (count == 1 || (count - 1) % 3 == 0)
            {
                try
                {
                    // The Graphics object is created fresh on srcImg for each drawing call and
                    // disposed right after Draw.
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(srcImg);
                    Draw(g);
                    g.Dispose();
                    g = null;
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(ex);
                }
            }
        }

        /// <summary>
        /// Saves hardness and foreColor, varies the fill colour for solid brushes, and draws one
        /// pattern chosen by style. It then restores the saved values so that drawing changes do
        /// not carry over between calls.
        /// </summary>
        public void Draw(Graphics g)
        {
            int hardnessLoc = hardness;
            Color colorOrg = foreColor;
            try
            {
                if (solid)
                {
                    // With randomColors, half the time a random PMS colour is used. When the
                    // colour is not restored at the end, later shading starts from whatever colour
                    // the previous call left.
                    if (randomColors && Utility.Rand(rand, 2) == 0)
                    {
                        SetColors(ColorSpace.PMS.RandomColor(rand, false), backColor, solid, hatchStyle);
                    }
                    else
                    {
                        // The factor is 90 plus a random term, divided by 100. With a term of 20
                        // and R = 240, the result is 264, which is clamped to 255. With a term of
                        // 0 and R = 240, the result is 216.
                        float colorFactor = (90 + Utility.Rand(rand, 21)) / 100f;
                        SetColors(Color.FromArgb(255, Math.Max(0, Math.Min(255, (int)(colorOrg.R * colorFactor))), Math.Max(0, Math.Min(255, (int)(colorOrg.G * colorFactor))), Math.Max(0, Math.Min(255, (int)(colorOrg.B * colorFactor)))), backColor, solid, hatchStyle);
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            try
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Each branch rolls its own dice for style 0, so later branches are reached only
                // when earlier rolls fail, and the final branch always catches style 0. Styles 5
                // and 6 take this branch or the third one. Style 4 takes the fourth, style 3 the
                // fifth, style 2 the sixth or the seventh, and style 1 the seventh.
                if ((style == 0 && Utility.Rand(rand, 8) == 0) || ((style == 5 || style == 6) && Utility.Rand(rand, 2) == 0))
                {
                    // splatter only
                    DrawSplatter(g, Utility.Rand(rand, 20, 11), size.Width / 10f, true, 0);
                }
                else if (style == 0 && Utility.Rand(rand, 8) == 0)
                {
                    // random lines + all
                    DrawSplatter(g, 3 + Utility.Rand(rand, 4), size.Width / 2f, true, 6);
                }
                else if ((style == 0 && Utility.Rand(rand, 6) == 0) || style == 5 || style == 6)
                {
                    // random lines
                    DrawSplatter(g, 6 + Utility.Rand(rand, 7), size.Width / 4f, true, 8);
                }
                else if ((style == 0 && Utility.Rand(rand, 4) == 0) || style == 4)
                {
                    // 3 small splatter
                    DrawSplatter(g, 8, size.Width / 4f, 8);
                    // After the first pass, 40 smaller drops are drawn with drip 0, so they never
                    // drip unless style is 2. Each count pass paints each drop only on a coin
                    // flip.
                    DrawSplatter(g, 40, size.Width / 8f, 0);
                    DrawSplatter(g, 40, size.Width / 16f, 0);
                }
                else if ((style == 0 && Utility.Rand(rand, 3) == 0) || style == 3)
                {
                    // big splatter only
                    DrawSplatter(g, 8, size.Width / 2f, 8);
                    // The drop size is halved on each pass, from half of the brush width down to a
                    // sixteenth.
                    DrawSplatter(g, 8, size.Width / 4f, 8);
                    DrawSplatter(g, 20, size.Width / 8f, 8);
                    DrawSplatter(g, 40, size.Width / 16f, 0);
                }
                else if ((style == 0 && Utility.Rand(rand, 3) == 0) || (style == 2 && Utility.Rand(rand, 2) == 0))
                {

                    // Style 0 confines the blob to a square offset by a quarter of the width.
                    // Style 2 uses the whole fill rectangle.
                    if (style == 0)
                    {
                        // Both the offset and the side use Width. With X = 0 and Width 200, the
                        // rectangle is (50, 50, 150, 150), the lower-right square.
                        DrawSplatter(g, new RectangleF(size.X + size.Width / 4, size.Y + size.Width / 4, size.Width * 3 / 4, size.Width * 3 / 4), 1);
                        DrawSplatter(g, new RectangleF(size.X + size.Width / 4, size.Y + size.Width / 4, size.Width * 3 / 4, size.Width * 3 / 4), 1);
                    }
                    else
                    {
                        // overall rec
                        DrawSplatter(g, size, 1);
                        // Repeating the call overlays a second random blob on the first.
                        DrawSplatter(g, size, 1);
                    }
                }
                else if (style == 0 || style == 1 || style == 2)
                {

                    if (style == 0)
                    {
                        // One large blob in the lower-right square, plus a few scattered drops at
                        // an eighth and a sixteenth of the width, each able to drip.
                        DrawSplatter(g, new RectangleF(size.X + size.Width / 4, size.Y + size.Width / 4, size.Width * 3 / 4, size.Width * 3 / 4), 6);
                        DrawSplatter(g, 2, size.Width / 8f, 6);
                        DrawSplatter(g, 4, size.Width / 16f, 6);
                    }
                    else
                    {
                        // Styles 1 and 2 reach here with one blob covering the fill rectangle.
                        DrawSplatter(g, size, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            // Puts back the hardness saved on entry, so no per-drop value outlives the call.
            hardness = hardnessLoc;
            if (!randomColors && solid)
            {
                // Restores the original colour only for solid, non-random brushes; random colours
                // are left in place on purpose.
                SetColors(colorOrg, backColor, solid, hatchStyle);
            }
        }

        /// <summary>
        /// randomly drops circles matching target rect 
        /// </summary>
        /// <param name="g"></param>
        /// <param name="count"></param>
        /// <param name="spatterSize"></param>
        /// <param name="drip"></param>
        private void DrawSplatter(Graphics g, int count, float spatterSize, int drip)
        {
            // Scatters the drops around the ring from GetXY rather than along a track.
            DrawSplatter(g, count, spatterSize, false, drip);
        }

        /// <summary>
        /// With line set, count drops are laid along a straight track or around an arc. Otherwise
        /// each of count tries paints a drop at a GetXY point on a coin flip. Every drop
        /// temporarily gets a hardness scaled by its size, and the entry value is restored at the
        /// end.
        /// </summary>
        private void DrawSplatter(Graphics g, int count, float spatterSize, bool line, int drip)
        {
            int hardnessLoc = hardness;
            try
            {
                if (line)
                {
                    // Style 6 always uses the straight track. Style 0 uses it half the time, and
                    // always when count is 24 or more. Other styles use the arc.
                    if ((style == 0 && (Utility.Rand(rand, 2) == 0 || count >= 24)) || style == 6)
                    {
                        // normal variant
                        float width = ((float)this.size.Width - spatterSize) / (float)count;
                        float x = 0f;
                        float y = Random((float)this.size.Width - spatterSize);
                        float height = Random((float)this.size.Width - y) / (float)count;
                                            
                        // Swapping the start coordinates and the steps turns a mostly horizontal
                        // track into a mostly vertical one.
                        if (Utility.Rand(rand, 2) == 0)
                        {
                            float tmp = x;
                            x = y;
                            y = tmp;
                            tmp = width;
                            width = height;
                            height = tmp;
                        }

                        for (int i = 0; i < count; i++)
                        {
                            // Each drop sits at its step position, jittered by a random amount
                            // inside that step.
                            PointF p = new PointF((float)(size.X + x + i * width + Utility.Rand(rand, (int)width)), 
                                (float)(size.Y + y + i * height + Utility.Rand(rand, (int)height)));
                            // The drop size lies between half of spatterSize and the full
                            // spatterSize. The first and last drops may double in size.
                            float spat = spatterSize / 2 + Random(spatterSize / 2);
                            if ((i == 0 || i == count - 1) && Utility.Rand(rand, 2) == 0) spat *= 2;
                            // Hardness is averaged with a copy scaled by the drop's share of the
                            // brush width. With hardness 80, spat 50 and Width 200, the result is
                            // (80 + 20) / 2 = 50, so smaller drops get softer edges and fewer
                            // droplets.
                            hardness = (int)((hardnessLoc + hardnessLoc * spat / this.size.Width) / 2);
                            DrawSplatter(g, new RectangleF(p.X, p.Y, spat, spat), drip);
                        }
                    }
                    else
                    {
                        // circular variant
                        float angleStart = Utility.Rand(rand, 360);
                        // The drops span an arc of 90 degrees plus a random term, divided evenly
                        // into count steps, each jittered within its step.
                        float angleSteps = (90 + Utility.Rand(rand, 111)) / (float)count;
                        for (int i = 0; i < count; i++)
                        {
                            // The radius keeps drops near the rim: half the width, minus half of
                            // spatterSize, plus a random term of up to half of spatterSize.
                            float r = (float)(this.size.Width / 2 - spatterSize / 2 + Random(spatterSize / 2));
                            float angle = (angleStart + i * angleSteps + Utility.Rand(rand, (int)angleSteps)) % 360;
                            PointF p = new PointF((float)(size.X + this.size.Width/2 + r * Math.Cos(angle * Math.PI / 180)), (float)(size.Y + this.size.Height/2 + r * Math.Sin(angle * Math.PI / 180)));
                            float spat = spatterSize / 2 + Random(spatterSize / 2);
                            hardness = (int)((hardnessLoc + hardnessLoc * spat / this.size.Width) / 2);
                            DrawSplatter(g, new RectangleF(p.X, p.Y, spat, spat), drip);
                        }
                    }
                }
                else
                {
                    // Only about half of the count tries paint a drop, so the number drawn varies
                    // from call to call.
                    for (int i = 0; i < count; i++)
                    {
                        if (Utility.Rand(rand, 2) == 0)
                        {
                            PointF p = GetXY(this.size, spatterSize);
                            hardness = (int)((hardnessLoc + hardnessLoc * spatterSize / this.size.Width) / 2);
                            DrawSplatter(g, new RectangleF(p.X, p.Y, spatterSize, spatterSize), drip);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            // Restores the caller's hardness after the per-drop changes.
            hardness = hardnessLoc;
        }
    
        /// <summary>
        /// draws single splatter
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="drip"></param>
        private void DrawSplatter(Graphics g, RectangleF rect, int drip)
        {
            // Style 1 never drips, style 2 always drips, and the other styles drip when
            // Utility.Rand(rand, drip) returns 0. A drip value of 0 or less disables dripping.
            try 
            {
                float x, y, width = 0f, height = 0f;
                PointF[] pts;
                bool dripping = false;
                if (style == 1) dripping = false;
                else if (style == 2) dripping = true;
                else dripping = drip > 0 && Utility.Rand(rand, drip) == 0;

                if (dripping)
                {
                    // left
                    x = rect.X + 3 * rect.Width / 8;
                    y = rect.Y;
                    // The drip column is roughly a quarter of the rectangle wide and starts at a
                    // random offset right of 3/8 of its width. The Max calls keep every size at
                    // least 1.
                    float w = Math.Max(1f, rect.Width / 4 + (float)Random(rect.Width / 12));
                    float left = Math.Max(1f, x + w / 10 + (float)Random(3 * w / 4));

                    float frac = Math.Max(1f, w / 2);
                    float colTopOffFrac = Math.Max(1f, w / 10);

                    float dripWidth = Math.Max(1f, w / 20 + (float)Random(w / 20));
                    float halfDripWidth = Math.Max(1f, dripWidth / 2);

                    float colLeft = left + dripWidth;
                    float colTopY = y + frac;

                    float colLenFrac = frac;
                    
                    // A long drip can reach almost the rectangle height, and styles 2 and 3
                    // occasionally double it. Otherwise the drip length grows by at most a third
                    // of the height.
                    if (Utility.Rand(rand, 4) == 0 || style == 2 || style == 3)
                    {
                        colLenFrac += (float)Random(rect.Height - w);
                        if ((style == 2 || style == 3) && Utility.Rand(rand, 10) == 0) colLenFrac *= 2;
                    }
                    else
                    {
                        colLenFrac += (float)Random(rect.Height / 3);
                    }
                    // The length is averaged with a copy scaled by hardness / 100. Length 60 with
                    // hardness 50 gives (60 + 30) / 2 = 45, so softer drops give shorter drips.
                    colLenFrac = (colLenFrac + (colLenFrac * hardness) / 100) / 2;

                    // The column is drawn only when it reaches past the head. Points 0 and 1 form
                    // the top, 2 to 5 run down the right side, 6 is the bottom tip, and 7 to 10
                    // run back up the left side.
                    if (colLenFrac > frac)
                    {
                        pts = new PointF[11];
                        pts[0] = new PointF(left, colTopY);
                        pts[1] = new PointF(colLeft, colTopY);

                        float off = colTopOffFrac * Utility.Rand(rand, -20, 40) / 100f;
                        float width3 = halfDripWidth * Utility.Rand(rand, 100, 60) / 100f;
                        pts[10] = new PointF(left + off - width3, colTopY + colLenFrac / 5);
                        pts[2] = new PointF(colLeft + off + width3, colTopY + colLenFrac / 5);

                        off = colTopOffFrac * (Utility.Rand(rand, 80) - 40) / 100f;
                        width3 = halfDripWidth * (80 + Utility.Rand(rand, 40)) / 100f;
                        pts[9] = new PointF(left + off, colTopY + colLenFrac / 2);
                        pts[3] = new PointF(colLeft + off + width3, colTopY + colLenFrac / 2);

                        off = colTopOffFrac * (Utility.Rand(rand, 20) - 40) / 100f;
                        width3 = halfDripWidth * (80 + Utility.Rand(rand, 40)) / 100f;
                        pts[8] = new PointF(left + off, colTopY + 4 * colLenFrac / 5);
                        pts[4] = new PointF(colLeft + off + width3, colTopY + 4 * colLenFrac / 5);

                        off = colTopOffFrac * (Utility.Rand(rand, 10) - 40) / 100f;
                        width3 = halfDripWidth * Utility.Rand(rand, 100, 20) / 100f;
                        pts[7] = new PointF(left + off, colTopY + colLenFrac);
                        pts[5] = new PointF(colLeft + off + width3, colTopY + colLenFrac);

                        pts[6] = new PointF(left + off + halfDripWidth + width3 / 2, colTopY + colLenFrac + dripWidth); // botton
                        g.ResetTransform();

                        g.FillClosedCurve(brush, pts, FillMode.Winding, 0.6f);
                        // After a drip, the blob is moved onto a w-by-w square at the drip's top.
                        // Width and height are preset here, so the next block is skipped.
                        rect = new RectangleF(x, y, w, w);

                        width = w + (float)Random(w / 4);
                        height = w + (float)Random(w / 4);
                    }
                }
                // Without a drip, the blob width is a sixth of the rectangle plus up to a quarter.
                // Unless Rand returns 0, the height is changed to between 3/4 and 5/4 of the
                // width.
                if (width == 0f || height == 0f)
                {
                    width = rect.Width / 6 + (float)Random(rect.Width / 4);
                    height = width;
                    if (Utility.Rand(rand, 4) != 0)
                    height = width * 3 / 4 + (float)Random(width / 2);
                }
                x = rect.X + (rect.Width - width) / 2;
                y = rect.Y + (rect.Height - height) / 2;
                // The random rotation turns the blob about its own centre. ResetTransform before
                // the assignment keeps earlier droplet rotations from stacking.
                Matrix m = new Matrix();
                float angle = Utility.Rand(rand, 360);
                m.RotateAt(angle, new PointF(x + width / 2, y + height / 2));
                g.ResetTransform();
                g.Transform = m;
                // The blob is inset by a twentieth on each side, with a minimum size of 1.
                RectangleF rct = new RectangleF(x + width / 20, y + height / 20,
                    Math.Max(1f, width * 9 / 10), Math.Max(1f, height * 9 / 10));

                float r1 = rct.Width / 2f;
                float r2 = rct.Height / 2f;
                PointF center = new PointF(rct.X + r1, rct.Y + r2);
                // Ten degrees in radians, so the 36 outline points cover the full circle.
                double stepSize = (6.283185307179586 / 360d) * 10;

                pts = new PointF[36];
                bool wasAngleFar = false;
                float dist = 1f;
                float lastAngle = angle;
                // Each outline point's radius is scaled by dist. A spike tends to continue over
                // following points, and the back-to-near step keeps the previous dist, so a spike
                // spans at least two points. lastAngle records the last spike's outline angle.
                for (int i = 0; i < pts.Length; i++)
                {
                    if (wasAngleFar && Utility.Rand(rand, 2) == 0)
                    {
                        // go back to near
                        wasAngleFar = false;
                        lastAngle = i * 10;
                    }
                    else
                    {
                        if (Utility.Rand(rand, 20) == 0 || (wasAngleFar && Utility.Rand(rand, 4) != 0))
                        {
                            // spike
                            dist = 100 + Utility.Rand(rand, 60);
                            wasAngleFar = true;
                            lastAngle = i * 10;
                        }
                        else if (Utility.Rand(rand, 4) == 0)
                        {
                            // far
                            dist = 80 + Utility.Rand(rand, 40);
                            wasAngleFar = false;
                        }
                        else
                        {
                            // near
                            dist = 90 + Utility.Rand(rand, 20);
                            wasAngleFar = false;
                        }
                        // dist is converted from percent, and its deviation from 100 is scaled by
                        // (25 + hardness) / 125. A spike of 150 gives 1.5 at hardness 100 and 1.1
                        // at hardness 0.
                        dist = (100 + (dist - 100) * (25 + hardness) / 125) / 100;
                    }
                    pts[i] = new PointF((float)(center.X + r1 * Math.Cos(i * stepSize) * dist),
                        (float)(center.Y + r2 * Math.Sin(i * stepSize) * dist));
                }
                g.FillClosedCurve(brush, pts, FillMode.Winding, 0.8f);

                // small drips
                float radius = (width + height) / 4f;

                // The droplets start at the angle of the last spike, or at the blob rotation if
                // there was no spike.
                angle = lastAngle;
                // Integer count: 1.5 × hardness, plus the same amount times Width / 100. Hardness
                // 80 with Width 200 gives 120 + 240 = 360 droplets, and hardness 0 gives none.
                int cntr = 3 * hardness / 2;
                cntr += cntr * size.Width / 100;
                for (int i = 0; i < cntr; i++)
                {
                    // The droplet distance starts at 0.9 of the blob radius. That base distance
                    // and the droplet size both grow by random amounts bounded by radius ×
                    // hardness / 200.
                    float rad = (radius * 9 / 10) + (float)Random(radius * hardness / 200);
                    float w = (float)Random(radius * hardness / 200);
                    float h = (float)Random(radius * hardness / 200);
                    if (Utility.Rand(rand, 2) == 0)
                    {
                        h = w;
                    }

                    // All three cases push the droplet further out by up to its distance. They
                    // differ in how much they thin it: the far case by a small divisor, the closer
                    // case only in width, and the near case in both sides by the same factor.
                    if (Utility.Rand(rand, 4) == 0)
                    {
                        // far
                        rad += Utility.Rand(rand, (int)rad);
                        w = w / Utility.Rand(rand, 1, 4);
                        h = h / Utility.Rand(rand, 1, 4);
                    }
                    else if (Utility.Rand(rand, 4) == 0)
                    {
                        // closer
                        rad += (float)Utility.Rand(rand, (int)rad);
                        w = w / (6 + Utility.Rand(rand, 11));
                    }
                    else
                    {
                        // near
                        rad += (float)Utility.Rand(rand, (int)rad);
                        float f = (float)Utility.Rand(rand, 6, 11);
                        w = w / f;
                        h = h / f;
                    }

                    // Half the time the previous angle is kept. Otherwise it is usually chosen at
                    // random, and occasionally set within about 30 degrees of lastAngle.
                    if (Utility.Rand(rand, 2) != 0)
                    {
                        if (Utility.Rand(rand, 8) == 0)
                        {
                            angle = lastAngle - 30 + Utility.Rand(rand, 60);
                        }
                        else
                        {
                            angle = Utility.Rand(rand, 360);
                        }
                    }
                    // Positions are measured from the centre of rect, which is the drip-head
                    // square when a drip was drawn. Degrees are converted to radians here.
                    x = rect.X + rect.Width / 2 + (float)(((double)rad) * Math.Cos(2 * Math.PI * angle / 360));
                    y = rect.Y + rect.Height / 2 + (float)(((double)rad) * Math.Sin(2 * Math.PI * angle / 360));

                    // x = r * cos phi
                    // y = r * sin phi
                    // cos (pi/2 - a) = sin a
                    // sin (pi/2 - a) = cos a
                    if (w > h)
                    {
                        float tmp = w;
                        w = h;
                        h = tmp;
                    }
                    m.Reset();

                    // Rotating about (x, y) leaves the position unchanged. The 90-degree offset
                    // turns the long side along the radial line.
                    m.RotateAt(angle + 90, new PointF(x, y));
                    g.ResetTransform();
                    g.Transform = m;
                    
                    // Some elongated droplets become a three-point teardrop; round droplets are
                    // always ellipses.
                    if (Utility.Rand(rand, 3) == 0 && h != w)
                    {
                        pts = new PointF[] 
                        { 
                            new PointF(x + w / 4 + Utility.Rand(rand, (int)w/4), y + h), 
                            new PointF(x + w, y - Utility.Rand(rand, (int)h/4)),
                            new PointF(x, y - Utility.Rand(rand, (int)h/4))
                        };

                        g.FillClosedCurve(brush, pts, FillMode.Winding, 0.8f);
                    }
                    else
                    {
                        g.FillEllipse(brush, new RectangleF(x, y, w, h));
                    }
                }

            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// A random value bounded by max truncated to int. For zero or negative max, it falls back
        /// to Utility.Rand(rand, 2), so callers can pass shrinking sizes without checks.
        /// </summary>
        private float Random(float max)
        {
            if (max <= 0)
            {
                return Utility.Rand(rand, 2);
            }
            return Utility.Rand(rand, (int)max);
        }

    }
}
