using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// Halftone: a grid of Int1-pixel cells turned by Int2 degrees, with one round dot in Color1
	/// per cell on Color2; the darker the image under the cell centre, the larger the dot (black
	/// fills the cell). With Bool2 the dots take the image colour instead of Color1. The
	/// two-image form sizes the dots from the first image and, with Bool1, colours them from the
	/// second.
	/// </summary>
	public class Halftone : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Halftone;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 8, 2, 100, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.Angle, 45, 0, 90, LanguageItem.Degrees, "") },
				new BoolParameter[] {
					new BoolParameter(LanguageItem.Colors, false, LanguageItem.Colors),
					new BoolParameter(LanguageItem.Colors, false, LanguageItem.Colors) },
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Color, Color.Black, LanguageItem.Dots),
					new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.Background) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Halftone());
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			info.Int1 = 4 + 2 * index;
		}

		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text(language, 1);
		}

		public Halftone()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			return ApplyBrush(srcImg, Dots(srcImg, info.Bool2 ? srcImg : null));
		}

		public override Bitmap Apply(Bitmap srcImg1, Bitmap srcImg2, int par1, int par2)
		{
			return Dots(srcImg1, info.Bool1 || info.Bool2 ? srcImg2 : null);
		}

		private Bitmap Dots(Bitmap sizeImg, Bitmap colorImg)
		{
			int width = sizeImg.Width, height = sizeImg.Height;
			int cell = Math.Max(2, info.Int1);
			double a = info.Int2 * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
			Bitmap dstImg = MyImage.NewImage(sizeImg, info.Color2);
			// Half the diagonal in cells covers the whole image whichever way the grid turns.
			int reach = (int)(Math.Sqrt(width * width + height * height) / cell / 2) + 2;
			double cx = width / 2.0, cy = height / 2.0;
			using (Graphics g = Graphics.FromImage(dstImg))
			using (SolidBrush brush = new SolidBrush(info.Color1))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				for (int j = -reach; j <= reach; j++)
				{
					for (int i = -reach; i <= reach; i++)
					{
						double px = cx + (i * cos - j * sin) * cell, py = cy + (i * sin + j * cos) * cell;
						if (px < 0 || py < 0 || px >= width || py >= height)
							continue;
						Color c = sizeImg.GetPixel((int)px, (int)py);
						double darkness = 1 - (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255;
						// Area follows the darkness; the largest dot just covers the cell.
						float r = (float)(cell * 0.71 * Math.Sqrt(darkness));
						if (r <= 0)
							continue;
						if (colorImg != null)
							brush.Color = colorImg.GetPixel(Math.Min(colorImg.Width - 1, (int)px), Math.Min(colorImg.Height - 1, (int)py));
						g.FillEllipse(brush, (float)px - r, (float)py - r, 2 * r, 2 * r);
					}
				}
			}
			return dstImg;
		}
	}
}
