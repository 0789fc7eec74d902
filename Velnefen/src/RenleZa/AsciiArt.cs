using System;
using System.Drawing;
using System.Drawing.Text;

namespace RenleZa
{
	/// <summary>
	/// Redraws the image as text: the image is cut into cells of Int1 pixels and each cell gets a
	/// character whose ink matches the cell's darkness (from '@' for black to a space for white),
	/// in Color1 on Color2, or with Bool1 in the cell's own colour.
	/// </summary>
	public class AsciiArt : Filter
	{
		private const string Ramp = "@#%&8B$WM*oahkbdpqwmZO0QLCJUYXzcvunxrjft/|()1{}[]?-_+~<>i!lI;:,\"^`'. ";

		public override void Init()
		{
			effectType = EffectType.AsciiArt;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] { new IntParameter(LanguageItem.Size, 10, 4, 60, LanguageItem.Pixels, "px") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Colors, false, LanguageItem.Colors) },
				new ColorParameter[] {
					new ColorParameter(LanguageItem.Text, Color.Black, LanguageItem.Color),
					new ColorParameter(LanguageItem.Background, Color.White, LanguageItem.BackColor) },
				(ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new AsciiArt());
		}

		public AsciiArt()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int cell = Math.Max(4, info.Int1);
			int width = srcImg.Width, height = srcImg.Height;
			int columns = Math.Max(1, width / cell), rows = Math.Max(1, height / cell);
			// One pixel per cell: the cell's mean colour.
			Bitmap small = MyImage.NewImage(srcImg, columns, rows);
			using (Graphics g = Graphics.FromImage(small))
			{
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
				g.DrawImage(srcImg, 0, 0, columns, rows);
			}
			Bitmap dstImg = MyImage.NewImage(srcImg, info.Color2);
			using (Graphics g = Graphics.FromImage(dstImg))
			using (Font font = new Font(FontFamily.GenericMonospace, cell, FontStyle.Bold, GraphicsUnit.Pixel))
			using (SolidBrush brush = new SolidBrush(info.Color1))
			using (StringFormat format = new StringFormat())
			{
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				for (int row = 0; row < rows; row++)
				{
					for (int column = 0; column < columns; column++)
					{
						Color c = small.GetPixel(column, row);
						double light = (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255;
						char ch = Ramp[Math.Min(Ramp.Length - 1, (int)(light * Ramp.Length))];
						if (ch == ' ')
							continue;
						if (info.Bool1)
							brush.Color = c;
						g.DrawString(ch.ToString(), font, brush, new RectangleF(column * cell, row * cell, cell, cell), format);
					}
				}
			}
			small.Dispose();
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
