/*
 * Builds a repeated-print effect: copies of the source are thresholded in different colors and
 * stacked at offsets on a background-filled canvas. The canvas is enlarged by a shadow offset
 * taken as a percentage of width. The TripleElvis2 variant stacks three copies that differ only
 * horizontally; the other variant stacks five, with extra copies above and below, or at the four
 * corners when Bool4 is set. The first copy is opaque and later copies are drawn partly
 * transparent. When Bool3 is set, the background and every copy are converted to grayscale.
 * Exporting outside preview returns null with the copies as positioned layers; otherwise the
 * composite is returned and the copies are disposed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using RenleZa;

namespace PopArtLibrary
{
	public class TripleElvis : VectorThreshold
	{
		/// <summary>
		/// One grayscale filter instance is reused for every conversion in ApplyEffect.
		/// </summary>
		private Grayscale grayscale = new Grayscale();

		public override void RandomValues()
		{
			base.RandomValues();
			// Randomizes the shadow difference on top of the base random values, using
			// Utility.Rand with bounds 5 and 25.
			info.Int3 = Utility.Rand(rand, 5, 25);
		}

		public override IFilter Clone()
		{
			// Passes the current effectType so that a clone keeps its variant.
			return base.Clone(new TripleElvis(effectType));
		}

		public override int GetParamCount() { return 20; }

		public override void SetParam(int index)
		{
			// Twenty presets: Int1 runs from 50 to 145 in steps of 5, and each preset resets the
			// shadow difference to 20 percent.
			info.Int1 = 50 + 5 * index;
			info.Int3 = 20;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language,1);
		}

		public TripleElvis(EffectType effectType)
			: base(effectType)
		{
			this.effectType = effectType;
			hasColorPalette = true;
			InitParams();
		}

		public override void Init()
		{
			base.Init();
			InitParams();
		}

		private void InitParams()
		{
			info.intPar[2] = new IntParameter(LanguageItem.ShadowDifference, 
				effectType == EffectType.TripleElvis2 ? 20 : 25, 0, 50, LanguageItem.Percent, "%");
			info.boolPar[2] = new BoolParameter(LanguageItem.Grayscale, false);
			info.Color1 = Color.FromArgb(32, 32, 32);//bottom color

			info.colorPar[1] = new ColorParameter(Color.FromArgb(229, 4, 118), LanguageItem.DarkestColors);
			info.colorPar[2] = new ColorParameter(Color.FromArgb(255, 233, 0), LanguageItem.LightestColors);

			// TripleElvis2 only needs a background color; the five-copy variant adds two copy
			// colors, a background and the corner-layout switch.
			if (effectType == EffectType.TripleElvis2)
			{
				info.colorPar[3] = new ColorParameter(LanguageItem.BackgroundColor, Color.FromArgb(0, 153, 217), LanguageItem.ColorJ);
			}
			else
			{
				info.boolPar[3] = new BoolParameter(LanguageItem.Color4ShadowFromSource, false, LanguageItem.SwitchColors);
				info.colorPar[3] = new ColorParameter(Color.FromArgb(9, 88, 51), LanguageItem.MediumColor);
				info.colorPar[4] = new ColorParameter(Color.FromArgb(0, 128, 181), LanguageItem.LightColor);
				info.colorPar[5] = new ColorParameter(LanguageItem.BackgroundColor, Color.FromArgb(135, 206, 250), LanguageItem.ColorJ);
			}
		}

		public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
		{
			layerInfo.Clear();

			int w = srcImg.Width, h = srcImg.Height;
			// Offset in pixels: a width of 400 at Int3=25 gives 100.
			int shadowDiff = w * info.Int3 / 100;
			// TripleElvis2 copies never move vertically, so its canvas gains no extra height.
			int top_shadowDiff = effectType == EffectType.TripleElvis2 ? 0 : shadowDiff;

			Color bgColor = effectType == EffectType.TripleElvis2 ? info.Color4 : info.Color6;
			if (info.Bool3)
			{
				// Converts the background to its BT.709 luminance gray so that it matches the
				// grayscale copies.
				int c = GrayscaleBT709.GetGrayscaleBT709(bgColor.R, bgColor.G, bgColor.B);
				bgColor = Color.FromArgb(c, c, c);
			}

			// A 400x300 source with a 100-pixel offset gives a 600x500 canvas, or 600x300 for
			// TripleElvis2.
			Bitmap bm = MyImage.NewImage(srcImg, srcImg.Width + 2 * shadowDiff, srcImg.Height + 2 * top_shadowDiff, bgColor);
			// The canvas itself becomes the background layer; on that path nothing is drawn onto
			// it.
			if (exportLayers && !isPreview) bgImg = bm;

			// Opacity percentages for the middle copies (alpha1) and the last copy (alpha2).
			int alpha1 = effectType == EffectType.TripleElvis2 ? 80 : 90;
			int alpha2 = 85;
			Bitmap img2 = ApplyThreshold(srcImg, info.Color2, true, false, true, false);
			if (info.Bool3) grayscale.Apply(ref img2);

			Bitmap img3 = ApplyThreshold(srcImg, info.Color3, true, false, true, false);
			if (info.Bool3) grayscale.Apply(ref img3);

			Bitmap img4 = null, img5 = null, img6 = null;

			if (effectType == EffectType.TripleElvis2)
			{
				// A copy is used so that disposing img4 later leaves the caller's thresholdImg
				// intact.
				img4 = info.Bool3 ? grayscale.Apply(thresholdImg) : (Bitmap)thresholdImg.Clone();
			}
			else
			{
				img4 = ApplyThreshold(srcImg, info.Color4, true, false, true, false);
				if (info.Bool3) grayscale.Apply(ref img4);

				img5 = ApplyThreshold(srcImg, info.Color5, true, false, true, false);
				if (info.Bool3) grayscale.Apply(ref img5);

				img6 = info.Bool3 ? grayscale.Apply(thresholdImg) : (Bitmap)thresholdImg.Clone();
			}

			// Copies are placed at x=-sd, 3sd, sd, sd and sd on a canvas w+2sd wide. With sd=100
			// and w=400, the first copy spans -100..300 and is cut on the left, the second spans
			// 300..700, and the centered copy spans 100..500.
			int[] x = new int[] { -shadowDiff, 3 * shadowDiff, shadowDiff, shadowDiff, shadowDiff };
			int[] y = new int[] { top_shadowDiff, top_shadowDiff, top_shadowDiff, 3 * top_shadowDiff, top_shadowDiff };
			if (effectType != EffectType.TripleElvis2)
			{
				// In the five-copy layout the third copy moves up and the fourth down, making a
				// cross around the center copy, which is drawn last.
				y[2] = -top_shadowDiff;
				if (info.Bool4)
				{
					// The corner layout puts four copies at the diagonals, each clipped by the
					// canvas edge.
					x = new int[] { -shadowDiff, 3 * shadowDiff, -shadowDiff, 3 * shadowDiff, shadowDiff };
					y = new int[] { -top_shadowDiff, -top_shadowDiff, 3 * top_shadowDiff, 3 * top_shadowDiff, top_shadowDiff };
				}
			}

			if (exportLayers && !isPreview)
			{
				// Layer order and opacities match the drawing order used below.
				layerInfo.Add(new LayerInfo(img2, LP.Text(language,LanguageItem.Image) + "1", x[0], y[0], 0, 100));
				layerInfo.Add(new LayerInfo(img3, LP.Text(language,LanguageItem.Image) + "2", x[1], y[1], 0, alpha1));
				if (effectType == EffectType.TripleElvis2)
				{
					layerInfo.Add(new LayerInfo(img4, LP.Text(language,LanguageItem.Image) + "3", x[2], y[2], 0, alpha2));
				}
				else
				{
					layerInfo.Add(new LayerInfo(img4, LP.Text(language,LanguageItem.Image) + "3", x[2], y[2], 0, alpha1));
					layerInfo.Add(new LayerInfo(img5, LP.Text(language,LanguageItem.Image) + "4", x[3], y[3], 0, alpha1));
					layerInfo.Add(new LayerInfo(img6, LP.Text(language,LanguageItem.Image) + "5", x[4], y[4], 0, alpha2));
				}
				return null;
			}
			else//draw
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					// The first copy is drawn opaque, and later copies are blended over it.
					g.DrawImage(img2, new Rectangle(x[0], y[0], w, h), 0, 0, w, h, GraphicsUnit.Pixel);
					using (ImageAttributes imageAttr = MyGraphics.GetImageAttributes(alpha1))
					{
						g.DrawImage(img3, new Rectangle(x[1], y[1], w, h), 0, 0, w, h, GraphicsUnit.Pixel, imageAttr);
						using (ImageAttributes imageAttr2 = MyGraphics.GetImageAttributes(alpha2))
						{
							if (effectType == EffectType.TripleElvis2)
							{
								g.DrawImage(img4, new Rectangle(x[2], y[2], w, h), 0, 0, w, h, GraphicsUnit.Pixel, imageAttr2);
							}
							else
							{
								g.DrawImage(img4, new Rectangle(x[2], y[2], w, h), 0, 0, w, h, GraphicsUnit.Pixel, imageAttr);
								g.DrawImage(img5, new Rectangle(x[3], y[3], w, h), 0, 0, w, h, GraphicsUnit.Pixel, imageAttr);
								g.DrawImage(img6, new Rectangle(x[4], y[4], w, h), 0, 0, w, h, GraphicsUnit.Pixel, imageAttr2);
							}
						}
					}
				}

				// Freed only on the drawing path; on the export path the bitmaps are owned by the
				// layers.
				Utility.DisposeImage(ref img2);
				Utility.DisposeImage(ref img3);
				Utility.DisposeImage(ref img4);
				Utility.DisposeImage(ref img5);
				Utility.DisposeImage(ref img6);

				return bm;
			}
		}
	}
}
