using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
	/// <summary>
	/// Speed trail: fading copies of the image are laid behind it, each moved Int1 percent of the
	/// width further to the left and Int2 percent less opaque than the one before; the image
	/// itself comes last, on top. SpeedSkater2 and SpeedSkater4 draw two and four copies, the
	/// plain effect one.
	/// </summary>
	public class SpeedSkater : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Distance, 8, 1, 50, LanguageItem.Distance, "%"),
					new IntParameter(LanguageItem.Transparency, 25, 5, 50, LanguageItem.Transparency, "%") },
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
				// The farthest copy is drawn first, so nearer copies cover it.
				for (int i = copies; i >= 1; i--)
				{
					matrix.Matrix33 = Math.Max(0, 100 - i * info.Int2) / 100f;
					attributes.SetColorMatrix(matrix);
					int dx = -i * width * info.Int1 / 100;
					g.DrawImage(srcImg, new Rectangle(dx, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
				}
				g.DrawImage(srcImg, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
			}
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
