using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Speed trail: see-through copies of the image are laid over it, each moved Int1 percent of
	/// the width further to the left. The nearest copy is Int2 percent opaque and the farther ones
	/// fade evenly. SpeedSkater2 and SpeedSkater4 draw two and four copies, the plain effect one.
	/// </summary>
	public class SpeedSkater : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Distance, 8, 1, 50, LanguageItem.Distance, "%"),
					new IntParameter(LanguageItem.Opacity, 50, 0, 100, LanguageItem.Opacity, "%") },
				(BoolParameter[])null, (ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new SpeedSkater(effectType));
		}

		public SpeedSkater(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int copies = effectType == EffectType.SpeedSkater4 ? 4 : effectType == EffectType.SpeedSkater2 ? 2 : 1;
			int width = srcImg.Width, height = srcImg.Height;
			Bitmap dstImg = MyImage.Clone(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
			using (ImageAttributes attributes = new ImageAttributes())
			{
				ColorMatrix matrix = new ColorMatrix();
				// The farthest, faintest copy is drawn first. With four copies at 50 the copies
				// are 12.5, 25, 37.5 and 50 percent opaque.
				for (int i = copies; i >= 1; i--)
				{
					matrix.Matrix33 = info.Int2 * (copies + 1 - i) / (100f * copies);
					attributes.SetColorMatrix(matrix);
					int dx = -i * width * info.Int1 / 100;
					g.DrawImage(srcImg, new Rectangle(dx, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
				}
			}
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
