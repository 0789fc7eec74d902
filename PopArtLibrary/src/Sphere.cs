/*
 * Bends the image as if seen on a sphere: each destination pixel samples the source in the same
 * direction from the center, at its distance squared divided by the larger half-size.
 * Deform.OffsetFilterAntiAlias then resamples the source through this location map.
 */
using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>Sphere</summary>
public class Sphere : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.Sphere2;
		info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.expansion, 1, 0, 100, LanguageItem.factor, ""));
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new Sphere());
	}

	/// <summary>Empty - expansion = 1</summary>
	public Sphere()
	{
		Init();
	}

	/// <summary>Apply</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public override Bitmap Apply(Bitmap srcImg)
	{
		int w = srcImg.Width;
		int h = srcImg.Height;
		double[,,] location = new double[w, h, 2];

		Point lc = new Point();
		lc.X = w / 2;
		lc.Y = h / 2;

		double angle, distance, sx, sy, r;

		for (int i = 0; i < w; i++)
		{
			for (int j = 0; j < h; j++)
			{
				int dx = i - lc.X;
				int dy = j - lc.Y;

				angle = Math.Atan2(dy, dx);
				distance = MyMath.Pythagoras(dx, dy);
				// Near the middle, samples come from closer to the center, so the middle is
				// magnified: with half-sizes 100 and 50, distance 50 samples at 25 and distance
				// 100 samples at 100.
				double nd = distance * distance / Math.Max(lc.X, lc.Y);

				sx = lc.X + nd * Math.Cos(angle);
				if ((sx >= 0) && (sx < w))
				{
					location[i, j, 0] = sx;
				}
				else
				{
					location[i, j, 0] = location[i, j, 1] = 0;
				}

				sy = lc.Y + nd * Math.Sin(angle);
				// A source point outside the image on either axis maps to location (0,0).
				if ((sy >= 0) && (sy < h) && (sx >= 0) && (sx < w))
					location[i, j, 1] = sy;
				else
					location[i, j, 0] = location[i, j, 1] = 0;
			}
		}
		Bitmap tempBitmap = Deform.OffsetFilterAntiAlias(srcImg, location, false);

		return ApplyBrush(srcImg, tempBitmap);
	}
}
}
