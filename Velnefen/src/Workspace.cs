using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// The canvas host of the main window: it paints its picture (the current document at its
    /// zoom and scroll position) and repaints it on request.
    /// </summary>
    public class Workspace : UserControl
    {
        public MyPictureBox picture;

        public Workspace()
        {
            DoubleBuffered = true;
            BackColor = Color.FromArgb(64, 64, 64);
            picture = new MyPictureBox(this);
        }

        /// <summary>
        /// Repaints with the layers redrawn.
        /// </summary>
        public void RePaint()
        {
            RePaint(true);
        }

        /// <summary>
        /// Repaints; updateLayers asks the layers to rebuild what they cache.
        /// </summary>
        public void RePaint(bool updateLayers)
        {
            picture.updateLayers |= updateLayers;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try
            {
                picture.Paint(e.Graphics, true);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }
    }
}
