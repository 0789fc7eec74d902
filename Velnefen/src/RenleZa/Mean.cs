using System;
using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Mean filter through Correlation: each pixel becomes the mean of the square of side
	/// 2 * Int1 + 1 round it (the part inside the image).
	/// </summary>
	public class Mean : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Mean;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Radius, 1, 1, 12, LanguageItem.Pixels, "px") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Mean());
		}

		public Mean()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int size = 2 * Math.Min(12, Math.Max(1, info.Int1)) + 1;
			int[,] kernel = new int[size, size];
			for (int i = 0; i < size; i++)
				for (int j = 0; j < size; j++)
					kernel[i, j] = 1;
			return ApplyBrush(srcImg, new Correlation(effectType, kernel).Apply(srcImg));
		}
	}
}
