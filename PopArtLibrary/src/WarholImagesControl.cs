/*
 * A Windows Forms control that draws either one centred thumbnail or, when a BasicWarhol has
 * multiply set, a grid of bw.width by bw.height cells, each holding a scaled copy of a thumbnail.
 * The Image and Images setters store source bitmaps and drop cached thumbnails, and OnPaint
 * rebuilds those thumbnails lazily from the current client size. Mouse handlers map the pointer to
 * a grid cell: a click selects a cell, which gets a red frame and raises IndexChanged; moving the
 * pointer sets a hover cell with a grey frame; leaving the control clears the hover.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class WarholImagesControl : Control
    {
        public WarholImagesControl()
        {
            // Runs first so the mouse handlers and hand cursor are in place.
            InitializeComponent();

            // Ausgabereihenfolge erstellen
            new SortTabIndex().Sort(this);

            // ResizeRedraw repaints the whole grid when the size changes, and double buffering
            // avoids flicker on the frequent hover invalidations.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
        }


        /// <summary>
        /// Write-only, and null is ignored, so once a BasicWarhol is set the control stays in grid
        /// mode handling.
        /// </summary>
        public BasicWarhol BasicWarhol { set { if (value != null) { this.bw = value; } } }

        public Bitmap Image
        {
            set
            {
                if (value != null)
                {
                    this.image = value;
                    // Dropping the cached thumbnail makes the next OnPaint build a new one from
                    // the new image.
                    Utility.DisposeImage(ref this.thumb);
                }
            }
        }

        public Bitmap[] Images
        {
            set
            {
                try
                {
                    if (value != null)
                    {
                        this.images = value;

                        if (this.thumbs != null)
                        {
                            for (int i = 0; i < this.thumbs.Length; i++)
                                Utility.DisposeImage(ref this.thumbs[i]);
                        }
                        // A fresh array of nulls, one slot per source image, filled lazily in
                        // OnPaint.
                        this.thumbs = new Bitmap[this.images.Length];
                    }
                }
                catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
            }
        }
        /// <summary>
        /// Column and row of the selected cell, changed only by MouseDown.
        /// </summary>
        public Point Index { get { return new Point(x, y); } }


        public event EventHandler IndexChanged;

        /// <summary>
        /// x/y is the selected cell, xhover/yhover the cell under the pointer; hover decides
        /// whether the grey frame is drawn.
        /// </summary>
        bool hover = true;
        int xhover = 0;
        int yhover = 0;
        int x = 0;
        int y = 0;

        BasicWarhol bw = null;
        Bitmap image = null;
        Bitmap thumb = null;
        Bitmap[] images = null;
        Bitmap[] thumbs = null;
        Pen greyPen = new Pen(Color.LightGray, 1);

        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                Graphics g = pe.Graphics;
                g.SmoothingMode = SmoothingMode.None;
                g.InterpolationMode = InterpolationMode.Bicubic;

                Rectangle rect = this.ClientRectangle;

                // Built once at the current client size and reused until Image is assigned again.
                if (this.thumb == null && this.image != null) this.thumb = MyImage.CreateThumbnail(this.image, rect.Width, rect.Height);

                if (this.bw != null && this.bw.multiply)
                {
                    // Integer division: a 300 px wide control with width 4 gives 75 px cells, and
                    // any remainder stays white.
                    int w = rect.Width / this.bw.width;
                    int h = rect.Height / this.bw.height;

                    g.FillRectangle(Brushes.White, rect);

                    // Without combine, every cell shows the single thumb.
                    bool combine = this.bw.combine && this.images != null && this.images.Length != 0;
                    // ImageOrder aufrufen
                    int[] imageOrder = null;
                    if (this.bw != null) imageOrder = this.bw.GetImageOrder(this.images);

                    for (int j = 0; j < this.bw.height; j++)
                    {
                        for (int i = 0; i < this.bw.width; i++)
                        {
                            Bitmap tmp = this.thumb;
                            if (combine)
                            {
                                // Row-major lookup: with width 3, cell column 1, row 2 reads entry
                                // 7.
                                int iIndex = imageOrder[i + j * this.bw.width];
                                // Out-of-range order entries fall back to the first image.
                                if (iIndex < 0 || iIndex >= this.images.Length) iIndex = 0;

                                if (this.thumbs[iIndex] == null && this.images[iIndex] != null) this.thumbs[iIndex] = MyImage.CreateThumbnail(this.images[iIndex], rect.Width, rect.Height);

                                // Falls back to the single thumb when no per-image thumbnail
                                // exists.
                                tmp = this.thumbs[iIndex] == null ? tmp : this.thumbs[iIndex];
                            }

                            if (tmp != null)
                            {
                                // Fits the thumbnail into the cell, and the offsets centre it: a
                                // 60 px wide image in a 75 px cell starts 7 px in.
                                Size size = MyImage.CreateThumbnail(tmp.Width, tmp.Height, w, h);
                                g.DrawImage(tmp, new Rectangle(rect.X + i * w + (w - size.Width) / 2, rect.Y + j * h + (h - size.Height) / 2, size.Width, size.Height), new Rectangle(0, 0, tmp.Width, tmp.Height), GraphicsUnit.Pixel);
                            }
                        }
                    }

                    using (Pen pen = new Pen(Color.FromArgb(255, 74, 74), 2))
                    {
                        // Inset by one pixel so the 2 px frame stays inside the cell.
                        g.DrawRectangle(pen, this.x * w + 1, this.y * h + 1, w - 2, h - 2);
                        // The grey frame is skipped on the selected cell so it never covers the
                        // red one.
                        if (this.hover && (this.x != this.xhover || this.y != this.yhover))
                        {
                            pen.Color = Color.LightGray;
                            g.DrawRectangle(pen, this.xhover * w + 1, this.yhover * h + 1, w - 2, h - 2);
                        }
                    }
                }
                else
                {
                    if (this.thumb != null)
                    {
                        g.DrawImage(this.thumb, new Rectangle(rect.X + (rect.Width - this.thumb.Width) / 2, rect.Y + (rect.Height - this.thumb.Height) / 2, this.thumb.Width, this.thumb.Height), new Rectangle(0, 0, this.thumb.Width, this.thumb.Height), GraphicsUnit.Pixel);
                    }
                }


                // Raises the Paint event after the custom drawing, so subscribers draw on top.
                base.OnPaint(pe);
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }


        private void WarholImagesControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.bw == null) return;
            try
            {
                Rectangle rect = this.ClientRectangle;

                // Multiplying before dividing keeps precision: e.X 160, width 4 and 300 px give
                // 640 / 300 = column 2.
                int tmpX = e.X * this.bw.width / rect.Width;
                int tmpY = e.Y * this.bw.height / rect.Height;

                if (this.x != tmpX || this.y != tmpY)
                {
                    this.x = tmpX;
                    this.y = tmpY;

                    // IndexChanged fires only when the cell changes, and the hover frame is hidden
                    // until the pointer moves again.
                    this.hover = false;

                    this.Invalidate();

                    Utility.RaiseEvent(this, this.IndexChanged);
                }
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }

        private void WarholImagesControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.bw == null) return;
            try
            {
                Rectangle rect = this.ClientRectangle;

                this.xhover = e.X * this.bw.width / rect.Width;
                this.yhover = e.Y * this.bw.height / rect.Height;

                // Only a cell different from the selection turns the hover frame on and repaints.
                if (this.x != this.xhover || this.y != this.yhover)
                {
                    this.hover = true;

                    this.Invalidate();
                }
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }

        private void WarholImagesControl_MouseLeave(object sender, EventArgs e)
        {
            if (this.bw == null) return;
            try
            {
                // Repaints only if a hover frame was showing.
                if (this.hover)
                {
                    this.hover = false;

                    this.Invalidate();
                }
            }
            catch (Exception ex) { MyMsgBox.ErrorBoxDev(ex); }
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Releases the designer container, then lets the base class clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the hand cursor and wires the three mouse handlers that drive selection and hover.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WarholImagesControl
            // 
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WarholImagesControl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.WarholImagesControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WarholImagesControl_MouseMove);
            this.ResumeLayout(false);

        }
    }
}
