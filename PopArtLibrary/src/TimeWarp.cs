using System;
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>time warp</summary>
public class TimeWarp : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.TimeWarp;
		info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.expansion, 25, 0, 100, LanguageItem.multiplier, ""));
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new TimeWarp());
	}

	/// <summary>Return the num of parameters (values) for this filter</summary>
	/// <returns></returns>
	public override int GetParamCount()
	{
		return 20;
	}

	/// <summary>Indicates parameter which should param as main parameter in processing</summary>
	public override int GetParamMainIndex()
	{
		// Index 10 maps to factor 22.
		return 10;
	}


	/// <summary>Set single param </summary>
	/// <param name="index">index</param>
	public override void SetParam(int index)
	{
		// Index 0..19 gives 2..40 in steps of 2.
		info.Int1 = 2 + 2 * index;
	}

	/// <summary>Return name of single param</summary>
	/// <param name="language">optional param - langauge code from config</param>
	/// <param name="index">If want first param - index = 0</param>
	/// <returns></returns>
	public override string GetParamName(int language, int index)
	{
		SetParam(index);

		// Sets Int1 as a side effect.
		return info.TextInt1(language, 1);
	}

	/// <summary>Empty - factor = 25</summary>
	public TimeWarp()
	{
		Init();
	}

	/// <summary>Apply</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public override Bitmap Apply(Bitmap srcImg)
	{
		int factor = info.Int1;
		int w = srcImg.Width;
		int h = srcImg.Height;
		double[,,] location = new double[w, h, 2];

		Point c = new Point();
		c.X = w / 2;
		c.Y = h / 2;

		int nx, ny;
		double angle, distance, nd, sx, sy;

		for (int i = 0; i < w; i++)
		{
			for (int j = 0; j < h; j++)
			{
				nx = i - c.X;
				ny = j - c.Y;

				angle = Math.Atan2(ny, nx);
				distance = MyMath.Pythagoras(nx, ny);
				// Square root of distance times factor. With factor 25, distance 100 samples from
				// 250 and distance 625 keeps its place. Factor 0 makes every pixel sample the
				// centre.
				nd = Math.Sqrt(distance) * factor;

				sx = c.X + nd * Math.Cos(angle);
				// Each axis falls back to 0 on its own; Sphere resets both together.
				if ((sx >= 0) && (sx < w))
				{
					location[i, j, 0] = sx;
				}
				else
				{
					location[i, j, 0] = 0;
				}

				sy = c.Y + nd * Math.Sin(angle);
				if ((sy >= 0) && (sy < h))
				{
					location[i, j, 1] = sy;
				}
				else
				{
					location[i, j, 1] = 0;
				}
			}
		}

		Bitmap tempBitmap = Deform.OffsetFilterAntiAlias(srcImg, location, false);

		return ApplyBrush(srcImg, tempBitmap);
	}
}
}
