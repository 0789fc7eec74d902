/*
 * Renders the thresholded image as grid lines over a Color2 background. Normally ApplyEffect draws
 * the threshold image onto that background. For a layer export outside preview, it keeps the
 * background apart in bgImg and returns the lines as a layer. In both cases GridLines with width
 * Int3 is applied and the source alpha copied over.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
	public class ThresholdLines : VectorThreshold
	{
		public override void RandomValues()
		{
			base.info.Color1 = ColorSpace.PMS.GetDarkColor(this.rand);
			base.info.Color2 = ColorSpace.PMS.RandomColor(this.rand, false);
		}

		public override IFilter Clone()
		{
			return base.Clone(new ThresholdLines());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override int GetParamMainIndex()
		{
			return 9;
		}

		public override void SetParam(int index)
		{
			// There are 20 presets, with Int1 from 50 to 145 in steps of 5; main index 9 is Int1 =
			// 95.
			base.info.Int1 = 50 + 5 * index;
			base.info.Bool1 = true;
			base.info.Color1 = ColorSpace.PMS.GetDarkColor(this.rand);
			base.info.Color2 = ColorSpace.PMS.RandomColor(this.rand, false);
		}

		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return base.info.TextInt1(language, 1);
		}

		public ThresholdLines() : base(EffectType.THRESHOLD_LINES)
		{
			base.effectType = EffectType.THRESHOLD_LINES;
			this.InitParams();
		}

		public override void Init()
		{
			// InitParams runs after base.Init, so this filter's line width and colour slots
			// replace whatever base.Init set there.
			base.Init();
			this.InitParams();
		}

		private void InitParams()
		{
			// Int3 is the grid line width: 1..50 px, default 3.
			base.info.intPar[2] = new IntParameter(LanguageItem.width, 3, 1, 50, LanguageItem.LINE_WIDTH, "px");
			base.info.colorPar[0] = new ColorParameter(LanguageItem.color_line, System.Drawing.Color.Black, LanguageItem.LINE_COLOR);
			base.info.colorPar[1] = new ColorParameter(LanguageItem.color, System.Drawing.Color.White, LanguageItem.RANDOM_COLOR);
		}

		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			base.layerInfo.Clear();
			Bitmap bitmap = MyImage.NewImage(thresholdImg, base.info.Color2);
			// For a layer export outside preview, the solid background goes to bgImg and a plain
			// copy of the threshold image is worked on instead.
			if (this.exportLayers && !this.isPreview)
			{
				this.bgImg = bitmap;
				bitmap = (Bitmap)thresholdImg.Clone();
			}
			else
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.DrawImage(thresholdImg, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel);
				}
			}
			Filter filter = new GridLines(base.info.Int3, base.info.Color2);
			filter.Apply(ref bitmap);
			MyImage.CopyAlpha(srcImg, bitmap);
			if (this.exportLayers && !this.isPreview)
			{
				// For a layer, alpha comes from the threshold image, replacing the source alpha
				// copied just above. The method then returns null and the result lives only in
				// layerInfo.
				MyImage.CopyAlpha(thresholdImg, bitmap);
				base.layerInfo.Add(new LayerInfo(bitmap, LP.Text(language, LanguageItem.gd_effect), 100));
				return null;
			}
			return bitmap;
		}
	}
}
