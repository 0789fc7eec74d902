/*
 * Draws rain over an image by building a streak mask from noise and tinting the picture toward
 * Color1 through it. ApplyRain starts from a black canvas, downscaled by its size argument. It
 * adds noise, scales the canvas back up, motion-blurs it, thresholds it and blurs it again. It
 * then blends Color1 into a copy of the source, or a grayscale version of it, with an opacity
 * taken from the mask's red channel. Apply runs that once when Int1 is 1. Otherwise it runs a
 * second pass on the first result, so two streak layers stack, and hands the final bitmap to
 * ApplyBrush with the original.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
	public class Rain : Filter
	{
		#region Custom Functions

		public override void Init()
		{
			effectType = EffectType.Rain;
			// ApplyRain reads these slots as follows: Int1 is the downscale divisor and the
			// motion-blur length factor. Int2 lowers the threshold level, Int3 is passed to
			// MotionBlur, and Int4 is the grayscale strength of the first pass.
			info.Initialize(effectType, false, true, true,
							new IntParameter(LanguageItem.EdgesLength, 2, 1, 10, LanguageItem.Reverse, ""),
							new IntParameter(LanguageItem.Angle, 12, 1, 20, LanguageItem.Opacity_Low, ""),
							new IntParameter(LanguageItem.Density, 110, 0, 180, LanguageItem.Length, ""),
							new IntParameter(LanguageItem.Rain_Grayscale, 25, 0, 100, LanguageItem.Contrast, "%"),
							null, null, null, null,
							new ColorParameter(LanguageItem.Color, Color.FromArgb(208, 208, 208), LanguageItem.Dim),
							null, null, null, null);
		}

		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 1, 3);
			info.Int2 = Utility.Rand(rand, 8, 9);
			info.Int3 = 60 + Utility.Rand(rand, 61);
			info.Int4 = Utility.Rand(rand, 51);

			// Using one value for all three channels keeps the random rain colour a neutral gray.
			int gray = 192 + Utility.Rand(rand, 32);
			info.Color1 = Color.FromArgb(gray, gray, gray);
		}

		public override IFilter Clone()
		{
			return base.Clone(new Rain());
		}

		public override int GetParamCount()
		{
			// 24 presets are four Int1 values times six Int2 values, matching the bands in
			// SetParam.
			return 24;
		}

		public override int GetParamMainIndex()
		{
			return 4;
		}

		public override void SetParam(int index)
		{
			// Each band of six indices fixes Int1 and steps Int2 from 8. For example, index 13
			// falls in the third band and gives Int1 = 3, Int2 = 8 + 13 - 12 = 9.
			if (index < 6)
			{
				info.Int1 = 1;
				info.Int2 = 8 + index;
			}
			else if (index < 12)
			{
				info.Int1 = 2;
				info.Int2 = 8 + index - 6;
			}
			else if (index < 18)
			{
				info.Int1 = 3;
				info.Int2 = 8 + index - 12;
			}
			else
			{
				info.Int1 = 4;
				info.Int2 = 8 + index - 18;
			}
		}

		public override string GetParamName(int language, int index)
		{
			// SetParam overwrites Int1 and Int2 on this instance before the label is built, so
			// asking for a name changes the filter's settings.
			SetParam(index);
			return info.TextInt12(language);
		}
		#endregion

		public Rain()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap resultImg;
			Bitmap rain1 = ApplyRain(srcImg, info.Int1, info.Int4);
			if (info.Int1 == 1)
			{
				resultImg = ApplyBrush(srcImg, rain1);
				return resultImg;
			}
			// The second pass takes rain1 as its source with size Int1 - 1 and grayscale 0, so the
			// first layer's colours are cloned rather than grayed again.
			Bitmap rain2 = ApplyRain(rain1, info.Int1 - 1, 0);
			Utility.DisposeImage(ref rain1);
			resultImg = ApplyBrush(srcImg, rain2);
			return resultImg;
		}

		public unsafe Bitmap ApplyRain(Bitmap srcImg, int size, int grayScale)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
			// 1/2 のサイズでエフェクト適用し、最後に元のサイズに拡大
			Bitmap rain = (size == 1) ? MyImage.NewImage(srcImg, Color.Black) : MyImage.NewImage(srcImg, w / size, h / size, Color.Black);

			AddNoise addNoise = new AddNoise();
			addNoise.info.Int1 = 300;
			addNoise.Apply(ref rain);

			// Integer division can shrink the canvas even when the size divides unevenly. With w =
			// 101 and size 2 it is 50 wide and is resized back to 101.
			if (rain.Width != w || rain.Height != h)
			{
				Resize resize = new Resize(w, h, System.Drawing.Drawing2D.InterpolationMode.Bilinear);
				resize.Apply(ref rain);
			}

			// The length comes from info.Int1, not the size argument, so both passes streak by the
			// same amount.
			MotionBlur motionBlur = new MotionBlur(info.Int1 * 10, info.Int3);
			motionBlur.Apply(ref rain);

			// With the default Int2 of 12 the threshold level is 56.
			Threshold threshold = new Threshold(68 - info.Int2);
			threshold.Apply(ref rain);

			// This changes the blur's second setting, which was Int3, to 8 before re-blurring the
			// thresholded streaks.
			motionBlur.info.Int2 = 8;
			motionBlur.Apply(ref rain);

			Bitmap resultImg;
			if (grayScale == 0)
			{
				resultImg = (Bitmap)srcImg.Clone();
			}
			else
			{
				resultImg = new Grayscale(grayScale).Apply(srcImg);
			}

			BitmapData resData = Utility.LockBits(resultImg, w, h);
			BitmapData rainData = rain.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			// One offset advances both pointers, which relies on the two 32bpp buffers of equal
			// width sharing a stride.
			int offset = rainData.Stride - w * 4;
			byte* p1 = (byte*)rainData.Scan0.ToPointer();
			byte* p2 = (byte*)resData.Scan0.ToPointer();

			int R = info.Color1.R, G = info.Color1.G, B = info.Color1.B;
			for (int y = 0; y < h; y++, p1 += offset, p2 += offset)
			{
				for (int x = 0; x < w; x++, p1 += 4, p2 += 4)
				{
					// p1[2] is at most 255, so opa runs from 16 to 101. Every pixel gets at least
					// a faint tint, and the strongest streak blends about 40% of Color1.
					int opa = Math.Min(255, 16 + p1[2] / 3);
					int opa2 = 255 - opa;
					// For example, opa = 101, p2[2] = 200 and R = 208 give (154*200 + 101*208) /
					// 255 = 203.
					p2[2] = Utility.ClampToByte((opa2 * p2[2] + opa * R) / 255);
					p2[1] = Utility.ClampToByte((opa2 * p2[1] + opa * G) / 255);
					p2[0] = Utility.ClampToByte((opa2 * p2[0] + opa * B) / 255);
				}
			}

			Utility.UnlockBits(resultImg, resData);
			rain.UnlockBits(rainData);
			Utility.DisposeImage(ref rain);
			return resultImg;
		}
	}
}
