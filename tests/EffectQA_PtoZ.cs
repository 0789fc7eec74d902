/*
 * Each test takes a filter from a new FilterCollection, or constructs WillyBrandt or RandomImage
 * directly, and applies it to a Sample gradient or to a small image drawn with Graphics. Most
 * inputs are split into two flat colours, so a single probe pixel shows which side of the split
 * the effect put where. Settings are written into the info fields of the filter, cast to Filter,
 * before Apply. Some tests apply the same filter twice, with a setting changed in between or
 * through a Clone, and compare the two results. Others read the names that boolPar entries or
 * presets give.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Effects of classes P..Z, taken from PopArtLibrary.FilterCollection and applied as Document
    /// applies them.
    /// </summary>
    public class EffectQA_PtoZ
    {
        [Fact]
        public void SlidingPuzzleGivesThePhotoAtItsSize()
        {
            // A new Bitmap starts fully transparent. Only a non-null result of the same size is
            // required.
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.SlidingPuzzle);
            using (Bitmap src = new Bitmap(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                Assert.NotNull(dst);
                Assert.Equal(src.Size, dst.Size);
            }
        }

        [Fact]
        public void VectorBackgroundKeepsTheDarkPartOfThePhotoInTheDrawingColour()
        {
            // Columns 0 to 59 are black, so the probe at (30, 45) lies in the dark half. It must
            // equal the Color1 held in the filter's info.
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.VectraTech);
            using (Bitmap src = new Bitmap(120, 90))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 60, 90);
                }
                using (Bitmap dst = filter.Apply(src))
                {
                    Assert.Equal(((Filter)filter).info.Color1.ToArgb(), dst.GetPixel(30, 45).ToArgb());
                }
            }
        }

        [Fact]
        public void WaterDropIsARoundDropThatLeavesTheTopAndBottomOfItsSquareAlone()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.WaterDrop);
            ((Filter)filter).info.Bool2 = true;
            // A 100 px drop on 200 x 200 covers the square 50..150; a round drop with its
            // shadow stays well inside it, while a cylinder would run past its top and bottom.
            using (Bitmap src = EffectQA_AtoF.Sample(200, 200))
            using (Bitmap dst = filter.Apply(src))
            {
                // The centre of the 200 x 200 input must change. Rows 53 and 146 lie 3 px and 4 px
                // inside the drop's square, and there the input must stay unchanged.
                Assert.NotEqual(src.GetPixel(100, 100).ToArgb(), dst.GetPixel(100, 100).ToArgb());
                Assert.Equal(src.GetPixel(100, 53).ToArgb(), dst.GetPixel(100, 53).ToArgb());
                Assert.Equal(src.GetPixel(100, 146).ToArgb(), dst.GetPixel(100, 146).ToArgb());
            }
        }

        [Fact]
        public void WaterReflectionOfSizeZeroLeavesThePhotoAsItIs()
        {
            // With Int1 = 0 the result must match the input pixel for pixel, over every pixel of
            // the 30 x 20 image.
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.WaterReflection);
            ((Filter)filter).info.Int1 = 0;
            using (Bitmap src = EffectQA_AtoF.Sample(30, 20))
            using (Bitmap dst = filter.Apply(src))
            {
                for (int y = 0; y < src.Height; y++)
                    for (int x = 0; x < src.Width; x++)
                        Assert.Equal(src.GetPixel(x, y).ToArgb(), dst.GetPixel(x, y).ToArgb());
            }
        }

        [Fact]
        public void PolarCoordinatesTurnsTheDiscByAShiftPastHalfATurn()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.PolarCoordinates);
            ((Filter)filter).info.Int1 = 270;
            // With 101 columns the centre column is 50. Red fills columns 0 to 49 and blue the
            // rest.
            using (Bitmap src = new Bitmap(101, 101))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.Blue);
                    g.FillRectangle(Brushes.Red, 0, 0, 50, 101);
                }
                // Below left of the centre the angle is about 136 degrees; shifted by 270 it
                // turns to 46 degrees, an eighth of the width, in the red half.
                using (Bitmap dst = filter.Apply(src))
                {
                    Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(30, 70).ToArgb());
                }
            }
        }

        [Fact]
        public void RedEyeRemovalGetsThroughALongWindingRedLine()
        {
            // A large input with one long connected red region; only a result of the same size is
            // required, so the test fails if Apply throws or never returns.
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.RedEyeRemoval);
            using (Bitmap src = new Bitmap(600, 600))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.White);
                    // One red line winding up and down along each band of three rows, the bands
                    // joined at their ends in turn.
                    for (int y = 0; y + 3 <= src.Height; y += 4)
                    {
                        for (int x = 0; x < src.Width; x += 2)
                        {
                            // Each even column gets a 3 px red bar, 300 bars per band. The odd
                            // column next to it gets one red pixel, on the top row when x % 4 == 0
                            // and on the bottom row otherwise. Together they join each bar to the
                            // next one, alternately at the top and at the bottom.
                            g.FillRectangle(Brushes.Red, x, y, 1, 3);
                            g.FillRectangle(Brushes.Red, x + 1, x % 4 == 0 ? y : y + 2, 1, 1);
                        }
                        // The pixel in the white row joins this band's bar at column 598 (when y %
                        // 8 == 0) or at column 0 to the bar below, so all the bands form a single
                        // path.
                        g.FillRectangle(Brushes.Red, y % 8 == 0 ? src.Width - 2 : 0, y + 3, 1, 1);
                    }
                }
                using (Bitmap dst = filter.Apply(src))
                {
                    Assert.Equal(src.Size, dst.Size);
                }
            }
        }

        [Fact]
        public void RippleKeepsTheRightHalfOfThePhotoOnTheRight()
        {
            // Columns 0 to 99 are black. Every pixel from column 110 rightwards must stay bright,
            // so the dark half may spread at most 10 px to the right.
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Ripple);
            using (Bitmap src = new Bitmap(200, 200))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 100, 200);
                }
                using (Bitmap dst = filter.Apply(src))
                {
                    for (int y = 0; y < 200; y++)
                        for (int x = 110; x < 200; x++)
                            Assert.True(dst.GetPixel(x, y).R > 128, "dark at " + x + ", " + y);
                }
            }
        }

        [Fact]
        public void TomSlaughterDrawsTheClipArtForAPresetPastTheEndOfTheList()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.TomSlaughterInverted);
            GraphicsPath gp = new GraphicsPath();
            gp.AddEllipse(0, 0, 40, 30);
            // A single clip-art item is passed, with 0 as the second argument.
            filter.SetClipArtItems(new List<ClipArtItem> { new ClipArtItem(gp, "Arial", "A", Color.Red) }, 0);
            using (Bitmap src = new Bitmap(120, 90))
            {
                // The same filter instance is applied with preset 0 and then with preset 59. The
                // first result stays open while the second is made.
                filter.SetParam(0);
                using (Bitmap first = filter.Apply(src))
                {
                    filter.SetParam(59);
                    using (Bitmap last = filter.Apply(src))
                    {
                        // The results are compared at one pixel, a sixth of the way across and
                        // down each one.
                        Assert.Equal(first.GetPixel(first.Width / 6, first.Height / 6), last.GetPixel(last.Width / 6, last.Height / 6));
                    }
                }
            }
        }

        [Fact]
        public void ShiftWiderThanThePictureWrapsAround()
        {
            // Int1 = 25 on a 10 px width is expected to wrap to a shift of 5, which swaps the red
            // columns 0 to 4 with the blue columns 5 to 9. The two asserts check the ends of the
            // top row for that swap.
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Shift);
            filter.info.Int1 = 25;
            filter.info.Int2 = 4;
            using (Bitmap src = new Bitmap(10, 4))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.Blue);
                    g.FillRectangle(Brushes.Red, 0, 0, 5, 4);
                }
                using (Bitmap dst = filter.Apply(src))
                {
                    Assert.Equal(Color.Blue.ToArgb(), dst.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(9, 0).ToArgb());
                }
            }
        }

        [Fact]
        public void SkyWritingAtAnOffsetWritesTheText()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.SkyWriting);
            // Int1, Int2 and List1 are set before Apply on an all-black 200 x 100 input.
            filter.info.Int1 = 50;
            filter.info.Int2 = 0;
            filter.info.List1 = 20;
            using (Bitmap src = new Bitmap(200, 100))
            {
                using (Graphics g = Graphics.FromImage(src))
                    g.Clear(Color.Black);
                using (Bitmap dst = filter.Apply(src))
                {
                    // Pixels with any red in the right half, columns 100 to 199, count as written
                    // text. At least one such pixel is needed.
                    int written = 0;
                    for (int y = 0; y < 100; y++)
                        for (int x = 100; x < 200; x++)
                            if (dst.GetPixel(x, y).R > 0) written++;
                    Assert.True(written > 0);
                }
            }
        }

        [Fact]
        public void SquaresWithMoreSquaresThanPixelsAcrossGivesOnePixelSquares()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Squares);
            // Int1 = 100 on a 40 px width must give a 100 x 32 result, wider than the input.
            filter.info.Int1 = 100;
            using (Bitmap src = new Bitmap(40, 30))
            using (Bitmap dst = filter.Apply(src))
            {
                Assert.Equal(new Size(100, 32), dst.Size);
            }
        }

        [Fact]
        public void SquaresWithThreeAcrossOnAWidePhotoKeepsThePhotoInTheMiddle()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Squares);
            // On an all-red input with Int1 = 3, the centre pixel of the result must still be red.
            filter.info.Int1 = 3;
            using (Bitmap src = new Bitmap(120, 90))
            {
                using (Graphics g = Graphics.FromImage(src))
                    g.Clear(Color.Red);
                using (Bitmap dst = filter.Apply(src))
                {
                    Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(dst.Width / 2, dst.Height / 2).ToArgb());
                }
            }
        }

        [Fact]
        public void WillyBrandtWithInvertPrintsTheOverlayOverTheBrightPart()
        {
            // RenleZa's two-tone WillyBrandt: the black overlay, not shifted, lies over the dark
            // half, or over the bright half when inverted.
            Filter filter = new WillyBrandt();
            // Int2 is 0 and Bool1 is on, and the two colours are made distinct so the probes can
            // tell them apart.
            filter.info.Int2 = 0;
            filter.info.Bool1 = true;
            filter.info.Color1 = Color.Red;
            filter.info.Color2 = Color.Lime;
            using (Bitmap src = new Bitmap(120, 90))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 60, 90);
                }
                using (Bitmap dst = filter.Apply(src))
                {
                    // The probe at (30, 45) is in the black half and must be Color1. The probe at
                    // (90, 45) is in the white half and must not be Color2.
                    Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(30, 45).ToArgb());
                    Assert.NotEqual(Color.Lime.ToArgb(), dst.GetPixel(90, 45).ToArgb());
                }
            }
        }

        [Fact]
        public void SmoothCloneKeepsTheRadiusAndGivesTheSamePicture()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Smooth);
            filter.info.Int1 = 5;
            // The clone is taken after Int1 is set, so the copy has to carry the radius of 5 to
            // give the same picture.
            IFilter copy = filter.Clone();
            using (Bitmap src = EffectQA_AtoF.Sample(60, 40))
            {
                // A white 20 x 20 square on the gradient gives the smoothing hard edges to act on.
                // Both filters then get the same input and are compared pixel for pixel.
                using (Graphics g = Graphics.FromImage(src))
                    g.FillRectangle(Brushes.White, 20, 10, 20, 20);
                using (Bitmap dst = filter.Apply(src))
                using (Bitmap dstCopy = copy.Apply(src))
                {
                    for (int y = 0; y < src.Height; y++)
                        for (int x = 0; x < src.Width; x++)
                            Assert.Equal(dst.GetPixel(x, y).ToArgb(), dstCopy.GetPixel(x, y).ToArgb());
                }
            }
        }

        [Fact]
        public void TripleElvisThirdOptionIsNamedForTheGreyItGives()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.TripleElvisOne);
            // With Bool3 on, the centre pixel must have equal red, green and blue. The third
            // boolPar entry must be named Grayscale.
            filter.info.Bool3 = true;
            using (Bitmap src = EffectQA_AtoF.Sample(60, 40))
            using (Bitmap dst = filter.Apply(src))
            {
                Color c = dst.GetPixel(dst.Width / 2, dst.Height / 2);
                Assert.True(c.R == c.G && c.G == c.B, c.ToString());
                Assert.Equal("Grayscale", filter.info.boolPar[2].Name(0));
            }
        }

        [Fact]
        public void ColoredSandKeepsTheBrightPartOfThePhoto()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.ColoredSand);
            using (Bitmap src = new Bitmap(60, 40))
            {
                using (Graphics g = Graphics.FromImage(src))
                    g.Clear(Color.White);
                using (Bitmap dst = filter.Apply(src))
                {
                    Color c = dst.GetPixel(30, 20);
                    // On an all-white input the centre pixel must keep its blue above 230.
                    Assert.True(c.B > 230, c.ToString());
                }
            }
        }

        [Fact]
        public void ReliefMapIsNamedForItsOwnMenuEntry()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.ReliefMap);
            // The filter's own name must equal what LP.Name gives for EffectType.ReliefMap.
            Assert.Equal(LP.Name(0, EffectType.ReliefMap), filter.Name(0));
        }

        [Fact]
        public void ThresholdLinesPresetsAreNamedForTheThresholdTheyGive()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.ThresholdLines);
            // the dialog's preset list names a clone, and preset 19 gives the threshold 145
            Assert.Contains("145", filter.Clone().GetParamName(0, 19));
        }

        [Fact]
        public void PhotobendBendsANegativeStrengthTheOtherWay()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Photobend);
            filter.info.Bool2 = false;
            filter.info.Color1 = Color.Red;
            using (Bitmap src = EffectQA_AtoF.Sample(60, 40))
            {
                // The same filter is applied with Int1 at 12 and then at -12. The sizes are
                // compared as text so that a failure message shows both.
                filter.info.Int1 = 12;
                using (Bitmap up = filter.Apply(src))
                {
                    filter.info.Int1 = -12;
                    using (Bitmap across = filter.Apply(src))
                        Assert.NotEqual(up.Width + "x" + up.Height, across.Width + "x" + across.Height);
                }
                // The first boolPar entry must be named Transparency.
                Assert.Equal("Transparency", filter.info.boolPar[0].Name(0));
            }
        }

        [Fact]
        public void PhotosInTheSkyNamesItsBackgroundOptionsForWhatTheyDo()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.PhotosInTheSky);
            // With Bool1 on, at least one pixel of the result must be fully transparent.
            filter.info.Bool1 = true;
            using (Bitmap src = EffectQA_AtoF.Sample(60, 40))
            using (Bitmap dst = filter.Apply(src))
            {
                int clear = 0;
                for (int y = 0; y < dst.Height; y++)
                    for (int x = 0; x < dst.Width; x++)
                        if (dst.GetPixel(x, y).A == 0) clear++;
                Assert.True(clear > 0);
                // The first two boolPar entries must be named for the background choices.
                Assert.Equal("Transparent Background", filter.info.boolPar[0].Name(0));
                Assert.Equal("Solid Color", filter.info.boolPar[1].Name(0));
            }
        }

        [Fact]
        public void PhotoMosaicWithMoreTilesThanRowsKeepsThePhotoHeight()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.MosaicSimple);
            // Int1 = 60 asks for more tiles than the 48 rows, and the result must keep the height
            // of 48.
            filter.info.Int1 = 60;
            using (Bitmap src = EffectQA_AtoF.Sample(64, 48))
            using (Bitmap dst = filter.Apply(src))
                Assert.Equal(48, dst.Height);
        }

        [Fact]
        public void WindPickedAsLeftInItsListStreaksLeftOnTheTopRowToo()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Wind);
            // List1 is set to the position of LanguageItem.Left in the list's own Items, so the
            // test follows that list's order rather than a fixed index.
            filter.info.List1 = System.Array.IndexOf(filter.info.listPar[0].Items, LanguageItem.Left);
            using (Bitmap src = new Bitmap(60, 40))
            {
                using (Graphics g = Graphics.FromImage(src))
                {
                    g.Clear(Color.White);
                    // Columns 0 to 29 are black. The probe at (25, 0) is 5 px into the black on
                    // the top row, and it must turn bright.
                    g.FillRectangle(Brushes.Black, 0, 0, 30, 40);
                }
                // the white side's edge streaks white into the black to its left, on every row
                using (Bitmap dst = filter.Apply(src))
                    Assert.True(dst.GetPixel(25, 0).R > 128);
            }
        }

        /// <summary>
        /// RandomImage is constructed directly, not taken through GetFilter, and its result must
        /// keep the input width of 80.
        /// </summary>
        [Fact]
        public void RandomImageBackgroundDrawsItsRingsAtThePictureSize()
        {
            // the background of the threshold effects' random-image kind
            using (Bitmap src = EffectQA_AtoF.Sample(80, 60))
            using (Bitmap dst = new PopArtLibrary.RandomImage().Apply(src))
                Assert.Equal(80, dst.Width);
        }
    }
}
