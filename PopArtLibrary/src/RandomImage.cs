/*
 * Builds a random pattern panel from two InsideCircles filters and a Waves filter. These are
 * created with random settings on the first Apply and reused on later calls. RandomValues drops
 * them so the next Apply builds new ones, while RandomColors recolours only the existing ones.
 * Apply clears a new canvas to the first circles' Color1, applies both circle filters, then the
 * waves.
 */
using System;
using RenleZa;
using System.Drawing;

namespace PopArtLibrary
{
    public class RandomImage : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.EFFECT_RANDOM_PANEL;
            this.info.Initialize(effectType, false, false, true);
        }
        public override void RandomColors()
        {
            if (insideCircles1 != null) insideCircles1.RandomColors();
            if (insideCircles2 != null) insideCircles2.RandomColors();
            if (wave != null) wave.RandomColors();
        }
        public override void RandomValues()
        {
            insideCircles1 = null;
            insideCircles2 = null;
            wave = null;
        }
        public override IFilter Clone()
        {
            return base.Clone(new RandomImage());
        }

        private InsideCircles insideCircles1 = null;
        private InsideCircles insideCircles2 = null;
        private Waves wave = null;
        public RandomImage()
        {
            this.Init();
        }
        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            base.CheckColor(1);  //Achtergrondkleur
            Bitmap img1 = null;
            img1 = MyImage.NewImage(srcImg, width, height);

            Bitmap img2;
            Bitmap img3;
            if (insideCircles1 == null)
            {
                Color col1 = ColorSpace.PMS.RandomColor(rand, false);
                Color col2 = ColorSpace.PMS.RandomColor(rand, false);
                // The first circle count comes from Utility.Rand with bounds 4 and 9.
                int pos1 = Utility.Rand(rand, 4, 9);
                // Half the diagonal, at most 2000, divided by the count, e.g. 800x600 has diagonal
                // 1000 and a count of 4 gives 125.
                int pos2 = (int)Math.Floor((double)(Math.Min(MyMath.Pythagoras(width, height) / 2, 2000) / pos1));
                insideCircles1 = new InsideCircles(EffectType.InsideCircles, pos1, pos2, col1, col2);
                pos1 = Utility.Rand(rand, 9);
                insideCircles2 = new InsideCircles(EffectType.InsideCircles, pos1, pos2, ColorSpace.PMS.RandomColor(rand, false), ColorSpace.PMS.RandomColor(rand, false));
            }
            else
            {
                // On reuse the spacing is recomputed for the new image size with the same formula,
                // keeping the stored count.
                insideCircles1.info.Int2 = (int)Math.Floor(Math.Min(Math.Sqrt(width * width + height*height) / 2, 2000) / insideCircles1.info.Int1);
                if (insideCircles2 != null)
                    insideCircles2.info.Int2 = insideCircles1.info.Int2;
            }
            // The canvas background takes the first circle filter's Color1.
            MyImage.Clear(img1, insideCircles1.info.Color1);

            img3 = insideCircles1.Apply(img1);
            if (insideCircles2 != null)
            {
                // The second circle filter draws over the first one's result in place.
                insideCircles2.Apply(ref img3);
            }
            if (wave == null)
            {
                // Scales the wave settings by image area relative to 800x600. For example,
                // 1600x1200 gives a factor of 2.
                double factor = Math.Sqrt((double)height * width / 800d / 600d);
                int param1 = (int)(Utility.Rand(rand, 20, 100) * factor);
                int param2 = (int)(Utility.Rand(rand, 20, 100) * factor);
                int param3 = (int)(Utility.Rand(rand, 200, 100) * factor);
                int param4 = (int)(Utility.Rand(rand, 200, 100) * factor);
                wave = new Waves(param1, param2, param3, param4);
            }

            img2 = wave.Apply(img3);
            // The blank canvas and the circles image are intermediates, and only the waved image
            // is returned.
            Utility.DisposeImage(ref img1);
            Utility.DisposeImage(ref img3);

            return img2;
        }
    }
}
