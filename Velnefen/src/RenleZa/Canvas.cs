using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Canvas weave: threads four pixels wide cross in blocks, shaded from Color2 (top of a
	/// thread) to Color1 (its sides). The image is multiplied by that texture relative to Color2,
	/// so an image filled with Color2 becomes the plain canvas.
	/// </summary>
	public class Canvas : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Canvas;
			info = new FilterInfo(effectType, false, false, new ColorParameter(Color.FromArgb(200, 195, 185)), new ColorParameter(Color.White), null, null, null);
		}

		public Canvas()
		{
			Init();
		}

		public override IFilter Clone()
		{
			return info.Clone(new Canvas());
		}

		/// <summary>
		/// Thread shading at (x, y): 0 on top of a thread, 1 between threads.
		/// </summary>
		public static double Weave(int x, int y)
		{
			bool horizontal = ((x / 4) + (y / 4)) % 2 == 0;
			int t = horizontal ? y % 4 : x % 4;
			return (1 - Math.Cos(2 * Math.PI * (t + 0.5) / 4)) / 2;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			Color c1 = info.Color1, c2 = info.Color2;
			Random r = new Random(1);
			Bitmap dstImg = MyImage.Clone(srcImg);
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0.ToPointer() + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					double w = Math.Min(1, Weave(x, y) + r.NextDouble() * 0.15);
					p[2] = Mix(p[2], c2.R, c1.R, w);
					p[1] = Mix(p[1], c2.G, c1.G, w);
					p[0] = Mix(p[0], c2.B, c1.B, w);
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}

		private static byte Mix(byte value, int light, int dark, double w)
		{
			double tint = light + (dark - light) * w;
			return (byte)Math.Min(255, value * tint / Math.Max(1, light));
		}
	}
}
