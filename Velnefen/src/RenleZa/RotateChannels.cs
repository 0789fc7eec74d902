using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Turns the colours round the grey axis. RotateChannels0 swaps the channels in a ring (red
	/// takes green, green takes blue, blue takes red). The Blue variants turn every colour by
	/// their number of sixteenths of the colour circle (3: 67.5 degrees, 8: half a turn...),
	/// which keeps greys grey.
	/// </summary>
	public class RotateChannels : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new RotateChannels(effectType));
		}

		public RotateChannels(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			int steps;
			switch (effectType)
			{
				case EffectType.RotateChannels3Blue: steps = 3; break;
				case EffectType.RotateChannels8Blue: steps = 8; break;
				case EffectType.RotateChannels9Blue: steps = 9; break;
				case EffectType.RotateChannels12Blue: steps = 12; break;
				case EffectType.RotateChannels15Blue: steps = 15; break;
				default: steps = 0; break;
			}
			// Rotation about (1,1,1): m = cos*I + (1-cos)/3*J + sin/sqrt(3)*K.
			double a = steps * Math.PI / 8, c = Math.Cos(a), s = Math.Sin(a) / Math.Sqrt(3), t = (1 - c) / 3;
			double m0 = c + t, m1 = t - s, m2 = t + s;

			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					int r = p[2], g = p[1], b = p[0];
					if (steps == 0)
					{
						p[2] = (byte)g;
						p[1] = (byte)b;
						p[0] = (byte)r;
					}
					else
					{
						p[2] = Clamp(m0 * r + m1 * g + m2 * b);
						p[1] = Clamp(m2 * r + m0 * g + m1 * b);
						p[0] = Clamp(m1 * r + m2 * g + m0 * b);
					}
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}

		private static byte Clamp(double v)
		{
			return (byte)(v < 0 ? 0 : v > 255 ? 255 : (int)(v + 0.5));
		}
	}
}
