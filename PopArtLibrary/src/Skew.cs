using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
/// <summary>Skew</summary>
public class Skew : Filter
{
	/// <summary>Initializes</summary>
	public override void Init()
	{
		effectType = EffectType.Skew;
		info.Initialize(effectType, false, false, true,
		                new IntParameter(LanguageItem.horizontally, 0, -100, 100, LanguageItem.px, "%"),
		                new IntParameter(LanguageItem.vertically, 0, -100, 100, LanguageItem.offset, "%"),
		                new BoolParameter(LanguageItem.fill, false, LanguageItem.image), null,
		                new ColorParameter(LanguageItem.color, Color.White, LanguageItem.filling), null);
	}

	/// <summary>clone</summary>
	/// <returns></returns>
	public override IFilter Clone()
	{
		return base.Clone(new Skew());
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
		// Index 12 maps to 20 percent.
		return 12;
	}

	/// <summary>Set single param </summary>
	/// <param name="index">index</param>
	public override void SetParam(int index)
	{
		// Both directions take the same percentage, stepping by 10 from -100.
		info.Int1 = -100 + 10 * index;
		info.Int2 = info.Int1;
	}

	/// <summary>Return name of single param</summary>
	/// <param name="language">optional param - langauge code from config</param>
	/// <param name="index">If want first param - index = 0</param>
	/// <returns></returns>
	public override string GetParamName(int language, int index)
	{
		SetParam(index);
		// Sets Int1 and Int2 as a side effect.
		return info.TextInt12(language);
	}

	/// <summary>Skew constructor</summary>
	public Skew()
	{
		Init();
	}

	/// <summary>Constructor</summary>
	/// <param name="h"></param>
	/// <param name="v"></param>
	/// <param name="color"></param>
	public Skew(int h, int v, Color color)
	{
		Init();
		info.Int1 = h;
		info.Int2 = v;
		info.Color1 = color;
	}

	/// <summary>Fill color</summary>
	public Color FillColor
	{
		get	{	return info.Color1;	}
		set {	info.Color1 = value;	}
	}

	/// <summary>Apply the filter</summary>
	/// <param name="srcImg"></param>
	/// <returns></returns>
	public override Bitmap Apply(Bitmap srcImg)
	{
		int h = info.Int1;
		int v = info.Int2;

		// No apply
		if (h == 0 && v == 0)
			return (Bitmap)srcImg.Clone();

		int ha = Math.Abs(h);
		int va = Math.Abs(v);

		Bitmap newImg;
		// The canvas grows by |h| percent in width and |v| percent in height, so 200 px at 50
		// percent becomes 300. Bool1 leaves the margin unfilled for smearing; otherwise Color1
		// fills it.
		if (info.Bool1)
		{   // Smear
			newImg = MyImage.NewImage(srcImg, srcImg.Width * (100 + ha) / 100,
			                          srcImg.Height * (100 + va) / 100);
		}
		else
		{   // Fill
			newImg = MyImage.NewImage(srcImg, srcImg.Width * (100 + ha) / 100,
			                          srcImg.Height * (100 + va) / 100, info.Color1);
		}

		Graphics g = Graphics.FromImage(newImg);
		// The source sits at the top-left at its original size; the added right and bottom strips
		// are what the skew moves into.
		g.DrawImage(srcImg, new Rectangle(0, 0, srcImg.Width, srcImg.Height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
		g.Dispose();
		g = null;

		// New image width
		int nw = newImg.Width;
		// New image height
		int nh = newImg.Height;

		// Init the location array of defromation
		double[,,] location = new double[nw, nh, 2];

		double lx, ly;

		// column
		for (int i = 0; i < nw; i++)
		{
			// row
			for (int j = 0; j < nh; j++)
			{
				// For h > 0 the top row shifts by ha * nw / (100 + ha), exactly the added width
				// (300 * 50 / 150 = 100), falling to zero at the bottom row; h < 0 reverses this.
				if (h == 0)
				{
					lx = i;
				}
				else if (h < 0)  // Behind
				{
					lx = i - (double)ha * (double)j * nw / (100 + ha) / nh;
				}
				else           // Positive, before
				{
					lx = i - (double)ha * (double)(nh - j) * nw / (100 + ha) / nh;
				}

				// Vertical skew mirrors this along columns: for v > 0 the left column shifts by
				// the added height.
				if (v == 0)
				{
					ly = j;
				}
				else if (v < 0) // Behind
				{
					ly = j - (double)va * (double)i * nh / (100 + va) / nw;
				}
				else           // Positive, before
				{
					ly = j - (double)va * (double)(nw - i) * nh / (100 + va) / nw;
				}

				// Location
				if (lx < 0)
					location[i, j, 0] = nw + lx;
				else
					location[i, j, 0] = lx;
				// Negative source coordinates, like lx above, wrap to the far edge by adding the
				// canvas size.
				if (ly < 0)
					location[i, j, 1] = nh + ly;
				else
					location[i, j, 1] = ly;
			}
		}

		// deformation
		Bitmap image = Deform.OffsetFilterAntiAlias(newImg, location, false);
		// newImg is only the padded input; the deformed image is what gets returned.
		Utility.DisposeImage(ref newImg);

		return ApplyBrush(srcImg, image);
	}
}
}
