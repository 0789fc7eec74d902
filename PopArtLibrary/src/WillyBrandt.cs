/*
 * Draws a recoloured threshold over a solid background, then overlays the caller's threshold image
 * shifted right by a shading offset at 65 percent opacity, giving a drop-shadow look. For layer
 * export it records the background, the recoloured threshold and the shifted threshold instead and
 * returns null.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class WillyBrandt : VectorThreshold
	{
		public override void RandomValues()
		{
			base.RandomValues();
			// Shading percentage drawn by Utility.Rand with bounds 4 and 15.
			info.Int3 = Utility.Rand(rand, 4, 15);
			info.Color2 = ColorSpace.PMS.GetLightColor(rand);	//image color (should contrast)
			info.Color3 = ColorSpace.PMS.GetDarkColor(rand);	//background color (should contrast)
		}

		public override IFilter Clone()
		{
			return base.Clone(new WillyBrandt());
		}

		//***********
		//*** SAV ***
		//***********
		public override int GetParamCount() { return 20; }
		public override void SetParam(int index)
		{
			info.Int1 = 50 + 5 * index;
			// Presets fix shading at 3 percent.
			info.Int3 = 3;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}

		public WillyBrandt() : base(EffectType.WillyBrandt)
		{
			effectType = EffectType.WillyBrandt;
			InitParams();
		}

		public override void Init()
		{
			base.Init();
			InitParams();
		}

		private void InitParams()
		{
			info.intPar[2] = new IntParameter(LanguageItem.SHADING, 2, 0, 50, LanguageItem.PERCENTAGE, "%");
			info.colorPar[1] = new ColorParameter(Color.FromArgb(128, 176, 180), LanguageItem.BACKGROUND_COLOR);
			info.colorPar[2] = new ColorParameter(LanguageItem.SHADOW, Color.FromArgb(230, 182, 150), LanguageItem.COLOR);
		}




		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			layerInfo.Clear();
			Bitmap result = MyImage.NewImage(srcImg, info.Color3);
			int width = srcImg.Width;
			int height = srcImg.Height;
			// Offset in pixels, truncated by integer division: an 800-pixel-wide image with Int3
			// of 3 gives 24.
			int shading = width * info.Int3 / 100;
			if (exportLayers && !isPreview)
				bgImg = (Bitmap)result.Clone();
			int imageOpacity = 65;
			// using disposes the recoloured threshold when the block ends, which is why the export
			// layer receives its own clone.
			using (Bitmap threshold = ApplyThreshold(srcImg, info.Color2, true, false, true, false))
			{
				if (exportLayers && !isPreview)
				{
					layerInfo.Add(new LayerInfo((Bitmap)threshold.Clone(), LP.Text(language, LanguageItem.UNDERLAY) + "2", 0, 0, 0, 100));
					// shading is passed to this layer, mirroring the x offset used for the same
					// image in the flattened path.
					layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.THRESHOLD), shading, 0, 0, imageOpacity));
					return null;
				}
				else
				{
					using (Graphics g = Graphics.FromImage(result))
					{
						g.DrawImage(threshold, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
						// Drawn at x = shading, so the part shifted past the right edge falls
						// outside the bitmap.
						using (ImageAttributes attributes = MyGraphics.GetImageAttributes(imageOpacity))
							g.DrawImage(thresholdImg, new Rectangle(shading, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
					}
					return result;
				}
			}
		}
	}
}
