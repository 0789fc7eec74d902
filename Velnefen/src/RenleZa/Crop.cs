using System;
using System.Drawing;

namespace RenleZa
{
	/// <summary>
	/// Cuts margins off the image: Int1 left, Int2 top, Int3 right and Int4 bottom, each in
	/// percent of the width or height. 10, 0, 10, 0 on a 200 x 100 image gives 160 x 100. At
	/// least one pixel is always kept.
	/// </summary>
	public class Crop : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Crop;
			info.Initialize(effectType, true, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Left, 10, 0, 49, LanguageItem.Left, "%"),
					new IntParameter(LanguageItem.Top, 10, 0, 49, LanguageItem.Top, "%"),
					new IntParameter(LanguageItem.Right, 10, 0, 49, LanguageItem.Right, "%"),
					new IntParameter(LanguageItem.Bottom, 10, 0, 49, LanguageItem.Bottom, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Crop());
		}

		public Crop()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			int left = width * info.Int1 / 100, top = height * info.Int2 / 100;
			Rectangle rect = new Rectangle(left, top,
				Math.Max(1, width - left - width * info.Int3 / 100),
				Math.Max(1, height - top - height * info.Int4 / 100));
			return MyImage.Clone(srcImg, rect);
		}
	}
}
