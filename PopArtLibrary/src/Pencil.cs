/*
 * Draws a freehand stroke, held as a point array, onto GDI+ graphics with a BrushPen, or as a dark
 * selection outline. Reset and the Points setter load the stroke. Draw renders it at a percentage
 * scale and restores the smoothing mode and pen width afterwards. The Apply overloads wrap Draw at
 * scale 100, either on a clone or in place, and one of them also whitens pixels whose luminance
 * differs from a reference pixel in a second image. Errors during drawing are passed to
 * MyMsgBox.ErrorBoxDev rather than thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;


namespace PopArtLibrary
{
    public class Pencil : Filter
    {
        /// <summary>
        /// Stroke vertices in image coordinates; null or empty means nothing is drawn.
        /// </summary>
        private Point[] points = null;
        public BrushPen brushPen = null;
        private bool antiAlias = false;
        /// <summary>
        /// When set, Draw renders a translucent black outline instead of using brushPen, and can do
        /// so even when brushPen is null.
        /// </summary>
        private bool selection = false;
        private bool start = false;

        public Pencil(EffectType effectType)
        {
            this.effectType = effectType;
        }

        /// <summary>
        /// Replaces the whole drawing setup and clears the points, so Points must be assigned again
        /// before anything is drawn.
        /// </summary>
        public void Reset(EffectType effectType, BrushPen brushPen, bool antiAlias, bool selection)
        {
            this.effectType =  effectType;

            this.brushPen = brushPen;
            this.antiAlias = antiAlias;
            this.Selection = selection;
            this.points = null;

        }

        public bool Start
        {
            get { return start; }
            set { start = value; }
        }

        public Point[] Points
        {
            set  { points = value; }
        }

        public bool AntiAlias
        {
            get { return antiAlias; }
            set { antiAlias = value; }
        }

        public bool Selection
        {
            get { return selection; }
            set { selection = value; }
        }

        public override void Init()
        {

        }




        /// <summary>
        /// The copy keeps only the effect type; pen, points and flags start at their defaults.
        /// </summary>
        public override IFilter Clone()
        {
            return new Pencil(effectType);


        }

        /// <summary>
        /// Draws onto a clone so the input bitmap is left unchanged.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {

            Bitmap srcImg2 = (Bitmap)srcImg.Clone();
            Apply(srcImg2, null);
            return srcImg2;

        }

        /// <summary>
        /// Draws directly into srcImg; orgImg is not read.
        /// </summary>
        public override void Apply(Bitmap srcImg, Bitmap orgImg)
        {

            // Unlike Draw, this requires brushPen even in selection mode.
            if (brushPen == null || points == null || points.Length == 0) return;

            try
            {


                Graphics g = Graphics.FromImage(srcImg);

                Draw(g, 100);

                g.Dispose(); g = null;





            }
            catch (Exception ex)
            {

                MyMsgBox.ErrorBoxDev(ex);

            }

        }

        /// <summary>
        /// Draws the stroke on a clone, then sets the RGB to white for every pixel, stroke or not,
        /// whose luminance in orgImg differs from that at p by more than tolerance; alpha is left
        /// alone. When there is nothing to draw it returns the clone unchanged.
        /// </summary>
        public unsafe Bitmap Apply(Bitmap srcImg, Bitmap orgImg, Point p, int tolerance)
        {

            Bitmap srcImg2 =  (Bitmap)srcImg.Clone();



            if (brushPen == null || points == null || points.Length == 0) return srcImg2;

            try
            {
                //draw just like normal
                Graphics g = Graphics.FromImage(srcImg2);
                Draw(g, 100);
                g.Dispose(); g = null;


                Color c = Utility.GetPixel(orgImg, p.X, p.Y);
                //calculate brightness
                float lum = 0.2125f * c.R + 0.7154f * c.G + 0.0721f * c.B;

                int width = srcImg2.Width;
                int height = srcImg2.Height;


                BitmapData srcimgdata = Utility.LockBits(srcImg2, width, height);
                // orgImg is locked read-only as 32bpp ARGB, so scan0 walks B, G, R, A bytes.
                BitmapData orgimgdata = orgImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);


                int srcOffset = orgimgdata.Stride - width * 4;
                byte* scan0 = (byte*)orgimgdata.Scan0.ToPointer();
                byte* scan1 = (byte*)srcimgdata.Scan0.ToPointer();

                for (int y = 0; y < height; ++y)
                {


                    for (int x = 0; x < width; ++x, scan0 += 4, scan1 += 4)
                    {


                        //calculate difference in brightness and determine if brush should be drawn here
                        float lum2 = 0.2125f * scan0[2] + 0.7154f * scan0[1] + 0.0721f * scan0[0];
                        // E.g. a pure red reference gives lum ≈ 54.2; a black pixel (lum 0)
                        // differs by 54.2, so it is whitened at tolerance 30 and kept at tolerance
                        // 60.
                        if (Math.Abs(lum - lum2) > tolerance)
                        {
                            scan1[2] = 255;
                            scan1[1] = 255;
                            scan1[0] = 255;
                        }

                    }

                    scan0 += srcOffset;
                    scan1 += srcOffset;
                }

                Utility.UnlockBits(srcImg2, srcimgdata);
                Utility.UnlockBits(orgImg, orgimgdata);





            }
            catch (Exception ex)
            {

                MyMsgBox.ErrorBoxDev(ex);

            }

            return srcImg2;

        }




        /// <summary>
        /// scale is a percentage applied to the pen width; 100 leaves it unchanged.
        /// </summary>
        public void Draw(Graphics g, float scale)
        {


            // Selection mode can draw without a brushPen, using a default-width pen.
            if ((brushPen == null && !selection) || points == null || points.Length == 0) return;

            try
            {



                SmoothingMode prevSmoothingMode = g.SmoothingMode;
                // Selection outlines are always drawn without antialiasing.
                g.SmoothingMode = (antiAlias && !selection) ? SmoothingMode.AntiAlias : SmoothingMode.None;

          
                if (selection)
                {

                    // Black at alpha 192 of 255.
                    Color color = Color.FromArgb(192, 0, 0, 0);







                    // E.g. a brush width of 10 at scale 50 gives an outline 5 wide.
                    Pen selectionPen = brushPen != null ? new Pen(color, scale * brushPen.Width / 100f) : new Pen(color);
                    selectionPen.StartCap = selectionPen.EndCap = LineCap.Round;
                    selectionPen.LineJoin = LineJoin.Round;
                    selectionPen.DashStyle = DashStyle.Solid;

                    // A single point is filled as a dot, because a line needs at least two points.
                    if (points.Length == 1)
                    {
                        DrawPoint(g, selectionPen, color, points);
                    }
                    else
                    {
                        g.DrawLines(selectionPen, points);
                    }

                    selectionPen.Dispose(); selectionPen = null;


                }
                else
                {

                    // The caller's width is saved and restored below, since scaling writes into
                    // the shared brushPen.
                    float erpwidth = brushPen.Width;
                    // The scaled width has a floor of 1; e.g. width 10 at scale 5 gives 0.5, which
                    // is raised to 1.
                    if (scale != 100) brushPen.Width = Math.Max(1f, scale * brushPen.Width / 100f);




                    if (points.Length == 1)
                    {
                        DrawPoint(g, brushPen.pen, brushPen.Color, points);
                    }
                    else
                    {
                        brushPen.DrawLines(g, points);
                    }

                    brushPen.Width = erpwidth;

                }




                // Also undoes the None mode that DrawPoint sets for thin pens.
                g.SmoothingMode = prevSmoothingMode;





            }
            catch (Exception ex)
            {

                MyMsgBox.ErrorBoxDev(ex);

            }

        }

        /// <summary>
        /// Fills a single-point stroke at points[0] in the given colour: one pixel for widths up to
        /// 1, otherwise a disc for round-capped pens or a square. Both shapes use the rectangle
        /// that Utility.RectangleFromCenter builds from the point and half the pen width.
        /// </summary>
        public void DrawPoint(Graphics g, Pen pen, Color color, Point[] points)
        {


            try
            {
                SolidBrush br = new SolidBrush(color);

                if (pen.Width <= 1)
                {
                    // Smoothing is turned off so the single pixel is not blended with its
                    // neighbours.
                    g.SmoothingMode = SmoothingMode.None;
                    g.FillRectangle(br, points[0].X, points[0].Y, 1, 1);
                }
                else if (pen.StartCap == LineCap.Round)
                {
                    g.FillEllipse(br, Utility.RectangleFromCenter(points[0], pen.Width / 2));
                }
                else
                {
                    g.FillRectangle(br, Utility.RectangleFromCenter(points[0], pen.Width / 2));
                }


                br.Dispose(); br = null;

            }
            catch (Exception ex)
            {

                MyMsgBox.ErrorBoxDev(ex);

            }





        }





    }
}
