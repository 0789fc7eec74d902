using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>Shift</summary>
public class Shift : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.Shift2;
		info.Initialize(effectType, false, false, true, new IntParameter(LanguageItem.horizontal, 20, 0, 500, LanguageItem.px, "px"),
		                new IntParameter(LanguageItem.vertical, 4, 1, 100, LanguageItem.offset, "px"));
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new Shift());
	}

	/// <summary>Return the num of parameters (values) for this filter</summary>
	/// <returns></returns>
	public override int GetParamCount()
	{
		// Sixteen preview steps: index i gives shift 2 + 2i and band height 1 + i.
		return 16;
	}

	/// <summary>Set single param </summary>
	/// <param name="index">index</param>
	public override void SetParam(int index)
	{
		info.Int1 = 2 + 2 * index;
		info.Int2 = 1 + index;
	}

	/// <summary>Return name of single param</summary>
	/// <param name="language">optional param - langauge code from config</param>
	/// <param name="index">If want first param - index = 0</param>
	/// <returns></returns>
	public override string GetParamName(int language, int index)
	{
		// Sets Int1 and Int2 as a side effect.
		SetParam(index);

		return info.TextInt12(language);
	}

	/// <summary>Empty - shift = 20, offset = 4</summary>
	public Shift()
	{
		Init();
	}

	/// <summary>Contructor</summary>
	/// <param name="horizontal"></param>
	/// <param name="vertical"></param>
	public Shift(int horizontal, int vertical)
	{
		Init();
		info.Int1 = horizontal;
		info.Int2 = vertical;
	}

	/// <summary>apply</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public override Bitmap Apply(Bitmap srcImg)
	{
		int sh = info.Int1;
		int of = info.Int2;

		// A zero shift returns an unbrushed copy, so the caller still owns a separate bitmap.
		if (sh == 0)
			return (Bitmap)srcImg.Clone();

		int width = srcImg.Width;
		int height = srcImg.Height;
		Point[,] p = new Point[width, height];
		int x;
		for (int i = 0; i < height; i++)
		{
			// Rows alternate in bands of `of` rows: with of = 4, rows 0-3 take +sh and rows 4-7
			// take -sh. of must be at least 1, the parameter minimum.
			int a = (i / of) % 2 == 0 ? sh : -sh;
			for (int j = 0; j < width; j++)
			{
				x = (j + a) % width;
				// Horizontal wrap; the remainder plus one correction each way keeps x in range
				// for any sh.
				if (x < 0) x = width + x;
				if (x > width - 1) x -= width;
				p[j, i].X = x;
				p[j, i].Y = i;
			}
		}
		return ApplyBrush(srcImg, Deform.OffsetFilterAbs(srcImg, p));
	}
}
}
