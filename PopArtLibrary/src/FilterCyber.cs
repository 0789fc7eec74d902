/*
 * Draws pop-art effects on bitmaps with three filters. Tessellation fills the image with coloured
 * triangles, hexagons or squares taken from a colour matrix. Emboss shifts pixel lightness using
 * an angle-based 3×3 kernel. Engraved renders a line pattern, masks it with the image's
 * brightness, paints the darkest areas in a line colour and blurs the result. Tessellation.Apply
 * picks the shape from effectType and can reload a preset while keeping the angle and preset
 * index; GetTriangleColorIndex and GetHexagonColorIndex map an image point back to a cell of that
 * colour matrix. Emboss rebuilds its kernel on every Apply, and Engraved reuses its grayscale,
 * gamma and blur helper filters across calls.
 */
using System;
using System.Drawing;
using FV = RenleZa;
using RenleZa;

namespace PopArtLibrary {
    /// <summary>
    /// Triangle, squares, hexagon implementation
    /// </summary>
    public partial class Tessellation : FV.Filter {

        /// <summary>
        /// preset1 serves triangles, preset2 hexagons, preset3 squares. Of the kinds the filter
        /// collection builds, Triangles draws triangles (as TessellationTri, Basic), Tiles3
        /// hexagons (as TessellationHex, Advanced), Layers squares.
        /// </summary>
        string[] Preset { get { return effectType == EffectType.TessellationTri || effectType == EffectType.Triangles ? preset1 :
            (effectType == EffectType.TessellationHex || effectType == EffectType.Tiles3 ? preset2 : preset3); } }

        /// <summary>
        /// The brush and the optional outline pen are created here and passed to the shape method.
        /// The pen exists only when Bool1 is set, and every drawing method skips outlines when it
        /// receives null.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg) {
            Bitmap lastImg;
            // set brush
            SolidBrush brush = new SolidBrush(info.Color1);
            Pen pen = info.Bool1 ? new Pen(info.Color3, 1) : null;
            // When isOnline is set, the whole parameter set is reloaded from a preset string. Int1
            // and List2 are saved first and written back afterwards, so the preset cannot
            // overwrite them. List2 indexes the preset array and must be within its length.
            if (isOnline) {
                // init parameters for the random values
                int angle = info.Int1;
                int preset = info.List2;
                if (effectType == EffectType.TessellationTri || effectType == EffectType.Triangles)
                    info.Open(preset1[preset]);
                else if (effectType == EffectType.TessellationHex || effectType == EffectType.Tiles3)
                    info.Open(preset2[preset]);
                else
                    info.Open(preset3[preset]);
                // restore parameters
                info.Int1 = angle;
                info.List2 = preset;
            }
            if (effectType == EffectType.TessellationTri || effectType == EffectType.Triangles) {
                lastImg = ApplyTriangles(srcImg, brush, pen);
            } else if (effectType == EffectType.TessellationHex || effectType == EffectType.Tiles3) {
                // With Bool2, the source is cloned and turned 270°, the hexagons are drawn on it
                // and the result is turned 90° back. The tiles therefore come out in the other
                // orientation while the output keeps the source's size and direction. srcImg
                // itself is not rotated.
                if (info.Bool2) {
                    Bitmap tmpImg = (Bitmap)srcImg.Clone();
                    tmpImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    lastImg = ApplyHexagons(tmpImg, brush, pen);
                    lastImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    FV.Utility.DisposeImage(ref tmpImg);
                }
                else {
                    lastImg = ApplyHexagons(srcImg, brush, pen);
                }
            } else {
                lastImg = ApplySquares(srcImg, brush, pen);
            }
            // dispose resources and free memory
            brush.Dispose(); brush = null;
            if (pen != null) { pen.Dispose(); pen = null; }
            // return image
            return ApplyBrush(srcImg, lastImg);
        }

        /// <summary>
        /// Apply squares color filling
        /// </summary>
        public Bitmap ApplySquares(Bitmap srcImg, SolidBrush brush, Pen pen) {
            // get image size
            int width = srcImg.Width;
            int height = srcImg.Height;
            // calculate pattern size
            int size = info.List1;
            // Int1 is the number of pattern repeats across the width and List1 the pattern size in
            // cells, so baseSize is one square's edge in pixels. For example, width 800, Int1 4
            // and size 5 give 800 / 20 = 40 px. Math.Max keeps the edge at 1 px or more when the
            // division rounds down to zero.
            int baseSize = Math.Max(1, width / (info.Int1 * size));
            // calculate columns
            int cols = width / baseSize;
            // calculate rows
            int rows = height / baseSize;
            // image
            Bitmap dstImg = FV.MyImage.NewImage(srcImg, info.GetColor1(0, 0));
            Graphics g = Graphics.FromImage(dstImg);
            // Smoothing is off so that neighbouring squares meet on exact pixel borders, leaving
            // no blended seams between them.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            float a = baseSize;
            float a2 = 2 * baseSize;
            float h = (float)Math.Sqrt(3) * baseSize;

            // draw squares
            for (int c = 0; c < cols + 1; c++) {
                for (int r = 0; r < rows + 1; r++) {
                    brush.Color = info.GetColor1(c % size, r % size);
                    g.FillRectangle(brush, c * baseSize, r * baseSize, baseSize, baseSize);
                }
            }
            // draw lines
            if (pen != null) { 
                // The loops start at 1 so that no line is drawn along the left or top image
                // border. Each line spans the full image.
                for (int c = 1; c < cols + 1; c++)
                    g.DrawLine(pen, c * baseSize, 0, c * baseSize, dstImg.Height);
                for (int r = 1; r < rows + 1; r++)
                    g.DrawLine(pen, 0, r * baseSize, dstImg.Width, r * baseSize);
            }
            // free resources
            brush.Dispose(); brush = null;
            g.Dispose(); g = null;
            // return image
            return dstImg; 
        }

