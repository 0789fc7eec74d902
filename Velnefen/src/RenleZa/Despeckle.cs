using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Removes specks: a channel that differs from the median of its 3 x 3 neighbourhood by more
	/// than Int1 takes the median; smaller differences, and so edges and fine texture, are kept.
	/// </summary>
	public class Despeckle : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Despeckle;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Threshold, 20, 0, 255, LanguageItem.Threshold, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Despeckle());
		}

		public Despeckle()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int threshold = info.Int1;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			int[] values = new int[9];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int c = src[y * width + x];
					int result = c;
					for (int shift = 0; shift <= 16; shift += 8)
					{
						int k = 0;
						for (int j = -1; j <= 1; j++)
						{
							for (int i = -1; i <= 1; i++)
								values[k++] = (src[Math.Min(height - 1, Math.Max(0, y + j)) * width + Math.Min(width - 1, Math.Max(0, x + i))] >> shift) & 255;
						}
						Array.Sort(values);
						int v = (c >> shift) & 255;
						if (Math.Abs(v - values[4]) > threshold)
							result = (result & ~(255 << shift)) | (values[4] << shift);
					}
					dst[y * width + x] = result;
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
