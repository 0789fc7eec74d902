/*
 * Checks that Canvas Size fills only the background's new area with the chosen colour, while a
 * raster layer above it stays transparent in its new margin and in its middle.
 */
using System.Drawing;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>Image > Canvas Size keeps the layers above the background transparent.</summary>
    public class CanvasSizeLayersTests
    {
        [Fact]
        public void OnlyTheBackgroundTakesTheFillColour()
        {
            using (FormMain form = CanvasToolsTests.Open())
            {
                form.Command(EffectType.LayerNewRasterLayer);
                // Int1 and Int2 are set to 120 as the new size of the 100 by 100 image, and Color1
                // to red as the fill.
                IFilter canvas = form.doc.GetFilter(EffectType.CanvasSize);
                canvas.GetFilterInfo().Int1 = 120;
                canvas.GetFilterInfo().Int2 = 120;
                canvas.GetFilterInfo().Color1 = Color.Red;
                form.doc.ApplyAll(canvas);
                Assert.Equal(Color.Red.ToArgb(), form.doc.lm.bgLayer.rasterImg.GetPixel(0, 0).ToArgb());
                Assert.Equal(0, form.doc.lm.GetLayer(0).rasterImg.GetPixel(0, 0).A);
                Assert.Equal(0, form.doc.lm.GetLayer(0).rasterImg.GetPixel(60, 60).A);
            }
        }
    }
}
