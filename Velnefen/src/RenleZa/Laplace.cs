using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Laplace edge detector: the grey level minus the mean of its four neighbours, times four,
	/// as a grey image (bright edges on black). When invert is on, as it is by default, the
	/// result is turned round: dark edges on white.
	/// </summary>
	public class Laplace : Filter
	{
		private bool invert;

		public override void Init()
		{
			effectType = EffectType.Laplace;
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Laplace(invert));
		}

		public Laplace()
			: this(true)
		{
		}

		public Laplace(bool invert)
		{
			this.invert = invert;
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] grey = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			for (int i = 0; i < src.Length; i++)
				grey[i] = (299 * ((src[i] >> 16) & 255) + 587 * ((src[i] >> 8) & 255) + 114 * (src[i] & 255)) / 1000;
			for (int y = 0; y < height; y++)
			{
				int up = Math.Max(0, y - 1) * width, down = Math.Min(height - 1, y + 1) * width, row = y * width;
				for (int x = 0; x < width; x++)
				{
					int v = Math.Abs(4 * grey[row + x] - grey[up + x] - grey[down + x] - grey[row + Math.Max(0, x - 1)] - grey[row + Math.Min(width - 1, x + 1)]);
					v = Math.Min(255, v);
					if (invert)
						v = 255 - v;
					src[row + x] = (src[row + x] & unchecked((int)0xFF000000)) | (v << 16) | (v << 8) | v;
				}
			}
			Marshal.Copy(src, 0, data.Scan0, src.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
