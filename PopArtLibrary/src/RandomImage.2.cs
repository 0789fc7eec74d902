/*
 * Renders a random abstract picture. A blank canvas of the source's size is cleared to the first
 * InsideCircles layer's Color1, that layer and an optional second one are drawn on it, and a Waves
 * filter distorts the result. All three sub-filters are built from random values on the first
 * Apply and then kept, so later calls repeat the same picture. RandomValues discards them so the
 * next Apply builds new ones, while RandomColors recolors only those that exist.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class RandomImage : Filter
	{
		InsideCircles insideCircles1 = null;
		InsideCircles insideCircles2 = null;
		Waves wave = null;

		public RandomImage()
		{
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.RandomImage;
			info.Initialize(effectType, false, false, true);
		}

		public override void RandomColors()
		{
			if (insideCircles1 != null)
				insideCircles1.RandomColors();
			if (insideCircles2 != null)
				insideCircles2.RandomColors();
			if (wave != null)
				wave.RandomColors();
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

		public override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			CheckColor(1);
			Bitmap tmpImg = null;
			tmpImg = MyImage.NewImage(srcImg, w, h);

			if (insideCircles1 == null)
			{
				Color c1 = ColorSpace.PMS.RandomColor(rand, false);
				Color c2 = ColorSpace.PMS.RandomColor(rand, false);
				int x = Utility.Rand(rand, 4, 9);
				// The value is half the diagonal, at most 2000, divided by x. For 800x600 (diagonal
				// 1000) and x = 5, the result is 100.
				int y = (int)Math.Floor(Math.Min(MyMath.Pythagoras(w, h) / 2, 2000) / x);
				insideCircles1 = new InsideCircles(EffectType.InsideCircles, x, y, c1, c2);

				x = Utility.Rand(rand, 9);
				insideCircles2 = new InsideCircles(EffectType.InsideCircles, x, y, ColorSpace.PMS.RandomColor(rand, false), ColorSpace.PMS.RandomColor(rand, false));
			}
			else
			{
				// On reuse only the spacing in Int2 is recomputed, from the layer's stored Int1
				// with the same formula as the first build, so the layers fit the new image size;
				// the second layer shares the value.
				insideCircles1.info.Int2 = (int)Math.Floor(Math.Min(Math.Sqrt(w * w + h * h) / 2, 2000) / insideCircles1.info.Int1);
				if (insideCircles2 != null)
					insideCircles2.info.Int2 = insideCircles1.info.Int2;
			}
			MyImage.Clear(tmpImg, insideCircles1.info.Color1);

			Bitmap resImg = insideCircles1.Apply(tmpImg);
			if (insideCircles2 != null)
				insideCircles2.Apply(ref resImg);

			if (wave == null)
			{
				// Wave sizes scale with image area relative to 800x600: that size gives k = 1, and
				// 1600x1200 gives k = 2.
				double k = Math.Sqrt((double)h * w / 800 / 600);
				int x1 = (int)(Utility.Rand(rand, 20, 100) * k), y1 = (int)(Utility.Rand(rand, 20, 100) * k);
				int x2 = (int)(Utility.Rand(rand, 200, 100) * k), y2 = (int)(Utility.Rand(rand, 200, 100) * k);
				wave = new Waves(x1, y1, x2, y2);
			}
			Bitmap result = wave.Apply(resImg);

			// Both intermediate bitmaps are disposed; the caller owns only the bitmap returned by
			// the wave filter.
			Utility.DisposeImage(ref tmpImg);
			Utility.DisposeImage(ref resImg);
			return result;
		}
	}
}
