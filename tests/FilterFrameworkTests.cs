/*
 * Tests the filter framework with xUnit. A FilterInfo is built by a constructor and then reset by
 * Initialize, saved to text, and opened into a fresh instance. A small Filter subclass writes one
 * pixel through the R, G, B, A offsets, and its output is checked alongside Grayscale's.
 * PopArtLibrary's FilterCollection is checked for which class each effect number gives, and
 * SkyWriting's text for surviving Clone and Save/Open. NewInfo is the shared fixture, so a saving
 * and an opening FilterInfo always have the same parameter slots.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The one filter framework of Velnefen and PopArtLibrary: parameters set through Initialize, saved and
    /// opened as text, and pixels addressed by the R, G, B, A offsets of Filter.
    /// </summary>
    public class FilterFrameworkTests
    {
        /// <summary>
        /// Both FilterInfos in the round-trip test come from here, so the text one of them saves
        /// lists the same slots the other one reads.
        /// </summary>
        private static FilterInfo NewInfo()
        {
            // the positional 6/6/6/3 form: the first slot of each kind is set, the rest are empty
            FilterInfo info = new FilterInfo(EffectType.Effect, false, false, new ColorParameter(Color.Black), new ColorParameter(Color.Black),
                new ColorParameter(Color.Black), new ColorParameter(Color.Black), new ColorParameter(Color.Black));
            // The int parameter starts at 10 within 0..100, and the list parameter starts at 0
            // within 0..5. These starting values are what DefaultValues is later expected to
            // restore.
            info.Initialize(EffectType.Effect, false, false, true,
                new IntParameter(LanguageItem.Null, 10, 0, 100, LanguageItem.Null, ""), null, null, null, null, null,
                new BoolParameter(LanguageItem.Null, false, LanguageItem.Null), null, null, null, null, null,
                new ColorParameter(LanguageItem.Null, Color.White, LanguageItem.Null), null, null, null, null, null,
                new ListParameter(LanguageItem.Null, 0, 0, 5, LanguageItem.Null, ""), null, null);
            return info;
        }

        [Fact]
        public void ParametersRoundTripThroughSaveAndOpenAndDefaultsAreThoseOfInitialize()
        {
            FilterInfo a = NewInfo();
            // Every value set here differs from its Initialize default (37 against 10, true
            // against false, 4 against 0), so a passing Open cannot come from defaults alone.
            a.Int1 = 37;
            a.Bool1 = true;
            // An alpha of 128 makes the test also check that Save keeps the alpha channel.
            a.Color1 = Color.FromArgb(128, 1, 2, 3);
            a.List1 = 4;
            a.FamilyName = "Tahoma";
            string text = a.Save();

            FilterInfo b = NewInfo();
            // Open is applied to a fresh FilterInfo, not to the one that saved the text.
            b.Open(text);
            Assert.Equal(37, b.Int1);
            Assert.True(b.Bool1);
            // The colours are compared through ToArgb because Color's own equality also looks at
            // whether a colour is named, and a colour rebuilt from text may not be.
            Assert.Equal(Color.FromArgb(128, 1, 2, 3).ToArgb(), b.Color1.ToArgb());
            Assert.Equal(4, b.List1);
            Assert.Equal("Tahoma", b.FamilyName);

            // the colour slots the constructor made are gone, and the defaults are Initialize's
            Assert.Null(b.colorPar[1]);
            // After DefaultValues, the int, bool and list go back to NewInfo's 10, false and 0,
            // not to the values just opened.
            Assert.True(b.DefaultValues());
            Assert.Equal(10, b.Int1);
            Assert.False(b.Bool1);
            Assert.Equal(0, b.List1);
        }

        /// <summary>
        /// A minimal filter with no parameters, so Init has nothing to do; Apply changes only the
        /// first pixel of a copy of the source.
        /// </summary>
        private class RedOnly : Filter
        {
            public override void Init()
            {
            }

            public override IFilter Clone()
            {
                return new RedOnly();
            }

            public override unsafe Bitmap Apply(Bitmap srcImg)
            {
                Bitmap dstImg = (Bitmap)srcImg.Clone();
                // Scan0 points at pixel (0,0), so the offsets R, G, B and A index the bytes of
                // that first pixel.
                BitmapData data = LockBits(dstImg, dstImg.Width, dstImg.Height);
                byte* p = (byte*)data.Scan0.ToPointer();
                // The named offsets are used instead of fixed indices, so the test fails if any
                // offset names the wrong byte.
                p[R] = 255;
                p[G] = 0;
                p[B] = 0;
                p[A] = 255;
                UnlockBits(dstImg, data);
                return dstImg;
            }
        }

        [Fact]
        public void ChannelOffsetsAndGrayscaleWeightsAddressTheRightChannels()
        {
            using (Bitmap src = new Bitmap(2, 1, PixelFormat.Format32bppArgb))
            {
                // Pixel 0 starts as transparent green, which differs from opaque red in every
                // channel that RedOnly writes.
                src.SetPixel(0, 0, Color.FromArgb(0, 0, 255, 0));
                // Pixel 1 is opaque pure red; only this pixel is read in the grayscale check.
                src.SetPixel(1, 0, Color.FromArgb(255, 255, 0, 0));
                using (Bitmap red = new RedOnly().Apply(src))
                {
                    Assert.Equal(Color.Red.ToArgb(), red.GetPixel(0, 0).ToArgb());
                }
                // red weighs 21 of 100 in the default grayscale: 255 * 0.21 = 53 in every channel
                using (Bitmap gray = new Grayscale().Apply(src))
                {
                    Assert.Equal(Color.FromArgb(255, 53, 53, 53).ToArgb(), gray.GetPixel(1, 0).ToArgb());
                }
            }
        }

        /// <summary>
        /// Each row pairs an effect number with the class name FilterCollection must return for it.
        /// </summary>
        [Theory]
        [InlineData(33, "AsciiArt")]
        [InlineData(38, "BendImage")]
        [InlineData(49, "BrooklynBridge1")]
        [InlineData(174, "FadeToEffect")]
        public void AnEffectReachedByNumberGetsTheClassThatNumberMeansIn001(int n, string className)
        {
            // the numbers and classes of the case (EffectType)(n) entries of Velnefen's FilterCollection
            IFilter filter = new PopArtLibrary.FilterCollection().GetFilter((EffectType)n);
            // Only the short type name is compared, not the namespace.
            Assert.Equal(className, filter.GetType().Name);
        }

        [Fact]
        public void ATextEffectKeepsItsTextWhenClonedAndAnOlderTextStillOpens()
        {
            PopArtLibrary.SkyWriting a = new PopArtLibrary.SkyWriting();
            // The text contains the '|' character itself, and Clone must still keep it whole.
            a.GetFilterInfo().String1 = "Happy|Birthday";
            a.GetFilterInfo().Int1 = 40;
            Assert.Equal("Happy|Birthday", a.Clone().GetFilterInfo().String1);

            // a text saved without the string opens with the effect's own string
            string saved = a.Save();
            PopArtLibrary.SkyWriting b = new PopArtLibrary.SkyWriting();
            // Cutting at the last '|' drops the final field of the saved text. Int1 still reads
            // back as 40, which shows the fields before the cut are unaffected.
            b.Open(saved.Substring(0, saved.LastIndexOf('|')));
            Assert.Equal(40, b.GetFilterInfo().Int1);
            Assert.Equal("Thank You", b.GetFilterInfo().String1);
        }
    }
}
