/*
 * Implements a zoom blur filter. Init registers the effect type and three integer parameters: the
 * amount and the horizontal and vertical centre, all in percent. Apply reads these back as
 * info.Int1 to Int3. Apply copies the source into a 32-bit ARGB bitmap and loads its pixels into
 * an array. It averages, for each pixel, samples taken on the line towards the centre, writes the
 * averages back and passes the source and result to ApplyBrush. The constructor calls Init, and
 * Clone hands a fresh instance to info.Clone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Blurs towards the centre (Int2, Int3 in percent of width and height): each pixel becomes
	/// the mean of the pixels on the line from it towards the centre, over Int1 percent of the
	/// distance, as when zooming during the exposure.
	/// </summary>
	public class ZoomBlur : Filter
	{
		public override void Init()
		{
			effectType = EffectType.ZoomBlur;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Amount, 10, 0, 100, LanguageItem.Zoom, "%"),
					new IntParameter(LanguageItem.Center, 50, 0, 100, LanguageItem.Horizontal, "%"),
					new IntParameter(LanguageItem.Center, 50, 0, 100, LanguageItem.Vertical, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ZoomBlur());
		}

		public ZoomBlur()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			double cx = width * info.Int2 / 100.0, cy = height * info.Int3 / 100.0;
			double amount = info.Int1 / 100.0;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			// Reading from src and writing to dst keeps every average built from unblurred pixels.
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					double rx = x - cx, ry = y - cy;
					// The sample count grows with the distance times amount, plus one, clamped to
					// 1..200. For example, with amount 0.1 and a pixel 300 px from the centre,
					// (int)(0.1*300)+1 = 31 samples. At the centre or with amount 0, n is 1 and
					// the pixel keeps its value.
					int n = Math.Max(1, Math.Min(200, (int)(amount * Math.Sqrt(rx * rx + ry * ry)) + 1));
					int sa = 0, sr = 0, sg = 0, sb = 0;
					for (int i = 0; i < n; i++)
					{
						// f starts at 1, the pixel itself, and falls by amount/n per step. Sample
						// positions are rounded and clamped into the image.
						double f = 1 - amount * i / n;
						int v = src[Math.Min(height - 1, Math.Max(0, (int)Math.Round(cy + ry * f))) * width + Math.Min(width - 1, Math.Max(0, (int)Math.Round(cx + rx * f)))];
						sa += (v >> 24) & 255;
						sr += (v >> 16) & 255;
						sg += (v >> 8) & 255;
						sb += v & 255;
					}
					dst[y * width + x] = (sa / n << 24) | (sr / n << 16) | (sg / n << 8) | sb / n;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
