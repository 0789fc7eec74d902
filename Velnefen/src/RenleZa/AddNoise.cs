using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Adds random noise. Int1 is the strength: each channel moves by up to Int1 * 255 / 400 up
	/// or down (400 gives the full range). With Bool1 the noise is monochrome, the same move for
	/// all three channels of a pixel, else each channel gets its own.
	/// </summary>
	public class AddNoise : Filter
	{
		public override void Init()
		{
			effectType = EffectType.AddNoise;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Noise, 50, 0, 400, LanguageItem.Amount, "%") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Monochromatic, false, LanguageItem.Monochromatic) },
				(ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new AddNoise());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			info.Int1 = 10 + 10 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public AddNoise()
		{
			Init();
		}

		public AddNoise(int amount, bool monochrome)
		{
			Init();
			info.Int1 = amount;
			info.Bool1 = monochrome;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int range = info.Int1 * 255 / 400;
			bool mono = info.Bool1;
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					int n = rand.Next(-range, range + 1);
					for (int c = 0; c < 3; c++)
					{
						if (!mono && c > 0)
							n = rand.Next(-range, range + 1);
						p[c] = (byte)Math.Min(255, Math.Max(0, p[c] + n));
					}
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
