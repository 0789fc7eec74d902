using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Moves red (Int1), green (Int2) and blue (Int3), and all three together (Int4), by a
	/// percentage from -100 to 100. A positive value moves the level that part of the way to 255,
	/// a negative value that part of the way to 0: red -100 removes red, red 50 turns 100 into 178.
	/// </summary>
	public class RedGreenBlue : Filter
	{
		public override void Init()
		{
			effectType = EffectType.RedGreenBlue;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Red, 0, -100, 100, LanguageItem.Red, "%"),
					new IntParameter(LanguageItem.Green, 0, -100, 100, LanguageItem.Green, "%"),
					new IntParameter(LanguageItem.Blue, 0, -100, 100, LanguageItem.Blue, "%"),
					new IntParameter(LanguageItem.Brightness, 0, -100, 100, LanguageItem.Brightness, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new RedGreenBlue());
		}

		public RedGreenBlue()
		{
			Init();
		}

		public RedGreenBlue(int red, int green, int blue)
		{
			Init();
			info.Int1 = red;
			info.Int2 = green;
			info.Int3 = blue;
		}

		public RedGreenBlue(int red, int green, int blue, int brightness)
			: this(red, green, blue)
		{
			info.Int4 = brightness;
		}

		/// <summary>
		/// Level table for a move of percent (-100..100).
		/// </summary>
		internal static byte[] Table(int percent)
		{
			byte[] table = new byte[256];
			for (int i = 0; i < 256; i++)
				table[i] = (byte)(percent >= 0 ? i + (255 - i) * percent / 100 : i + i * percent / 100);
			return table;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			byte[] all = Table(info.Int4);
			byte[] red = Table(info.Int1), green = Table(info.Int2), blue = Table(info.Int3);

			Bitmap dstImg = (Bitmap)srcImg.Clone();
			int width = dstImg.Width;
			int height = dstImg.Height;
			BitmapData data = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
			{
				byte* p = (byte*)data.Scan0 + y * data.Stride;
				for (int x = 0; x < width; x++, p += 4)
				{
					p[2] = all[red[p[2]]];
					p[1] = all[green[p[1]]];
					p[0] = all[blue[p[0]]];
				}
			}
			dstImg.UnlockBits(data);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
