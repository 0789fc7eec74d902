using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Floyd-Steinberg dithering of each colour channel to Int1 levels (2 gives the eight pure
	/// colours). The error of each pixel goes 7/16 right, 3/16 down left, 5/16 down and 1/16 down
	/// right. FSDitheringRandom adds a little random noise to every threshold, which breaks up
	/// the regular patterns on flat areas.
	/// </summary>
	public class Dithering : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Levels, 2, 2, 16, LanguageItem.Levels, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Dithering(effectType));
		}

		public Dithering(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int levels = Math.Max(2, info.Int1);
			double step = 255.0 / (levels - 1);
			bool random = effectType == EffectType.FSDitheringRandom;
			Bitmap dstImg = MyImage.Clone(srcImg, PixelFormat.Format32bppArgb);
			int width = dstImg.Width;
			int height = dstImg.Height;
			// Error rows of the current and the next line, per channel, one pixel of margin.
			double[,] cur = new double[width + 2, 3], next = new double[width + 2, 3];
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					for (int c = 0; c < 3; c++)
					{
						double v = p[c] + cur[x + 1, c];
						double jitter = random ? (rand.NextDouble() - 0.5) * step / 2 : 0;
						int q = (int)Math.Round(Math.Min(levels - 1, Math.Max(0, (v + jitter) / step)));
						double output = q * step;
						double error = v - output;
						p[c] = (byte)Math.Round(output);
						cur[x + 2, c] += error * 7 / 16;
						next[x, c] += error * 3 / 16;
						next[x + 1, c] += error * 5 / 16;
						next[x + 2, c] += error / 16;
					}
				}
				double[,] t = cur;
				cur = next;
				next = t;
				Array.Clear(next, 0, next.Length);
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
