using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>Ripple</summary>
public class Ripple : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.Ripple;
		info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.period, 50, 1, 200, LanguageItem.number, ""));
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new Ripple());
	}

	/// <summary>Return the num of parameters (values) for this filter</summary>
	/// <returns></returns>
	public override int GetParamCount()
	{
		// Twenty preview steps: index 0..19 gives Int1 1..20, a period of 0.1..2.0.
		return 20;
	}

	/// <summary>Set single param </summary>
	/// <param name="index">index</param>
	public override void SetParam(int index)
	{
		info.Int1 = 1 + index;
	}

	/// <summary>Return name of single param</summary>
	/// <param name="language">optional param - langauge code from config</param>
	/// <param name="index">If want first param - index = 0</param>
	/// <returns></returns>
	public override string GetParamName(int language, int index)
	{
		// Sets Int1 as a side effect.
		SetParam(index);

		return info.TextInt1(language, 1);
	}

	/// <summary>Empty - period = 5.0</summary>
	public Ripple()
	{
		Init();
	}

	/// <summary>Apply</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public unsafe override Bitmap Apply(Bitmap srcImg)
	{
		// dimension
		int w = srcImg.Width;
		int h = srcImg.Height;

		double src_x, src_y;
		double cx = w / 2.0f;
		double cy = h / 2.0f;
		// Int1 is in tenths; the default 50 gives period 5.0.
		double period = info.Int1 / 10.0;

		Bitmap bmSrc = (Bitmap)srcImg.Clone();
		// Lock bitmaps
		BitmapData dstData = Utility.LockBits(bmSrc, w, h);
		BitmapData srcData = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);
		int offset = srcData.Stride - w * 4;
		byte* src = (byte*)(srcData.Scan0.ToPointer());
		byte* srcOrg = src;
		byte* dst = (byte*)(dstData.Scan0.ToPointer());

		// For each line
		for (int y = 0; y < h; y++)
		{
			double yy = y - cy;

			// For each pixel
			for (int x = 0; x < w; x++, src += 4, dst += 4)
			{
				double xx = x - cx;
				double distanceFromCenter = 1.0f + MyMath.Pythagoras(xx, yy);

				// Keeping distance at least period holds the ratio wave / distance within 0..2.
				if (distanceFromCenter < period)
					distanceFromCenter = period;

				double wave = distanceFromCenter + period * System.Math.Sin(distanceFromCenter / period);

				// d stays in [0, 1], so only the shrinking half of the wave is kept. Example:
				// distance 10, period 5 gives wave about 14.5, ratio 1.45, clamped to 1.
				double d = System.Math.Min(1.0f, System.Math.Abs(wave / distanceFromCenter));

				// The offsets from the centre are scaled, so pixels move toward the centre.
				src_x = cx + xx * d;
				if (src_x < 0 || src_x >= w)
					src_x = x;

				src_y = cy + yy * d;
				if (src_y < 0 || src_y >= h)
					src_y = y;

				Filter.ClampBicubic(w, h, src_x, src_y, dst, srcOrg, srcData.Stride);

				src += offset;
				dst += offset;
			}
		}
		// Unlock
		Utility.UnlockBits(bmSrc, dstData);
		Utility.UnlockBits(srcImg, srcData);

		return ApplyBrush(srcImg, bmSrc);
	}
}
}
