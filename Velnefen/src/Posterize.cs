/*
 * Posterizes by rebuilding a 256-entry lookup table from info.Int1 at the start of every Apply,
 * then mapping red, green and blue of a 32-bit copy through it, leaving alpha unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	public class Posterize : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Posterize;
			info = new FilterInfo(effectType, true, false,
					new IntParameter(LanguageItem.DESC_Levels, 180,	1, 255, LanguageItem.Levels, "")
				);
		}
		public override IFilter Clone()
		{
			return info.Clone(new Posterize());
		}
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			// Presets run 12, 24, … 240 for index 0..19.
			this.info.Int1 = 12 + 12 * index;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		private byte[] lvs = new byte[256];

		public Posterize()
		{
			Init();
		}
		public Posterize(int levels)
		{
			Init();
			// Set after Init so it replaces the default of 180.
			info.Int1 = levels;
		}

		private void UpdateLevels()
		{
			// The step is l = 256 − Int1, so more levels mean finer steps, and each value rounds
			// to the nearest multiple of l, capped at 255, with exact halves rounding down. For
			// Int1 180, l is 76: 30 → 0, 40 → 76, 200 → 228. For Int1 255, l is 1 and the table is
			// the identity.
			int l = 256 - info.Int1;
			int i;
			for (i = 0; i < 256; i++)
			{
				if (i % l > l / 2)
					lvs[i] = (byte)Math.Min(255, l + i / l * l);
				else
					lvs[i] = (byte)(i / l * l);
			}
		}

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			UpdateLevels();

			int w = srcImg.Width;
			int h = srcImg.Height;
			Bitmap dstImage = (Bitmap)srcImg.Clone();

			BitmapData dstData = dstImage.LockBits(new Rectangle(0, 0, w, h),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int wb = dstData.Stride - w * 4;

			byte* pt = (byte*)dstData.Scan0.ToPointer();
			int x, y;
			for (y = 0; y < h; y++)
			{
				for (x = 0; x < w; x++, pt += 4)
				{
					pt[2] = lvs[pt[2]];
					pt[1] = lvs[pt[1]];
					pt[0] = lvs[pt[0]];
				}
				pt += wb;
			}

			dstImage.UnlockBits(dstData);

			return ApplyBrush(srcImg, dstImage);
		}

	}
}
