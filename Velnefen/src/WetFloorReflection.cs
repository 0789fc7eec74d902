/*
 * Adds a fading mirror image below the picture. A vertically flipped copy gets its alpha scaled
 * row by row: full strength times Int2 percent at the seam, falling linearly to zero at Int1
 * percent of the height, and fully clear below that. A double-height canvas then gets the original
 * on top and the faded copy underneath. Unless Bool1 is set, the lower half is first filled with
 * Color1.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace RenleZa
{
	// ******************************************************************
	public class WetFloorReflection: Filter
	{
		public override void Init()
		{
			effectType	= EffectType.WetFloor;
			// Int1 sets how far down the reflection reaches, Int2 its starting opacity, Bool1
			// skips the background fill and Color1 is that fill.
			info		= new FilterInfo(effectType, false, false, true,
				new IntParameter(LanguageItem.Average, 95, 0, 100, LanguageItem.Percent, "%"),
				new IntParameter(LanguageItem.Deepness, 90, 0, 100, LanguageItem.Light, "%"),
				new BoolParameter(LanguageItem.Restore, false, LanguageItem.Crop),
				null,
				new ColorParameter(LanguageItem.BackColor, Color.FromArgb(255, 255, 255), LanguageItem.ColorX),
				null);
		}

		// ------------------------------------------------------------------
		public override IFilter Clone()
		{
			return info.Clone(new WetFloorReflection());
		}

		// ---------------------------------------------------------
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{
			// Presets 0..9 use opacity 90 and presets 10..19 use opacity 50. Both halves step the
			// reach from 55 to 100 percent.
			if (index < 10)
			{
				info.Int1 = 55 + 5 * index;
				info.Int2 = 90;
			}
			else
			{
				info.Int1 = 55 + 5 * (index - 10);
				info.Int2 = 50;
			}
		}
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.Text12(language);
		}

		// ------------------------------------------------------------------
		public WetFloorReflection()
		{
			Init();
		}

		// ************************************************************************
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width	= srcImg.Width;
			int height	= srcImg.Height;

			Bitmap backImage = (Bitmap)srcImg.Clone();
			// This flip turns the image upside down without mirroring it left to right, so row 0
			// of the copy is the source's bottom row and sits against the seam.
			backImage.RotateFlip(RotateFlipType.Rotate180FlipX);

			BitmapData backData = backImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int offset = backData.Stride - width * 4;

			int border	= height * info.Int1 / 100; // above is reflection
			float level;

			unsafe
			{
				byte * backPixel= (byte *)backData.Scan0.ToPointer();

				for (int y = 0; y < height; y ++)
				{
					// Example with height 200, Int1 95 and Int2 90: border = 190, row 0 gets level
					// 0.9 and row 95 gets 0.5*0.9 = 0.45.
					level = 1 - ((float)y / border);
					level = level * info.Int2 / 100f;

					for (int x = 0; x < width; x ++)
					{
						// Pixels that are already fully transparent are skipped. Rows past the
						// border are cleared, so nothing of the reflection shows beyond the reach.
						if (backPixel[3] > 0)
						{
							if (y > border)
							{
								backPixel[3] = 0;
							}
							else
							{
								backPixel[3] = (byte)(backPixel[3] * level);
							}
						}

						backPixel	+= 4;
					} // end for
					backPixel	+= offset;
				} // end for
			}
			backImage.UnlockBits(backData);

			Bitmap dstImg = MyImage.NewImage(srcImg, width, 2 * height);
			Graphics g		= Graphics.FromImage(dstImg);

			// The original is drawn unscaled at the top left. The reflection starts exactly one
			// source height below it.
			g.DrawImage(srcImg, 0, 0);

			// When Bool1 is set, the lower half keeps whatever NewImage created, and the
			// reflection is drawn onto that.
			if (!info.Bool1)
			{
				SolidBrush br = new SolidBrush(info.Color1);
				g.FillRectangle(br, 0, height, width, height);
				br.Dispose();
			}
			g.DrawImage(backImage, 0, height);
			g.Dispose();
			g = null;

			Utility.DisposeImage(ref backImage);
			// *********************************************************
			return dstImg;
		}
	}
}
