/*
 * Curves an image as if the sheet were bent along a circular arc. Apply derives a circle radius
 * from the radius percentage and the image size, and grows the canvas by the arc's sag. For each
 * output pixel it then samples the source row shifted by the sag at that column. Directions 2 and
 * 3 first turn a copy of the source a quarter turn and turn the result back at the end, so the
 * same column-based loop bends the other axis. Transparency decides whether the uncovered
 * background is Color1 opaque or Color1 with zero alpha.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
	public class BendImage : Filter
	{
		public override void Init()
		{
			base.effectType = EffectType.BENDED_PAPER;
			base.info.Initialize(base.effectType, false, false, true, new IntParameter(LanguageItem.radius, 12, 1, 100, LanguageItem.percent, ""), null, null, null, null, null, new BoolParameter(LanguageItem.TRANSPARENCY, true, LanguageItem.REPLACE_COLOR_BY_TRANSPARENT, true), null, null, null, null, null, new ColorParameter(LanguageItem.background_color, System.Drawing.Color.White, LanguageItem.REAL_COLOR, true), null, null, null, null, null, new ListParameter(LanguageItem.DIRECTION, 1, LanguageItem.use_filter, "", false, new LanguageItem[]
			{
				LanguageItem.top,
				LanguageItem.right,
				LanguageItem.right_up,
				LanguageItem.left_down
			}), null, null);
		}

		public override IFilter Clone()
		{
			return base.Clone(new BendImage());
		}

		public BendImage()
		{
			this.Init();
		}

		public BendImage(int radius, DirectionType directionType)
		{
			this.Init();
			base.info.Int1 = radius;
			base.info.List1 = (int)directionType;
		}

		public override int GetParamCount()
		{
			return 24;
		}

		public override void SetParam(int index)
		{
			// Covers all 24 presets: index % 6 gives radius 2..12 in steps of 2, and index / 6
			// gives direction 0..3. For example, index 13 gives radius 4 and direction 2.
			base.info.Int1 = 2 + 2 * (index % 6);
			base.info.List1 = index / 6;
		}

		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return string.Concat(new string[]
			{
				base.info.listPar[0].GetName(language),
				" = ",
				Utility.GetDirection(language, base.info.List1),
				", ",
				base.info.intPar[0].GetName(language),
				" = ",
				base.info.intPar[0].ToString()
			});
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap bitmap = srcImg;
			if (base.info.List1 == 2 || base.info.List1 == 3)
			{
				bitmap = (Bitmap)srcImg.Clone();
				bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			int width = bitmap.Width;
			int height = bitmap.Height;
			double num = (double)width / 2.0;
			// The radius is clamped to at least the half-width, so R² - x² stays non-negative for
			// every column. Example: for 400x300 at radius 12, 12*700/2/4 = 1050 with integer
			// division, and max(200, 1050) = 1050.
			double num2 = Math.Max(num, (double)(base.info.Int1 * (width + height) / 2 / 4));
			// This is the sag at the outer columns: 1050 - sqrt(1050² - 200²) ≈ 19.2, truncated to
			// 19, so the canvas becomes 319 rows tall.
			int num3 = (int)(num2 - Math.Sqrt(num2 * num2 - num * num));
			int num4 = width;
			int num5 = height + num3;
			Bitmap bitmap2;
			if (base.info.Bool1)
			{
				bitmap2 = MyImage.NewImage(srcImg, num4, num5, System.Drawing.Color.FromArgb(0, (int)base.info.Color1.R, (int)base.info.Color1.G, (int)base.info.Color1.B));
			}
			else
			{
				bitmap2 = MyImage.NewImage(srcImg, num4, num5, base.info.Color1);
			}
			BitmapData bitmapData = Utility.LockBits(bitmap2, num4, num5, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData2 = Utility.LockBits(bitmap, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int num6 = bitmapData.Stride - num4 * 4;
			byte* ptr = (byte*)bitmapData.Scan0.ToPointer();
			byte* ptr2 = (byte*)bitmapData2.Scan0.ToPointer();
			for (int i = 0; i < num5; i++)
			{
				for (int j = 0; j < num4; j++)
				{
					double num7 = Math.Abs((double)j - num);
					// This is the sag at this column: zero at the centre, rising to the
					// untruncated num3 at the edges.
					double num8 = num2 - Math.Sqrt(num2 * num2 - num7 * num7);
					// Directions 0 and 2 subtract the sag, so the edges drop by it and the centre
					// stays put. Directions 1 and 3 start num3 rows up and add the sag, so the
					// centre drops by num3 and the edges stay put.
					double num9 = (base.info.List1 == 0 || base.info.List1 == 2) ? ((double)i - num8) : ((double)(i - num3) + num8);
					if (num9 >= 0.0 && num9 < (double)height)
					{
						double num10 = (double)j;
						Filter.ClampBilinear(width, height, num10, num9, ptr, ptr2, bitmapData2.Stride);
						// Alpha is faded across the fractional first and last source rows to
						// soften the curved top and bottom edges.
						if (num9 < 1.0)
						{
							*((byte*)ptr + 3) = (byte)(num9 * (double)(*((byte*)ptr + 3)));
						}
						else if (num9 > (double)(height - 1) && num9 < (double)height)
						{
							*((byte*)ptr + 3) = (byte)(((double)height - num9) * (double)(*((byte*)ptr + 3)));
						}
					}
					ptr += 4;
				}
				// This skips the destination row padding; num6 is the destination stride minus 4
				// bytes per pixel.
				ptr += num6;
			}
			Utility.UnlockBits(bitmap2, bitmapData);
			Utility.UnlockBits(bitmap, bitmapData2);
			// Only the rotated case owns a copy. That copy is freed here, and the 270° turn undoes
			// the earlier 90°.
			if (base.info.List1 == 2 || base.info.List1 == 3)
			{
				Utility.DisposeImage(ref bitmap);
				bitmap2.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			return base.ApplyBrush(srcImg, bitmap2);
		}
	}
}
