/*
 * Produces a sand texture. ApplySand gives every pixel a random variation of Color1's hue,
 * saturation and lightness. When Int1 is above 1, the texture is built at 1/Int1 scale, enlarged
 * with nearest-neighbor, roughened by ApplyNoise passes, then blurred and sharpened, which gives
 * coarser grains. For ColoredSand the texture's lightness is then shaded by a blurred emboss of
 * the photo, and the photo is mixed back in through a blurred threshold mask. The result is passed
 * to ApplyBrush together with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Sand texture in Color1. ColoredSand also blends the photo back in through a thresholded mask
	/// and embossed shading.
	/// </summary>
	public class Sand : Filter
	{
		/// <summary>
		/// Shared by every blur in Apply. Its Int1 radius is overwritten before each use (8, then
		/// 10, then 15), so each assignment must stay directly before its Apply.
		/// </summary>
		GaussianBlur gaussianBlur = new GaussianBlur();
		Sharpen sharpen = new Sharpen();

		public Sand(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public Sand(Color color)
		{
			Init();
			info.Color1 = color;
		}

		public override void Init()
		{
			if (effectType == EffectType.ColoredSand)
			{
				info.Initialize(effectType, false, false, true,
					new IntParameter[] {
						new IntParameter(LanguageItem.Noise, 1, 1, 10, LanguageItem.Page, ""),
						new IntParameter(LanguageItem.Threshold, 160, 0, 255, LanguageItem.Threshold, ""),
						new IntParameter(LanguageItem.Emboss, 60, 0, 100, LanguageItem.Strength, ""),
					}, new BoolParameter[] {
						new BoolParameter(LanguageItem.SandInside, false, LanguageItem.Inside) },
					new ColorParameter[] {
						new ColorParameter(LanguageItem.SandColor, Color.FromArgb(204, 180, 140), LanguageItem.DefaultColor) },
					null);
			}
			else
				info.Initialize(effectType, false, false, true,
					new IntParameter[] {
						new IntParameter(LanguageItem.Noise, 1, 1, 10, LanguageItem.Page, ""),
					},
					new ColorParameter[] {
						new ColorParameter(LanguageItem.SandColor, Color.FromArgb(204, 180, 140), LanguageItem.DefaultColor) });
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Overrides the grain scale that info.RandomValues chose with a small random value.
			info.Int1 = Utility.Rand(rand, 1, 3);
			if (effectType == EffectType.ColoredSand)
			{
				// Starts from the default sand color rather than the current Color1, so repeated
				// randomizing does not drift away from it.
				ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(Color.FromArgb(204, 180, 140));
				hsl.H = hsl.H - 4 + Utility.Rand(rand, 9);
				hsl.S = (hsl.S * 100 - 4 + Utility.Rand(rand, 9)) / 100;
				info.Color1 = ColorSpace.ColorSpaceConverter.HSL2Color(hsl);
			}
		}

		public override IFilter Clone()
		{
			return base.Clone(new Sand(effectType));
		}

		public override int GetParamCount()
		{
			return 10;
		}

		public override int GetParamMainIndex()
		{
			if (effectType == EffectType.ColoredSand)
				return 4;
			return 0;
		}

		public override void SetParam(int index)
		{
			if (effectType == EffectType.ColoredSand)
			{
				info.Int1 = 1;
				// ColoredSand presets vary only the threshold: index 0 gives 60, main index 4 gives
				// 140, and index 9 gives 240, all inside 0..255.
				info.Int2 = 60 + 20 * index;
				return;
			}
			// Plain sand presets 0..9 map to grain scales 1..10, which is the Noise parameter's
			// whole range.
			info.Int1 = 1 + index;
		}

		public override string GetParamName(int language, int index)
		{
			// Reading a preset's name applies that preset to info as a side effect.
			SetParam(index);
			if (effectType == EffectType.ColoredSand)
				return info.TextInt1(language, 2);
			return info.TextInt1(language, 1);
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap resultImg;

			if (info.Int1 == 1)
				resultImg = ApplySand(srcImg);
			else
			{
				// Coarse grain: sand is generated at 1/Int1 size, at least 1 pixel per side, and
				// enlarged with nearest-neighbor so each texel becomes a block of about Int1
				// pixels. For example, 800x600 at Int1 = 3 gives 266x200.
				Bitmap tmpImg1 = MyImage.NewImage(srcImg, Math.Max(1, srcImg.Width / info.Int1), Math.Max(1, srcImg.Height / info.Int1), Color.White);
				Bitmap tmpImg2 = ApplySand(tmpImg1);
				((Filter)new Resize(srcImg.Width, srcImg.Height, InterpolationMode.NearestNeighbor)).Apply(ref tmpImg2);

				// One noise pass is run plus Int1 / 2 more, each disposing the previous bitmap.
				// Int1 = 3 gives 2 passes, and Int1 = 10 gives 6.
				resultImg = ApplyNoise(tmpImg2);
				for (int i = 0; i < info.Int1 / 2; i++)
				{
					Bitmap tmpImg3 = ApplyNoise(resultImg);
					Utility.DisposeImage(ref resultImg);
					resultImg = tmpImg3;
				}

				gaussianBlur.info.Int1 = 8;
				gaussianBlur.Apply(ref resultImg);
				sharpen.Apply(ref resultImg);
				Utility.DisposeImage(ref tmpImg1);
				Utility.DisposeImage(ref tmpImg2);
			}
			if (effectType == EffectType.ColoredSand)
			{
				// Threshold mask of the photo, blurred so the boundary between sand and photo is
				// soft; the embossed copy below supplies the shading.
				Bitmap srcImg2 = ((Filter)new Threshold(info.Int2)).Apply(srcImg);
				gaussianBlur.info.Int1 = 10;
				gaussianBlur.Apply(ref srcImg2);
				Bitmap srcImg3 = new Emboss().Apply(srcImg);
				gaussianBlur.info.Int1 = 15;
				gaussianBlur.Apply(ref srcImg3);

				int w = resultImg.Width;
				int h = resultImg.Height;
				BitmapData bmData1 = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);
				BitmapData bmData2 = srcImg2.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				BitmapData bmData3 = srcImg3.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				BitmapData bmData4 = Utility.LockBits(resultImg, w, h);
				// One offset, taken from the source's stride, advances all four pointers. The four
				// bitmaps must therefore share width and the 4-byte pixel layout.
				int offset = bmData1.Stride - w * 4;
				unsafe
				{
					byte* src1 = (byte*)bmData1.Scan0.ToPointer();
					byte* src2 = (byte*)bmData2.Scan0.ToPointer();
					byte* mask = (byte*)bmData3.Scan0.ToPointer();
					byte* dst = (byte*)bmData4.Scan0.ToPointer();
					for (int y = 0; y < h; ++y)
					{
						for (int x = 0; x < w; ++x)
						{
							ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(*(dst + 2), *(dst + 1), *(dst));
							// Emboss strength Int3 mixes plain lightness with mask-scaled
							// lightness, then divides by 75 rather than 100, which also brightens.
							// With Int3 = 60, a mask red of 255 gives L * 100 / 75, about 1.33 L,
							// and a mask red of 0 gives L * 40 / 75, about 0.53 L.
							hsl.L = (hsl.L * (100 - info.Int3) + hsl.L * info.Int3 * *(mask + 2) / 255) / 75;
							RGB rGB = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl);
							// Per channel, the blurred threshold value t weights the mix. With
							// Bool1 set, t = 255 gives the sand color and t = 0 gives the photo;
							// otherwise the roles swap.
							if (info.Bool1 == true)
							{
								*(dst + 2) = (byte)(((255 - *(src2 + 2)) * *(src1 + 2) + *(src2 + 2) * rGB.Red) / 255);
								*(dst + 1) = (byte)(((255 - *(src2 + 1)) * *(src1 + 1) + *(src2 + 1) * rGB.Green) / 255);
								*dst = (byte)(((255 - *(src2)) * *(src1) + *(src2) * rGB.Blue) / 255);
							}
							else
							{
								*(dst + 2) = (byte)((*(src2 + 2) * *(src1 + 2) + (255 - *(src2 + 2)) * rGB.Red) / 255);
								*(dst + 1) = (byte)((*(src2 + 1) * *(src1 + 1) + (255 - *(src2 + 1)) * rGB.Green) / 255);
								*dst = (byte)((*(src2) * *(src1) + (255 - *(src2)) * rGB.Blue) / 255);
							}
							src1 += 4; src2 += 4; mask += 4; dst += 4;
						}
						src1 += offset; src2 += offset; mask += offset; dst += offset;
					}
				}

				Utility.UnlockBits(srcImg, bmData1);
				srcImg2.UnlockBits(bmData2);
				srcImg3.UnlockBits(bmData3);
				Utility.UnlockBits(resultImg, bmData4);
				Utility.DisposeImage(ref srcImg2);
				Utility.DisposeImage(ref srcImg3);
			}
			return ApplyBrush(srcImg, resultImg);
		}

		private Bitmap ApplySand(Bitmap srcImg)
		{
			// Works on a clone so size and format match the input; only the three color bytes are
			// written, and alpha is kept.
			Bitmap resultImg = (Bitmap)srcImg.Clone();
			int w = resultImg.Width;
			int h = resultImg.Height;
			BitmapData bmData = Utility.LockBits(resultImg, w, h);

			int offset = bmData.Stride - w * 4;
			ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(info.Color1);
			ColorSpace.HSL hsl2 = new ColorSpace.HSL();
			RGB rGB = new RGB();
			unsafe
			{
				byte* ptr = (byte*)bmData.Scan0.ToPointer();
				for (int y = 0; y < h; ++y)
				{
					for (int x = 0; x < w; ++x)
					{
						hsl2.H = hsl.H - 5 + Utility.Rand(rand, 11);
						hsl2.S = (hsl.S * 100 - 6 + Utility.Rand(rand, 13)) / 100;
						// This draw picks a lightness mode. Values 0-1 brighten by up to half of
						// L, 2-3 darken by the same amount, 4-99 apply a narrow jitter, and the
						// rest a wider one. The two narrow bands give sparse bright and dark
						// specks.
						int sthSpecial = Utility.Rand(rand, 200);
						if (sthSpecial < 2)
							hsl2.L = (hsl.L * 100 + Utility.Rand(rand, (int)(hsl.L * 50))) / 100;
						else if (sthSpecial < 4)
							hsl2.L = (hsl.L * 100 - Utility.Rand(rand, (int)(hsl.L * 50))) / 100;
						else if (sthSpecial < 100)
							hsl2.L = (hsl.L * 100 - 5 + Utility.Rand(rand, 9)) / 100;
						else
							hsl2.L = (hsl.L * 100 - 11 + Utility.Rand(rand, 19)) / 100;
						ColorSpace.ColorSpaceConverter.HSL2RGB(hsl2, rGB);
						*(ptr + 2) = rGB.Red;
						*(ptr + 1) = rGB.Green;
						*ptr = rGB.Blue;
						ptr += 4;
					}
					ptr += offset;
				}
			}
			Utility.UnlockBits(resultImg, bmData);
			return resultImg;
		}

		private Bitmap ApplyNoise(Bitmap srcImg)
		{
			int n = info.Int1;
			Bitmap resultImg = (Bitmap)srcImg.Clone();
			int w = resultImg.Width;
			int h = resultImg.Height;
			BitmapData bmData = Utility.LockBits(resultImg, w, h);

			int offset = bmData.Stride - w * 4;
			unsafe
			{
				byte* ptr = (byte*)bmData.Scan0.ToPointer();
				for (int y = 0; y < h; ++y)
				{
					for (int x = 0; x < w; ++x)
					{
						// Pixels change in place, top-down and left to right. The pixel above
						// already holds its new value, while those below and to the right do not,
						// so a copied color can spread down a column. The y and x guards keep the
						// neighbor reads inside the image.
						if (Utility.Rand(rand, 100) > 50 && y > 0)
						{
							byte* temp1 = ptr - bmData.Stride;
							*(ptr + 2) = *(temp1 + 2);
							*(ptr + 1) = *(temp1 + 1);
							*ptr = *temp1;
						}
						else if (Utility.Rand(rand, 100) > 50 && y < h - 1)
						{
							byte* temp2 = ptr + bmData.Stride;
							*(ptr + 2) = *(temp2 + 2);
							*(ptr + 1) = *(temp2 + 1);
							*ptr = *temp2;
						}
						if (Utility.Rand(rand, 100) > 50 && x < w - 1)
						{
							byte* temp3 = ptr + 4;
							*(ptr + 2) = *(temp3 + 2);
							*(ptr + 1) = *(temp3 + 1);
							*ptr = *temp3;
						}
						if (Utility.Rand(rand, 100) > 30)
						{
							ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(*(ptr + 2), *(ptr + 1), *ptr);
							hsl.H = hsl.H - 4 + Utility.Rand(rand, 9);
							hsl.S = (hsl.S * 100 - 6 + Utility.Rand(rand, 13)) / 100;
							// Near-white pixels are only darkened, by up to 2n percent; all other
							// pixels get a lightness window that widens with n.
							if (hsl.L * 100 > 90)
								hsl.L = (hsl.L * 100 - Utility.Rand(rand, 2 * n)) / 100;
							else
								hsl.L = (hsl.L * 100 - 8 - n + Utility.Rand(rand, 2 * n + 17)) / 100;
							RGB rGB = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl);
							*(ptr + 2) = rGB.Red;
							*(ptr + 1) = rGB.Green;
							*ptr = rGB.Blue;
						}
						ptr += 4;
					}
					ptr += offset;
				}
			}
			Utility.UnlockBits(resultImg, bmData);
			return resultImg;
		}
	}
}
