using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Gamma curve on red, green and blue. Int1 is the gamma times 100: each level becomes
	/// 255 * (level / 255) ^ (100 / Int1), so 100 leaves the image as it is, values above 100
	/// brighten the midtones and values below 100 darken them.
	/// </summary>
	public class GammaCorrection : Filter
	{
		public override void Init()
		{
			effectType = EffectType.GammaCorrection;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Gamma, 100, 10, 500, LanguageItem.Gamma, "") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new GammaCorrection());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// 20 presets from 25 to 500 in steps of 25.
			info.Int1 = 25 + 25 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public GammaCorrection()
		{
			Init();
		}

		public GammaCorrection(int gamma)
		{
			Init();
			info.Int1 = gamma;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			byte[] table = new byte[256];
			double exponent = 100.0 / Math.Max(1, info.Int1);
			for (int i = 0; i < 256; i++)
				table[i] = (byte)Math.Min(255, (int)(Math.Pow(i / 255.0, exponent) * 255 + 0.5));

			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					p[0] = table[p[0]];
					p[1] = table[p[1]];
					p[2] = table[p[2]];
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
