/*
 * Checks single effect filters from the filter collection against rules their group must keep.
 * Self-inverse transforms restore the source, rotations and flips move a marked pixel to a
 * computed place, and blurs keep flat images flat yet spread a point. Crop and canvas size give
 * the asked sizes, and colour adjustments move a known colour. Each test gets its filter through
 * Get, sets options on the object GetFilterInfo returns, applies it and compares pixels by ToArgb.
 */
using System.Drawing;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The effect filters, taken from PopArtLibrary.FilterCollection as Document takes
    /// them, each checked on the rule its group rests on.
    /// </summary>
    public class EffectFilterTests
    {
        /// <summary>
        /// A new collection per call keeps options that one test writes from reaching another, and
        /// a null filter fails here rather than later as a NullReferenceException.
        /// </summary>
        private static IFilter Get(EffectType effectType)
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(effectType);
            Assert.NotNull(filter);
            return filter;
        }

        /// <summary>
        /// Channels come from the coordinates, so pixels that swap places differ: top-row red steps
        /// by 37, left-column green by 53, and blue is 0 wherever x or y is 0.
        /// </summary>
        private static Bitmap Sample(int width, int height)
        {
            Bitmap bm = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bm.SetPixel(x, y, Color.FromArgb(255, (x * 37) % 256, (y * 53) % 256, (x * y * 11) % 256));
            return bm;
        }

        private static Bitmap Flat(int width, int height, Color color)
        {
            Bitmap bm = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bm))
                g.Clear(color);
            return bm;
        }

        [Theory]
        [InlineData(EffectType.Invert)]
        [InlineData(EffectType.FlipX)]
        [InlineData(EffectType.FlipY)]
        [InlineData(EffectType.Rotate180)]
        public void AnInverseAppliedTwiceGivesTheSource(EffectType effectType)
        {
            IFilter filter = Get(effectType);
            using (Bitmap src = Sample(7, 5))
            using (Bitmap once = filter.Apply(src))
            using (Bitmap twice = filter.Apply(once))
            {
                // Guards against a filter that returns its input: the corner (0,0) is black, and
                // each transform brings a different pixel there, e.g. FlipX brings (6,0), whose
                // red is 6*37 = 222.
                Assert.NotEqual(src.GetPixel(0, 0).ToArgb(), once.GetPixel(0, 0).ToArgb());
                for (int y = 0; y < src.Height; y++)
                    for (int x = 0; x < src.Width; x++)
                        Assert.Equal(src.GetPixel(x, y).ToArgb(), twice.GetPixel(x, y).ToArgb());
            }
        }

        /// <summary>
        /// Red sits at (1,0) of a 4 by 3 image; a clockwise quarter turn maps (x,y) to (H-1-y, x) =
        /// (2,1), Rotate270 maps it to (y, W-1-x) = (0,2), and FlipY maps it to (x, H-1-y) = (1,2).
        /// </summary>
        [Theory]
        [InlineData(EffectType.Rotate90, 2, 1)]
        [InlineData(EffectType.Rotate270, 0, 2)]
        [InlineData(EffectType.FlipY, 1, 2)]
        public void ARotateOrFlipMovesAMarkedPixelToItsPlace(EffectType effectType, int x, int y)
        {
            using (Bitmap src = Flat(4, 3, Color.White))
            {
                src.SetPixel(1, 0, Color.Red);
                using (Bitmap dst = Get(effectType).Apply(src))
                    Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(x, y).ToArgb());
            }
        }

        [Theory]
        [InlineData(EffectType.MotionBlur)]
        [InlineData(EffectType.Mean)]
        [InlineData(EffectType.SpinBlur)]
        public void ABlurKeepsAFlatImageFlatAndSpreadsAPoint(EffectType effectType)
        {
            IFilter filter = Get(effectType);
            Color grey = Color.FromArgb(255, 90, 120, 150);
            using (Bitmap flat = Flat(41, 41, grey))
            using (Bitmap blurred = filter.Apply(flat))
            {
                // Both points lie on the border, where the blur's reach runs past the image, and
                // must still keep the flat colour.
                Assert.Equal(grey.ToArgb(), blurred.GetPixel(3, 17).ToArgb());
                Assert.Equal(grey.ToArgb(), blurred.GetPixel(40, 0).ToArgb());
            }
            using (Bitmap point = Flat(41, 41, Color.Black))
            {
                // Far enough from the centre for the spin blur to move it too.
                point.SetPixel(36, 20, Color.White);
                using (Bitmap blurred = filter.Apply(point))
                {
                    // The point must dim and at least one other pixel must gain red; (36,20) is 16
                    // pixels right of the centre (20,20).
                    Assert.True(blurred.GetPixel(36, 20).R < 255);
                    int lit = 0;
                    for (int y = 0; y < 41; y++)
                        for (int x = 0; x < 41; x++)
                            if (blurred.GetPixel(x, y).R > 0) lit++;
                    Assert.True(lit > 1);
                }
            }
        }

        [Fact]
        public void CropAndCanvasSizeGiveTheAskedSize()
        {
            IFilter crop = Get(EffectType.Crop);
            FilterInfo info = crop.GetFilterInfo();
            info.Int1 = 10;
            info.Int2 = 20;
            info.Int3 = 30;
            info.Int4 = 0;
            using (Bitmap src = Sample(200, 100))
            using (Bitmap dst = crop.Apply(src))
            {
                // From 200 by 100 the result is 120 by 80 and source (25,25) lands at (5,5), so
                // the kept area starts at (20,20); the figures fit 10%, 20%, 30% and 0% cut from
                // the left, top, right and bottom.
                Assert.Equal(new Size(120, 80), dst.Size);
                Assert.Equal(src.GetPixel(25, 25).ToArgb(), dst.GetPixel(5, 5).ToArgb());
            }

            IFilter canvas = Get(EffectType.CanvasSize);
            info = canvas.GetFilterInfo();
            info.Int1 = 150;
            info.Int2 = 200;
            info.Color1 = Color.Blue;
            using (Bitmap src = Flat(40, 30, Color.Red))
            using (Bitmap dst = canvas.Apply(src))
            {
                // 60 by 60 is 40 at 150% and 30 at 200%; the corner shows Color1 while the middle
                // (30,30) still shows the red source.
                Assert.Equal(new Size(60, 60), dst.Size);
                Assert.Equal(Color.Blue.ToArgb(), dst.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(30, 30).ToArgb());
            }
        }

        [Fact]
        public void LevelsMapTheInputEndsToTheOutputEndsOnTheChosenChannels()
        {
            IFilter levels = Get(EffectType.Levels);
            FilterInfo info = levels.GetFilterInfo();
            info.Int1 = 50;
            info.Int2 = 200;
            info.Int3 = 100;
            info.Int4 = 10;
            info.Int5 = 240;
            info.Bool2 = false;
            using (Bitmap src = new Bitmap(4, 1))
            {
                src.SetPixel(0, 0, Color.FromArgb(50, 50, 50));
                src.SetPixel(1, 0, Color.FromArgb(200, 200, 200));
                src.SetPixel(2, 0, Color.FromArgb(20, 20, 20));
                src.SetPixel(3, 0, Color.FromArgb(255, 125, 255));
                using (Bitmap dst = levels.Apply(src))
                {
                    // Inputs 50 and 200 go to 10 and 240, while 20 is held at 10 and 255 at 240;
                    // green keeps its source value in every pixel, so with Bool2 false green is
                    // left out.
                    Assert.Equal(Color.FromArgb(10, 50, 10).ToArgb(), dst.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.FromArgb(240, 200, 240).ToArgb(), dst.GetPixel(1, 0).ToArgb());
                    Assert.Equal(Color.FromArgb(10, 20, 10).ToArgb(), dst.GetPixel(2, 0).ToArgb());
                    Assert.Equal(Color.FromArgb(240, 125, 240).ToArgb(), dst.GetPixel(3, 0).ToArgb());
                }
            }
        }

        [Fact]
        public void ColourAdjustmentsMoveAKnownColourTheRightWay()
        {
            Color orange = Color.FromArgb(200, 120, 40);
            using (Bitmap src = Flat(2, 2, orange))
            {
                IFilter rgb = Get(EffectType.RedGreenBlue);
                rgb.GetFilterInfo().Int1 = -100;
                rgb.GetFilterInfo().Int3 = 50;
                // From orange (200,120,40), Int1 = -100 takes red to 0 and Int3 = 50 takes blue to
                // 147, which is 40 plus half of 255 - 40, 147.5 truncated.
                using (Bitmap dst = rgb.Apply(src))
                    Assert.Equal(Color.FromArgb(0, 120, 147).ToArgb(), dst.GetPixel(0, 0).ToArgb());

                IFilter cmyk = Get(EffectType.CyanMagentaYellowKey);
                cmyk.GetFilterInfo().Int1 = 100;
                // Int1 = 100 removes all red and leaves green and blue as they were.
                using (Bitmap dst = cmyk.Apply(src))
                    Assert.Equal(Color.FromArgb(0, 120, 40).ToArgb(), dst.GetPixel(0, 0).ToArgb());

                IFilter gamma = Get(EffectType.GammaCorrection);
                gamma.GetFilterInfo().Int1 = 200;
                using (Bitmap dst = gamma.Apply(src))
                {
                    Color c = dst.GetPixel(0, 0);
                    // Only the direction is checked: each channel must rise above its source
                    // value.
                    Assert.True(c.R > 200 && c.G > 120 && c.B > 40);
                }

                IFilter hsl = Get(EffectType.HSLCorrection);
                hsl.GetFilterInfo().Int2 = -100;
                using (Bitmap dst = hsl.Apply(src))
                {
                    Color c = dst.GetPixel(0, 0);
                    // Int2 = -100 must leave a grey with three equal channels; the grey's level is
                    // not checked.
                    Assert.Equal(c.R, c.G);
                    Assert.Equal(c.G, c.B);
                }
            }
        }
    }
}
