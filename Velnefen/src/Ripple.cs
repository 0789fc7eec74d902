/*
 * Warps the image with a radial ripple around its centre. For each output pixel, the distance from
 * the centre feeds a sine term scaled by a wavelength taken from Int1. That gives a shrink factor
 * of at most 1 for the sample position, and ClampBicubic is called with the sample coordinates,
 * the output pointer and the source row stride. The result goes through ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	// ******************************************************************
	public class Ripple: Filter
	{
		public override void Init()
		{
			effectType	= EffectType.Ripple;
			// Force ranges from 1 to 100, and it is divided by 10 to give the wavelength used in
			// Apply.
			info		= new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Force, 20, 1, 100, LanguageItem.Wave, ""));
		}

		// ------------------------------------------------------------------
		public override IFilter Clone()
		{
			return info.Clone(new Ripple());
		}

		// ---------------------------------------------------------
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			// Presets 0..19 map to Int1 values 1..20, which is a wavelength from 0.1 to 2.0.
			info.Int1 = 1 + index;
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		// ------------------------------------------------------------------
		public Ripple()
		{
			Init();
		}

		// ************************************************************************
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width	= srcImg.Width;
			int height	= srcImg.Height;
			int x, y;
			double xorg, yorg;
			double dx, dy, t, d, scale;
			double centreX	= width / 2.0f;
			double centreY	= height / 2.0f;
			double wavelength = info.Int1 / 10.0;

			Bitmap dstImg = (Bitmap)srcImg.Clone();

			// prepare image data
			BitmapData dstData  = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData  = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int scanlineSrc     = srcData.Stride;
			int offset          = scanlineSrc - width * 4;

			unsafe
			{
				byte * pixelSrc     = (byte *)srcData.Scan0.ToPointer();
				byte * dst          = (byte *)dstData.Scan0.ToPointer();

				for (y = 0; y < height; y ++)
				{
					yorg = y - centreY;

					for (x = 0; x < width; x ++)
					{
						xorg = x - centreX;

						// Adding 1 keeps the distance above zero, so the division t/d below is
						// defined even at the exact centre.
						d = 1.0 + MyMath.Pythagoras(xorg, yorg);
						if (d < wavelength) d = wavelength;
						// Worked example with Int1 20 (wavelength 2) and a pixel 9 from the
						// centre: d = 10, t = 10 + 2*sin(5) ≈ 8.08, scale ≈ 0.81, so the sample
						// comes from 81% of the way out.
						t = d + wavelength * Math.Sin(d / wavelength);
						// The scale is capped at 1, so samples are only pulled toward the centre
						// and never pushed out.
						scale = Math.Min(1.0, Math.Abs(t / d));

						dx = centreX + xorg * scale;
						// A sample position outside the image falls back to the pixel's own
						// coordinate on that axis.
						if (dx < 0 || dx >= width)
							dx = x;
						dy = centreY + yorg * scale;
						if (dy < 0 || dy >= height)
							dy = y;

						ClampBicubic(width, height, dx, dy, dst, pixelSrc, scanlineSrc);

						dst		+= offset;
						dst		+= 4;
					} // end for
				} // end for
			}

			dstImg.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);

			// *********************************************************
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
