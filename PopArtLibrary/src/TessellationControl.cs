/*
 * Edits a grid of colors drawn as triangles, squares or hexagons, chosen by effectType; the public
 * colors array holds the cells and TileSize sets how many are in use. OnPaint picks a painter from
 * effectType. Mouse input maps the pointer to a cell using the same origin and cell size as that
 * painter. It then either sets that one cell (tool 0) or flood-fills from it with a PaintBucket on
 * a temporary bitmap. The left button paints LeftColor and the right button paints RightColor. Any
 * change repaints the control and raises ValuesChanged, and the mouse is captured while a button
 * is held so dragging keeps painting.
 */
using RenleZa;
namespace PopArtLibrary
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    // CLASS: TessellationControl
    public class TessellationControl : Control
    {
        // constants
        public const int MAX_SIZE = 40;

        // events
        public event EventHandler ValuesChanged;    // called when some values are changed

        // variables
        private int size = 4;   // size of each row or column: only between 1 and MAX_SIZE
        /// <summary>
        /// Indexed [x, y] and always MAX_SIZE square; squares use size by size cells, while
        /// triangles and hexagons address 4*size by 2*size cells.
        /// </summary>
        public Color[,] colors = new Color[MAX_SIZE, MAX_SIZE];
        public EffectType effectType = EffectType.Triangular;
        
        /// <summary>
        /// 0 paints single cells, and UpdateColors treats any other value as flood fill.
        /// </summary>
        public int tool = 0;  // current geometric tool selected
        private Color leftColor = Color.Black, rightColor = Color.White;    // selected colors
        /// <summary>
        /// Set on MouseDown and cleared on MouseUp, so MouseMove paints only while dragging.
        /// </summary>
        private bool down = false;
        private Cursor cursorPencil = null, cursorPaintBucket = null;

        private IContainer components = null;   // used for containing the components

        #region Constructor

        // @Constructor
        public TessellationControl(IContainer container)
        {
            // for containing the components
            container.Add(this);
            
            InitializeComponent();

            new RenleZa.SortTabIndex().Sort(this);

            // to avoid flickering
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // Every cell starts white, which PaintSquares relies on when it skips white cells.
            for (int i = 0; i < MAX_SIZE; ++i)
            {
                for (int j = 0; j < MAX_SIZE; ++j)
                {
                    colors[i, j] = Color.White;
                }
            }

            // cursors
            cursorPencil = RenleZa.Settings.CURSOR_PENCIL;
            cursorPaintBucket = RenleZa.Settings.CURSOR_PAINTBUCKET;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Values outside 1..MAX_SIZE are ignored without a repaint; a valid change invalidates so
        /// the new grid is drawn.
        /// </summary>
        public int TileSize
        {
            get
            {
                return size;
            }
            set
            {
                if (value <= 0 || value > MAX_SIZE) return;
                size = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting a color does not repaint; it only affects the next cell painted.
        /// </summary>
        public Color LeftColor
        {
            get
            {
                return leftColor;
            }
            set
            {
                leftColor = value;
            }
        }

        public Color RightColor
        {
            get
            {
                return rightColor;
            }
            set
            {
                rightColor = value;
            }
        }

        #endregion

        #region Event Handlers

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;

            // Effect types are handled in pairs, and any other type paints nothing, not even the
            // black frame.
            if (effectType == EffectType.Triangular || effectType == EffectType.Triangles)
            {
                PaintTriangles(g);
            }
            else if (effectType == EffectType.Square || effectType == EffectType.Layers)
            {
                PaintSquares(g);
            }
            else if (effectType == EffectType.Hexagonal || effectType == EffectType.Tiles3)
            {
                PaintHexagons(g);
            }
        }

        private void PaintTriangles(Graphics g)
        {
            try
            {

                Rectangle rect = ClientRectangle;

                // brush used for coloring
                SolidBrush brush = new SolidBrush(Color.White);
                // pen used for drawing the border
                Pen pen = new Pen(Color.LightGray, 1.0f);

                // Integer cell size (width-4)/(4*size+1); width 104 and size 4 give 100/17 = 5.
                // The origin is 2 pixels in from the left, at the vertical middle.
                Tessellation.DrawTriangle(g, brush, pen, colors, new PointF(rect.X + 2, rect.Top + rect.Height / 2), (rect.Width - 4) / (4 * size + 1), size);

                brush.Dispose();
                pen.Dispose();

                g.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        private void PaintSquares(Graphics g)
        {
            try
            {
                Rectangle rect = ClientRectangle;

                // The division is integer before conversion to float: width 103 and size 4 give
                // 99/4 = 24, not 24.75. This keeps cells whole pixels, matching the hit test in
                // UpdateColors, and can leave a strip of unused space right and bottom.
                float singleWidth = (rect.Width - 4) / System.Math.Max(1, size);
                float singleHeight = (rect.Height - 4) / System.Math.Max(1, size);

                SolidBrush brush = new SolidBrush(Color.White);

                // color the whole grid with white
                g.FillRectangle(Brushes.White, rect.X + 2, rect.Y + 2, size * singleWidth, size * singleHeight);

                for (int i = 0; i < size; ++i)
                {
                    for (int j = 0; j < size; ++j)
                    {
                        Color color = colors[i, j];
                        // The grid is already filled white, so white cells are skipped; only RGB
                        // is compared, so alpha is ignored.
                        if (color.R == 255 && color.G == 255 && color.B == 255) continue;

                        brush.Color = color;

                        // color one rectangle at a time
                        g.FillRectangle(brush, rect.X + 2 + i * singleWidth, rect.Y + 2 + j * singleHeight, singleWidth, singleHeight);
                    }
                }

                brush.Dispose();

                Pen pen = new Pen(Color.LightGray, 1.0f);

                // color each rectangle: borders
                for (int i = 0; i < size; ++i)
                {
                    // Lines are drawn at each cell's left edge for i = 0..size-1 and span the
                    // whole inset client height; the closing edge is not drawn here.
                    g.DrawLine(pen, rect.X + 2 + i * singleWidth, rect.Top + 2, rect.X + 2 + i * singleWidth, rect.Bottom - 2);
                }
                for (int j = 0; j < size; ++j)
                {
                    g.DrawLine(pen, rect.Left + 2, rect.Y + 2 + j * singleHeight, rect.Right - 2, rect.Y + 2 + j * singleHeight);
                }

                pen.Dispose();

                g.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        private void PaintHexagons(Graphics g)
        {
            try
            {

                Rectangle rect = ClientRectangle;

                // brush used for coloring
                SolidBrush brush = new SolidBrush(Color.White);
                // pen used for drawing the border
                Pen pen = new Pen(Color.LightGray, 1.0f);

                // Cell size is (width-4)/(4*size) in whole pixels; width 104 and size 4 give 6.
                Tessellation.DrawHexagon(g, brush, pen, colors, new PointF(rect.X + 2, rect.Top + rect.Height / 2), (rect.Width - 4) / (4 * size), size);

                brush.Dispose();
                pen.Dispose();

                g.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        private void SquaresControl_SizeChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Lets callers repaint after changing colors or effectType directly, since those public
        /// fields do not invalidate.
        /// </summary>
        public void RefreshSquaresControl()
        {
            Invalidate();
        }

        private void SquaresControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Capture keeps MouseMove and MouseUp arriving even when the pointer leaves the
            // control mid-drag.
            this.Capture = true;
            down = true;
            UpdateColors(e);
        }

        private void SquaresControl_MouseUp(object sender, MouseEventArgs e)
        {
            this.Capture = false;
            down = false;
        }

        private void SquaresControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (down) UpdateColors(e);
        }

        private void UpdateColors(MouseEventArgs e)
        {
            Rectangle rect = ClientRectangle;

            try
            {
                if (effectType == EffectType.Triangular || effectType == EffectType.Triangles)
                {
                    // Uses the same origin and cell size as PaintTriangles so a click lands on the
                    // cell drawn there; the valid range is 4*size by 2*size.
                    Point point = Tessellation.GetTriangleColorIndex(new PointF(rect.X + 2, rect.Top + rect.Height / 2), new Point(e.X, e.Y), (rect.Width - 4) / (4 * size + 1), size);

                    UpdateColors(point, 4 * size, 2 * size, e);
                }
                else if (effectType == EffectType.Square || effectType == EffectType.Layers)
                {
                    // Maps the mouse to a cell past the 2-pixel margin using PaintSquares' whole-pixel
                    // cell size: width 104, size 4, X 52 gives 50 / 25 = 2. Integer division
                    // truncates toward zero, so X 0 gives cell 0 rather than -1.
                    int cellWidth = (rect.Width - 4) / size;
                    int cellHeight = (rect.Height - 4) / size;
                    UpdateColors(new Point((e.X - 2) / cellWidth, (e.Y - 2) / cellHeight), size, size, e);                   
                }
                else if (effectType == EffectType.Hexagonal || effectType == EffectType.Tiles3)
                {
                    // Mirrors PaintHexagons' origin and cell size, with the same 4*size by 2*size
                    // range as triangles.
                    Point point = Tessellation.GetHexagonColorIndex(new PointF(rect.X + 2, rect.Top + rect.Height / 2), new Point(e.X, e.Y), (rect.Width - 4) / (4 * size), size);

                    UpdateColors(point, 4 * size, 2 * size, e);
                }
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        /// <summary>
        /// Does nothing for points outside w by h or when the new color matches the old one in RGB.
        /// Otherwise it sets the cell or flood-fills, then repaints and raises ValuesChanged. It is
        /// unsafe because the flood fill copies cells through raw pixel pointers.
        /// </summary>
        private unsafe void UpdateColors(Point p, int w, int h, MouseEventArgs e)
        {
            try
            {
                // check if it's in range
                if (p.X < 0 || p.Y < 0 || p.X > w - 1 || p.Y > h - 1) return;

                // get old color
                Color oldColor = colors[p.X, p.Y];

                // get new color
                Color newColor = e.Button == MouseButtons.Right ? rightColor : leftColor;

                // if they are different
                if (oldColor.R != newColor.R || oldColor.G != newColor.G || oldColor.B != newColor.B)
                {
                    // color the particular point
                    if (tool == 0)
                    {
                        colors[p.X, p.Y] = newColor;
                    }
                    // perform flood filling
                    else
                    {
                        // One pixel per cell, w by h; the fill color only seeds the bitmap, since
                        // every pixel's RGB is overwritten below.
                        Bitmap bmp = RenleZa.MyImage.NewImage(w, h, colors[0, 0], 180, 180);
                        System.Drawing.Imaging.BitmapData bitmapData = RenleZa.Utility.LockBits(bmp, w, h, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        // Padding bytes at the end of each row; for 32bpp data the stride is
                        // usually w*4, giving 0.
                        int offset = bitmapData.Stride - w * 4;

                        byte* ptr = (byte*)bitmapData.Scan0.ToPointer();
                        for (int j = 0; j < h; ++j)
                        {
                            for (int i = 0; i < w; ++i, ptr += 4)
                            {
                                Color c = colors[i, j];
                                // Format32bppArgb stores bytes as B, G, R, A; the alpha byte is
                                // left as NewImage set it.
                                ptr[2] = c.R;
                                ptr[1] = c.G;
                                ptr[0] = c.B;
                            }
                            ptr += offset;
                        }
                        RenleZa.Utility.UnlockBits(bmp, bitmapData);

                        PaintBucket paintBucket = new PaintBucket(p, newColor, RenleZa.FloodModeType.AnyColor, 0, false, true);
                        // The fill is passed by reference, so bmp may refer to a different bitmap
                        // after this call, which is why LockBits runs again on it below.
                        paintBucket.Apply(ref bmp);

                        bitmapData = RenleZa.Utility.LockBits(bmp, w, h, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        offset = bitmapData.Stride - w * 4;
                        ptr = (byte*)bitmapData.Scan0.ToPointer();
                        for (int y = 0; y < h; ++y)
                        {
                            for (int x = 0; x < w; ++x)
                            {
                                // Reads back through x and y in the same order the bitmap was
                                // written; FromArgb with three components makes every cell opaque.
                                colors[x, y] = Color.FromArgb(ptr[2], ptr[1], ptr[0]);
                                ptr += 4;
                            }
                            ptr += offset;
                        }
                        RenleZa.Utility.UnlockBits(bmp, bitmapData);
                        RenleZa.Utility.DisposeImage(ref bmp);
                    }

                    // Refresh repaints at once, so listeners to ValuesChanged see the updated
                    // control.
                    Refresh();
                    RenleZa.Utility.RaiseEvent(this, this.ValuesChanged);
                }
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        private void SquaresControl_MouseEnter(object sender, EventArgs e)
        {
            // The cursor is chosen only on entry, so a tool change while the pointer is inside
            // shows up after it re-enters; tools other than 0 and 1 keep the current cursor.
            if (tool == 0 && cursorPencil != null) Cursor = cursorPencil;
            else if (tool == 1 && cursorPaintBucket != null) Cursor = cursorPaintBucket;
        }

        private void SquaresControl_MouseLeave(object sender, EventArgs e)
        {
            // Restores the default cursor whenever the pointer leaves, whichever tool cursor was
            // showing.
            Cursor = Cursors.Default;
        }

        #endregion

        #region Vitual Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Forms Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.MouseLeave += new System.EventHandler(this.SquaresControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SquaresControl_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SquaresControl_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SquaresControl_MouseUp);
            this.MouseEnter += new System.EventHandler(this.SquaresControl_MouseEnter);
            this.ResumeLayout(false);

        }

        #endregion
        
    }
}
