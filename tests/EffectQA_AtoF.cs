/*
 * Each test gets a filter from a new PopArtLibrary.FilterCollection by EffectType, runs
 * IFilter.Apply on a gradient made by Sample, and checks the size of the result, single pixels,
 * pixel counts or, for Droste, whether Apply returns within a time limit. Where a setting matters,
 * the filter is cast to Filter and its info fields are written before Apply reads them. Sample is
 * internal and static, so the other effect test classes build their inputs with it as well.
 */
using System.Drawing;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Effects of classes A..F, taken from PopArtLibrary.FilterCollection and applied as Document
    /// applies them.
    /// </summary>
    public class EffectQA_AtoF
    {
        /// <summary>A smooth two-way gradient, the photo stand-in of the effect tests.</summary>
        internal static Bitmap Sample(int width, int height)
        {
            // Red grows with x and green with y by integer division, so neither reaches 255: at
            // width 120, x = 119 gives 119 * 255 / 120 = 252. For sizes up to 255 each step along
            // a row or column raises that channel by at least one, so neighbouring pixels differ.
            // Alpha is 255 everywhere.
            Bitmap bm = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bm.SetPixel(x, y, Color.FromArgb(255, x * 255 / width, y * 255 / height, 40));
            return bm;
        }

        [Fact]
        public void FadeToKeepsThePhotoOnOneSideOfTheEdgeOnly()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.FadeTo);
            using (Bitmap src = Sample(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                // Pixels are compared by ToArgb, which covers all four channels. Both counts must
                // be positive, so a result that is wholly copied or wholly changed fails.
                int same = 0, changed = 0;
                for (int y = 0; y < src.Height; y++)
                    for (int x = 0; x < src.Width; x++)
                        if (dst.GetPixel(x, y).ToArgb() == src.GetPixel(x, y).ToArgb()) same++; else changed++;
                Assert.True(same > 0 && changed > 0, "same " + same + ", changed " + changed);
            }
        }

        [Fact]
        public void FramePartyFramesThePhoto()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.FrameParty1Jam);
            using (Bitmap src = Sample(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                // The 120 x 90 input must come back 100 px larger in each direction.
                Assert.Equal(new Size(220, 190), dst.Size);
            }
        }

        [Fact]
        public void CurlsWithMoreTilesThanTheSmallPhotoIsWideStillGivesThePhoto()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Curls);
            ((Filter)filter).info.Int1 = 100;
            // Int1 = 100 asks for more tiles than the 30 px width has pixels; only the output size
            // is checked.
            using (Bitmap src = Sample(30, 20))
            using (Bitmap dst = filter.Apply(src))
            {
                Assert.Equal(src.Size, dst.Size);
            }
        }

        [Fact]
        public void FoldWorksOnAnImageNarrowerThanItsPaneCount()
        {
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter(EffectType.Fold);
            ((Filter)filter).info.Int1 = 25;
            // Int1 = 25 gives more panes than the 20 px width has pixels; the width must stay 20.
            using (Bitmap src = Sample(20, 15))
            using (Bitmap dst = filter.Apply(src))
            {
                Assert.Equal(20, dst.Width);
            }
        }

        [Fact]
        public void DrosteWithTheSizeSliderAtItsTopStillFinishes()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.DrosteEffect);
            // Int3 takes the Maximum of intPar[2], the top of that parameter's range.
            filter.info.Int3 = filter.info.intPar[2].Maximum;
            using (Bitmap src = Sample(120, 90))
            {
                // Apply runs on a pool task so that Wait can give up after 20 s and fail the test
                // instead of blocking the runner. The result is read and disposed only after Wait
                // has returned true.
                System.Threading.Tasks.Task<Bitmap> run = System.Threading.Tasks.Task.Run(() => filter.Apply(src));
                Assert.True(run.Wait(20000), "no result after 20 s");
                run.Result.Dispose();
            }
        }

        [Fact]
        public void ElvisMenuEntriesPaintTheDarkPartInTheirOwnFirstColour()
        {
            PopArtLibrary.FilterCollection filters = new PopArtLibrary.FilterCollection();
            // kinds and darkest are paired by index. Pixel (1, 1) lies in the dark corner of
            // Sample: at 30 x 20 it has red 8, green 12 and blue 40.
            EffectType[] kinds = { EffectType.Elvis1, EffectType.Elvis3, EffectType.Elvis5 };
            Color[] darkest = { Color.FromArgb(2, 6, 5), Color.FromArgb(0, 0, 0), Color.FromArgb(28, 32, 64) };
            for (int i = 0; i < kinds.Length; i++)
                using (Bitmap src = Sample(30, 20))
                using (Bitmap dst = filters.GetFilter(kinds[i]).Apply(src))
                    Assert.Equal(darkest[i].ToArgb(), dst.GetPixel(1, 1).ToArgb());
        }

        [Fact]
        public void FrameBrushFramesThePhotoWithTheLastFrameItOffers()
        {
            Filter filter = (Filter)new PopArtLibrary.FilterCollection().GetFilter(EffectType.FrameBrush1);
            // List1 is set one below the Maximum of listPar[0]; only the top-left pixel is then
            // checked to differ from the input.
            filter.info.List1 = filter.info.listPar[0].Maximum - 1;
            using (Bitmap src = Sample(120, 90))
            using (Bitmap dst = filter.Apply(src))
            {
                Assert.NotEqual(src.GetPixel(0, 0).ToArgb(), dst.GetPixel(0, 0).ToArgb());
            }
        }
    }
}