        /// <summary>
        /// Apply triangles color filling
        /// </summary>
        public Bitmap ApplyTriangles(Bitmap srcImg, SolidBrush brush, Pen pen) {
            // get image size
            int width = srcImg.Width;
            int height = srcImg.Height;
            // calculate pattern size
            int s1 = info.List1;
            int s2 = 2 * s1;
            int s4 = 4 * s1;
            // One triangle tile is 4 * s1 steps of baseSize wide, hence the divisor Int1 * s4. For
            // example, width 800, Int1 2 and s1 2 give s4 8 and baseSize 50. h is the height of
            // one triangle row.
            int baseSize = Math.Max(1, width / (info.Int1 * s4));
            float h = (float)Math.Sqrt(3) * baseSize;
            // set image
            Bitmap dstImg = FV.MyImage.NewImage(srcImg, info.GetColor1(0, 0)); 
            // cols and rows count whole tiles: a tile is s4 * baseSize wide and s2 rows of h tall.
            // The loops add two more so that partial tiles at both ends are covered, because every
            // tile is also shifted left by one baseSize.
            int cols = dstImg.Width / (baseSize * s4);
            int rows = (int)(dstImg.Height / (h * s2));
            // draw pattern
            Graphics g = Graphics.FromImage(dstImg); 
            for (int c = 0; c < cols + 2; c++) // for all columns
            {
                for (int r = 0; r < rows + 2; r++) // for all rows
                {
                    // Each tile is drawn twice: first without smoothing so the fills leave no
                    // gaps, then with antialiasing on top to soften the edges. When a pen is
                    // given, DrawTriangle switches to AntiAlias for its outline, and that mode
                    // stays for the rest of the pass.
                    for (int anti = 0; anti < 2; anti++) // antialising
                    {
                        g.SmoothingMode = anti == 0 ? System.Drawing.Drawing2D.SmoothingMode.None : System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        // The y origin adds s1 * h because GetTrianglePoints starts its rows at
                        // p.Y - size * h. Row j of tile r therefore lands at r * s2 * h + j * h,
                        // and tiles stack without overlap vertically.
                        DrawTriangle(g, brush, pen, info.colors1, new PointF(c * s4 * baseSize - baseSize, r * s2 * h + s1 * h), baseSize, s1);
                    }
                }
            }
            // free resources
            g.Dispose(); g = null;
            // return image
            return dstImg;
        }

        /// <summary>
        /// Apply hexagons color filling
        /// </summary>
        public Bitmap ApplyHexagons(Bitmap srcImg, SolidBrush brush, Pen pen) {
            // get image size
            int width = srcImg.Width;
            int height = srcImg.Height;
            // calculate pattern size
            int s1 = info.List1;
            int s2 = 2 * s1;
            int s3 = 3 * s1;
            int firstSize = s1;
            int secondSize = s1;
            // A hexagon tile column is 3 * s1 steps of baseSize wide. For example, width 900, Int1
            // 3 and s1 2 give s3 6 and baseSize 50.
            int baseSize = Math.Max(1, width / (info.Int1 * s3));
            float h = (float)Math.Sqrt(3) * baseSize;
            // set image
            Bitmap dstImg = FV.MyImage.NewImage(srcImg, info.GetColor1(0, 0)); 
            int cols = dstImg.Width / (baseSize * s3);
            int rows = (int)(dstImg.Height / (h * s2));
            // draw pattern
            Graphics g = Graphics.FromImage(dstImg); 
            for (int c = 0; c < cols + 2; c++) // for all columns
            {
                for (int r = 0; r < rows + 2; r++) // for all rows
                {
                    for (int anti = 0; anti < 2; anti++) // antialising
                    {
                        g.SmoothingMode = anti == 0 ? System.Drawing.Drawing2D.SmoothingMode.None : System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        // Columns are s3 * baseSize apart and shifted left by s1 * baseSize. Odd
                        // columns move up by s1 * h, half a tile's height of s2 * h, so
                        // neighbouring hexagons interlock.
                        DrawHexagon(g, brush, pen, info.colors1, new PointF(c * s3 * baseSize - firstSize * baseSize, r * s2 * h + (c % 2 == 0 ? 0 : -secondSize * h)), baseSize, s1);
                    }
                }
            }
            // free resources
            g.Dispose(); g = null;
            // return image
            return dstImg;
        }

