using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Draws the outlines of the image as dark lines on white: the darkness of a pixel is the
	/// spread between the lightest and darkest grey within Int1 pixels of it, times Int2 / 40.
	/// A flat image gives plain white.
	/// </summary>
	public class Outline : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Outline;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Radius, 4, 1, 20, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Intensity, 40, 1, 100, LanguageItem.Intensity, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Outline());
		}

		public Outline()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int r = Math.Max(1, info.Int1), spread = info.Int2;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			int[] grey = new int[src.Length];
			for (int i = 0; i < src.Length; i++)
				grey[i] = (299 * ((src[i] >> 16) & 255) + 587 * ((src[i] >> 8) & 255) + 114 * (src[i] & 255)) / 1000;
			// Minimum and maximum over the square, rows first and then columns.
			int[] rowMin = new int[src.Length], rowMax = new int[src.Length];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int min = 255, max = 0;
					for (int i = Math.Max(0, x - r); i <= Math.Min(width - 1, x + r); i++)
					{
						min = Math.Min(min, grey[y * width + i]);
						max = Math.Max(max, grey[y * width + i]);
					}
					rowMin[y * width + x] = min;
					rowMax[y * width + x] = max;
				}
			}
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int min = 255, max = 0;
					for (int j = Math.Max(0, y - r); j <= Math.Min(height - 1, y + r); j++)
					{
						min = Math.Min(min, rowMin[j * width + x]);
						max = Math.Max(max, rowMax[j * width + x]);
					}
					int v = 255 - Math.Min(255, (max - min) * spread / 40);
					src[y * width + x] = (src[y * width + x] & unchecked((int)0xFF000000)) | (v << 16) | (v << 8) | v;
				}
			}
			Marshal.Copy(src, 0, data.Scan0, src.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
