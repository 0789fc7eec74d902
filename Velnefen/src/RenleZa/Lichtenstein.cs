using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ColorSpace;

namespace RenleZa
{
	/// <summary>
	/// Comic print in the manner of Lichtenstein: every pixel takes the nearest of black, white
	/// and the print colours Color1..Color3; areas of a print colour are printed as Ben-Day dots
	/// (a dot grid of Int1 pixels on white); the outlines of the image (spread at least Int2) are
	/// drawn in black.
	/// </summary>
	public class Lichtenstein : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Lichtenstein;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 6, 3, 40, LanguageItem.Dots, "px"),
					new IntParameter(LanguageItem.Threshold, 60, 0, 255, LanguageItem.Edge, "") },
				(BoolParameter[])null,
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color1, Color.FromArgb(230, 30, 40), LanguageItem.Red),
					new ColorParameter(LanguageItem.Color2, Color.FromArgb(250, 215, 0), LanguageItem.Yellow),
					new ColorParameter(LanguageItem.Color3, Color.FromArgb(30, 90, 200), LanguageItem.Blue) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Lichtenstein());
		}

		public Lichtenstein()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int cell = Math.Max(3, info.Int1), edge = info.Int2;
			Color[] palette = { Color.Black, Color.White, info.Color1, info.Color2, info.Color3 };
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			int[] dst = new int[src.Length];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			int[] grey = new int[src.Length];
			for (int i = 0; i < src.Length; i++)
				grey[i] = (299 * ((src[i] >> 16) & 255) + 587 * ((src[i] >> 8) & 255) + 114 * (src[i] & 255)) / 1000;
			double radius2 = cell * cell * 0.16;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = y * width + x;
					int spread = Math.Abs(grey[i] - grey[y * width + Math.Min(width - 1, x + 1)]) + Math.Abs(grey[i] - grey[Math.Min(height - 1, y + 1) * width + x]);
					Color c = spread >= edge && edge > 0 ? Color.Black : MyColor.GetNearestColor(palette, Color.FromArgb(src[i]));
					if (c != Color.Black && c != Color.White)
					{
						// Ben-Day dots: only the round dot in the middle of each cell is printed.
						double dx = x % cell - cell / 2.0 + 0.5, dy = y % cell - cell / 2.0 + 0.5;
						if (dx * dx + dy * dy > radius2)
							c = Color.White;
					}
					dst[i] = (src[i] & unchecked((int)0xFF000000)) | (c.ToArgb() & 0xFFFFFF);
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
