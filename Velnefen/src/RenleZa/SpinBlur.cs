using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Blurs round the centre (Int2, Int3 in percent of width and height): each pixel becomes
	/// the mean of the pixels on its circle arc over Int1 degrees, so the blur grows with the
	/// distance from the centre and the centre itself stays sharp.
	/// </summary>
	public class SpinBlur : Filter
	{
		public override void Init()
		{
			effectType = EffectType.SpinBlur;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Angle, 10, 0, 90, LanguageItem.Degrees, ""),
					new IntParameter(LanguageItem.Center, 50, 0, 100, LanguageItem.Horizontal, "%"),
					new IntParameter(LanguageItem.Center, 50, 0, 100, LanguageItem.Vertical, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new SpinBlur());
		}

		public SpinBlur()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			double cx = width * info.Int2 / 100.0, cy = height * info.Int3 / 100.0;
			double arc = info.Int1 * Math.PI / 180;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					double rx = x - cx, ry = y - cy;
					// About one sample per pixel of arc length, at least one.
					int n = Math.Max(1, Math.Min(200, (int)(arc * Math.Sqrt(rx * rx + ry * ry)) + 1));
					int sa = 0, sr = 0, sg = 0, sb = 0;
					for (int i = 0; i < n; i++)
					{
						double t = n == 1 ? 0 : arc * (i / (n - 1.0) - 0.5);
						double c = Math.Cos(t), s = Math.Sin(t);
						int px = Math.Min(width - 1, Math.Max(0, (int)Math.Round(cx + rx * c - ry * s)));
						int py = Math.Min(height - 1, Math.Max(0, (int)Math.Round(cy + rx * s + ry * c)));
						int v = src[py * width + px];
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
