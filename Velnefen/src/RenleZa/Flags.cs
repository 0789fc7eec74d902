using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// A striped flag: Int1 equal stripes, horizontal or with Bool1 vertical, in Color1, Color2
	/// and Color3 in turn. As a layer the flag is drawn into the layer's rectangle. AddFlag lays it
	/// over the image at Int2 percent opacity; CustomFlag paints the flag in full.
	/// </summary>
	public class Flags : Filter
	{
		public override void Init()
		{
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Stripes, 3, 2, 15, LanguageItem.Count, ""),
					new IntParameter(LanguageItem.Opacity, 50, 0, 100, LanguageItem.Opacity, "%") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Vertical, false, LanguageItem.Vertical) },
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color1, Color.FromArgb(0, 0, 0), LanguageItem.Color1),
					new ColorParameter(LanguageItem.Color2, Color.FromArgb(221, 0, 0), LanguageItem.Color2),
					new ColorParameter(LanguageItem.Color3, Color.FromArgb(255, 206, 0), LanguageItem.Color3) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return new Flags(this);
		}

		public Flags(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		public Flags(Flags flags)
		{
			effectType = flags.effectType;
			Init();
			info.Open(flags.info.Save(), false);
			opacity = flags.opacity;
		}

		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			int count = Math.Max(1, info.Int1);
			Color[] colors = { info.Color1, info.Color2, info.Color3 };
			using (SolidBrush brush = new SolidBrush(Color.Black))
			{
				for (int i = 0; i < count; i++)
				{
					brush.Color = colors[i % 3];
					if (info.Bool1)
					{
						float w = layoutRectangle.Width / count;
						g.FillRectangle(brush, layoutRectangle.X + i * w, layoutRectangle.Y, w + 1, layoutRectangle.Height);
					}
					else
					{
						float h = layoutRectangle.Height / count;
						g.FillRectangle(brush, layoutRectangle.X, layoutRectangle.Y + i * h, layoutRectangle.Width, h + 1);
					}
				}
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width, height = srcImg.Height;
			Bitmap flag = MyImage.NewImage(srcImg);
			using (Graphics g = Graphics.FromImage(flag))
				Draw(g, new RectangleF(0, 0, width, height), null, 0);
			if (effectType != EffectType.AddFlag)
				return ApplyBrush(srcImg, flag);
			Bitmap dstImg = MyImage.Clone(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
			using (System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes())
			{
				System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
				matrix.Matrix33 = info.Int2 / 100f;
				attributes.SetColorMatrix(matrix);
				g.DrawImage(flag, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, attributes);
			}
			flag.Dispose();
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
