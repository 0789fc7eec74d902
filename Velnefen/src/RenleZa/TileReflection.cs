using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Tile reflection: a grid of Int1-pixel tiles, turned by Int2 degrees, lies over the image;
	/// inside each tile the image is mirrored through the tile centre, as if each tile were a
	/// small reflecting glass.
	/// </summary>
	public class TileReflection : Filter
	{
		public override void Init()
		{
			effectType = EffectType.TileReflection;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 40, 4, 400, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Angle, 30, -90, 90, LanguageItem.Degrees, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new TileReflection());
		}

		public TileReflection()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int size = Math.Max(2, info.Int1);
			double a = info.Int2 * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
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
					// Grid coordinates (u, v); the local offset from the tile centre is turned
					// round, which mirrors the tile through its centre.
					double u = x * cos + y * sin, v = -x * sin + y * cos;
					double du = u - (Math.Floor(u / size) + 0.5) * size, dv = v - (Math.Floor(v / size) + 0.5) * size;
					double sx = x - 2 * (du * cos - dv * sin), sy = y - 2 * (du * sin + dv * cos);
					int ix = Math.Min(width - 1, Math.Max(0, (int)Math.Round(sx)));
					int iy = Math.Min(height - 1, Math.Max(0, (int)Math.Round(sy)));
					dst[y * width + x] = src[iy * width + ix];
				}
			}
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
