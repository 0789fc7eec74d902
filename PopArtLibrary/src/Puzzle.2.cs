/*
 * Cuts a picture into a grid of interlocking puzzle pieces and draws them back with textured
 * seams. Optionally it removes pieces, scatters rotated copies, adds drop shadows, fades into the
 * original, or embosses the board on a background. The constructor calls Init, which runs
 * InitPieces to build, once per style, template outlines in a 400-unit square. Apply scales those
 * outlines to the chosen piece size and fills them with a texture brush of the cropped picture.
 * Apply also sets the effective flags, the removedPieces map and the pens that DrawPiece reads, so
 * DrawPiece is only meaningful during an Apply call. Scattered pieces are kept as separate bitmaps
 * in layerInfo, and bgImg holds the board beneath them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Printing;

using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Filter that stores every setting in the shared info record and exposes it through the named
    /// properties below.
    /// </summary>
    public class Puzzle : Filter
    {
        /// <summary>
        /// Number of outline sets built by InitPieces, one for each style 0 to STYLE_COUNT - 1; the
        /// Style list parameter in Init is bounded by the same value.
        /// </summary>
        public static int STYLE_COUNT = 12;
        /// <summary>
        /// Per-cell removal map, indexed [column, row], rebuilt by every Apply; DrawPiece reads the
        /// right and lower neighbours from it to decide whether a seam is stroked.
        /// </summary>
        bool[,] removedPieces = null;
        /// <summary>
        /// Effective switches computed at the top of Apply from the user settings: a zero
        /// percentage turns removal or scattering off, and the wikipedia mode turns edge removal
        /// and scattering off.
        /// </summary>
        bool remove = false, removeEdge = false, rotate = false;
        /// <summary>
        /// Pieces across the image (Int1); Apply raises it to at least 2, or to 3 when border
        /// pieces are removed.
        /// </summary>
        int count { get { return info.Int1; } set { info.Int1 = value; } }
        /// <summary>
        /// Percentage of grid cells to remove; Apply computes removeCount * columns * rows / 100
        /// with integer division.
        /// </summary>
        public int removeCount { get { return info.Int2; } set { info.Int2 = value; } }
        /// <summary>
        /// Percentage of the removed pieces that are drawn again as scattered, rotated layers.
        /// </summary>
        public int scatterCount { get { return info.Int3; } set { info.Int3 = value; } }
        /// <summary>
        /// Background kind stored as an integer in List2; it selects the fill that
        /// Utility.GetBackGroundImage paints behind the pieces.
        /// </summary>
        public BackgroundType Background
        {
            get { return (BackgroundType)info.List2; }
            set { info.List2 = (int)value; }
        }
        bool shadow { get { return info.Bool1; } set { info.Bool1 = value; } }
        bool removePieces { get { return info.Bool2; } set { info.Bool2 = value; } }
        bool scatterPieces { get { return info.Bool3; } set { info.Bool3 = value; } }
        bool removeEdgePieces { get { return info.Bool4; } set { info.Bool4 = value; } }
        bool fade { get { return info.Bool5; } set { info.Bool5 = value; } }
        bool grayscale { get { return info.Bool6; } set { info.Bool6 = value; } }
        bool wikipedia { get { return info.Bool7; } set { info.Bool7 = value; } }
        /// <summary>
        /// Index into every outline array; it must stay within 0 to STYLE_COUNT - 1 or the array
        /// lookups in DrawPiece throw.
        /// </summary>
        int style { get { return info.List1; } set { info.List1 = value; } }

        /// <summary>
        /// Registers the parameters and builds the piece templates; the labels of the int and bool
        /// entries follow the same order as the Int1..Int3 and Bool1..Bool7 properties above.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.Puzzle;

            // Builds the shape templates before anything can call Apply or GetStyle.
            InitPieces();
            info.Initialize(effectType, false, false, true,
                new IntParameter[] {
                    new IntParameter(LanguageItem.Filter3, 10, 1, 50, LanguageItem.Size, ""),
                    new IntParameter(LanguageItem.Filter3, 10, 0, 100, LanguageItem.Remove, "%"),
                    new IntParameter(LanguageItem.Filter3, 50, 0, 100, LanguageItem.Scatter, "%"),
                },
                new BoolParameter[] {
                    new BoolParameter(LanguageItem.Filter3, true, LanguageItem.Shadow),
                    new BoolParameter(LanguageItem.Filter3, true, LanguageItem.Remove),
                    new BoolParameter(LanguageItem.Filter3, true, LanguageItem.Scatter),
                    new BoolParameter(LanguageItem.Filter3, false, LanguageItem.RemoveEdges),
                    new BoolParameter(LanguageItem.Filter3, false, LanguageItem.Fade),
                    new BoolParameter(LanguageItem.Filter3, false, LanguageItem.Grayscale),
                    new BoolParameter(LanguageItem.Filter3, false, LanguageItem.Wikipedia),
                },
                new ColorParameter[]
                {
                    default(ColorParameter),
                    new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.BackColor),
                },
                new ListParameter[]
                {
                    new ListParameter(LanguageItem.Filter3, 1, 0, Puzzle.STYLE_COUNT - 1, LanguageItem.Style, ""),
                    new ListParameter(LanguageItem.Filter3, 1, LanguageItem.Red, "", false, LanguageItem.Color, LanguageItem.Silver, LanguageItem.Gold, LanguageItem.Blue, LanguageItem.Green),
                });

            // Default gradient, a silver one, kept in filter1 and used through the MCGradient
            // property when the background is a gradient.
            MCGradient gr = new MCGradient();
            gr.SilverGradient();
            info.filter1 = gr;
        }

        public override void RandomColors()
        {
            // The second colour becomes white when the random draw exceeds 75 out of 100;
            // otherwise it is a light colour from the PMS palette.
            Color2 = Utility.Rand(rand, 100) > 75 ? Color.White : ColorSpace.PMS.GetLightColor(rand);
            info.filter1.RandomColors();
        }

        /// <summary>
        /// Randomizes the settings on top of the base values; each bool is true when a draw out of
        /// 100 falls below its threshold, so removal and scatter are even odds and wikipedia mode
        /// is the rarest.
        /// </summary>
        public override void RandomValues()
        {
            base.RandomValues();
            // Picks a small grid about a quarter of the time and a larger one otherwise; assuming
            // Utility.Rand(rand, n) yields 0 to n-1, the result is 2 to 10 or 4 to 32 pieces
            // across.
            info.Int1 = 2 + (Utility.Rand(rand, 100) < 25 ? Utility.Rand(rand, 9) : 2 + Utility.Rand(rand, 29));
            info.Bool1 = Utility.Rand(rand, 100) < 50;
            info.Bool2 = Utility.Rand(rand, 100) < 50;
            info.Bool3 = Utility.Rand(rand, 100) < 50;
            info.Bool4 = Utility.Rand(rand, 100) < 25;
            info.Bool5 = Utility.Rand(rand, 100) < 10;
            info.Bool6 = Utility.Rand(rand, 100) < 10;
            info.Bool7 = Utility.Rand(rand, 100) < 5;

            // Splits one draw into three bands: above 66 gradient, above 33 texture, otherwise a
            // plain colour.
            int x = Utility.Rand(rand, 100);
            if (x > 66)
            {
                Background = BackgroundType.Gradient;
            }
            else if (x > 33) Background = BackgroundType.Texture;
            else Background = BackgroundType.Monochrome;

            // Half the time the style is replaced by one of the first five styles; otherwise the
            // current style is kept.
            if (Utility.Rand(rand, 100) < 50)
                info.List1 = rand.Next(5);
            RandomColors();
        }

        /// <summary>
        /// Releases the background snapshot and all scattered-piece bitmaps before the base class
        /// cleans up.
        /// </summary>
        public override void Dispose()
        {
            Utility.DisposeImage(ref bgImg);
            ClearLayerInfo();
            base.Dispose();
        }

        public override IFilter Clone()
        {
            // A fresh Puzzle builds its own outline templates in its constructor before it is
            // handed to base.Clone.
            return base.Clone(new Puzzle());
        }

        /// <summary>
        /// Reads settings in a fixed field order: grid count, style, remove and scatter
        /// percentages, the seven flags, two colours, background kind, and finally the gradient's
        /// own CSV text. A short or malformed line raises inside the try, and the error is reported
        /// through ErrorBoxDev. Fields read before the failure keep their new values.
        /// </summary>
        public override void OpenCSV(string file)
        {
            try
            {
                if (!Utility.ValidString(file)) return;

                int i = 0;
                string[] ss = filterIO.Split(file);

                count = int.Parse(ss[i++]);
                style = int.Parse(ss[i++]);
                removeCount = int.Parse(ss[i++]);
                scatterCount = int.Parse(ss[i++]);

                shadow = bool.Parse(ss[i++]);
                removePieces = bool.Parse(ss[i++]);
                scatterPieces = bool.Parse(ss[i++]);
                removeEdgePieces = bool.Parse(ss[i++]);
                fade = bool.Parse(ss[i++]);
                grayscale = bool.Parse(ss[i++]);
                wikipedia = bool.Parse(ss[i++]);

                Color1 = FilterIO.StringToColor(ss[i++]);
                Color2 = FilterIO.StringToColor(ss[i++]);

                info.List2 = int.Parse(ss[i++]);

                info.filter1.OpenCSV(ss[i++]);
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }

        /// <summary>
        /// Thirty-six presets, three groups of twelve that SetParam expands.
        /// </summary>
        public override int GetParamCount() { return 36; }

        /// <summary>
        /// Turns a preset index into settings. Indices 0 to 11 only set the grid count to 4 to 15.
        /// Indices 12 to 23 use the same counts with 80 % removal and full scatter. Indices 24 to
        /// 35 add 10 % removal, 50 % scatter and the fade. For example, index 30 gives count 10
        /// with fade on. The removePieces and scatterPieces flags are not touched here, so removal
        /// still depends on their current values.
        /// </summary>
        public override void SetParam(int index)
        {
            // Every preset also gets fresh gradient colours.
            info.filter1.RandomColors();

            removeEdgePieces = count % 2 == 1;
            if (index < 12)
            {
                count = 4 + index;
            }
            else if (index < 24)
            {
                count = 4 + index - 12;
                removeCount = 80;
                scatterCount = 100;
                removeEdgePieces = false;
            }
            else
            {
                count = 4 + index - 24;
                removeCount = 10;
                scatterCount = 50;
                removeEdgePieces = false;
                fade = true;
            }
        }

        /// <summary>
        /// Builds the label from the current count and edge flag, so it describes a preset
        /// correctly only after SetParam has been called with the same index.
        /// </summary>
        public override string GetParamName(int language, int index)
        {
            if (index < 12) return LP.Text(language, LanguageItem.Puzzle) + " = " + count + (removeEdgePieces ? ", " + LP.Text(language, LanguageItem.RemoveEdges) : "");
            else if (index < 24) return LP.Text(language, LanguageItem.Puzzle) + " = " + count + ", " + LP.Text(language, LanguageItem.Scatter);
            else return LP.Text(language, LanguageItem.Puzzle) + " = " + count + ", " + LP.Text(language, LanguageItem.Fade);
        }

        public Puzzle() { Init(); }

        /// <summary>
        /// Typed view of filter1; the getter's cast throws if filter1 holds anything other than an
        /// MCGradient.
        /// </summary>
        public MCGradient MCGradient
        {
            get
            {
                return (MCGradient)info.filter1;
            }
            set
            {
                info.filter1 = value;
            }
        }

        TextureBrush textureBrush = null;
        /// <summary>
        /// Brush used for texture backgrounds; assigning a new one disposes the previous brush, so
        /// the object takes ownership of whatever is assigned.
        /// </summary>
        public TextureBrush TextureBrush
        {
            get
            {
                return textureBrush;
            }
            set
            {
                if (textureBrush != null)
                {
                    textureBrush.Dispose();
                    textureBrush = null;
                }
                textureBrush = value;
            }
        }

        /// <summary>
        /// Returns the shared interior outline in 400-unit template coordinates, not a copy, so
        /// changing it changes every later drawing of that style.
        /// </summary>
        public GraphicsPath GetStyle(int aStyle) { return pc1[aStyle]; }

        /// <summary>
        /// Initial pens only; Apply replaces all four with textured pens sized to the piece and
        /// disposes them at its end.
        /// </summary>
        Pen pen1 = new Pen(Color.Black, 1);
        Pen pen2 = new Pen(Color.Black, 1);
        Pen pen3 = new Pen(Color.Black, 1);
        Pen pen4 = new Pen(Color.Black, 1);

        // polygons
        GraphicsPath[] pc1 = new GraphicsPath[STYLE_COUNT];
        /// <summary>
        /// Template outlines per style in a 400 by 400 cell: pc1 and pc2 are interior pieces, pc2
        /// being pc1 turned 90 degrees about the centre. c1..c8 are corner shapes and s1..s8 are
        /// border shapes, the last four being the first four turned 90 degrees. olu, old, oll and
        /// olr are the open single-edge outlines used to stroke seams.
        /// </summary>
        GraphicsPath[] pc2 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c1 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c2 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c3 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c4 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c5 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c6 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c7 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] c8 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s1 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s2 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s3 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s4 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s5 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s6 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s7 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] s8 = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] olu = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] old = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] oll = new GraphicsPath[STYLE_COUNT];
        GraphicsPath[] olr = new GraphicsPath[STYLE_COUNT];

        /// <summary>
        /// Draws the piece at column i, row j of a cx by cy grid with cell size w. With rotImg set
        /// and drawRotPiece true, it renders the piece into its own bitmap, records it as a
        /// scattered layer and draws it rotated onto g. Otherwise drawD3Part paints a dark offset
        /// stack and drawPiece fills the piece and strokes its right and lower seams. Because brush
        /// is a texture of the cropped image at the same scale, filling at the cell position shows
        /// the matching part of the picture.
        /// </summary>
        void DrawPiece(Bitmap rotImg, bool drawRotPiece, bool drawD3Part, bool drawPiece, Graphics g, int cx, int cy, int i, int j, int w, Brush brush, Brush darkBrush)
        {
            // Border cells vanish when edges are removed, but scattered copies are exempt, so a
            // border piece chosen for scattering still appears.
            if (removeEdge && !drawRotPiece)
                if (i == 0 || i == cx - 1 || j == 0 || j == cy - 1)
                    return;

            // Picks the outline by position (corner, side or interior) and by checkerboard parity
            // (i + j) % 2. Alternating parity makes each tab meet a matching notch in its
            // neighbour. The template is cloned because the path is transformed in place below.
            GraphicsPath path = null;
            if (i == 0)
            {
                if (j == 0) path = (GraphicsPath)c1[style].Clone();
                else if (j == cy - 1)
                    if ((i + j) % 2 == 0) path = (GraphicsPath)c5[style].Clone();
                    else path = (GraphicsPath)c6[style].Clone();
                else if ((i + j) % 2 == 0) path = (GraphicsPath)s2[style].Clone();
                else path = (GraphicsPath)s1[style].Clone();
            }
            else if (i == cx - 1)
            {
                if (j == 0)
                    if ((i + j) % 2 == 0) path = (GraphicsPath)c3[style].Clone();
                    else path = (GraphicsPath)c4[style].Clone();
                else if (j == cy - 1)
                    if ((i + j) % 2 == 0) path = (GraphicsPath)c7[style].Clone();
                    else path = (GraphicsPath)c8[style].Clone();
                else if ((i + j) % 2 == 0) path = (GraphicsPath)s4[style].Clone();
                else path = (GraphicsPath)s3[style].Clone();
            }
            else if (j == 0)
                if ((i + j) % 2 == 0) path = (GraphicsPath)s5[style].Clone();
                else path = (GraphicsPath)s6[style].Clone();
            else if (j == cy - 1)
                if ((i + j) % 2 == 0) path = (GraphicsPath)s7[style].Clone();
                else path = (GraphicsPath)s8[style].Clone();
            else if ((i + j) % 2 == 0) path = (GraphicsPath)pc1[style].Clone();
            else path = (GraphicsPath)pc2[style].Clone();

            if (path != null)
            {
                Matrix m = new Matrix();

                if (rotImg != null)
                {
                    if (drawRotPiece)
                    {
                        GraphicsPath path2 = (GraphicsPath)path.Clone();
                        // Template units are 400 per cell, so w = 100 gives a scale of 0.25.
                        float rScale = w / 400f;
                        Matrix m2 = new Matrix();
                        m2.Scale(rScale, rScale);
                        path2.Transform(m2);

                        // The layer bitmap is 2w square; shifting the drawing by -i*w + w/2 places
                        // the cell at (w/2, w/2) and leaves a margin of w/2 on every side for tabs
                        // and the thickness stack. With w = 100 the piece body covers 50..150 of a
                        // 200-pixel image.
                        Bitmap tempImg = MyImage.NewImage(rotImg, 2 * w, 2 * w);
                        Graphics g2 = Graphics.FromImage(tempImg);
                        g2.SmoothingMode = SmoothingMode.AntiAlias;
                        float tx = w / 2f;
                        float ty = w / 2f;

                        m2.Reset();
                        m2.Translate(i * w, j * w);
                        path2.Transform(m2);

                        g2.TranslateTransform(-i * w + tx, -j * w + ty);

                        GraphicsPath gp = (GraphicsPath)path2.Clone();
                        // Thickness stack: len = 1 + w/100 copies, each shifted one more pixel
                        // (cumulatively, since gp is transformed again each pass), e.g. w = 250
                        // gives 3 copies at offsets 1, 2 and 3. In the last column or row the
                        // shift is negative, so the stack points back toward the image instead of
                        // past its right or bottom border.
                        int len = 1 + w / 100;
                        int dx = 1, dy = 1;
                        if (i == (cx - 1)) dx = -1;
                        if (j == (cy - 1)) dy = -1;
                        for (int k = 0; k < len; k++)
                        {
                            m2.Reset();
                            m2.Translate(dx, dy, MatrixOrder.Append);
                            gp.Transform(m2);
                            g2.FillPath(darkBrush, gp);
                        }
                        gp.Dispose();
                        gp = null;

                        g2.FillPath(brush, path2);

                        g2.Dispose();
                        g2 = null;

                        // Random angle and a position from -w up to the image size, so a scattered
                        // piece may overhang any border of the board.
                        float angle = Utility.Rand(rand, 360);
                        int xx = -w + Utility.Rand(rand, rotImg.Width);
                        int yy = -w + Utility.Rand(rand, rotImg.Height);
                        // The bitmap now belongs to layerInfo; ClearLayerInfo disposes it at the
                        // next Apply or on Dispose.
                        layerInfo.Add(new LayerInfo(tempImg, "Puzzle" + (layerInfo.Count + 1).ToString(),
                            xx, yy,
                            angle, 100));

                        // Rotates about the centre of the layer bitmap so the piece spins in place
                        // before it is drawn onto the shared surface.
                        m.RotateAt(angle, new PointF(xx + tempImg.Width / 2, yy + tempImg.Height / 2));
                        g.Transform = m;
                        g.DrawImage(tempImg, xx, yy);
                        g.ResetTransform();

                        m.Dispose();
                        m = null;
                        return;
                    }
                }
                // Scale first, then translate in pixels (Append), e.g. w = 60 at i = 2, j = 1 maps
                // template point (400, 0) to (60, 0) and then to (180, 60).
                m.Scale(w / 400f, w / 400f);
                m.Translate(i * w, j * w, MatrixOrder.Append);
                path.Transform(m);

                // Same stepped dark stack as the scattered case, drawn straight onto g; Apply
                // draws all stacks in a pass before any fill so the fills cover them except around
                // holes.
                if (drawD3Part)
                {
                    GraphicsPath gp = (GraphicsPath)path.Clone();
                    int len = 1 + w / 100;
                    int dx = 1, dy = 1;
                    if (i == (cx - 1)) dx = -1;
                    if (j == (cy - 1)) dy = -1;
                    for (int k = 0; k < len; k++)
                    {
                        m.Reset();
                        m.Translate(dx, dy, MatrixOrder.Append);
                        gp.Transform(m);
                        g.FillPath(darkBrush, gp);
                    }
                    gp.Dispose();
                    gp = null;
                }
                // Each shared edge is stroked once, by the piece to its left or above, so only the
                // right and lower seams are drawn here.
                if (drawPiece)
                {
                    g.FillPath(brush, path);

                    try
                    {
                        GraphicsPath path2 = null;
                        bool draw = true;

                        // No right seam on the last column, on the column before a removed border
                        // column, or next to a removed neighbour.
                        if (i == cx - 1) draw = false;
                        if (i == cx - 2 && removeEdge) draw = false;
                        if (remove && i < cx - 1 && removedPieces[i + 1, j]) draw = false;

                        if (draw)
                        {
                            // The seam outline is the matching edge shape for this parity, shifted
                            // one cell right so it lies on the shared boundary.
                            if ((i + j) % 2 == 0) path2 = (GraphicsPath)olr[style].Clone();
                            else path2 = (GraphicsPath)oll[style].Clone();

                            m.Reset();
                            m.Scale(w / 400f, w / 400f);
                            m.Translate(w + i * w, j * w, MatrixOrder.Append);
                            path2.Transform(m);

                            // Four textured pens, each narrower than the last, are drawn over the
                            // same line so the seam shows graded bands.
                            g.DrawPath(pen1, path2);
                            g.DrawPath(pen2, path2);
                            g.DrawPath(pen3, path2);
                            g.DrawPath(pen4, path2);

                            path2.Dispose();
                            path2 = null;
                        }

                        // Same rules for the lower seam, using the last row, the row before a
                        // removed border row, and the cell below.
                        draw = true;
                        if (j == cy - 1) draw = false;
                        if (j == cy - 2 && removeEdge) draw = false;
                        if (remove && j < cy - 1 && removedPieces[i, j + 1]) draw = false;

                        if (draw)
                        {
                            if ((i + j) % 2 == 0) path2 = (GraphicsPath)olu[style].Clone();
                            else path2 = (GraphicsPath)old[style].Clone();

                            m.Reset();
                            m.Scale(w / 400f, w / 400f);
                            // Shifted one cell down so the outline lies on the boundary with the
                            // row below.
                            m.Translate(i * w, w + j * w, MatrixOrder.Append);
                            path2.Transform(m);

                            g.DrawPath(pen1, path2);
                            g.DrawPath(pen2, path2);
                            g.DrawPath(pen3, path2);
                            g.DrawPath(pen4, path2);

                            path2.Dispose();
                            path2 = null;
                        }
                    }
                    catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
                }

                g.ResetTransform();
                m.Dispose();
                m = null;
                path.Dispose();
                path = null;
            }
        }

        #region code path tool

        /// <summary>
        /// Parses "x,y|x,y|..." into points, one per separator-delimited item.
        /// </summary>
        Point[] StringToPoints(string s)
        {
            char[] cs = new char[] { '|' };
            string[] ss = s.Split(cs);
            Point[] points = new Point[ss.Length];
            for (int i = 0; i < ss.Length; i++)
            {
                points[i] = filterIO.StringToPoint(ss[i]);
            }
            return points;
        }

        /// <summary>
        /// Inverse of StringToPoints, with no trailing separator; an empty array gives an empty
        /// string.
        /// </summary>
        string PointsToString(Point[] points)
        {
            string s = "";
            for (int i = 0; i < points.Length; i++)
            {
                if (i > 0) s += "|";
                s += points[i].X.ToString() + "," + points[i].Y.ToString();
            }
            return s;
        }

        Point[] FlipX(Point[] points)
        {
            Point[] points2 = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                points2[i] = new Point(-points[i].X, points[i].Y);
            return points2;
        }
        Point[] FlipY(Point[] points)
        {
            Point[] points2 = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                points2[i] = new Point(points[i].X, -points[i].Y);
            return points2;
        }
        /// <summary>
        /// Maps (x, y) to (-y, x), e.g. (150, -20) becomes (20, 150); with y pointing down this
        /// turns a top-edge profile into a left-edge one that runs from (0,0) to (0,400).
        /// </summary>
        Point[] Rotate90(Point[] points)
        {
            Point[] points2 = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                points2[i] = new Point(-points[i].Y, points[i].X);
            return points2;
        }
        Point[] Translate(Point[] points, int dx, int dy)
        {
            Point[] points2 = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                points2[i] = new Point(points[i].X + dx, points[i].Y + dy);
            return points2;
        }
        /// <summary>
        /// Drops the first point so two joined edge lists do not repeat their shared corner; the
        /// input must be non-empty or the new array size is negative.
        /// </summary>
        Point[] RemoveFirst(Point[] points)
        {
            Point[] points2 = new Point[points.Length - 1];
            for (int i = 1; i < points.Length; i++)
                points2[i - 1] = new Point(points[i].X, points[i].Y);
            return points2;
        }
        Point[] RemoveLast(Point[] points)
        {
            Point[] points2 = new Point[points.Length - 1];
            for (int i = 0; i < points.Length - 1; i++)
                points2[i] = new Point(points[i].X, points[i].Y);
            return points2;
        }
        /// <summary>
        /// Reverses the point order so an edge can be walked back the other way when a closed
        /// outline is traced.
        /// </summary>
        Point[] Reverse(Point[] points)
        {
            Point[] points2 = new Point[points.Length];
            for (int i = points.Length - 1; i >= 0; i--)
                points2[points.Length - 1 - i] = new Point(points[i].X, points[i].Y);
            return points2;
        }

        /// <summary>
        /// For each style, ps is one edge profile running from (0,0) to (400,0), where negative y
        /// bulges outward as a tab. It is flipped, rotated, translated and joined into the strings
        /// Polygon.Open reads: the point count, then the coordinates, then one code per point. pt,
        /// pl and pb carry n, n-1 and n-2 codes, matching an edge used whole, without its first
        /// point, or without both ends. Any exception stops the loop and is reported.
        /// </summary>
        void InitPieces()
        {
            try
            {
                int n = 0;
                for (int i = 0; i < STYLE_COUNT; i++)
                {
                    string ps, pt, pl, pb;
                    if (i == 0)
                    {
                        n = 25;
                        ps = "0,0|50,-20|100,-20|150,0|200,20|170,-30|160,-40|150,-50|140,-60|140,-80|140,-100|160,-130|200,-130|240,-130|260,-100|260,-80|260,-60|250,-50|240,-40|230,-30|200,20|250,0|300,-20|350,-20|400,0";
                        pt = "1|0|0|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|0|0|1";
                        pl = "0|0|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|0|0|1";
                        pb = "0|0|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|0|0";
                    }
                    else if (i == 1)
                    {
                        n = 21;
                        ps = "0,0|150,20|180,20|170,-30|160,-40|150,-50|140,-60|140,-80|140,-100|160,-130|200,-130|240,-130|260,-100|260,-80|260,-60|250,-50|240,-40|230,-30|220,20|250,20|400,0";
                        pt = "1|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
                        pl = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
                        pb = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1";
                    }
                    else if (i == 2)
                    {
                        n = 21;
                        ps = "0,0|150,0|180,0|170,-30|160,-40|150,-50|140,-60|140,-80|140,-100|160,-130|200,-130|240,-130|260,-100|260,-80|260,-60|250,-50|240,-40|230,-30|220,0|250,0|400,0";
                        pt = "1|1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
                        pl = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1|1";
                        pb = "1|0|0|2|0|0|2|0|0|2|0|0|2|0|0|2|0|0|1";
                    }
                    else if (i == 3)
                    {
                        n = 9;
                        ps = "0,0|145,0|145,-75|145,-100|200,-100|255,-100|255,-75|255,0|400,0";
                        pt = "1|1|0|0|1|0|0|1|1";
                        pl = "1|0|0|1|0|0|1|1";
                        pb = "1|0|0|1|0|0|1";
                    }
                    else if (i == 4)
                    {
                        n = 9;
                        ps = "0,0|110,0|110,-85|110,-120|200,-120|290,-120|290,-85|290,0|400,0";
                        pt = "1|1|0|0|1|0|0|1|1";
                        pl = "1|0|0|1|0|0|1|1";
                        pb = "1|0|0|1|0|0|1";
                    }
                    else if (i == 5)
                    {
                        n = 6;
                        ps = "0,0|145,0|145,-110|255,-110|255,0|400,0";
                        pt = "1|1|1|1|1|1";
                        pl = "1|1|1|1|1";
                        pb = "1|1|1|1|";
                    }
                    else if (i == 6)
                    {
                        n = 6;
                        ps = "0,0|133,0|133,-133|267,-133|267,0|400,0";
                        pt = "1|1|1|1|1|1";
                        pl = "1|1|1|1|1";
                        pb = "1|1|1|1|";
                    }
                    else if (i == 7)
                    {
                        n = 9;
                        ps = "0,0|50,-50|100,0|150,-50|200,0|250,-50|300,0|350,-50|400,0";
                        pt = "1|1|1|1|1|1|1|1|1";
                        pl = "1|1|1|1|1|1|1|1";
                        pb = "1|1|1|1|1|1|1";
                    }
                    else if (i == 8)
                    {
                        n = 5;
                        ps = "0,0|100,0|200,-100|300,0|400,0";
                        pt = "1|1|1|1|1";
                        pl = "1|1|1|1";
                        pb = "1|1|1|";
                    }
                    else if (i == 9)
                    {
                        n = 5;
                        ps = "0,0|145,0|200,-100|255,0|400,0";
                        pt = "1|1|1|1|1";
                        pl = "1|1|1|1";
                        pb = "1|1|1|";
                    }
                    else if (i == 10)
                    {
                        n = 7;
                        ps = "0,0|100,0|150,-100|200,0|250,-100|300,0|400,0";
                        pt = "1|1|1|1|1|1|1";
                        pl = "1|1|1|1|1|1";
                        pb = "1|1|1|1|1";
                    }
                    else if (i == 11)
                    {
                        n = 3;
                        ps = "0,0|200,0|400,0";
                        pt = "1|1|1";
                        pl = "1|1";
                        pb = "1";
                    }
                    else return;

                    // ps2 is the same edge bulging inward, ps3 the profile turned into a
                    // right-hand edge with its tab outside, and ps4 that one mirrored to the left.
                    Point[] ps1 = StringToPoints(ps);
                    Point[] ps2 = FlipY(ps1);
                    Point[] ps3 = Rotate90(ps1);
                    Point[] ps4 = FlipX(ps3);

                    // Open single-edge strings for the seam outlines; each has exactly n points
                    // and n codes.
                    string pc1s = n.ToString() + "|" + ps + "|" + pt;
                    string pc2s = n.ToString() + "|" + PointsToString(ps2) + "|" + pt;
                    string pc3s = n.ToString() + "|" + PointsToString(ps4) + "|" + pt;
                    string pc4s = n.ToString() + "|" + PointsToString(ps3) + "|" + pt;

                    // Interior outline: inward top (ps2), outward right (ps1x2), inward bottom
                    // walked back from (400,400) (ps1y3), then outward left without either end
                    // (ps4x3). That gives n + (n-1) + (n-1) + (n-2) = 4n-4 points, matched by pt,
                    // pl, pl and pb.
                    int innerCount = 4 * n - 4;
                    Point[] ps1x = Translate(ps3, 400, 0);
                    Point[] ps1x2 = RemoveFirst(ps1x);
                    Point[] ps1y = Translate(ps1, 0, 400);
                    Point[] ps1y2 = Reverse(ps1y);
                    Point[] ps1y3 = RemoveFirst(ps1y2);
                    Point[] ps4x = Reverse(ps4);
                    Point[] ps4x2 = RemoveFirst(ps4x);
                    Point[] ps4x3 = RemoveLast(ps4x2);


                    string pc5s = innerCount.ToString() + "|" + PointsToString(ps2) + "|" + PointsToString(ps1x2) + "|"
                        + PointsToString(ps1y3) + "|" + PointsToString(ps4x3)
                        + "|" + pt + "|" + pl + "|" + pl + "|" + pb;

                    // Corner outlines start with two straight points along the top, then a right
                    // edge and a reversed bottom edge of n-1 points each, so 2 + 2(n-1) = 2n
                    // points. Closing back to (0,0) leaves the left side straight. pc6s uses a
                    // right tab and bottom notch; pc7s uses the opposite pair.
                    int cornerCount = 2 * n;
                    Point[] ps2x = Translate(ps4, 400, 0);
                    Point[] ps2x2 = RemoveFirst(ps2x);
                    Point[] ps2y = Translate(ps2, 0, 400);
                    Point[] ps2y2 = Reverse(ps2y);
                    Point[] ps2y3 = RemoveFirst(ps2y2);

                    string pc6s = cornerCount.ToString() + "|0,0|400,0|" + PointsToString(ps1x2) + "|" + PointsToString(ps1y3) + "|1|1|" + pl + "|" + pl;
                    string pc7s = cornerCount.ToString() + "|0,0|400,0|" + PointsToString(ps2x2) + "|" + PointsToString(ps2y3) + "|1|1|" + pl + "|" + pl;

                    // Border outlines: a full top edge plus right and bottom edges of n-1 points,
                    // 3n-2 in all, with the left side closed straight. pc8s and pc9s use opposite
                    // parities.
                    int sideCount = 3 * n - 2;

                    string pc8s = sideCount.ToString() + "|" + PointsToString(ps1) + "|" + PointsToString(ps2x2)
                        + "|" + PointsToString(ps2y3) + "|" + pt + "|" + pl + "|" + pl;

                    string pc9s = sideCount.ToString() + "|" + PointsToString(ps2) + "|" + PointsToString(ps1x2)
                        + "|" + PointsToString(ps1y3) + "|" + pt + "|" + pl + "|" + pl;

                    // Open outlines are read first with Closed off so they stay strokable lines;
                    // Closed is switched on before the fillable shapes.
                    Polygon polygon = new Polygon(ShapeType.Parallelogram, new RectangleF(0, 0, 100, 100), 0, true, false, true);
                    polygon.Closed = false;
                    polygon.Open(pc1s);
                    olu[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc2s);
                    old[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc3s);
                    oll[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc4s);
                    olr[i] = polygon.GetGraphicsPath();

                    polygon.Closed = true;
                    polygon.Open(pc5s);
                    pc1[i] = polygon.GetGraphicsPath();

                    // Each corner and side shape is read once and then mirrored with
                    // FlipXTranslate and FlipYTranslate, building the right-column and bottom-row
                    // variants from the same string.
                    polygon.Open(pc6s);
                    c1[i] = polygon.GetGraphicsPath();
                    polygon.FlipXTranslate(400);
                    c3[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc7s);
                    c2[i] = polygon.GetGraphicsPath();
                    polygon.FlipXTranslate(400);
                    c4[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc6s);
                    polygon.FlipYTranslate(400);
                    c5[i] = polygon.GetGraphicsPath();
                    polygon.FlipXTranslate(400);
                    c7[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc7s);
                    polygon.FlipYTranslate(400);
                    c6[i] = polygon.GetGraphicsPath();
                    polygon.FlipXTranslate(400);
                    c8[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc8s);
                    s1[i] = polygon.GetGraphicsPath();
                    polygon.FlipXTranslate(400);
                    s3[i] = polygon.GetGraphicsPath();
                    polygon.Open(pc9s);
                    s2[i] = polygon.GetGraphicsPath();
                    polygon.FlipXTranslate(400);
                    s4[i] = polygon.GetGraphicsPath();

                    // Turning about (200,200) moves a shape within its own cell: interior pc1
                    // becomes pc2, and the left and right border shapes become the top and bottom
                    // row shapes s5 to s8.
                    Matrix m = new Matrix();
                    m.RotateAt(90, new PointF(200, 200));
                    pc2[i] = (GraphicsPath)pc1[i].Clone();
                    pc2[i].Transform(m);
                    s5[i] = (GraphicsPath)s1[i].Clone();
                    s5[i].Transform(m);
                    s6[i] = (GraphicsPath)s2[i].Clone();
                    s6[i].Transform(m);
                    s7[i] = (GraphicsPath)s3[i].Clone();
                    s7[i].Transform(m);
                    s8[i] = (GraphicsPath)s4[i].Clone();
                    s8[i].Transform(m);

                    m.Dispose();
                    m = null;
                }
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }

        #endregion

        /// <summary>
        /// Disposes every scattered-piece bitmap and empties the list; Apply calls it first so each
        /// run replaces the previous layers.
        /// </summary>
        private void ClearLayerInfo()
        {
            try
            {
                for (int i = 0; i < layerInfo.Count; i++)
                    if (layerInfo[i] != null)  Utility.DisposeImage(ref layerInfo[i].bm);
                layerInfo.Clear();
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }

        /// <summary>
        /// Background snapshot, taken without the scattered pieces when they are drawn as layers:
        /// the board after the tiled pieces, or the shadowed board before the scattered layer is
        /// added.
        /// </summary>
        public Bitmap bgImg = null;
        /// <summary>
        /// Returns a new bitmap owned by the caller. Apply sizes the grid, crops, and builds
        /// texture brushes and bevel pens. It then marks removed cells, draws stacks and fills in
        /// two passes, scatters pieces, and finally applies fade, shadow and the emboss mode in
        /// that order. Output matches the cropped grid size except in wikipedia mode, where it
        /// matches the input size.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg)
        {
            ClearLayerInfo();

            remove = removePieces && removeCount > 0;
            removeEdge = removeEdgePieces && !wikipedia;
            rotate = scatterPieces && scatterCount > 0 && !wikipedia;


            // At least two pieces across, or three when border pieces are removed, so some
            // interior column remains.
            int pieceCount = Math.Max(removeEdge ? 3 : 2, count);
            int pieceCountX = pieceCount, pieceCountY = pieceCount;
            int pieceSize;

            // Square pieces sized from the shorter side give a square count-by-count board, e.g.
            // 800x600 with count 10 gives 60-pixel pieces and a 600x600 board.
            if (wikipedia)
            {
                pieceSize = Math.Min(srcImg.Width, srcImg.Height) / pieceCount;
            }
            else
            {  
                // Piece size comes from the width and rows from the height, e.g. 800x600 with
                // count 10 gives 80-pixel pieces, 7 rows and an 800x560 board. A wide 1000x150
                // image would give one row, so it falls back to 2 rows of 75 pixels and 13
                // columns, i.e. 975x150.
                pieceSize = Math.Max(4, srcImg.Width / pieceCount);
                pieceCountY = srcImg.Height / pieceSize;
                if (pieceCountY < 2 || (pieceCountY < 3 && removeEdge))
                {
                    pieceCountY = removeEdge ? 3 : 2;
                    pieceSize = Math.Max(4, srcImg.Height / pieceCountY);
                    pieceCountX = srcImg.Width / pieceSize;
                }
            }
            // The board is a whole number of pieces; the crop is centred, with the leftover split
            // by integer division, e.g. 600 - 560 gives a 20-pixel top offset.
            int destW = pieceCountX * pieceSize, destH = pieceCountY * pieceSize;
            Bitmap srcBM;
            if (wikipedia)
            {
                srcBM = MyImage.Clone(srcImg, new Rectangle((srcImg.Width - destW) / 2,
                    (srcImg.Height - destH) / 2, destW, destH));
            }
            else {  
                srcBM = MyImage.Clone(srcImg, new Rectangle((srcImg.Width - destW) / 2, 
                    (srcImg.Height - destH) / 2, destW, destH));
            }


            // Grayscale is applied to the crop so the fill brush, the pens and any later fade all
            // use the grey image.
            if (grayscale)
            {
                Bitmap bmt = new Grayscale().Apply(srcBM);
                Utility.DisposeImage(ref srcBM);
                srcBM = bmt;
            }
            Bitmap destBM = null, shadowBM = null;
            // When shadows will be computed, and always in wikipedia mode, the board is drawn on a
            // transparent image, because the shadow is later derived from its alpha. A second
            // transparent image holds scattered pieces. Otherwise pieces go straight onto the
            // chosen background.
            if (shadow && (remove || removeEdge) || wikipedia)
            {
                destBM = MyImage.NewImage(srcBM, destW, destH);
                shadowBM = MyImage.NewImage(srcBM, destW, destH);// transparent image for GraphicsPath shadow
            }
            else 
                destBM = Utility.GetBackGroundImage(srcBM, destW, destH, Background, Color2, this.MCGradient, textureBrush);

            // texture brushes
            TextureBrush brush = new TextureBrush(srcBM);
            // Four gamma-corrected copies become the textures of the seam pens. Widths step down
            // from max(4, size/20), e.g. size 200 gives 10, 7.5, 5 and 2.5, while size 80 gives 4,
            // 3, 2 and 1.
            Bitmap tempBitmap = new GammaCorrection(90).Apply(srcBM);
            TextureBrush brush1 = new TextureBrush(tempBitmap);
            pen1 = new Pen(brush1, Math.Max(4, pieceSize / 20.0f));
            Utility.DisposeImage(ref tempBitmap);

            tempBitmap = new GammaCorrection(80).Apply(srcBM);
            TextureBrush brush2 = new TextureBrush(tempBitmap);
            pen2 = new Pen(brush2, Math.Max(3, pen1.Width * 3.0f / 4.0f));
            Utility.DisposeImage(ref tempBitmap);

            tempBitmap = new GammaCorrection(70).Apply(srcBM);
            TextureBrush brush3 = new TextureBrush(tempBitmap);
            pen3 = new Pen(brush3, Math.Max(2, pen1.Width / 2.0f));
            Utility.DisposeImage(ref tempBitmap);

            tempBitmap = new GammaCorrection(60).Apply(srcBM);
            ((Darken)new Darken(60)).Apply(ref tempBitmap);
            TextureBrush brush4 = new TextureBrush(tempBitmap);
            pen4 = new Pen(brush4, Math.Max(1, pen1.Width / 4.0f));
            Utility.DisposeImage(ref tempBitmap);

            Graphics g = Graphics.FromImage(destBM);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // remove pieces
            removedPieces = new bool[pieceCountX, pieceCountY];
            int x, y;
            for (x = 0; x < pieceCountX; x++) for (y = 0; y < pieceCountY; y++) removedPieces[x, y] = false;
            // Removes removeCount percent of the cells, e.g. 10 % of a 10x7 grid is 7. A free
            // random cell is simply taken. When a taken cell lies in the middle half of either
            // axis, the draw is retried. Near a corner region, the 3x3 block around it is scanned
            // with wraparound, taking the first free cell in each of its columns, so removals
            // cluster there.
            if (remove)
            {
                int count = 0, n = removeCount * pieceCountX * pieceCountY / 100;
                while (count < n)
                {
                    x = Utility.Rand(rand, pieceCountX);
                    y = Utility.Rand(rand, pieceCountY);
                    if (!removedPieces[x, y]) { removedPieces[x, y] = true; count++; continue; }
                    if (x >= pieceCountX / 4 && x <= pieceCountX * 3 / 4) continue;
                    if (y >= pieceCountY / 4 && y <= pieceCountY * 3 / 4) continue;
                    for (int i = -1; i < 2; i++)
                    {
                        for (int j = -1; j < 2; j++)
                        {
                            // C# remainder keeps the sign, so x - 1 = -1 stays negative and is
                            // mapped to the last index, while x + 1 wraps to 0 through the
                            // modulus.
                            int i2 = (x + i) % pieceCountX, j2 = (y + j) % pieceCountY;
                            if (i2 < 0) i2 = pieceCountX - 1;
                            if (j2 < 0) j2 = pieceCountY - 1;
                            if (count < n && !removedPieces[i2, j2]) { removedPieces[i2, j2] = true; count++; break; }
                        }
                    }
                }
            }

            // Without removal this pass fills every piece. With removal it draws only the dark
            // stacks, so the later fills cover them everywhere except along holes, where the
            // stacks show as thickness.
            for (int i = 0; i < pieceCountX; i++)
            {
                for (int j = 0; j < pieceCountY; j++)
                {
                    if (!removedPieces[i, j])
                    {
                        DrawPiece(null, false, remove, !remove, g, pieceCountX, pieceCountY, i, j, pieceSize, brush, brush3);
                    }
                }
            }

            // Second pass fills and strokes the remaining pieces over all the stacks.
            if (remove)
            {
                for (int i = 0; i < pieceCountX; i++)
                {
                    for (int j = 0; j < pieceCountY; j++)
                    {
                        if (!removedPieces[i, j])
                        {
                            DrawPiece(null, false, false, true, g, pieceCountX, pieceCountY, i, j, pieceSize, brush, brush3);
                        }
                    }
                }

                // With a shadow surface, scattered pieces are drawn on their own transparent layer
                // so they get a separate shadow and land on top of the board's shadow.
                if (rotate)
                {
                    if (shadow && shadowBM != null)
                    {
                        g.Dispose();
                        g = null;
                        g = Graphics.FromImage(shadowBM);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                    }
                    else
                    {
                        // Without shadows the pieces go straight onto the board, which is kept
                        // first as the background the scatter layers are composed over.
                        Utility.DisposeImage(ref bgImg);
                        bgImg = (Bitmap)destBM.Clone();
                    }
                    // Scatters scatterCount percent of the removed count, then half again, e.g. 7
                    // removed at 50 % gives 3, then 4. Cells are taken in column-major order among
                    // the removed ones, and the limit may exceed the number removed.
                    int n = scatterCount * (removeCount * pieceCountX * pieceCountY / 100) / 100;
                    n = 3 * n / 2;

                    int count = 0;
                    for (int i = 0; i < pieceCountX; i++)
                    {
                        for (int j = 0; j < pieceCountY; j++)
                        {
                            if (removedPieces[i, j] && count < n)
                            {
                                // The target image serves as the template for each layer bitmap
                                // and bounds its random position.
                                DrawPiece(shadowBM ?? destBM, true, false, false, g, pieceCountX, pieceCountY, i, j, pieceSize, brush, brush3);
                                count++;
                            }
                        }
                    }
                }
            }
            brush.Dispose();
            brush = null;
            brush1.Dispose();
            brush1 = null;
            brush2.Dispose();
            brush2 = null;
            brush3.Dispose();
            brush3 = null;
            brush4.Dispose();
            brush4 = null;
            pen1.Dispose();
            pen1 = null;
            pen2.Dispose();
            pen2 = null;
            pen3.Dispose();
            pen3 = null;
            pen4.Dispose();
            pen4 = null;
            g.Dispose();
            g = null;

            // Blends from the original crop to the puzzle across 40 %–70 % of the width. From 70 %
            // rightwards, and wherever the puzzle pixel is not fully opaque, the puzzle pixel is
            // copied, so transparent holes stay transparent on the left as well. Left of 40 % the
            // original crop remains. With destW = 1000, column 550 gets weight 0.5 from each.
            if (fade && !wikipedia)
            {
                try
                {
                    Bitmap destBM2 = (Bitmap)srcBM.Clone();
                    BitmapData d2 = destBM2.LockBits(new Rectangle(0, 0, destW, destH), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    BitmapData d = destBM.LockBits(new Rectangle(0, 0, destW, destH), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    // Row padding in bytes beyond the packed pixels, skipped at the end of every
                    // row in both bitmaps.
                    int offset = d.Stride - destW * 4;

                    float x1 = destW * 0.4f, x2 = destW * 0.7f, range = destW * 0.3f;
                    unsafe
                    {
                        byte* p = (byte*)d.Scan0.ToPointer();
                        byte* p2 = (byte*)d2.Scan0.ToPointer();
                        for (int j = 0; j < destH; j++)
                        {
                            for (int i = 0; i < destW; i++)
                            {
                                if (i >= x2 || p[A] < 255) { p2[A] = p[A]; p2[R] = p[R]; p2[G] = p[G]; p2[B] = p[B]; }
                                else if (i > x1 && i < x2)
                                {
                                    float fade = (i - x1) / range;
                                    float fade2 = 1 - fade;
                                    p2[A] = (byte)Math.Min(255, fade2 * p2[A] + fade * p[A]);
                                    p2[R] = (byte)Math.Min(255, fade2 * p2[R] + fade * p[R]);
                                    p2[G] = (byte)Math.Min(255, fade2 * p2[G] + fade * p[G]);
                                    p2[B] = (byte)Math.Min(255, fade2 * p2[B] + fade * p[B]);
                                }
                                p += 4;
                                p2 += 4;
                            }
                            p += offset;
                            p2 += offset;
                        }
                    }

                    destBM2.UnlockBits(d2);
                    destBM.UnlockBits(d);
                    Utility.DisposeImage(ref destBM);
                    destBM = destBM2;
                }
                catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
            }

            // shadow
            if (shadow)
            {
                if (remove || removeEdge)
                {
                    try
                    {
                        Threshold threshold = new Threshold(0, Color.White, Color.Black);
                        // Offsets grow with the piece size: len = 1 + size/80 for the board and
                        // two-thirds of that, at least 1, for the scattered pieces, e.g. size 80
                        // gives 2 and 1. The mask is drawn len pixels in, and the blurred result
                        // is placed at (0,0), so the shadow falls len pixels down and right.
                        int len = 1 + pieceSize / 80, len2 = Math.Max(1, 2 * len / 3);
                        GaussianBlur gaussianBlur = new GaussianBlur(25 + len);
                        Bitmap b1b = threshold.Apply(destBM); // black 0 white 1
                        Bitmap b1c = MyImage.NewImage(destBM, destBM.Width + 2 * len, destBM.Height + 2 * len);
                        g = Graphics.FromImage(b1c);
                        g.DrawImage(b1b, new Rectangle(len, len, b1b.Width, b1b.Height),
                            0, 0, b1b.Width, b1b.Height, GraphicsUnit.Pixel);
                        g.Dispose();
                        g = null;
                        Bitmap b12 = gaussianBlur.Apply(b1c);

                        Bitmap b22 = null;
                        if (shadowBM != null)
                        {
                            Bitmap b2b = threshold.Apply(shadowBM); // black 0 white 1
                            Bitmap b2c = MyImage.NewImage(shadowBM, shadowBM.Width + 2 * len2, shadowBM.Height + 2 * len2);
                            g = Graphics.FromImage(b2c);
                            g.DrawImage(b2b, new Rectangle(len2, len2, b2b.Width, b2b.Height),
                                0, 0, b2b.Width, b2b.Height, GraphicsUnit.Pixel);
                            g.Dispose();
                            g = null;
                            b22 = gaussianBlur.Apply(b2c);
                            Utility.DisposeImage(ref b2b);
                            Utility.DisposeImage(ref b2c);
                        }
                        // Fresh surface for composing: transparent in wikipedia mode, otherwise
                        // the chosen background.
                        Bitmap destBM2 = wikipedia ? MyImage.NewImage(srcBM, destW, destH) : Utility.GetBackGroundImage(srcBM, destW, destH, Background, Color2, this.MCGradient, textureBrush);
                        g = Graphics.FromImage(destBM2);
                        ImageAttributes attr = MyGraphics.GetImageAttributes(60);
                        g.DrawImage(b12, new Rectangle(0, 0, b12.Width, b12.Height), 0, 0, b12.Width, b12.Height, GraphicsUnit.Pixel, attr);
                        g.DrawImage(destBM, new Rectangle(0, 0, destBM.Width, destBM.Height), 0, 0, destBM.Width, destBM.Height, GraphicsUnit.Pixel);

                        // Snapshot after the board and its shadow but before the scattered layer,
                        // so the scattered pieces are not part of bgImg.
                        Utility.DisposeImage(ref bgImg);
                        bgImg = (Bitmap)destBM2.Clone();

                        // The scattered pieces' shadow and the pieces themselves go on top of the
                        // board.
                        if (shadowBM != null && b22 != null)
                        {
                            g.DrawImage(b22, new Rectangle(0, 0, b22.Width, b22.Height), 0, 0, b22.Width, b22.Height, GraphicsUnit.Pixel, attr);
                            g.DrawImage(shadowBM, new Rectangle(0, 0, shadowBM.Width, shadowBM.Height), 0, 0, shadowBM.Width, shadowBM.Height, GraphicsUnit.Pixel);
                        }
                        g.Dispose();
                        g = null;
                        attr.Dispose();
                        attr = null;

                        Utility.DisposeImage(ref b1b);
                        Utility.DisposeImage(ref b1c);
                        Utility.DisposeImage(ref b12);
                        Utility.DisposeImage(ref b22);

                        Utility.DisposeImage(ref destBM);
                        Utility.DisposeImage(ref shadowBM);
                        destBM = destBM2;
                    }
                    catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
                }
            }

            // Runs the bump map on the puzzle, darkens it, and centres it on a background the size
            // of the original input, so the board shows through on all sides when the grid is
            // smaller than the image.
            if (wikipedia)
            {
                try
                {
                    MapImage map = new MapImage(EffectType.Image3DBump); // negative bump
                    Bitmap tempImg = map.Apply(destBM);
                    ((Darken)new Darken(105)).Apply(ref tempImg);
                    Utility.DisposeImage(ref destBM);
                    destBM = Utility.GetBackGroundImage(srcImg, srcImg.Width, srcImg.Height, Background, Color2, this.MCGradient, textureBrush);
                    g = Graphics.FromImage(destBM);
                    g.DrawImage(tempImg, new Rectangle((destBM.Width - tempImg.Width) / 2, (destBM.Height - tempImg.Height) / 2, tempImg.Width, tempImg.Height),
                        0, 0, tempImg.Width, tempImg.Height, GraphicsUnit.Pixel);
                    g.Dispose();
                    g = null;
                    Utility.DisposeImage(ref tempImg);
                }
                catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
            }
            // The working crop is released; only destBM leaves this method.
            Utility.DisposeImage(ref srcBM);
            
            return destBM;
        }
    }
}
