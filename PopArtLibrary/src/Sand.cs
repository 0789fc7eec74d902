/*
 * Produces a sand texture tinted by Color1 and, in ColoredSand mode, lays the source picture into
 * it. ApplySand fills a copy of its input with per-pixel random HSL variations of Color1. When
 * Int1 is above 1, this runs on a canvas shrunk by Int1 and is enlarged with nearest-neighbour
 * sampling, so grains become blocks. Repeated ApplyNoise passes then shuffle and jitter them,
 * followed by blur and sharpen. ColoredSand then mixes the source back in through a thresholded,
 * blurred mask, with lightness from an embossed copy. The shared gaussianBlur and sharpen
 * instances are reconfigured before each use, and the random source is read per pixel.
 */
using ColorSpace;
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
	public class Sand : Filter
	{
		/// <summary>
		/// Reused for several blurs, and its radius Int1 is set right before each call: 8, 10 or
		/// 15.
		/// </summary>
		private GaussianBlur gaussianBlur = new GaussianBlur();
		private Sharpen sharpen = new Sharpen();

		#region Custom Functions
		public override void Init()
		{
			// ColoredSand adds altitude, sunshine, shadow and colour settings, while plain sand
			// has only precision and colour.
			if (effectType == EffectType.ColoredSand)
			{
				info.Initialize(effectType, false, false, true,
								new IntParameter[]
								{
									new IntParameter(LanguageItem.Precision, 1, 1, 10, LanguageItem.Precision_Desc, ""),
									new IntParameter(LanguageItem.Altitude, 160, 0, 255, LanguageItem.Contour, ""),
									new IntParameter(LanguageItem.Sunshine, 60, 0, 100, LanguageItem.Brightness, "")
								},
								new BoolParameter[] { new BoolParameter(LanguageItem.Shadow, false, LanguageItem.Shadow_Desc) },
								new ColorParameter[] { new ColorParameter(LanguageItem.Sand, Color.FromArgb(204, 180, 140), LanguageItem.Sand_Desc) },
								null);
			}
			else
			{
				info.Initialize(effectType, false, false, true,
								new IntParameter[] { new IntParameter(LanguageItem.Precision, 1, 1, 10, LanguageItem.Precision_Desc, "") },
								new ColorParameter[] { new ColorParameter(LanguageItem.Sand, Color.FromArgb(204, 180, 140), LanguageItem.Sand_Desc) });
			}
		}

		public override void RandomValues()
		{
			info.RandomValues(rand);
			// Overwrites whatever info.RandomValues chose for Int1.
			info.Int1 = Utility.Rand(rand, 1, 3);

			if (effectType == EffectType.ColoredSand)
			{
				// Starts from the fixed base sand colour, not the current Color1. Saturation is
				// jittered in percent units and scaled back to a fraction.
				HSL hsl = ColorSpaceConverter.RGB2HSL(Color.FromArgb(204, 180, 140));
				hsl.H += -4 + Utility.Rand(rand, 9);
				hsl.S = (hsl.S * 100 - 4 + Utility.Rand(rand, 9)) / 100;
				info.Color1 = ColorSpaceConverter.HSL2Color(hsl);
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
			{
				return 4;
			}
			return 0;
		}

		public override void SetParam(int index)
		{
			if (effectType == EffectType.ColoredSand)
			{
				// Only Int2, the threshold level, varies here. Index 4 gives 140 and index 9 gives
				// 240, inside the 0..255 range.
				info.Int1 = 1;
				info.Int2 = 60 + 20 * index;
			}
			else
			{
				// Precision runs 1 to 10, matching the parameter's range over the 10 presets.
				info.Int1 = 1 + index;
			}
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			if (effectType == EffectType.ColoredSand)
			{
				return info.TextInt1(language, 2);
			}
			else
			{
				return info.TextInt1(language, 1);
			}
		}
		#endregion

		public Sand(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		/// <summary>
		/// Init runs with whatever effectType the field already holds, since this constructor does
		/// not set it.
		/// </summary>
		public Sand(Color color)
		{
			Init();
			info.Color1 = color;
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap sand;
			// Precision 1 generates grains at full size and skips the noise and blur steps.
			if (info.Int1 == 1)
			{
				sand = ApplySand(srcImg);
			}
			else
			{
				// 縮小サイズで Sand を適用後に、最後に元のサイズに拡大
				Bitmap temp = MyImage.NewImage(srcImg, Math.Max(1, srcImg.Width / info.Int1), Math.Max(1, srcImg.Height / info.Int1), Color.White);
				// For example, Int1 = 4 on an 800-pixel-wide image gives a 200-wide canvas, and
				// the resize turns each grain into a 4x4 block.
				Bitmap temp2 = ApplySand(temp);
				new Resize(srcImg.Width, srcImg.Height, InterpolationMode.NearestNeighbor).Apply(ref temp2);

				// This gives 1 + Int1 / 2 noise passes, for example 3 at Int1 = 4. Each pass works
				// on a clone, so the previous bitmap is disposed once it is replaced.
				sand = ApplyNoise(temp2);
				for (int i = 0; i < info.Int1 / 2; i++)
				{
					Bitmap temp4 = ApplyNoise(sand);
					Utility.DisposeImage(ref sand);
					sand = temp4;
				}

				// Blurring then sharpening softens the block edges left by nearest-neighbour
				// scaling.
				gaussianBlur.info.Int1 = 8;
				gaussianBlur.Apply(ref sand);
				sharpen.Apply(ref sand);

				// temp2 can be freed here because ApplyNoise cloned it.
				Utility.DisposeImage(ref temp);
				Utility.DisposeImage(ref temp2);
			}

			if (effectType == EffectType.ColoredSand)
			{
				// 二値化した srcImg を 10px ぼかし → temp
				Bitmap temp = new Threshold(info.Int2).Apply(srcImg);
				gaussianBlur.info.Int1 = 10;
				gaussianBlur.Apply(ref temp);

				// srcImg をぼかし＆エンボス化 → temp2
				Bitmap temp2 = new Emboss().Apply(srcImg);
				gaussianBlur.info.Int1 = 15;
				gaussianBlur.Apply(ref temp2);

				// srcImg を sand の輪郭になじませる → sand に適用
				int w = sand.Width;
				int h = sand.Height;
				// sand always matches the source size, because it was generated from a clone or
				// resized to it. That lets all four images be locked with the same w and h.
				BitmapData mData1 = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);
				BitmapData mData2 = temp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				BitmapData mData3 = temp2.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				BitmapData mData4 = Utility.LockBits(sand, w, h);

				int offset = mData1.Stride - w * 4;
				byte* p1 = (byte*)mData1.Scan0.ToPointer();
				byte* p2 = (byte*)mData2.Scan0.ToPointer();
				byte* p3 = (byte*)mData3.Scan0.ToPointer();
				byte* p4 = (byte*)mData4.Scan0.ToPointer();

				for (int y = 0; y < h; y++)
				{
					for (int x = 0; x < w; x++, p1 += 4, p2 += 4, p3 += 4, p4 += 4)
					{
						// 輝度処理
						HSL hsl = ColorSpaceConverter.RGB2HSL(p4[2], p4[1], p4[0]);
						// The emboss red channel scales lightness between (100 - Int3)/75 and
						// 100/75 of the original. For example, Int3 = 60 and p3[2] = 0 give L * 40
						// / 75, about 0.53 L.
						hsl.L = ((hsl.L * (100 - info.Int3)) + (hsl.L * info.Int3 * p3[2] / 255)) / 75;
						RGB rgb = ColorSpaceConverter.HSL2RGB(hsl);

						// 反転処理
						if (info.Bool1)
						{
							// Shadow swaps the mask roles, so source shows where the mask is dark
							// and sand where it is bright.
							p4[2] = (byte)(((255 - p2[2]) * p1[2] + p2[2] * rgb.Red) / 255);
							p4[1] = (byte)(((255 - p2[1]) * p1[1] + p2[1] * rgb.Green) / 255);
							p4[0] = (byte)(((255 - p2[0]) * p1[0] + p2[0] * rgb.Blue) / 255);
						}
						else
						{
							// Where the mask channel is 255 the source pixel shows, and where it
							// is 0 the lit sand shows. For example, mask 128, source 200 and sand
							// 100 give (25600 + 12700) / 255 = 150.
							p4[2] = (byte)((p2[2] * p1[2] + (255 - p2[2]) * rgb.Red) / 255);
							p4[1] = (byte)((p2[1] * p1[1] + (255 - p2[1]) * rgb.Green) / 255);
							p4[0] = (byte)((p2[0] * p1[0] + (255 - p2[0]) * rgb.Blue) / 255);
						}
					}
					p1 += offset;
					p2 += offset;
					p3 += offset;
					p4 += offset;
				}

				Utility.UnlockBits(srcImg, mData1);
				temp.UnlockBits(mData2);
				temp2.UnlockBits(mData3);
				Utility.UnlockBits(sand, mData4);
				Utility.DisposeImage(ref temp);
				Utility.DisposeImage(ref temp2);
			}

			return ApplyBrush(srcImg, sand);
		}

		private unsafe Bitmap ApplySand(Bitmap srcImg)
		{
			// Works on a clone so the input is untouched. Every pixel's RGB is replaced and alpha
			// is left as it was.
			Bitmap bitmapImage = (Bitmap)srcImg.Clone();
			int w = bitmapImage.Width;
			int h = bitmapImage.Height;

			BitmapData bitmapData = Utility.LockBits(bitmapImage, w, h);
			int offset = bitmapData.Stride - w * 4;
			byte* p = (byte*)bitmapData.Scan0.ToPointer();

			HSL hsl1 = ColorSpaceConverter.RGB2HSL(info.Color1);
			HSL hsl2 = new HSL();
			RGB rgb = new RGB();
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++, p += 4)
				{
					// Hue is jittered around Color1's hue, and saturation is jittered in percent
					// units before the 0.01 scale.
					hsl2.H = hsl1.H + (-5 + (int)Utility.Rand(rand, 11));
					hsl2.S = (hsl1.S * 100 + (-6 + (int)Utility.Rand(rand, 13))) * 0.01;

					// 砂粒を灰色に近づける処理
					int rnd = Utility.Rand(rand, 200);
					// rnd picks a lightness style. Values 0 to 1 brighten by up to half the base
					// lightness and values 2 to 3 darken by as much. Values below 100 get a small
					// jitter and the rest a wider one, which scatters occasional light and dark
					// grains.
					if (rnd < 2)
						hsl2.L = (hsl1.L * 100 + Utility.Rand(rand, (int)(hsl1.L * 50))) * 0.01;
					else if (rnd < 4)
						hsl2.L = (hsl1.L * 100 + -Utility.Rand(rand, (int)(hsl1.L * 50))) * 0.01;
					else if (rnd < 100)
						hsl2.L = (hsl1.L * 100 + -5 + (int)Utility.Rand(rand, 9)) * 0.01;
					else
						hsl2.L = (hsl1.L * 100 + -11 + (int)Utility.Rand(rand, 19)) * 0.01;

					// Fills the rgb object allocated before the loop rather than creating one per
					// pixel.
					ColorSpaceConverter.HSL2RGB(hsl2, rgb);
					p[2] = rgb.Red;
					p[1] = rgb.Green;
					p[0] = rgb.Blue;
				}
				p += offset;
			}

			Utility.UnlockBits(bitmapImage, bitmapData);
			return bitmapImage;
		}

		private unsafe Bitmap ApplyNoise(Bitmap srcImg)
		{
			// Precision widens the lightness jitter below.
			int mp = info.Int1;
			Bitmap bitmapImage = (Bitmap)srcImg.Clone();
			int w = bitmapImage.Width;
			int h = bitmapImage.Height;

			BitmapData bitmapData = Utility.LockBits(bitmapImage, w, h);
			int offset = bitmapData.Stride - w * 4;
			byte* p = (byte*)bitmapData.Scan0.ToPointer();

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++, p += 4)
				{
					// The row above has already been processed in this pass, so copied colours can
					// carry down the image.
					if (Utility.Rand(rand, 100) > 50 && y > 0)
					{
						byte* tmp2 = p - bitmapData.Stride;
						p[2] = tmp2[2];
						p[1] = tmp2[1];
						p[0] = tmp2[0];
					}
					else if (Utility.Rand(rand, 100) > 50 && y < h - 1)
					{
						byte* tmp2 = p + bitmapData.Stride;
						p[2] = tmp2[2];
						p[1] = tmp2[1];
						p[0] = tmp2[0];
					}

					// The right neighbour is also unprocessed, and this copy can override one made
					// from above or below.
					if (Utility.Rand(rand, 100) > 50 && x < w - 1)
					{
						byte* tmp2 = p + 4;
						p[2] = tmp2[2];
						p[1] = tmp2[1];
						p[0] = tmp2[0];
					}

					if (Utility.Rand(rand, 100) > 30)
					{
						HSL hsl = ColorSpaceConverter.RGB2HSL(p[2], p[1], p[0]);
						hsl.H += -4 + (int)Utility.Rand(rand, 9);
						hsl.S = ((hsl.S * 100) + -6 + (int)Utility.Rand(rand, 13)) * 0.01f;
						// Pixels above 90% lightness are only darkened, by up to 2*mp percent.
						// Others get a spread that widens with mp, for example -10 plus a value
						// from Rand(rand, 21) at mp = 2.
						if ((hsl.L * 100) > 90)
						{
							hsl.L = ((hsl.L * 100) - Utility.Rand(rand, 2 * mp)) * 0.01f;
						}
						else
						{
							hsl.L = ((hsl.L * 100) + -8 - mp + (int)Utility.Rand(rand, 2 * mp + 17)) * 0.01f;
						}
						RGB rgb = ColorSpaceConverter.HSL2RGB(hsl);
						p[2] = rgb.Red;
						p[1] = rgb.Green;
						p[0] = rgb.Blue;
					}
				}
				p += offset;
			}

			Utility.UnlockBits(bitmapImage, bitmapData);

			return bitmapImage;
		}
	}
}
