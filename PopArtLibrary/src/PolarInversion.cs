using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>Polar inversion</summary>
public class PolarInversion : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.PolarInversion4;
		info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.strength, 100, -200, 200, LanguageItem.nr, ""));
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new PolarInversion());
	}

	/// <summary>Return the num of parameters (values) for this filter</summary>
	/// <returns></returns>
	public override int GetParamCount()
	{
		// Forty preview steps; SetParam maps index 0..39 to strength -200..190 in steps of 10.
		return 40;
	}

	/// <summary>Indicates parameter which should param as main parameter in processing</summary>
	public override int GetParamMainIndex()
	{
		// Index 30 maps to strength 100, the default.
		return 30;
	}

	/// <summary>Set single param </summary>
	/// <param name="index">index</param>
	public override void SetParam(int index)
	{
		info.Int1 = -200 + 10 * index;
	}

	/// <summary>Return name of single param</summary>
	/// <param name="language">optional param - langauge code from config</param>
	/// <param name="index">If want first param - index = 0</param>
	/// <returns></returns>
	public override string GetParamName(int language, int index)
	{
		// Sets Int1 as a side effect, so the filter keeps the value of the last index named.
		SetParam(index);
		return info.TextInt1(language, 1);
	}

	/// <summary>Empty - strength = 100</summary>
	public PolarInversion()
	{
		Init();
	}

	/// <summary>Constructor</summary>
	/// <param name="amount"></param>
	public PolarInversion(int amount)
	{
		Init();
		info.Int1 = amount;
	}

	/// <summary>Apply</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public unsafe override Bitmap Apply(Bitmap srcImg)
	{
		// dimension
		int w = srcImg.Width;
		int h = srcImg.Height;

		// image half-size
		float w2 = w / 2f;
		float h2 = h / 2f;

		// Image radius
		float radius = System.Math.Min(w2, h2);
		float radius2 = radius * radius;

		// Inversion strength
		float strength = info.Int1 / 100f;

		// Change these variables to alter the rendering quality and style
		int detail = 3;
		// Ten sample points per output pixel: detail * detail + 1 with detail 3.
		int subPixelCount = detail * detail + 1;

		// Oversampling coordinates
		PointF[] subPixel = new PointF[subPixelCount];

		// iterate, set subpixel positions of oversampling grid
		for (int i = 0; i < subPixelCount; i++)
		{
			// individual pixel size gets divided into detail^2 = number of actual color samples per pixel
			double chunk = (i * detail) / (double)subPixelCount;
			double chunk2 = i / (double)subPixelCount;

			// positions for actual sample points
			double x = chunk - (int)chunk;
			double y = chunk2;

			// The points spread over the unit pixel: i = 0 gives (0, 0), i = 1 gives (0.3, 0.1), i
			// = 4 gives (0.2, 0.4).
			subPixel[i] = new PointF((float)x, (float)y);
		}

		// Output goes into a copy, so reads from srcImg only ever see unmodified pixels.
		Bitmap bmSrc = (Bitmap)srcImg.Clone();
		// Lock bitmaps
		BitmapData dstData = Utility.LockBits(bmSrc, w, h);
		BitmapData srcData = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);

		// Padding at the end of each row; the pointer steps assume 4 bytes per pixel.
		int offset = srcData.Stride - w * 4;

		byte* src = (byte*)(srcData.Scan0.ToPointer());
		byte* srcOrg = src;
		byte* dst = (byte*)(dstData.Scan0.ToPointer());

		// For each line
		for (int y = 0; y < h; y++)
		{
			// Scanlines
			float dy = y - h2;     // dy to center

			// For each column
			for (int x = 0; x < w; x++, src += 4, dst += 4)
			{
				// Accumulate r,g,b from coordinate pixel samples
				float totalB = 0;
				float totalG = 0;
				float totalR = 0;

				float dx = x - w2; // dx to center

				// Accumulate color from all supersample points
				foreach (PointF p in subPixel)
				{
					float newx = dx + p.X;
					float newy = dy - p.Y;

					// Blends identity (strength 0, zoom 1) with full inversion (strength 1,
					// distance r maps to radius² / r). At distance equal to radius the zoom is 1
					// for any strength, so that circle stays fixed. Example: radius 100, r 50,
					// strength 1 gives zoom 4 and a source 200 from the centre.
					float zoomSquare = 1f * (1f - strength) + radius2 / (newx * newx + newy * newy) * strength;

					// get src coordinates
					int srcX = (int)(newx * zoomSquare + w2) % w;
					// C# % keeps the sign of the dividend, so negative results are moved into
					// range below by adding the size; -3 becomes w - 3.
					int srcY = (int)(newy * zoomSquare + h2) % h;

					// Wrap around
					if (srcX < 0)
						srcX = w + srcX;
					if (srcY < 0)
						srcY = h + srcY;

					// Get +x and +y pixels for interpolation
					float dx1 = (newx * zoomSquare + w2) - (float)System.Math.Floor(newx * zoomSquare + w2);
					// Fractional parts become the bilinear weights of the right and lower
					// neighbours.
					float dy1 = (newy * zoomSquare + h2) - (float)System.Math.Floor(newy * zoomSquare + h2);

					float dx2 = (1 - dx1);
					float dy2 = (1 - dy1);

					// Get Mixed color5
					float tr = 0, tg = 0, tb = 0, factor = 0;

					// TL
					byte* p1 = (srcOrg + srcData.Stride * srcY + 4 * srcX);
					tr += dx2 * dy2 * p1[2];
					tg += dx2 * dy2 * p1[1];
					tb += dx2 * dy2 * p1[0];
					// The top-left weight dx2 * dy2 is always positive, so factor is never zero.
					factor += dx2 * dy2;

					// TR
					if (srcX < w - 1)  //if src x is less than width - 1 then (srcX + 1) to get right pixel is okay
					{
						// adjust x = x + 1
						p1 = (srcOrg + srcData.Stride * srcY + 4 * (srcX + 1));

						tr += dx1 * dy2 * p1[2];
						tg += dx1 * dy2 * p1[1];
						tb += dx1 * dy2 * p1[0];

						factor += dx1 * dy2;
					}

					// BL
					if (srcY < h - 1) //if src y is less than height - 1 then (srcY + 1) to get bottom pixel is okay
					{
						// adjust to y = y + 1
						p1 = (srcOrg + srcData.Stride * (srcY + 1) + 4 * srcX);

						tr += dx2 * dy1 * p1[2];
						tg += dx2 * dy1 * p1[1];
						tb += dx2 * dy1 * p1[0];

						factor += dx2 * dy1;
					}

					// BR
					if ((srcX < w - 1) && (srcY < h - 1))
					{
						// adjust x = x + 1
						// adjust y = y + 1
						p1 = (srcOrg + srcData.Stride * (srcY + 1) + 4 * (srcX + 1));

						tr += dx1 * dy1 * p1[2];
						tg += dx1 * dy1 * p1[1];
						tb += dx1 * dy1 * p1[0];

						factor += dx1 * dy1;
					}

					// Accumulate this subsample
					totalR += tr / factor;
					totalG += tg / factor;
					totalB += tb / factor;
				}

				// store Accumulated color
				dst[2] = (byte)(totalR / subPixelCount);
				dst[1] = (byte)(totalG / subPixelCount);
				dst[0] = (byte)(totalB / subPixelCount);
			}

			// Skips row padding; src is only advanced here, never read.
			src += offset;
			dst += offset;
		}
		// Unlock
		Utility.UnlockBits(bmSrc, dstData);
		// After unlocking, the centre pixel is overwritten with its left neighbour. At the centre
		// the sample (0, 0) has zero distance, so zoomSquare is not finite there.
		Utility.UnlockBits(srcImg, srcData);

		// Hack for ABPixel
		Utility.SetPixel(bmSrc, bmSrc.Width / 2, bmSrc.Height / 2, Utility.GetPixel(bmSrc, bmSrc.Width / 2 - 1, bmSrc.Height / 2));

		return ApplyBrush(srcImg, bmSrc);
	}
}
}
