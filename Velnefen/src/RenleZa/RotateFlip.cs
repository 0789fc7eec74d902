using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenleZa
{
	/// <summary>
	/// Rotates by a multiple of 90 degrees and/or flips, as the RotateFlipType given to the
	/// constructor says. A quarter turn swaps width and height.
	/// </summary>
	public class RotateFlip : Filter
	{
		private RotateFlipType rotateFlipType;

		public override void Init()
		{
			switch (rotateFlipType)
			{
				case RotateFlipType.RotateNoneFlipX: effectType = EffectType.FlipX; break;
				case RotateFlipType.Rotate180FlipX: effectType = EffectType.FlipY; break;
				case RotateFlipType.Rotate180FlipNone: effectType = EffectType.Rotate180; break;
				case RotateFlipType.Rotate270FlipNone: effectType = EffectType.Rotate270; break;
				default: effectType = EffectType.Rotate90; break;
			}
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new RotateFlip(rotateFlipType));
		}

		public RotateFlip(RotateFlipType rotateFlipType)
		{
			this.rotateFlipType = rotateFlipType;
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// The type is a number of clockwise quarter turns (0..3) plus 4 for a horizontal
			// flip after the turn. The pixels are moved here rather than by Bitmap.RotateFlip,
			// whose vertical flip leaves some bitmaps unchanged under Mono.
			int turns = (int)rotateFlipType & 3;
			bool flipX = ((int)rotateFlipType & 4) != 0;
			Bitmap img = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = img.Width, height = img.Height;
			int newWidth = turns % 2 == 0 ? width : height, newHeight = turns % 2 == 0 ? height : width;
			BitmapData data = img.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int[] src = new int[width * height];
			Marshal.Copy(data.Scan0, src, 0, src.Length);
			img.UnlockBits(data);
			img.Dispose();
			int[] dst = new int[src.Length];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int nx, ny;
					switch (turns)
					{
						case 1: nx = height - 1 - y; ny = x; break;
						case 2: nx = width - 1 - x; ny = height - 1 - y; break;
						case 3: nx = y; ny = width - 1 - x; break;
						default: nx = x; ny = y; break;
					}
					if (flipX)
						nx = newWidth - 1 - nx;
					dst[ny * newWidth + nx] = src[y * width + x];
				}
			}
			Bitmap dstImg = MyImage.NewImage(srcImg, newWidth, newHeight);
			data = dstImg.LockBits(new Rectangle(0, 0, newWidth, newHeight), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(dst, 0, data.Scan0, dst.Length);
			dstImg.UnlockBits(data);
			return dstImg;
		}
	}
}
