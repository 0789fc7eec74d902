/*
 * Opens a white 100 by 100 PNG in the main window at actual size. Tools are driven by calling the
 * workspace's protected mouse and key handlers through reflection, and the current raster image is
 * then read to check the brush, eraser, text, airbrush, bloat brush and magic wand, along with
 * undo and redo. Open and Drag are also used by other test classes. The FormMain collection keeps
 * xUnit from running these tests in parallel with the others in that collection.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The canvas tools driven through the mouse and keyboard events of the main window's
    /// workspace, at actual size, on a white 100x100 image.
    /// </summary>
    [Collection("FormMain")]
    public class CanvasToolsTests
    {
        /// <summary>
        /// The caller owns the returned form and disposes it. The temp PNG stays on disk.
        /// </summary>
        internal static FormMain Open()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(100, 100, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(Color.White);
                bm.Save(file, ImageFormat.Png);
            }
            FormMain form = new FormMain(new string[0]);
            form.OpenFile(file);
            // Actual size is what lets Drag's coordinates, which are image pixels, map one to one
            // onto workspace pixels.
            form.Command(EffectType.ViewActualSize);
            return form;
        }

        /// <summary>
        /// Calls Control's protected handler named by name, such as OnMouseDown, as if the event
        /// had happened, because these handlers are not public.
        /// </summary>
        internal static void Raise(Control control, string name, EventArgs e)
        {
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Selects the tool and drags it across the image from x1, y1 to x2, y2 (image pixels).
        /// </summary>
        internal static void Drag(FormMain form, EffectType tool, int x1, int y1, int x2, int y2)
        {
            form.Command(tool);
            // VirtualLocation is taken as the workspace point of image pixel 0,0, so every image
            // coordinate is offset by it.
            Point origin = form.picMain.VirtualLocation;
            Raise(form.workspace, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, origin.X + x1, origin.Y + y1, 0));
            // Eight moves along the line, each at i/8 of the way with integer division. From 10,50
            // to 90,50 the x values are 20, 30, and so on up to 90, plus the origin.
            for (int i = 1; i <= 8; i++)
                Raise(form.workspace, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, origin.X + x1 + (x2 - x1) * i / 8, origin.Y + y1 + (y2 - y1) * i / 8, 0));
            Raise(form.workspace, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, origin.X + x2, origin.Y + y2, 0));
        }

        [Fact]
        public void ABrushStrokePaintsTheLayerAndUndoTakesItBack()
        {
            using (FormMain form = Open())
            {
                Drag(form, EffectType.ToolsBrush, 10, 50, 90, 50);
                // The stroke's middle must be black, while a point 30 pixels above it stays white.
                Assert.Equal(Color.Black.ToArgb(), form.doc.lm.RasterImage.GetPixel(50, 50).ToArgb());
                Assert.Equal(Color.White.ToArgb(), form.doc.lm.RasterImage.GetPixel(50, 20).ToArgb());

                form.Command(EffectType.EditUndo);
                Assert.Equal(Color.White.ToArgb(), form.doc.lm.RasterImage.GetPixel(50, 50).ToArgb());
            }
        }

        [Fact]
        public void AnEraserStrokeIsOneUndoStepThatLeavesTheEarlierImageIntact()
        {
            using (FormMain form = Open())
            {
                Drag(form, EffectType.ToolsEraser, 10, 50, 90, 50);
                // The eraser lowers alpha instead of painting.
                Assert.True(form.doc.lm.RasterImage.GetPixel(50, 50).A < 255);

                form.Command(EffectType.EditUndo);
                // Undo brings alpha back to 255, and redo lowers it again, so the whole stroke was
                // one step.
                Assert.Equal(255, form.doc.lm.RasterImage.GetPixel(50, 50).A);
                form.Command(EffectType.EditRedo);
                Assert.True(form.doc.lm.RasterImage.GetPixel(50, 50).A < 255);
            }
        }

        [Fact]
        public void TheTextToolMakesATextLayerOfWhatIsTyped()
        {
            using (FormMain form = Open())
            {
                // The drag places the text box. The characters go through OnKeyPress, and Unselect
                // ends the editing, which must leave one vector layer holding the text.
                Drag(form, EffectType.SelectionText, 10, 10, 90, 40);
                foreach (char c in "Hi")
                    Raise(form.workspace, "OnKeyPress", new KeyPressEventArgs(c));
                form.Command(EffectType.SelectionUnselect);

                Assert.Equal(1, form.doc.lm.nodeCount);
                Layer layer = form.doc.lm.GetLayer(0);
                Assert.True(layer.IsVector);
                Assert.Equal("Hi", layer.textTool.Text);
            }
        }

        [Fact]
        public void ASoftAirbrushWhoseFirstDabIsCutByTheEdgePaintsItsWholeTipLaterOn()
        {
            // Calls the airbrush directly. Its first dab at x -10 lies half off the left edge. The
            // second dab covers 20..40 in both axes, so 25,30 lies inside it.
            using (Bitmap bm = new Bitmap(60, 60, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(Color.White);
                PopArtLibrary.Airbrush airbrush = new PopArtLibrary.Airbrush(BrushTipType.Circle, 50, new Rectangle(-10, 20, 20, 20), Color.Black, null);
                airbrush.Start = true;
                airbrush.Apply(bm, bm);
                airbrush.FillSize = new Rectangle(20, 20, 20, 20);
                airbrush.Apply(bm, bm);
                Assert.NotEqual(Color.White.ToArgb(), bm.GetPixel(25, 30).ToArgb());
            }
        }

        [Fact]
        public void TheBloatBrushEnlargesWhatLiesUnderIt()
        {
            using (FormMain form = Open())
            {
                // A 10 pixel stroke from x 46 to 54 leaves x 60 white. A 40 pixel bloat brush at
                // the stroke's centre must then push dark pixels out to 60,50.
                form.brushSize = 10;
                Drag(form, EffectType.ToolsBrush, 46, 50, 54, 50);
                Assert.Equal(Color.White.ToArgb(), form.doc.lm.RasterImage.GetPixel(60, 50).ToArgb());
                form.brushSize = 40;
                Drag(form, EffectType.LiquifyBloatBrush, 50, 50, 50, 50);
                Assert.True(form.doc.lm.RasterImage.GetPixel(60, 50).R < 128);
            }
        }

        [Fact]
        public void AMagicWandWithAToleranceCoveringEveryColourSelectsTheWholeImageAndLeavesItUnchanged()
        {
            using (FormMain form = Open())
            {
                Drag(form, EffectType.ToolsBrush, 10, 50, 90, 50);
                // A tolerance of 255 makes the wand match every colour, so the selection must
                // cover the whole image while the black stroke stays.
                form.tolerance = 255;
                Drag(form, EffectType.MagicWand, 20, 20, 20, 20);
                Assert.Equal(Color.Black.ToArgb(), form.doc.lm.RasterImage.GetPixel(50, 50).ToArgb());
                Assert.Equal(new RectangleF(0, 0, 100, 100), form.doc.lm.node.selection0);
            }
        }
    }
}
