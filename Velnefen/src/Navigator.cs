/*
 * A control that draws the whole document scaled to fit inside it and centred. RePaint collects
 * requests to redraw the layers, and OnPaint passes the collected request to DrawLayers and then
 * clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// Shows the whole document fitted into the control, as an overview of the canvas.
    /// </summary>
    public class Navigator : UserControl
    {
        private Document doc;
        private bool updateLayers;

        public Navigator()
        {
            DoubleBuffered = true;
        }

        public Document Doc
        {
            get { return doc; }
            set { doc = value; RePaint(true); }
        }

        public void RePaint(bool updateLayers)
        {
            // The OR keeps a pending true from being lost if RePaint(false) is called before the
            // next paint.
            this.updateLayers |= updateLayers;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (doc == null || doc.lm == null)
            {
                return;
            }
            try
            {
                Size size = MyImage.CreateThumbnail(doc.Width, doc.Height, ClientSize.Width, ClientSize.Height);
                // The thumbnail is centred: if size is 200x100 in a 200x200 client area, rect
                // starts at (0, 50).
                Rectangle rect = new Rectangle((ClientSize.Width - size.Width) / 2, (ClientSize.Height - size.Height) / 2, size.Width, size.Height);
                e.Graphics.SetClip(rect);
                // The zoom is in percent; for a document 2000 wide shown 200 wide, it is
                // 100*200/2000 = 10.
                doc.DrawLayers(e.Graphics, ClientRectangle, rect, rect, rect.Location, 100f * size.Width / doc.Width, true, false, false, true, updateLayers, true, false);
                // The flag is cleared only after a successful draw, so if an exception is thrown
                // the request stays for the next paint.
                updateLayers = false;
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }
    }
}
