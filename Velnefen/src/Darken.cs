/*
 * Scales the red, green and blue bytes of a copy of the image by the percentage in info.Int1 and
 * leaves alpha as it is. Init builds the single 0 to 100 parameter, and both constructors call it
 * before any percentage is stored.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	public class Darken : Filter
	{
		public override void Init()
		{
            effectType = EffectType.Darken;
            info = new FilterInfo(effectType, false, false,
                new IntParameter(LanguageItem.Null, 100, min: 0, max: 100, paramDescription: LanguageItem.Strength, unit: "%"));
        }

        public override IFilter Clone() => info.Clone(new Darken());


		public Darken() => Init();
		public Darken(int percentage)
		{
            Init();
            info.Int1 = percentage;
        }


		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			Bitmap result = (Bitmap)srcImg.Clone();

			// At full strength the copy is returned without being locked or changed.
			if (info.Int1 == 100)
				return result;

			int width = result.Width, height = result.Height;

			BitmapData data = result.LockBits(new Rectangle(0, 0, width, height),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			// Padding bytes at the end of each row, skipped after the row's last pixel.
			int c1 = data.Stride - width * 4;

			byte* ptr = (byte*)data.Scan0.ToPointer();
			



			for (int y = 0, loopX = 0; y < height; ++y)
			{
				loopX = 0;

				while (loopX < width)
				{
				    // Each byte becomes Int1 * value / 100, so at 60 a value of 200 becomes 120.
				    // Math.Min caps the result at 255 when the percentage is above 100.
				    ptr[2] = (byte)Math.Min(255, info.Int1 * ptr[2] / 100);
				    ptr[1] = (byte)Math.Min(255, info.Int1 * ptr[1] / 100);
				    ptr[0] = (byte)Math.Min(255, info.Int1 * ptr[0] / 100);
					
					
					++loopX;
				    ptr += 4;
				}

				ptr += c1;
			}



			result.UnlockBits(data);

			return result;
		}




    }
}
