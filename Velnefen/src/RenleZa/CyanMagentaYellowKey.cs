using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Adds or removes cyan (Int1), magenta (Int2), yellow (Int3) and black (Int4) by a percentage
	/// from -100 to 100. More cyan takes red away, more magenta green, more yellow blue, and more
	/// black darkens all three; a negative value does the opposite.
	/// </summary>
	public class CyanMagentaYellowKey : Filter
	{
		public override void Init()
		{
			effectType = EffectType.CyanMagentaYellowKey;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Cyan, 0, -100, 100, LanguageItem.Cyan, "%"),
					new IntParameter(LanguageItem.Magenta, 0, -100, 100, LanguageItem.Magenta, "%"),
					new IntParameter(LanguageItem.Yellow, 0, -100, 100, LanguageItem.Yellow, "%"),
					new IntParameter(LanguageItem.Black, 0, -100, 100, LanguageItem.Black, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new CyanMagentaYellowKey());
		}

		public CyanMagentaYellowKey()
		{
			Init();
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			// Adding ink lowers its opposite light, so each table is the red/green/blue move with
			// the sign turned round.
			byte[] red = RedGreenBlue.Table(-info.Int1), green = RedGreenBlue.Table(-info.Int2);
			byte[] blue = RedGreenBlue.Table(-info.Int3), key = RedGreenBlue.Table(-info.Int4);

			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					p[2] = key[red[p[2]]];
					p[1] = key[green[p[1]]];
					p[0] = key[blue[p[0]]];
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
