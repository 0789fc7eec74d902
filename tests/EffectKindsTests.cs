using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Effect kinds the filter collection builds under names their classes did not check.
    /// </summary>
    public class EffectKindsTests
    {
        private static Bitmap Photo()
        {
            Bitmap bm = new Bitmap(80, 60);
            bm.SetResolution(96, 96);
            for (int y = 0; y < 60; y++)
                for (int x = 0; x < 80; x++)
                    bm.SetPixel(x, y, Color.FromArgb(x * 3, y * 4, 100));
            return bm;
        }

        private static bool Shows(Bitmap bm, Color color)
        {
            for (int y = 0; y < bm.Height; y++)
                for (int x = 0; x < bm.Width; x++)
                    if (bm.GetPixel(x, y).ToArgb() == color.ToArgb())
                        return true;
            return false;
        }

        /// <summary>
        /// Each kind draws with a colour of its own pattern: the SATI colour sets of Sachiko, the
        /// line colour of the RenderWaves lines and rectangles.
        /// </summary>
        [Theory]
        [InlineData(EffectType.SachikoBlue, 10, 140, 160)]
        [InlineData(EffectType.SachikoRed, 192, 64, 64)]
        [InlineData(EffectType.Lines, 8, 8, 8)]
        [InlineData(EffectType.RenderWaves, 8, 8, 8)]
        public void RegisteredKindDrawsItsPattern(EffectType effectType, int r, int g, int b)
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(effectType);
            Assert.True(Shows(filter.Apply(Photo()), Color.FromArgb(r, g, b)));
        }

        /// <summary>
        /// A kind PreviewHandler opens in the clip-art dialog takes the clip art there and draws
        /// the three by three grid of it.
        /// </summary>
        [Fact]
        public void ClipArtDialogKindDrawsTheClipArtGrid()
        {
            using (FormMain main = new FormMain(new string[0]))
            {
                List<ClipArtItem> items = new List<ClipArtItem>();
                GraphicsPath gp = new GraphicsPath();
                gp.AddEllipse(0, 0, 40, 30);
                items.Add(new ClipArtItem(gp, "Arial", "A", Color.Red));
                ClipArtSelectionForm form = new ClipArtSelectionForm(items);
                form.Init();
                form.Filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.JazzLandscape);
                Bitmap bm = Photo();
                form.Image = bm;
                form.Shown += delegate { form.DialogResult = DialogResult.OK; };
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(new Size(240, 180), form.Filter.Apply(bm).Size);
            }
        }

        /// <summary>
        /// A picture whose diagonal is shorter than the wave's point spacing still gets its waves.
        /// </summary>
        [Fact]
        public void WavesKindDrawsItsLinesOnAThumbnail()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Waves);
            using (Bitmap bm = new Bitmap(60, 40))
                Assert.True(Shows(filter.Apply(bm), Color.FromArgb(8, 8, 8)));
        }
    }
}
