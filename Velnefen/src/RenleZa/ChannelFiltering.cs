/*
 * Works on a clone whose bytes are read in blue, green, red order, which is how Format32bppArgb
 * lays them out. Each colour byte is tested against its own range, and alpha is never touched. The
 * result goes through ApplyBrush with the source.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Keeps each channel only inside its range: red Int1..Int2, green Int3..Int4 and blue
	/// Int5..Int6. A channel level outside its range becomes 0.
	/// </summary>
	public class ChannelFiltering : Filter
	{
		public override void Init()
		{
			effectType = EffectType.ChannelFiltering;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Red, 100, 0, 255, LanguageItem.Min, ""),
					new IntParameter(LanguageItem.Red, 255, 0, 255, LanguageItem.Max, ""),
					new IntParameter(LanguageItem.Green, 0, 0, 255, LanguageItem.Min, ""),
					new IntParameter(LanguageItem.Green, 255, 0, 255, LanguageItem.Max, ""),
					new IntParameter(LanguageItem.Blue, 0, 0, 255, LanguageItem.Min, ""),
					new IntParameter(LanguageItem.Blue, 255, 0, 255, LanguageItem.Max, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ChannelFiltering());
		}

		public ChannelFiltering()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// min and max per byte: blue, green, red.
			int[] min = { info.Int5, info.Int3, info.Int1 };
			int[] max = { info.Int6, info.Int4, info.Int2 };
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					for (int c = 0; c < 3; c++)
					{
						// Both bounds are inclusive. With the default red range of 100..255, a red
						// of 99 becomes 0 while 100 stays. If a min is set above its max, that
						// channel is cleared everywhere.
						if (p[c] < min[c] || p[c] > max[c])
							p[c] = 0;
					}
				}
			}
			dstImg.UnlockBits(data);
			// The data must be unlocked first so the edited bytes are back in dstImg before it is
			// used.
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
