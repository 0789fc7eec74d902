/*
 * Tests Image > Resize, Canvas Size, Layers > Properties and the per-layer animation conversion.
 * Each runs on a main window opened from a temporary 400x300 PNG, with a raster layer added on top
 * where two layers are needed. Each test makes its change through the Document and reads sizes,
 * names and the undo history count back from it and its layer manager.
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
    /// Image > Resize and Canvas Size change every layer as one undo step; Layers > Properties is
    /// one undo step; a picture of only its background converts to a one-frame animation.
    /// </summary>
    public class ResizeAndLayerPropertiesTests
    {
        /// <summary>A main window with a 400x300 picture of only its background.</summary>
        static FormMain Picture()
        {
            // The transparent 400x300 bitmap is written to a GUID-named temp file and opened the
            // normal way.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(400, 300, PixelFormat.Format32bppArgb))
            {
                bm.Save(file, ImageFormat.Png);
            }
            FormMain form = new FormMain(new string[0]);
            form.OpenFile(file);
            return form;
        }

        /// <summary>The picture with one raster layer over its background.</summary>
        static FormMain TwoLayers()
        {
            FormMain form = Picture();
            form.Command(EffectType.LayerNewRasterLayer);
            return form;
        }

        static void AssertSizes(Document doc, int width, int height)
        {
            // Both the background layer and layer 0 are checked, so a change that missed either
            // one fails.
            Assert.Equal(new Size(width, height), doc.lm.bgLayer.rasterImg.Size);
            Assert.Equal(new Size(width, height), doc.lm.GetLayer(0).rasterImg.Size);
        }

        [Fact]
        public void ResizeChangesEveryLayerAndOneUndoTakesItBack()
        {
            using (FormMain form = TwoLayers())
            {
                Document doc = form.doc;
                // The effect dialog sets the fields of a clone of the document's filter.
                IFilter resize = doc.GetFilter(EffectType.Resize).Clone();
                // Int1 and Int2 give the new width and height in pixels; 200x150 is asserted
                // afterwards.
                resize.GetFilterInfo().Int1 = 200;
                resize.GetFilterInfo().Int2 = 150;
                int steps = doc.history.Count;
                doc.ApplyAll(resize);
                AssertSizes(doc, 200, 150);
                // ApplyAll must add exactly one history step for all layers, which is why a single
                // Undo restores 400x300 on both.
                Assert.Equal(steps + 1, doc.history.Count);
                doc.Undo();
                AssertSizes(doc, 400, 300);
            }
        }

        [Fact]
        public void CanvasSizeChangesEveryLayerWhateverIsSelected()
        {
            using (FormMain form = TwoLayers())
            {
                LayerNode node = form.doc.lm.node;
                node.shapeType = ShapeType.Rectangle;
                node.selected = true;
                // A rectangle selection on the current node shows that Canvas Size changes the
                // whole layers regardless of it.
                node.UpdateSelection(new RectangleF(5, 0, 115, 80), false);
                IFilter canvas = form.doc.GetFilter(EffectType.CanvasSize);
                canvas.GetFilterInfo().Int1 = 50;
                canvas.GetFilterInfo().Int2 = 150;
                form.doc.ApplyAll(canvas);
                // The sizes match the two values read as percentages: 400 x 50% = 200 wide and 300
                // x 150% = 450 high.
                AssertSizes(form.doc, 200, 450);
            }
        }

        [Fact]
        public void LayerPropertiesAreOneUndoStep()
        {
            using (FormMain form = TwoLayers())
            {
                LayerManager lm = form.doc.lm;
                string name = lm.GetNode(0).Name;
                int steps = form.doc.history.Count;
                Assert.True(lm.SetLayerProperties(0, "Sky", 40, false));
                Assert.Equal(steps + 1, form.doc.history.Count);
                Assert.Equal("Sky", lm.GetNode(0).Name);
                Assert.Equal(40, lm.Opacity(0));
                Assert.False(lm.Visible(0));
                form.doc.Undo();
                // The LayerManager is read from the document again after Undo, not reused from
                // before.
                lm = form.doc.lm;
                Assert.Equal(name, lm.GetNode(0).Name);
                Assert.Equal(100, lm.Opacity(0));
                Assert.True(lm.Visible(0));
                // Setting the values the layer already has must return false and add no history
                // step, so the count stays at steps + 1.
                Assert.False(lm.SetLayerProperties(0, name, 100, true));
                Assert.Equal(steps + 1, form.doc.history.Count);
            }
        }

        [Fact]
        public void BackgroundOnlyPictureConvertsPerLayerToOneFrame()
        {
            using (FormMain form = Picture())
            {
                // A picture with only its background, converted per layer with 200 as the
                // argument, must become an animation of one frame.
                form.doc.fm.AnimationInitPerLayer(200);
                Assert.True(form.doc.IsAnimation);
                Assert.Equal(1, form.doc.fm.FrameCount);
            }
        }
    }
}
