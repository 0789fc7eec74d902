using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Colour filter chosen by the effect type: the red, green or blue filter keeps only that
	/// channel, the cyan, magenta or yellow filter removes the opposite channel (red, green or
	/// blue). Bytes, Floats and Colors are red, green and blue; Halfword, Oddword and Colorword
	/// are cyan, magenta and yellow.
	/// </summary>
	public class ChannelFilter : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, true, false, true);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ChannelFilter(effectType));
		}

		public ChannelFilter(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// keep[i] is true for each byte (blue, green, red) that stays.
			bool[] keep;
			switch (effectType)
			{
				case EffectType.Bytes: keep = new bool[] { false, false, true }; break;
				case EffectType.Floats: keep = new bool[] { false, true, false }; break;
				case EffectType.Colors: keep = new bool[] { true, false, false }; break;
				case EffectType.Halfword: keep = new bool[] { true, true, false }; break;
				case EffectType.Oddword: keep = new bool[] { true, false, true }; break;
				default: keep = new bool[] { false, true, true }; break;
			}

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
						if (!keep[c]) p[c] = 0;
					}
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
