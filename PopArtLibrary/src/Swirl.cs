using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>Swirl</summary>
public class Swirl : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.Swirl;
		info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.twisting, 90, 0, 360, LanguageItem.degree, ""));
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new Swirl());
	}

	/// <summary>Return the num of parameters (values) for this filter</summary>
	/// <returns></returns>
	public override int GetParamCount()
	{
		return 20;
	}

	/// <summary>Set single param </summary>
	/// <param name="index">index</param>
	public override void SetParam(int index)
	{
		// Index 0..19 gives 5..81 degrees in steps of 4.
		info.Int1 = 5 + 4 * index;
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

	/// <summary>Empty - twisting = 90</summary>
	public Swirl()
	{
		Init();
	}

	/// <summary>Apply</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public override Bitmap Apply(Bitmap srcImg)
	{
		int swirl = info.Int1;

		// No apply
		if (swirl == 0)
			return (Bitmap)srcImg.Clone();

		int w = srcImg.Width;
		int h = srcImg.Height;
		double[,,] location = new double[w, h, 2];

		double sx, sy;
		double cx = w / 2.0;
		double cy = h / 2.0;
		double radius = Math.Min(cx, cy);

		// Degrees to radians; 90 becomes π/2.
		double Swl = swirl * 2 * Math.PI / 360;

		for (int i = 0; i < w; i++)
		{
			double dx = i - cx;

			for (int j = 0; j < h; j++)
			{
				double dy = j - cy;
				// distance to center
				double d = MyMath.Pythagoras(dx, dy);
				// angle of polar coords
				double b = Math.Atan2(dy, dx);
				// Positive only inside the circle of radius min(cx, cy); pixels outside keep their
				// place.
				double factor = 1 - d / radius;
				if (factor > 0)
				{
					// Rotation falls off with the square of the distance: at half the radius with
					// 90 degrees it is 22.5 degrees.
					double rotAmount = Swl * factor * factor;
					sx = cx + d * Math.Cos(b + rotAmount);
					sy = cy + d * Math.Sin(b + rotAmount);
				}
				else
				{
					sx = i;
					sy = j;
				}

				// Clamps to the nearest edge pixel.
				if (sx < 0)
					sx = 0;
				if (sy < 0)
					sy = 0;
				if (sx >= w)
					sx = w - 1;
				if (sy >= h)
					sy = h - 1;

				location[i, j, 0] = sx;
				location[i, j, 1] = sy;

			}
		}

		Bitmap tempBitmap = Deform.OffsetFilterAntiAlias(srcImg, location, false);

		return ApplyBrush(srcImg, tempBitmap);
	}
}
}