        /// <summary>
        /// Get the points that making hexagon.
        /// Return null when out of data size
        /// </summary>
        public static PointF[] GetHexagonPoints(PointF p, float s, int size, int i, int j) {
            // The hexagon is a grid of triangles in 2 * size rows. Upper rows (j < size) widen by
            // two triangles per row going down, and lower rows narrow again. Each triangle spans 2
            // * s horizontally and √3 * s vertically, which makes it equilateral with side 2 * s.
            // Neighbouring cells start s apart and alternate between pointing up and pointing
            // down.
            try {
                // base data
                float h = (float)Math.Sqrt(3) * s;
                bool drawRev = true; // draw mode
                float x = p.X + i * s; // temp x
                float x1, x2, y1, y2; // triangle points
                // set first row of triangles (depend of matrix position) |\...
                float y = p.Y - size * h + j * h;
                // In the upper half, row j holds cells i = 0 to 2 * size + 2 * j and starts one
                // step further left per row. For example, with size 1 this gives three triangles
                // in row 0 and, through the lower-half check, three in row 1: six triangles
                // forming a hexagon of side 2 * s spanning x from p.X to p.X + 4 * s.
                if (j < size) {
                    // check range
                    if (i > 2 * size + j * 2)
                        return null;
                    // draw mode
                    if (i % 2 == 1) drawRev = false;
                    // jump back
                    x += (size - 1 - j) * s;
                }
                // set second row of triangles (depend of matrix position) ../|
                else {
                    // check range
                    if (i > 4 * size - (j + 1 - size) * 2)
                        return null;
                    // draw mode
                    if (i % 2 == 0)
                        drawRev = false;
                    // jump ahead
                    x += (j - size) * s;
                }
                // first triangle
                if (drawRev) {
                    // This is an upward triangle. y moves to the bottom edge, so the apex at x + s
                    // sits one h higher.
                    x1 = x + s; x2 = x + 2 * s; // second/third point
                    y += h; y1 = y - h; y2 = y; // second/third point
                } // second triangle
                else {
                    // This is a downward triangle: a flat top edge from x to x + 2 * s, with its
                    // apex at x + s one h lower.
                    x1 = x + 2 * s; x2 = x + s; // second/third point
                    y1 = y; y2 = y + h; // second/third point
                }
                // add points to array
                return new PointF[] { new PointF(x, y), 
                    new PointF(x1, y1), 
                    new PointF(x2, y2) };

            }
            catch (Exception ex) {
                // After the error is reported, the method falls through and returns null.
                // DrawHexagon treats null as an empty cell.
                FV.MyMsgBox.ErrorBoxDev(ex);
            }
            return null;
        }

