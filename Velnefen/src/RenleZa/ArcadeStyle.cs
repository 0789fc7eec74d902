/*
 * Builds the arcade look in three steps: the source is shrunk to one pixel per block, that small
 * image goes through a separate ReduceColors filter, and each reduced pixel is then painted back
 * as a filled square of the block size. When Bool1 is set, a translucent dark strip is also
 * painted along the bottom of each square. The result is passed to ApplyBrush together with the
 * untouched source.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
	/// <summary>
	/// Old arcade screen: the image is made of big pixels of Int1 screen pixels, reduced to Int2
	/// colours, and with Bool1 every big pixel's last row is darkened like a scan line.
	/// </summary>
	public class ArcadeStyle : Filter
	{
		public override void Init()
		{
			effectType = EffectType.ArcadeStyle;
			info.Initialize(effectType, false, false, true,
				new IntParameter[] {
					new IntParameter(LanguageItem.Size, 6, 2, 50, LanguageItem.Pixels, "px"),
					new IntParameter(LanguageItem.ColorCount, 16, 2, 64, LanguageItem.Colors, "") },
				new BoolParameter[] { new BoolParameter(LanguageItem.Lines, true, LanguageItem.Lines) },
				(ColorParameter[])null, (ListParameter[])null);
		}

		public override IFilter Clone()
		{
			return info.Clone(new ArcadeStyle());
		}

		public ArcadeStyle()
		{
			Init();
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// The block size is held to at least 2 even when Int1 falls below its parameter
			// minimum.
			int size = Math.Max(2, info.Int1);
			int width = srcImg.Width, height = srcImg.Height;
			// Ceiling division gives a partial block at the right or bottom edge its own pixel.
			// For example, width 100 and size 6 give 17 columns, and the last square is clipped at
			// the image edge.
			int columns = Math.Max(1, (width + size - 1) / size), rows = Math.Max(1, (height + size - 1) / size);
			Bitmap small = MyImage.NewImage(srcImg, columns, rows);
			using (Graphics g = Graphics.FromImage(small))
			{
				// Bilinear downscaling blends each block's pixels into the one small pixel that
				// stands for it.
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				g.DrawImage(srcImg, 0, 0, columns, rows);
			}
			ReduceColors reduceColors = new ReduceColors();
			// Int2 is passed on as the reducer's Int1.
			reduceColors.info.Int1 = info.Int2;
			Bitmap reduced = reduceColors.Apply(small);
			// Once the reduced copy exists, the small bitmap is no longer read.
			small.Dispose();
			Bitmap dstImg = MyImage.NewImage(srcImg);
			using (Graphics g = Graphics.FromImage(dstImg))
			using (SolidBrush brush = new SolidBrush(Color.Black))
			using (SolidBrush line = new SolidBrush(Color.FromArgb(96, 0, 0, 0)))
			{
				for (int y = 0; y < rows; y++)
				{
					for (int x = 0; x < columns; x++)
					{
						brush.Color = reduced.GetPixel(x, y);
						g.FillRectangle(brush, x * size, y * size, size, size);
						if (info.Bool1)
							g.FillRectangle(line, x * size, y * size + size - Math.Max(1, size / 4), size, Math.Max(1, size / 4));
					}
				}
			}
			reduced.Dispose();
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
