/*
 * Renders repeating coloured patterns of squares, triangles or hexagons, chosen by the effect
 * type. Apply builds the fill brush and optional outline pen, can reload a stored preset when
 * online, dispatches to one of the three ApplyX methods and passes the result through ApplyBrush.
 * DrawTriangle and DrawHexagon draw a tile cell by cell, using corners from GetTrianglePoints and
 * GetHexagonPoints. The two ColorIndex methods run that geometry backwards to find which cell of a
 * tile holds a given point. Cell colours come from the colors1 table, indexed by cell.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
    public partial class Tessellation : Filter
    {
        /// <summary>
        /// Preset texts for the triangle, hexagon and square variants; Apply indexes them by List2
        /// when it loads a preset.
        /// </summary>
        private string[] preset1;
        private string[] preset2;
        private string[] preset3;

        private string[] Preset
        {
            // Chooses the preset list for the current effect type; any type other than triangle or
            // hexagon gets the square list.
            get
            {
                if (effectType == EffectType.精圖_連續圖案_三角形)
                {
                    return preset1;
                }
                else if (effectType == EffectType.精圖_連續圖案_六邊形)
                {
                    return preset2;
                }
                else
                {
                    return preset3;
                }
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap bmp;
            SolidBrush brush = new SolidBrush(info.Color1);
            Pen pen = info.Bool1 ? new Pen(info.Color3) : null;
            // An online run first loads the preset text at index List2 through info.Open. It then
            // writes back the Int1 and List2 values read beforehand, so the caller's repeat count
            // and preset choice survive the load.
            if (isOnline)
            {
                int t1 = info.Int1;
                int t2 = info.List2;
                if (effectType == EffectType.精圖_連續圖案_三角形)
                {
                    info.Open(preset1[t2]);
                }
                else if (effectType == EffectType.精圖_連續圖案_六邊形)
                {
                    info.Open(preset2[t2]);
                }
                else
                {
                    info.Open(preset3[t2]);
                }
                info.Int1 = t1;
                info.List2 = t2;
            }
            if (effectType == EffectType.精圖_連續圖案_三角形)
            {
                bmp = ApplyTriangles(srcImg, brush, pen);
            }
            else if (effectType == EffectType.精圖_連續圖案_六邊形)
            {
                // With Bool2 set, the hexagons are drawn on a copy rotated 270° and the output is
                // turned back 90°, which swaps the honeycomb's orientation. Because the rotation
                // swaps width and height, the cell size is then derived from the source height.
                if (info.Bool2)
                {
                    Bitmap temp = (Bitmap)srcImg.Clone();
                    temp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    bmp = ApplyHexagons(temp, brush, pen);
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    Utility.DisposeImage(ref temp);
                }
                else
                {
                    bmp = ApplyHexagons(srcImg, brush, pen);
                }
            }
            else
            {
                bmp = ApplySquares(srcImg, brush, pen);
            }
            // The brush and pen are created per call and released here. ApplySquares also disposes
            // the brush it is handed.
            brush.Dispose();
            brush = null;
            if (pen != null)
            {
                pen.Dispose();
                pen = null;
            }
            return ApplyBrush(srcImg, bmp);
        }

        public Bitmap ApplySquares(Bitmap srcImg, SolidBrush brush, Pen pen)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            // List1 is the repeat size of the colour table and Int1 the number of repeats across
            // the width, so the square side is width / (Int1 × List1), at least 1 px; both must be
            // positive. For width 800, Int1 4 and List1 5, each square is 40 px.
            int level = info.List1;
            int d = Math.Max(1, width / (info.Int1 * level));
            int ww = (width / d);
            int hh = (height / d);
            Bitmap bmp = MyImage.NewImage(srcImg, info.GetColor1(0, 0));
            Graphics g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.None;

            // Looping up to ww and hh inclusive adds one more column and row to cover the leftover
            // strip when the width or height does not divide evenly. Cell (i, j) takes table
            // colour (i mod List1, j mod List1).
            for (int i = 0; i < ww + 1; i++)
            {
                for (int j = 0; j < hh + 1; j++)
                {
                    brush.Color = info.GetColor1(i % level, j % level);
                    g.FillRectangle(brush, i * d, j * d, d, d);
                }
            }
            if (pen != null)
            {
                // Grid lines start at the first inner boundary, so no line is drawn along the top
                // or left edge.
                for (int i = 1; i < ww + 1; i++)
                {
                    g.DrawLine(pen, i * d, 0, i * d, bmp.Height);
                }
                for (int j = 1; j < hh + 1; j++)
                {
                    g.DrawLine(pen, 0, j * d, bmp.Width, j * d);
                }
            }

            brush.Dispose();
            brush = null;
            g.Dispose();
            g = null;
            return bmp;
        }

        public Bitmap ApplyTriangles(Bitmap srcImg, SolidBrush brush, Pen pen)
        {
            int width = srcImg.Width;
            int level = info.List1;
            // A tile holds 4 × List1 triangles per row and 2 × List1 rows. Each triangle has side
            // 2d and height √3·d, and neighbours overlap by d, so a tile spans ww·d across and
            // hh·√3·d down.
            int ww = 4 * level;
            int hh = 2 * level;

            int d = Math.Max(1, width / (info.Int1 * ww));
            float length = (float)Math.Sqrt(3.0) * d;
            Bitmap bmp = MyImage.NewImage(srcImg, info.GetColor1(0, 0));
            int countX = bmp.Width / (d * ww);
            int countY = (int)(bmp.Height / (length * hh));
            Graphics g = Graphics.FromImage(bmp);

            // The two extra tiles in each direction cover partial tiles at the right and bottom
            // edges.
            for (int i = 0; i < countX + 2; i++)
            {
                for (int j = 0; j < countY + 2; j++)
                {
                    // Each tile is painted twice, first with smoothing off and then anti-aliased.
                    // When a pen is given, DrawTriangle switches anti-aliasing on after its first
                    // outline, so the rest of the first pass is smoothed as well.
                    for (int m = 0; m < 2; m++)
                    {
                        g.SmoothingMode = (m == 0) ? SmoothingMode.None : SmoothingMode.AntiAlias;
                        // GetTrianglePoints starts rows at p.Y minus size·length, so adding
                        // List1·length to the anchor puts each tile's top at j·hh·length. The −d
                        // shift starts the first column one step left of the canvas edge.
                        DrawTriangle(g, brush, pen, info.colors1, new PointF((i * ww * d) - d, j * hh * length + (level * length)), d, level);
                    }
                }
            }
            g.Dispose();
            g = null;
            return bmp;
        }

        public Bitmap ApplyHexagons(Bitmap srcImg, SolidBrush brush, Pen pen)
        {
            int width = srcImg.Width;
            int level = info.List1;
            // A hexagon with List1 rows per half is 4·List1·d wide and 2·List1·√3·d high. Stepping
            // 3·List1·d across and 2·List1 rows down, with odd columns raised by List1 rows, packs
            // the hexagons edge to edge as a honeycomb.
            int ww = 3 * level;
            int hh = 2 * level;

            int i0 = level;
            int j0 = level;
            int d = Math.Max(1, width / (info.Int1 * ww));
            float length = (float)Math.Sqrt(3.0) * d;
            Bitmap bmp = MyImage.NewImage(srcImg, info.GetColor1(0, 0));
            int countX = bmp.Width / (d * ww);
            int countY = (int)(bmp.Height / (length * hh));
            Graphics g = Graphics.FromImage(bmp);

            for (int i = 0; i < countX + 2; i++)
            {
                for (int j = 0; j < countY + 2; j++)
                {
                    for (int m = 0; m < 2; m++)
                    {
                        g.SmoothingMode = (m == 0) ? SmoothingMode.None : SmoothingMode.AntiAlias;
                        DrawHexagon(g, brush, pen, info.colors1, new PointF(i * ww * d - i0 * d, j * hh * length + ((i % 2 == 0) ? 0 : -j0 * length)), d, level);
                    }
                }
            }
            g.Dispose();
            g = null;
            return bmp;
        }

        /// <summary>
        /// Returns the three corners of triangle cell (i, j) in a hexagon whose left corner sits at
        /// p. Returns null when (i, j) lies outside the hexagon.
        /// </summary>
        public static PointF[] GetHexagonPoints(PointF p, float s, int size, int i, int j)
        {
            try
            {
                float length = (float)Math.Sqrt(3.0) * s;
                bool flag = true;
                float x = p.X + (i * s);
                float y = p.Y - size * length + j * length;
                // Upper rows widen going down: row j holds 2·size + 2j + 1 triangles, shifted
                // right by (size − 1 − j)·s, and even cells point up. For size 1, each of the two
                // rows has three triangles, six in all.
                if (j < size)
                {
                    if (i > (2 * size + j * 2))
                    {
                        return null;
                    }
                    if (i % 2 == 1)
                    {
                        flag = false;
                    }
                    x = x + (size - 1 - j) * s;
                }
                else
                {
                    // Lower rows mirror the upper ones, narrowing by two triangles per row, and
                    // here odd cells point up.
                    if (i > (4 * size - (j + 1 - size) * 2))
                    {
                        return null;
                    }
                    if (i % 2 == 0)
                    {
                        flag = false;
                    }
                    x = x + (j - size) * s;
                }
                float ox, nx, oy, ny;
                // An upward triangle has its base on the row's lower line and its apex s to the
                // right, one row height up. A downward one has its base on the upper line and its
                // apex below.
                if (flag)
                {
                    ox = x + s;
                    nx = x + 2 * s;
                    y = y + length;
                    //  上
                    ny = y - length;
                    //  下
                    oy = y;
                }
                else
                {
                    ox = x + 2 * s;
                    nx = x + s;
                    ny = y;
                    oy = y + length;
                }
                PointF[] result = new PointF[3];
                result[0] = new PointF(x, y);
                result[1] = new PointF(ox, ny);
                result[2] = new PointF(nx, oy);
                return result;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return null;
        }

        public static void DrawHexagon(Graphics g, SolidBrush brush, Pen pen, Color[,] colors, PointF p, float s, int size)
        {
            // The i range stops at 4·size − 2, the last index of the widest rows; cells outside
            // the hexagon come back null and are skipped. colors must hold at least 4·size − 1 by
            // 2·size entries.
            for (int i = 0; i < 4 * size - 1; i++)
            {
                for (int j = 0; j < 2 * size; j++)
                {
                    try
                    {
                        PointF[] ps = GetHexagonPoints(p, s, size, i, j);
                        if (ps != null)
                        {
                            brush.Color = colors[i, j];
                            g.FillPolygon(brush, ps);
                            if (pen != null)
                            {
                                g.SmoothingMode = SmoothingMode.AntiAlias;
                                g.DrawPolygon(pen, ps);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing cell is reported, and the loop carries on with the next one.
                        MyMsgBox.ErrorBoxDev(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Hit test for point e. The row comes from e's height below the hexagon top, p.Y −
        /// size·length. A first column guess comes from e's distance past that row's start. The
        /// slanted edges of the guessed triangle then decide whether e really lies in the neighbour
        /// on either side. Returns (−1, −1) when e falls outside.
        /// </summary>
        public static Point GetHexagonColorIndex(PointF p, Point e, float s, int size)
        {
            //  判斷離中心靠近的顏色
            try
            {
                float length = (float)Math.Sqrt(3.0) * s;
                float oy = p.Y - size * length;
                int j = (int)((e.Y - oy) / length);
                if (j >= 0 && j < 2 * size)
                {
                    //  參照
                    float ox = p.X;
                    if (j < size)
                    {
                        ox = ox + (size - 1 - j) * s;
                    }
                    else
                    {
                        ox = ox + (j - size) * s;
                    }
                    // Subtracting s/2 before dividing picks the triangle whose middle band, from
                    // s/2 to 3s/2 past its left corner, contains e.X. The corner regions shared
                    // with the neighbours are settled by the edge tests below.
                    int i = (int)((e.X - ox - s / 2f) / s);
                    if (i >= 0 && i < 4 * size)
                    {
                        bool flag = true;
                        if (j < size)
                        {
                            if (i % 2 == 1)
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            if (i % 2 == 0)
                            {
                                flag = false;
                            }
                        }
                        PointF[] ps = GetHexagonPoints(p, s, size, i, j);
                        if (ps == null)
                        {
                            return new Point(-1, -1);
                        }
                        float[] rc = new float[2];
                        float[] c = new float[2];
                        // Screen y grows downward. For an upward triangle, a point above its left
                        // edge belongs to the left neighbour, and a point above its right edge to
                        // the right one; downward triangles use the mirror tests below their
                        // edges.
                        if (flag)
                        {
                            GetLine(ps[0], ps[1], out rc[0], out c[0]);
                            GetLine(ps[1], ps[2], out rc[1], out c[1]);
                            if (e.Y < rc[0] * e.X + c[0])
                            {
                                i--;
                            }
                            else if (e.Y < rc[1] * e.X + c[1])
                            {
                                i++;
                            }
                        }
                        else
                        {
                            GetLine(ps[0], ps[2], out rc[0], out c[0]);
                            GetLine(ps[1], ps[2], out rc[1], out c[1]);
                            if (e.Y > rc[0] * e.X + c[0])
                            {
                                i--;
                            }
                            else if (e.Y > rc[1] * e.X + c[1])
                            {
                                i++;
                            }
                        }
                        if (i >= 0 && i < 4 * size)
                        {
                            return new Point(i, j);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Uses the same triangle shape on a plain grid, where cell (i, j) points up when i + j is
        /// even and rows start at p.X with p.Y as the middle line. For s 10, size 1 and p at the
        /// origin, cell (0, 0) has corners (0, 0), (10, −17.32) and (20, 0).
        /// </summary>
        public static PointF[] GetTrianglePoints(PointF p, float s, int size, int i, int j)
        {
            try
            {
                float length = (float)Math.Sqrt(3.0) * s;
                bool flag = ((i + j) % 2 == 0);
                float x = p.X + (i * s);
                float y = p.Y - size * length + j * length;
                float ox, nx, oy, ny;
                if (flag)
                {
                    ox = x + s;
                    nx = x + 2 * s;
                    y = y + length;
                    //  上
                    ny = y - length;
                    //  下
                    oy = y;
                }
                else
                {
                    ox = x + 2 * s;
                    nx = x + s;
                    ny = y;
                    oy = y + length;
                }
                PointF[] result = new PointF[3];
                result[0] = new PointF(x, y);
                result[1] = new PointF(ox, ny);
                result[2] = new PointF(nx, oy);
                return result;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return null;
        }

        /// <summary>
        /// Draws all 4·size by 2·size cells, so colors needs at least that many entries. As in
        /// DrawHexagon, a failing cell is reported and skipped.
        /// </summary>
        public static void DrawTriangle(Graphics g, SolidBrush brush, Pen pen, Color[,] colors, PointF p, float s, int size)
        {
            for (int i = 0; i < 4 * size; i++)
            {
                for (int j = 0; j < 2 * size; j++)
                {
                    try
                    {
                        PointF[] ps = GetTrianglePoints(p, s, size, i, j);
                        if (ps != null)
                        {
                            brush.Color = colors[i, j];
                            g.FillPolygon(brush, ps);
                            if (pen != null)
                            {
                                g.SmoothingMode = SmoothingMode.AntiAlias;
                                g.DrawPolygon(pen, ps);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MyMsgBox.ErrorBoxDev(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetHexagonColorIndex but without the per-row shift, and cells with an even i
        /// + j point up. For example, with s 10, size 1 and p at the origin, e = (14, −16) first
        /// guesses cell (0, 0). It lies above that triangle's right edge, so the result is (1, 0).
        /// </summary>
        public static Point GetTriangleColorIndex(PointF p, Point e, float s, int size)
        {
            //  判斷離中心靠近的顏色
            try
            {
                float length = (float)Math.Sqrt(3.0) * s;
                float oy = p.Y - size * length;
                int j = (int)((e.Y - oy) / length);
                if (j >= 0 && j < 2 * size)
                {
                    //  參照
                    float ox = p.X;
                    int i = (int)((e.X - ox - s / 2f) / s);
                    if (i >= 0 && i < 4 * size)
                    {
                        PointF[] ps = GetTrianglePoints(p, s, size, i, j);
                        if (ps == null)
                        {
                            return new Point(-1, -1);
                        }
                        float[] rc = new float[2];
                        float[] c = new float[2];
                        if ((i + j) % 2 == 0)
                        {
                            GetLine(ps[0], ps[1], out rc[0], out c[0]);
                            GetLine(ps[1], ps[2], out rc[1], out c[1]);
                            if (e.Y < rc[0] * e.X + c[0])
                            {
                                i--;
                            }
                            else if (e.Y < rc[1] * e.X + c[1])
                            {
                                i++;
                            }
                        }
                        else
                        {
                            GetLine(ps[0], ps[2], out rc[0], out c[0]);
                            GetLine(ps[1], ps[2], out rc[1], out c[1]);
                            if (e.Y > rc[0] * e.X + c[0])
                            {
                                i--;
                            }
                            else if (e.Y > rc[1] * e.X + c[1])
                            {
                                i++;
                            }
                        }
                        if (i >= 0 && i < 4 * size)
                        {
                            return new Point(i, j);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Gives the line through p1 and p2 in slope-intercept form, y = rc·x + c; for example, (0,
        /// 0) and (10, −17.32) give rc −1.732 and c 0. A vertical line gets a very large finite
        /// slope instead of a division by zero, so callers can still compare against it.
        /// </summary>
        private static void GetLine(PointF p1, PointF p2, out float rc, out float c)
        {
            if (p1.X == p2.X)
            {
                rc = 3.4028235e+37f;
            }
            else
            {
                rc = (p1.Y - p2.Y) / (p1.X - p2.X);
            }
            c = p1.Y - rc * p1.X;
        }
    }
}