        /// <summary>
        /// Draw pattern of hexagons
        /// </summary>
        /// <param name="s">Side of triangle that make the hexagon</param>
        /// <param name="size">Represent the size of hexagon, how it will have number of triangles at the top and bottom</param>
        public static void DrawHexagon(Graphics g, SolidBrush brush, Pen pen, Color[,] colors, PointF p, float s, int size) {
            // The loops cover the widest row, i from 0 to 4 * size - 2, over all 2 * size rows.
            // Cells outside the hexagon come back null and are skipped. colors is indexed [i, j],
            // so it needs at least 4 * size - 1 by 2 * size entries.
            for (int i = 0; i < 4 * size - 1; i++) {
                for (int j = 0; j < 2 * size; j++) {
                    try {
                        PointF[] points = GetHexagonPoints(p, s, size, i, j);
                        if (points == null) continue;
                        // fill
                        brush.Color = colors[i, j];
                        g.FillPolygon(brush, points);
                        // draw
                        if (pen != null) {
                            // Once an outline has been drawn, the Graphics stays in AntiAlias for
                            // the remaining cells of this call and for whatever the caller draws
                            // next.
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            g.DrawPolygon(pen, points);
                        }
                    }
                    catch (Exception ex) {
                        FV.MyMsgBox.ErrorBoxDev(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Get the color index of hexagon tessellation
        /// </summary>
        /// <param name="p">The point that start the tessellation (for our preset point(0,0))</param>
        /// <param name="e">The point that represent mouse point in image</param>
        public static Point GetHexagonColorIndex(PointF p, Point e, float s, int size) {
            try {
                float h = (float)Math.Sqrt(3) * s;
                float y = p.Y - size * h;
                // check row
                int j = (int)((e.Y - y) / h);
                if (j >= 0 && j < 2 * size) {
                    // check column
                    float x = p.X;
                    // These are the same row-start shifts used by GetHexagonPoints, so x is the
                    // left corner of cell 0 in row j.
                    if (j < size) x += (size - 1 - j) * s;
                    else x += (j - size) * s;
                    // This is a first guess at the column by flooring the horizontal step count.
                    // Because neighbouring triangles overlap in x, points near a slanted edge may
                    // actually belong to the neighbour, and the edge tests below correct for that.
                    int i = (int)((e.X - x - s / 2) / s);
                    if (i >= 0 && i < 4 * size) {
                        // Orientation is derived with the same parity rule as GetHexagonPoints, so
                        // it matches the points that call returns.
                        bool drawRev = true;
                        if (j < size) { if (i % 2 == 1) drawRev = false; }
                        else { if (i % 2 == 0) drawRev = false; }
                        PointF[] points = GetHexagonPoints(p, s, size, i, j);
                        if (points == null) return new Point(-1, -1);
                        // get the line formulaes
                        float[] rc = new float[2];
                        float[] c = new float[2];
                        // For an upward triangle, point 0 to point 1 is the left edge and point 1
                        // to point 2 the right edge. Since y grows downward, a point above the
                        // left edge lies in cell i - 1 and a point above the right edge in cell i
                        // + 1. For a downward triangle, the same tests use "below" on edges 0–2
                        // and 1–2.
                        if (drawRev) {
                            GetLine(points[0], points[1], ref rc[0], ref c[0]);
                            GetLine(points[1], points[2], ref rc[1], ref c[1]);
                            // check point
                            if (e.Y < rc[0] * e.X + c[0]) i--;
                            else if (e.Y < rc[1] * e.X + c[1]) i++;
                        }
                        else {
                            GetLine(points[0], points[2], ref rc[0], ref c[0]);
                            GetLine(points[1], points[2], ref rc[1], ref c[1]);
                            // check point
                            if (e.Y > rc[0] * e.X + c[0]) i--;
                            else if (e.Y > rc[1] * e.X + c[1]) i++;
                        }
                        // A column pushed outside 0 to 4 * size - 1 by the correction, or any
                        // failed check, yields (-1, -1).
                        if (i >= 0 && i < 4 * size) {
                            return new Point(i, j);
                        }
                    }
                }
            }
            catch (Exception ex) {
                FV.MyMsgBox.ErrorBoxDev(ex);
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Get the points that making triangle.
        /// Return null when out of data size
        /// </summary>
        public static PointF[] GetTrianglePoints(PointF p, float s, int size, int i, int j) {
            try {
                // base data
                float h = (float)Math.Sqrt(3) * s;
                // The parity of i + j picks the orientation, so triangles alternate along both
                // rows and columns. Unlike the hexagon version there is no range check, so null is
                // returned only when an exception is caught.
                bool drawMode = ((i + j) % 2 == 0); // draw mode
                float x = p.X + i * s; // temp x
                float x1, x2, y1, y2; // triangle points
                // set row of triangles (depend of matrix position)
                float y = p.Y - size * h + j * h;
                // first triangle
                if (drawMode) {
                    x1 = x + s; x2 = x + 2 * s; // second/third point
                    y += h; y1 = y - h; y2 = y; // second/third point
                } // second triangle
                else {
                    x1 = x + 2 * s; x2 = x + s; // second/third point
                    y1 = y; y2 = y + h; // second/third point
                }
                // add points to array
                return new PointF[] { new PointF(x, y), 
                    new PointF(x1, y1), 
                    new PointF(x2, y2) };

            }
            catch (Exception ex) {
                FV.MyMsgBox.ErrorBoxDev(ex);
            }
            return null;
        }

        /// <summary>
        /// Draw pattern of triangles
        /// </summary>
        /// <param name="s">The side of the triangle in tessellation</param>
        public static void DrawTriangle(Graphics g, SolidBrush brush, Pen pen, Color[,] colors, PointF p, float s, int size) {
            // colors is indexed [i, j] and needs at least 4 * size by 2 * size entries. The last
            // cell of a row reaches one step s past the tile width, so it overlaps the first
            // triangle of the next tile, which is drawn later on top of it.
            for (int i = 0; i < 4 * size; i++) {
                for (int j = 0; j < 2 * size; j++) {
                    try {
                        PointF[] points = GetTrianglePoints(p, s, size, i, j);
                        if (points == null) continue;
                        // fill
                        brush.Color = colors[i, j];
                        g.FillPolygon(brush, points);
                        // draw
                        if (pen != null) {
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            g.DrawPolygon(pen, points);
                        }
                    }
                    catch (Exception ex) {
                        FV.MyMsgBox.ErrorBoxDev(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Get the color index of triangle tessellation
        /// </summary>
        /// <param name="p">The point that start the tessellation (for our preset point(0,0))</param>
        /// <param name="e">The point that represent mouse point in image</param>
        public static Point GetTriangleColorIndex(PointF p, Point e, float s, int size) {
            try {
                float h = (float)Math.Sqrt(3) * s;
                // Rows start at the tile's top edge, p.Y - size * h. Unlike hexagons, every row
                // starts at p.X with no shift.
                float y = p.Y - size * h;
                // check row
                int j = (int)((e.Y - y) / h);
                if (j >= 0 && j < 2 * size) {
                    // check column
                    float x = p.X;
                    int i = (int)((e.X - x - s / 2) / s);
                    if (i >= 0 && i < 4 * size) {
                        PointF[] points = GetTrianglePoints(p, s, size, i, j);
                        if (points == null) return new Point(-1,-1);
                        // get the line formulaes
                        float[] rc = new float[2];
                        float[] c = new float[2];
                        // This is the same edge test as for hexagons: when i + j is even the
                        // triangle points up, and a point above its left or right edge moves the
                        // column to the neighbouring cell.
                        if ((i + j) % 2 == 0) {
                            GetLine(points[0], points[1], ref rc[0], ref c[0]);
                            GetLine(points[1], points[2], ref rc[1], ref c[1]);
                            // check point
                            if (e.Y < rc[0] * e.X + c[0]) i--;
                            else if (e.Y < rc[1] * e.X + c[1]) i++;
                        }
                        else {
                            GetLine(points[0], points[2], ref rc[0], ref c[0]);
                            GetLine(points[1], points[2], ref rc[1], ref c[1]);
                            // check point
                            if (e.Y > rc[0] * e.X + c[0]) i--;
                            else if (e.Y > rc[1] * e.X + c[1]) i++;
                        }
                        if (i >= 0 && i < 4 * size) {
                            return new Point(i, j);
                        }
                    }
                }
            }
            catch (Exception ex) {
                FV.MyMsgBox.ErrorBoxDev(ex);
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Returns slope rc and intercept c of the line y = rc * x + c through p1 and p2. A
        /// vertical segment gets a very large slope instead of dividing by zero, and c is then
        /// derived from that slope.
        /// </summary>
        static void GetLine(PointF p1, PointF p2, ref float rc, ref float c) {
            // calculate rc and c
            if (p1.X == p2.X) { // vertical line
                rc = 3.4028235e+37f;
            }
            else {
                rc = (p1.Y - p2.Y) / (p1.X - p2.X);
            }
            c = p1.Y - rc * p1.X;
        }
    }

    public class Emboss : FV.Filter {

        /// <summary>
        /// The kernel is rebuilt by UpdateKernel at the start of every Apply, so changes to Int1
        /// take effect on the next call.
        /// </summary>
        public double[,] kernel;

        public override void Init() {
            effectType = EffectType.Emboss;
            // Defines one integer parameter: the light angle in degrees, default 45, range 0 to
            // 360.
            info.Initialize(effectType, false, false, true,
                new FV.IntParameter(LanguageItem.Angle,45, 0,360, LanguageItem.Intensity_120, ""));
        }

        public override FV.IFilter Clone() {
            return Clone(new Emboss());
        }

        public override int GetParamCount() {
            // There are 24 presets, which SetParam turns into angles 0°, 15° and so on up to 345°.
            return 24;
        }

        public override void SetParam(int index) {
            info.Int1 = 15 * index;
        }

        /// <summary>
        /// Naming a preset calls SetParam, so it overwrites info.Int1 as a side effect.
        /// </summary>
        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public Emboss() {
            Init();
        }

        /// <summary>
        /// Only the angle is copied from the other instance; everything else comes from Init.
        /// </summary>
        public Emboss(Emboss emboss) {
            Init();
            info.Int1 = emboss.info.Int1;
        }

        public Emboss(int angle) {
            Init();
            info.Int1 = angle;
        }

        /// <summary>
        /// The eight neighbours get cosines of the angle plus successive 45° steps around the ring,
        /// and the centre gets 0. Opposite neighbours differ by 180° and so have opposite signs,
        /// making the weights sum to zero and a flat area convolve to 0. For example, an angle of 0
        /// gives the left column +0.707, +1, +0.707, the right column the negatives, and 0 at top
        /// and bottom centre.
        /// </summary>
        void UpdateKernel() {
            if (kernel != null) kernel = null;
            kernel = new double[3, 3];

            // Converts the degree value in Int1 to radians.
            double angleConst = (double)(info.Int1 * 2 * Math.PI / 360);
            double maskSize = (double)(Math.PI / 4);

            kernel[0, 0] = Math.Cos(angleConst + maskSize);
            kernel[0, 1] = Math.Cos(angleConst + 2 * maskSize);
            kernel[0, 2] = Math.Cos(angleConst + 3 * maskSize);

            kernel[1, 0] = Math.Cos(angleConst);
            kernel[1, 1] = 0;
            kernel[1, 2] = Math.Cos(angleConst + 4 * maskSize);

            kernel[2, 0] = Math.Cos(angleConst - maskSize);
            kernel[2, 1] = Math.Cos(angleConst - 2 * maskSize);
            kernel[2, 2] = Math.Cos(angleConst - 3 * maskSize);
        }

        public unsafe override Bitmap Apply(Bitmap srcImg) {
            UpdateKernel();
            // image size
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Pixels are read from the locked source and written into this clone, so pixels with a
            // neutral result keep their original colour. Pointer stepping assumes 4 bytes per
            // pixel, and offset skips each row's padding.
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            // lock bitmap data
            System.Drawing.Imaging.BitmapData srcData = FV.Utility.LockBits(srcImg, width, height, System.Drawing.Imaging.ImageLockMode.ReadOnly);
            System.Drawing.Imaging.BitmapData dstData = FV.Utility.LockBits(dstImg, width, height);
            int stride = srcData.Stride;
            int offset = stride - width * 4;
            int c;
            double r;
            int size = 3; int center = size >> 1;

            byte* pSrc = (byte*)srcData.Scan0.ToPointer();
            byte* pDst = (byte*)dstData.Scan0.ToPointer(), pd;

            // convolution
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++, pSrc += 4, pDst += 4) {
                    // init processed pixel
                    r = 0;
                    // convolution
                    for (int i = 0; i < size; i++) {
                        // At the image border, a neighbour row or column outside the image is
                        // moved one step back toward the centre, which reuses the edge pixel
                        // itself.
                        int ii = i - center, ic = y + ii;
                        if (ic < 0) ii++;
                        if (ic > height - 1) ii--;
                        for (int j = 0; j < size; j++) {
                            int jj = j - center, jc = x + jj;
                            if (jc < 0) jj++;
                            if (jc > width - 1) jj--;
                            // pSrc already points at the current pixel, so ii and jj are relative
                            // offsets in rows and pixels.
                            pd = (byte*)(&pSrc[ii * stride + jj * 4]);
                            // separately every mask
                            r += kernel[i, j] * 255 * GetIntensity(pd[FV.Utility.ri], pd[FV.Utility.gi], pd[0]);
                        }
                    }
                    // normalize
                    c = (int)(r);
                    // The sum is centred on 128 and clamped to 0–255, so a flat area gives exactly
                    // 128 and is left unchanged.
                    c += 128;
                    if (c > 255) c = 255;
                    if (c < 0) c = 0;
                    // change source
                    if (c > 128) {
                        ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(pDst[FV.Utility.ri], pDst[FV.Utility.gi], pDst[0]);
                        hsl.L = hsl.L + (1 - hsl.L) * ((double)(c - 128) / 128);
                        // convolution result
                        FV.RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl);
                        pDst[FV.Utility.ri] = rgb.Red;
                        pDst[FV.Utility.gi] = rgb.Green;
                        pDst[0] = rgb.Blue;
                    }
                    else if (c < 128) {
                        ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(pDst[FV.Utility.ri], pDst[FV.Utility.gi], pDst[0]);
                        hsl.L = hsl.L - hsl.L * ((double)(128 - c) / 128);
                        // convolution result
                        FV.RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl);
                        pDst[FV.Utility.ri] = rgb.Red;
                        pDst[FV.Utility.gi] = rgb.Green;
                        pDst[0] = rgb.Blue;
                    }
                }
                pSrc += offset;
                pDst += offset;
            }
            // unlock image bits
            FV.Utility.UnlockBits(dstImg, dstData);
            FV.Utility.UnlockBits(srcImg, srcData);
            return ApplyBrush(srcImg, dstImg);
        }

        double GetIntensity(byte R, byte G, byte B) {
            // Uses the Rec. 601 luma weights, divided by 255 to give a value between 0 and 1.
            return (0.114 * B + 0.587 * G + 0.299 * R)/255;
        }
    }

    public class Engraved : FV.Filter {
        /// <summary>
        /// These are the fixed wavelength and amplitude for Engraving's wave style (List1 5).
        /// Scratchboard takes them from Int5 and Int6 instead.
        /// </summary>
        const int DEF_WaveLength = 200;
        const int DEF_Amplitude = 20;

        public override void RandomValues() {
            // Int3 is a multiple of Int2, so the spacing scales with the line width. Int5 and Int6
            // are set only when those parameters exist, which is the Scratchboard case, and Int6
            // is a tenth of the wavelength.
            info.Int1 = 25 + FV.Utility.Rand(rand, 31);
            info.Int2 = FV.Utility.Rand(rand, 2, 2);
            info.Int3 = info.Int2 * (2 + FV.Utility.Rand(rand, 2));
            info.Int4 = FV.Utility.Rand(rand, 181);
            if(info.intPar[4] != null) info.Int5 = FV.Utility.Rand(rand, 50, 251);
            if(info.intPar[5] != null) info.Int6 = info.Int5 / 10;
            info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            info.Color2 = ColorSpace.PMS.RandomColor(rand,false);
            if (info.listPar[0] != null)
                info.List1 = FV.Utility.Rand(rand, 100) > 75 ? FV.Utility.Rand(rand, info.listPar[0].Maximum) : FV.Utility.Rand(rand, 2);
        }

        /// <summary>
        /// These helper filters are reused across Apply calls. gaussianBlur's Int1 is overwritten
        /// before each use because GetLineImage and Apply set different radii.
        /// </summary>
        FV.Grayscale grayscale = new FV.Grayscale();
        FV.GammaCorrection gammaCorrection = new FV.GammaCorrection(60);
        FV.GaussianBlur gaussianBlur = new FV.GaussianBlur();

        public override FV.IFilter Clone() {
            return Clone(new Engraved(effectType));
        }

        public override int GetParamCount() {
            // Scratchboard has 10 presets. Engraving has 5 darkness levels for each style in its
            // list.
            if(effectType == EffectType.Engraved2) {
                return 10;
            }
            else
                return 5 * info.listPar[0].Maximum;
        }

        public override int GetParamMainIndex()
        {
            return 3;
        }

        /// <summary>
        /// For Scratchboard, the index sets the wavelength to 10 + 5 * index and the amplitude to a
        /// fifth of that. For Engraving, index % 5 gives a darkness limit of 30 to 50 and index / 5
        /// picks the style; for example, index 7 gives Int1 40 and List1 1.
        /// </summary>
        public override void SetParam(int index) {
            if(effectType == EffectType.Engraved2) {
                info.Int1 = 40;
                info.Int2 = 1;
                info.Int3 = 4;
                info.Int4 = 30; 
                info.Int5 = 10 + 5 * index; info.Int6 = info.Int5 / 5;
                info.Bool1 = false;
                info.Color1 = System.Drawing.Color.FromArgb(8, 8, 8);
                info.Color2 = System.Drawing.Color.White;
            }
            else {
                info.Int1 = 30 + 5 * (index % 5);
                info.Int2 = 1;
                info.Int3 = 4;
                info.Int4 = 30;
                info.Bool1 = false;
                info.Color1 = System.Drawing.Color.FromArgb(8, 8, 8);
                info.Color2 = System.Drawing.Color.White;
                info.List1 = index / 5;
            }
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            string txt;
            if(effectType == EffectType.Engraved2) {
                txt = info.TextInt2(language, 5,6);
            }
            else
                txt = info.TextList1(language, info.List1) + ", " + info.TextInt1(language, 1);
            return txt;
        }

        /// <summary>
        /// effectType must be set before Init, because Init chooses the parameter set from it.
        /// </summary>
        public Engraved(EffectType effectType) {
            this.effectType = effectType; 
            Init();
        }

        /// <summary>
        /// Int1 darkness limit of the lines, Int2 line width, Int3 line spacing, Int4 angle,
        /// Scratchboard also Int5 wavelength and Int6 amplitude; Bool1 keeps the lighter parts in
        /// Color2; Color1 lines, Color2 background; Engraving: List1 line pattern.
        /// </summary>
        public override void Init() {
            // Scratchboard gets the wavelength and amplitude parameters but no style list.
            // Engraving gets null in those two slots, which RandomValues checks before writing
            // them.
            bool scratchboard = effectType == EffectType.Engraved2;
            info.Initialize(effectType, false, true, true,
                new IntParameter[] { new IntParameter(LanguageItem.Threshold, 40, 0, 255), new IntParameter(LanguageItem.Width, 1, 1, 20, LanguageItem.Line, "px"),
                    new IntParameter(LanguageItem.Spacing, 4, 1, 50, LanguageItem.Spacing, "px"), new IntParameter(LanguageItem.Angle, 30, 0, 360),
                    scratchboard ? new IntParameter(LanguageItem.Wavelength, 30, 1, 500) : null, scratchboard ? new IntParameter(LanguageItem.Amplitude, 6, 0, 100) : null },
                new FV.BoolParameter[] { new FV.BoolParameter(LanguageItem.Transparent, false) },
                new FV.ColorParameter[] { new FV.ColorParameter(LanguageItem.LineColor, Color.FromArgb(8, 8, 8)), new FV.ColorParameter(LanguageItem.Background, Color.White) },
                scratchboard ? null : new ListParameter(LanguageItem.Style, 0, LanguageItem.Lines, "",
                    new EffectType[] { EffectType.RenderLines, EffectType.Lines, EffectType.DiagonalZigZag, EffectType.Mirror, EffectType.LineLoop, EffectType.RenderWave }));
        }

        /// <summary>
        /// The steps are: render a line pattern on a white canvas, threshold it against a grayscale
        /// copy of the source, optionally overlay a second crossing pattern, paint pixels darker
        /// than Int1 in Color1, then blur. Int2, Int3 and Int4 become RenderWaves' line width,
        /// spacing and angle.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg) {
            // image size
            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap bkgImg = FV.MyImage.NewImage(srcImg, Color.White);
            Bitmap bkgImg2 = null;

            #region Draw lines
            // Scratchboard and Engraving's style 5 both render waves. Only Scratchboard passes its
            // own wavelength and amplitude.
            if (effectType == EffectType.Engraved2 || info.List1 == 5) // Vertical Lines
            {
                RenderWaves filter = new RenderWaves(EffectType.RenderWave);
                filter.info.Int1 = info.Int2; filter.info.Int2 = info.Int3; filter.info.Int3 = info.Int4;
                if (effectType == EffectType.Engraved2) {
                    filter.info.Int4 = info.Int5; filter.info.Int5 = info.Int6;
                }
                else {
                    filter.info.Int4 = DEF_WaveLength; filter.info.Int5 = DEF_Amplitude;
                }
                filter.Apply(ref bkgImg);
            }
            else if (info.List1 == 2 || info.List1 == 3) {
                // Styles 2 and 3 render a zigzag with width and spacing only, so the angle is not
                // used. Style 3 also sets Bool2 on the renderer.
                RenderWaves filter = new RenderWaves(EffectType.DiagonalZigZag);
                filter.info.Int1 = info.Int2; filter.info.Int2 = info.Int3;
                // mirrored lines
                if (info.List1 == 3) {
                    filter.info.Bool2 = true;
                }
                filter.Apply(ref bkgImg);
            }
            else if (info.List1 == 4) {
                RenderWaves filter = new RenderWaves(EffectType.LineLoop);
                filter.info.Int1 = info.Int2; filter.info.Int2 = info.Int3;
                filter.Apply(ref bkgImg);
            }
            else if (effectType == EffectType.Engraved && (info.List1 == 0 || info.List1 == 1)) {
                // Styles 0 and 1 draw straight lines at angle Int4. Style 0 also renders a second
                // set turned 90° into bkgImg2, which produces cross-hatching.
                RenderWaves filter = new RenderWaves(EffectType.RenderLines);
                filter.info.Int1 = info.Int2; filter.info.Int2 = info.Int3; filter.info.Int3 = info.Int4;
                filter.Apply(ref bkgImg);
                if (info.List1 == 0) {
                    bkgImg2 = FV.MyImage.NewImage(srcImg, Color.White);
                    filter.info.Int3 = info.Int4 + 90;
                    filter.Apply(ref bkgImg2);
                }
            }
            #endregion

            // convert to gray to extract lines
            Bitmap grayImg = grayscale.Apply(srcImg);

            #region Mask algorithms
            // The primary pattern's threshold base is 180, while the crossing lines use 160 below,
            // so the two sets respond differently to image brightness.
            Bitmap maskedImg = GetLineImage(grayImg, bkgImg, 180);
            FV.Utility.DisposeImage(ref bkgImg);

            if (bkgImg2 != null) {
                Bitmap tempImage = GetLineImage(grayImg, bkgImg2, 160);
                // make background transparent and draw the image in the start
                FV.ReplaceColor replaceColor = new FV.ReplaceColor(info.Color2, Color.Black, 0, true);
                replaceColor.Apply(ref tempImage);
                Graphics g = Graphics.FromImage(maskedImg);
                g.DrawImage(tempImage, 0, 0);
                g.Dispose(); g = null;
                // dispose unused image
                FV.Utility.DisposeImage(ref bkgImg2);
                FV.Utility.DisposeImage(ref tempImage);
            }
            #endregion

            #region Mix image
            // lock bitmap data
            System.Drawing.Imaging.BitmapData srcData = grayImg.LockBits(new Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Both images have the source's size and 4 bytes per pixel, so one offset, taken from
            // the gray image's stride, is used to step through both.
            System.Drawing.Imaging.BitmapData mskData = FV.Utility.LockBits(maskedImg, width, height);

            int offset = srcData.Stride - width * 4;
            try {
                unsafe {
                    byte* pSource = (byte*)srcData.Scan0.ToPointer();
                    byte* pMasked = (byte*)mskData.Scan0.ToPointer();

                    for (int y = 0; y < height; y++) {
                        for (int x = 0; x < width; x++, pSource += 4, pMasked += 4) {
                            // The gray image's red channel serves as its brightness. Pixels below
                            // Int1 become solid line colour; for example, with Int1 40 a gray
                            // value of 30 is painted in Color1.
                            if (pSource[FV.Utility.ri] < info.Int1) {
                                pMasked[FV.Utility.ri] = info.Color1.R;
                                pMasked[FV.Utility.gi] = info.Color1.G;
                                pMasked[FV.Utility.bi] = info.Color1.B;
                            }
                            else if (info.Bool1) {
                                // With Bool1, pixels still in the background colour become fully
                                // transparent, so only the lines and dark areas stay visible.
                                if (pMasked[FV.Utility.ri] == Color2.R && pMasked[FV.Utility.gi] == Color2.G && pMasked[FV.Utility.bi] == Color2.B) {
                                    pMasked[FV.Utility.ai] = 0; // alpha
                                }
                            }
                        }
                        pSource += offset;
                        pMasked += offset;
                    }
                }
            }
            catch (Exception ex) {
                FV.MyMsgBox.ErrorBoxDev(ex);
            }
            // unlock image
            FV.Utility.UnlockBits(grayImg, srcData); FV.Utility.UnlockBits(maskedImg, mskData);
            #endregion
            // A final blur of 6 softens the line edges. The gray copy is no longer needed after
            // this and is disposed.
            gaussianBlur.info.Int1 = 6;
            gaussianBlur.Apply(ref maskedImg);

            FV.Utility.DisposeImage(ref grayImg);

            // return image
            return ApplyBrush(srcImg, maskedImg);
        }

        /// <summary>
        /// grayImg is first passed with maskImg to MakeTransparent, and the pattern is then
        /// composited over white on a clone of grayImg. The result is gamma-corrected (65 for
        /// cross-hatching, 55 otherwise) and blurred by 8 times the line width. Finally it is
        /// thresholded into Color1 and Color2 at min + 25 - Int1 / 2; for example, min 180 and Int1
        /// 40 give 185.
        /// </summary>
        private Bitmap GetLineImage(Bitmap grayImg, Bitmap maskImg, int min) {
            FV.MyImage.MakeTransparent(grayImg, maskImg);
            // image that start empty
            Bitmap returnImg = (Bitmap) grayImg.Clone();
            // clear the background
            Graphics g = Graphics.FromImage(returnImg);
            g.Clear(Color.White);
            // draw images
            g.DrawImage(maskImg, 0, 0);
            g.Dispose(); g = null;

            gammaCorrection.info.Int1 = info.List1 == 0 ? 65 : 55;
            gammaCorrection.Apply(ref returnImg);

            gaussianBlur.info.Int1 = 8 * info.Int2;
            gaussianBlur.Apply(ref returnImg);

            FV.Threshold threshold = new FV.Threshold(min + 25 - info.Int1 / 2, info.Color1, info.Color2, false, false);
            threshold.Apply(ref returnImg);

            return returnImg;
        }
    }
}
