/*
 * Drives the main window's tools as a user would, by raising the workspace's protected mouse
 * handlers through reflection at image coordinates. It then reads back the selection or the raster
 * pixels. Each test opens the window with CanvasToolsTests.Open and picks a tool with Command or
 * by setting fields directly.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Snap to grid, the effect brush and the Magic Pen, driven through the mouse events of the
    /// main window's workspace at actual size on a white 100x100 image.
    /// </summary>
    [Collection("FormMain")]
    public class GridSnapAndEffectBrushTests
    {
        static void Raise(FormMain form, string name, int x, int y)
        {
            // Adding VirtualLocation turns image pixels into workspace coordinates, since the
            // image is shown at actual size.
            Point origin = form.picMain.VirtualLocation;
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, origin.X + x, origin.Y + y, 0);
            // The mouse handlers are protected members of Control, so reflection calls them on the
            // workspace, and its handlers run as for real events.
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.workspace, new object[] { e });
        }

        /// <summary>
        /// Drags the current tool across the image from x1, y1 to x2, y2 (image pixels).
        /// </summary>
        static void Drag(FormMain form, int x1, int y1, int x2, int y2)
        {
            Raise(form, "OnMouseDown", x1, y1);
            // Eight evenly spaced moves using integer division; from 10 to 90 they land on 20, 30,
            // …, 90.
            for (int i = 1; i <= 8; i++)
                Raise(form, "OnMouseMove", x1 + (x2 - x1) * i / 8, y1 + (y2 - y1) * i / 8);
            Raise(form, "OnMouseUp", x2, y2);
        }

        static int Pixel(FormMain form, int x, int y)
        {
            return form.doc.lm.RasterImage.GetPixel(x, y).ToArgb();
        }

        [Fact]
        public void WithSnapToGridARectangleSelectionRunsFromGridPointToGridPoint()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                form.Command(EffectType.ViewSnapToGrid);
                form.Command(EffectType.SelectionRectangle);
                Drag(form, 13, 27, 71, 88);
                // The asserted rectangle fits a 20-pixel grid with each point moved down to the
                // grid line at or before it: 13 to 0, 27 to 20, 71 to 60, 88 to 80.
                Assert.Equal(new RectangleF(0, 20, 60, 60), form.doc.lm.node.selection0);
            }
        }

        [Fact]
        public void AnEffectPickedForTheEffectBrushIsPaintedEvenlyAlongTheStrokeOnly()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                form.Command(EffectType.Effectbrush);
                form.Command(EffectType.Invert);
                // With the effect brush active, picking Invert leaves the image unchanged until a
                // stroke is made.
                Assert.Equal(Color.White.ToArgb(), Pixel(form, 50, 50));

                Drag(form, 10, 50, 90, 50);
                for (int x = 10; x <= 90; x += 4)
                    Assert.Equal(Color.Black.ToArgb(), Pixel(form, x, 50));
                Assert.Equal(Color.White.ToArgb(), Pixel(form, 50, 20));

                // With another tool the effect is applied again, to the whole image.
                form.Command(EffectType.SelectionRectangle);
                form.Command(EffectType.Invert);
                Assert.Equal(Color.Black.ToArgb(), Pixel(form, 50, 20));
            }
        }

        [Fact]
        public void TheMagicPenStampsAlongTheStrokeOnly()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                ClipArtPen pen = new ClipArtPen(EffectType.MAGIC_PEN, form.clipArtItems);
                // The chained assignment turns off all four options, so each stamp is a plain red
                // square.
                pen.ClipArt = pen.RandomColor = pen.RandomShape = pen.RandomAngle = false;
                pen.Type = ShapeType.Square;
                pen.Color1 = Color.Red;
                form.doc.clipartPen = pen;
                form.tool = EffectType.MagicPen;
                Drag(form, 10, 50, 90, 50);
                Assert.Equal(Color.Red.ToArgb(), Pixel(form, 10, 50));
                Assert.Equal(Color.Red.ToArgb(), Pixel(form, 60, 50));
                Assert.Equal(Color.White.ToArgb(), Pixel(form, 50, 90));
            }
        }
    }
}
