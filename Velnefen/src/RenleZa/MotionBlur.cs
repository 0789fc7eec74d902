/*
 * Blurs each pixel along a line by averaging samples at offsets that are computed once from the
 * angle and distance. The image is cloned to 32bpp ARGB and copied into an int array. Each output
 * pixel is the per-channel mean of those samples, and the result is written back before ApplyBrush
 * combines source and result.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Blurs along a straight line: each pixel becomes the mean of Int2 + 1 pixels on a line of
	/// length Int2 through it at Int1 degrees (0 is horizontal, 90 vertical). Samples past the
	/// border take the nearest edge pixel, so a flat image stays flat.
	/// </summary>
	public class MotionBlur : Filter
	{
		public override void Init()
		{
			effectType = EffectType.MotionBlur;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Angle, 0, 0, 360, LanguageItem.Degrees, ""),
					new IntParameter(LanguageItem.Distance, 10, 1, 200, LanguageItem.Pixels, "px") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new MotionBlur());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Preset index 0..19 gives distances 5, 10, and so on up to 100.
			info.Int2 = 5 + 5 * index;
		}

		public override string GetParamName(int language, int index)
		{
			// Naming a preset sets Int2 on this filter as a side effect.
			SetParam(index);
			return info.Text(language, 2);
		}

		public MotionBlur()
		{
			Init();
		}

		public MotionBlur(int distance, int angle)
		{
			Init();
			info.Int1 = angle;
			info.Int2 = distance;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int distance = Math.Max(0, info.Int2);
			double a = info.Int1 * Math.PI / 180;
			int[] dx = new int[distance + 1], dy = new int[distance + 1];
			for (int i = 0; i <= distance; i++)
			{
				// Offsets are centred on the pixel. Distance 4 at 90 degrees gives dy -2..2 and dx
				// 0. With an odd distance, halves round to even, so distance 1 at 0 degrees gives
				// dx 0 and 0.
				double t = i - distance / 2.0;
				dx[i] = (int)Math.Round(t * Math.Cos(a));
				dy[i] = (int)Math.Round(t * Math.Sin(a));
			}

			// At 32bpp the stride equals width*4, so one int per pixel matches the locked rows.
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int sa = 0, sr = 0, sg = 0, sb = 0;
					for (int i = 0; i <= distance; i++)
					{
						// Clamping both coordinates reuses edge pixels for samples outside the
						// image.
						int c = src[Math.Min(height - 1, Math.Max(0, y + dy[i])) * width + Math.Min(width - 1, Math.Max(0, x + dx[i]))];
						sa += (c >> 24) & 255;
						sr += (c >> 16) & 255;
						sg += (c >> 8) & 255;
						sb += c & 255;
					}
					int n = distance + 1;
					dst[y * width + x] = (sa / n << 24) | (sr / n << 16) | (sg / n << 8) | sb / n;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
