/*
 * Each test takes a filter from a new FilterCollection and applies it to a Sample gradient or to a
 * flat image drawn with Graphics, then reads pixels, sizes or parameter names. Settings go into
 * the info fields of the filter, cast to Filter, before Apply. Two tests check only that preset
 * names produced by a Clone contain the number that the preset gives.
 */
using System.Drawing;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Effects of classes G..O, taken from PopArtLibrary.FilterCollection and applied as Document
    /// applies them.
    /// </summary>
    public class EffectQA_GtoO
    {
        [Fact]
        public void Kaleidoscope45GivesAFullTileMirroredTopToBottom()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Kaleidoscope45);
            using (Bitmap src = EffectQA_AtoF.Sample(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                // Every pixel must be opaque and equal to its mirror row: row y pairs with Height
                // - 1 - y, so on an even output height no row pairs with itself.
                for (int y = 0; y < dst.Height; y++)
                    for (int x = 0; x < dst.Width; x++)
                    {
                        Assert.NotEqual(0, dst.GetPixel(x, y).A);
                        Assert.Equal(dst.GetPixel(x, y).ToArgb(), dst.GetPixel(x, dst.Height - 1 - y).ToArgb());
                    }
            }
        }

        [Fact]
        public void Horizontal2FadesThePhotoOutFromLeftToRight()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Horizontal2);
            using (Bitmap src = EffectQA_AtoF.Sample(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                // Both probes are on row 45 of the 90 rows. The first column must keep alpha above
                // 200 and the last column must fall below 50.
                Assert.True(dst.GetPixel(0, 45).A > 200, "left " + dst.GetPixel(0, 45));
                Assert.True(dst.GetPixel(119, 45).A < 50, "right " + dst.GetPixel(119, 45));
            }
        }

        [Fact]
        public void GridLinesWithEdgeLinesDrawNoBandForADirectionThatIsOff()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.GridLines);
            FilterInfo info = ((Filter)filter).info;
            // Int1, Int2 and the three flags are all set before Apply; Bool2 is the only flag set
            // false.
            info.Int1 = 2;
            info.Int2 = 20;
            info.Bool1 = true;
            info.Bool2 = false;
            info.Bool3 = true;
            using (Bitmap src = new Bitmap(120, 90))
            {
                // On an all-white input any drawn band shows as a non-white pixel, and the probe
                // at (10, 89) lies on the bottom row.
                using (Graphics g = Graphics.FromImage(src))
                    g.Clear(Color.White);
                using (Bitmap dst = filter.Apply(src))
                {
                    Assert.Equal(Color.White.ToArgb(), dst.GetPixel(10, 89).ToArgb());
                }
            }
        }

        [Fact]
        public void InsideCirclesPresetsAreNamedForTheRingsTheyGive()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.InsideCircles);
            // the dialog's preset list names a clone, and preset 10 gives 14 rings of 3 px
            Assert.Contains("14", filter.Clone().GetParamName(0, 10));
        }

        [Fact]
        public void MartiniDrawsItsRingsOnTheSquareWithoutEnlargingIt()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Martini);
            using (Bitmap src = EffectQA_AtoF.Sample(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                // a 135 px square (1.5 x 90) with 16 rings of 4 px inside it and a 4 px frame
                Assert.Equal(143, dst.Width);
            }
        }

        [Fact]
        public void MovieWithTheHotOptionWarmsAGreyPhoto()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.Movie);
            // The test runs with Int1 at 0, Bool1 off and Bool2 on.
            filter.info.Int1 = 0;
            filter.info.Bool1 = false;
            filter.info.Bool2 = true;
            using (Bitmap src = new Bitmap(60, 40))
            {
                // Color.Gray has equal red, green and blue, so a centre pixel with red above blue
                // can only come from the effect.
                using (Graphics g = Graphics.FromImage(src))
                    g.Clear(Color.Gray);
                using (Bitmap dst = filter.Apply(src))
                {
                    Color c = dst.GetPixel(30, 20);
                    Assert.True(c.R > c.B, "hot gives " + c);
                }
            }
        }

        [Fact]
        public void OutsideFramePresetsAreNamedForTheBorderTheyGive()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.OutsideFrame);
            // the dialog's preset list names a clone, and preset 11 gives a 26 px border
            Assert.Contains("26", filter.Clone().GetParamName(0, 11));
        }
    }
}
