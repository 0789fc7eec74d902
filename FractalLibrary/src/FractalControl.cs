/*
 * Draws the current fractal's history as a vertical stack of thumbnails in a control, newest at
 * the top, and reverts to an entry when it is clicked. OnPaint and the click handler repeat the
 * same layout (2-pixel spacing, heights scaled to the client width), so clicks line up with what
 * was drawn only while the two stay identical. FractalForm must be assigned before either does
 * anything.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using FractalLibrary;

namespace FractalLibrary
{
    public class FractalControl : System.Windows.Forms.Control
    {
        // variables

        private FormMain form = null;

        private System.ComponentModel.IContainer components = null;

        // constructor

        public FractalControl()
        {
            InitializeComponent();
            // Double buffering avoids flicker, and ResizeRedraw repaints the stack when the width
            // changes, because every thumbnail's height depends on that width.
            SetStyle
            (
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer |
            ControlStyles.ResizeRedraw |
            ControlStyles.UserPaint,
            true
            );
        }

        // paint

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Until FractalForm is set there is no history to show.
            if (form == null) return;

            Graphics g = pe.Graphics;

            // Any exception ends painting silently, leaving the thumbnails not yet drawn blank.
            try
            {
                FractalSet fractal = form.Filter;

                if (fractal != null)
                {
                    g.InterpolationMode = InterpolationMode.Bilinear;

                    Rectangle cr = this.ClientRectangle;

                    int sp = 2;

                    int y = cr.Y + sp;

                    // Walks from hisIndex down to 0, so the newest entry is drawn first; entries
                    // after hisIndex are not shown.
                    for (int index = fractal.hisIndex; index >= 0; --index)
                    {
                        Bitmap image = fractal.history[index].bm;

                        if (image != null)
                        {
                            // Keeps the aspect ratio against the full client width: width 200 and
                            // a 400x300 image give h = 150.
                            int h = cr.Width * image.Height / image.Width;

                            g.DrawImage
                            (
                            image,
                            new Rectangle(cr.X + sp, y, cr.Width - sp - sp, h),
                            new Rectangle(0, 0, image.Width, image.Height),
                            GraphicsUnit.Pixel
                            );

                            y += h + sp;

                            // Stops once the next slot would start below the visible area.
                            if (y > cr.Bottom) break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        // properties

        public FormMain FractalForm { set { form = value; } }

        // event handlers

        private void FractalControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (form == null) return;
            try
            {
                FractalSet fractal = form.Filter;

                if (fractal != null)
                {
                    Rectangle cr = this.ClientRectangle;

                    int sp = 2;

                    int y = cr.Y + sp;

                    for (int index = fractal.hisIndex; index >= 0; --index)
                    {
                        Bitmap image = fractal.history[index].bm;

                        if (image != null)
                        {
                            int h = cr.Width * image.Height / image.Width;

                            // The hit band also covers the gap below each thumbnail, so a click in
                            // that gap selects the image above it.
                            if (e.Y >= y && e.Y <= y + h + sp)
                            {
                                form.UndoRedo(index);
                                break;
                            }

                            y += h + sp;

                            if (y > cr.Bottom) break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        // dispose 

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // form component designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FractalControl
            // 
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.FractalControl_MouseClick);
            this.ResumeLayout(false);

        }
    }
}
