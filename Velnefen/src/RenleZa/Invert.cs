/*
 * Produces an inverted copy of the bitmap by editing its locked 32bpp ARGB pixels row by row, then
 * passes the source and the copy to ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Inverts red, green and blue (255 - value); alpha is kept, so applying it twice gives the
	/// source back.
	/// </summary>
	public class Invert : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Invert;
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Invert());
		}

		public Invert()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// The source is left untouched because ApplyBrush needs it alongside the result.
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				// Each row starts from Stride, so any row padding is skipped.
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					// Bytes are stored blue, green, red; p[3] is alpha.
					p[0] = (byte)(255 - p[0]);
					p[1] = (byte)(255 - p[1]);
					p[2] = (byte)(255 - p[2]);
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
