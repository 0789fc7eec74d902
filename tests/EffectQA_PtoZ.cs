using System.Drawing;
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
    }
}
