/*
 * Runs copy and paste through the main window's command dispatcher on a red image with a blue 10
 * by 10 square at the top left. One test checks that paste adds a layer holding the whole copy.
 * The other checks that Paste As New Image opens a document of only the selected rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Edit menu jobs through the main window's dispatcher: what is copied comes back on paste.
    /// </summary>
    public class DocumentJobsTests
    {
        /// <summary>
        /// The blue square marks the top left so that the position of pasted content can be
        /// checked.
        /// </summary>
        static string Png(int width, int height)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                {
                    g.Clear(Color.Red);
                    g.FillRectangle(Brushes.Blue, 0, 0, 10, 10);
                }
                bm.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void CopyThenPasteAddsALayerHoldingTheCopy()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(Png(120, 80));
                form.Command(EffectType.EditCopy);
                form.Command(EffectType.EditPaste);
                // After the paste, the layer manager holds one node, and its current layer is the
                // full 120 by 80 copy.
                Assert.Equal(1, form.doc.lm.nodeCount);
                Bitmap layer = form.doc.lm.CurLayer.rasterImg;
                Assert.Equal(new Size(120, 80), layer.Size);
                Assert.Equal(Color.Blue.ToArgb(), layer.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), layer.GetPixel(119, 79).ToArgb());
            }
        }

        [Fact]
        public void PasteAsNewImageOpensTheCopiedSelection()
        {
            using (FormMain form = new FormMain(new string[0]))
            {
                form.OpenFile(Png(120, 80));
                // A rectangle selection is set directly on the layer node. It starts at x 5 and
                // spans the remaining 115 columns.
                LayerNode node = form.doc.lm.node;
                node.shapeType = ShapeType.Rectangle;
                node.selected = true;
                node.UpdateSelection(new RectangleF(5, 0, 115, 80), false);
                form.Command(EffectType.EditCopy);
                Document copied = form.doc;
                form.Command(EffectType.EditPasteAsNewImage);
                Assert.NotSame(copied, form.doc);
                // Column 0 of the new image is source column 5, still inside the blue square's
                // columns 0..9. Point 114,79 is source 119,79, which is red.
                Assert.Equal(new Size(115, 80), new Size(form.doc.Width, form.doc.Height));
                Assert.Equal(Color.Blue.ToArgb(), form.doc.lm.RasterImage.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), form.doc.lm.RasterImage.GetPixel(114, 79).ToArgb());
            }
        }
    }
}
