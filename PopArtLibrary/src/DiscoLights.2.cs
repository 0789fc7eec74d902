/*
 * Turns an image into a grid of colored dots. Apply averages each size-by-size cell of the source
 * and, when Bool1 is set, forces the average to full saturation. It then paints one anti-aliased
 * ellipse per cell on a background of Color1 and passes both images to ApplyBrush. Edge cells cut
 * off by the image border still get a dot, averaged from the pixels they contain.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
	public class DiscoLights : Filter
	{
		public override void Init()
		{
			effectType = EffectType.DiscoLights;

			info.Initialize(effectType, 
			                false, 	/* hasOnlineExtraParameters 		*/
			                false, 	/* hasOnlineLongExtraParameters 	*/
			                true,	/* hasFit 							*/
			                new IntParameter(LanguageItem.Size, 20, 10, 100, LanguageItem.Pixels, "px"), 
			                new BoolParameter(LanguageItem.Distribute, true, LanguageItem.DistributionRandomOrSequential), 
			                null, 
			                new ColorParameter(LanguageItem.Background, Color.Black, LanguageItem.EffectBackground), 
			                null
			               );
		}

		public override void RandomValues()
		{
			info.Int1 = Utility.Rand(rand, 1, 50);
			info.Color1 = PMS.GetDarkColor(rand);
		}

		public override IFilter Clone()
		{
			return Clone(new DiscoLights());
		}

		public		 DiscoLights() {Init();}

		public override int GetParamCount()			{ return 40;}
		public override int GetParamMainIndex()		{ return 0;}
		/// <summary>
		/// Presets 0-19 give sizes 10-29 with saturation on, and presets 20-39 give the same sizes
		/// with it off. The background is black in every preset.
		/// </summary>
		public override void SetParam(int index) 	
		{
			if (index < 20)
			{
				info.Int1 = 10 + index;
				info.Bool1 = true;
			}
			else
			{
				info.Int1 = 10 + index - 20;
				info.Bool1 = false;
			}

			info.Color1 = Color.Black;			
		}

		public override string GetParamName(int language, int index) 
		{
			// Applying the preset first changes the filter's own parameters as a side effect of
			// naming.
			SetParam(index);
			return info.TextInt1Bool1(language, 1, 1);
		}

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{		
			int width = srcImg.Width;
			int height = srcImg.Height;

			BitmapData srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);

			int size = info.Int1;
			int cols = width / size;
			int rows = height / size;	

			// Rounding up adds a partial cell: width 105 with size 20 gives 6 columns, the last
			// holding only 5 pixel columns.
			if (width % size > 0) cols = cols + 1;
			if (height % size > 0) rows = rows + 1;

			byte[,,] colors = new byte[cols, rows, 3];
			
			byte* src = (byte*) srcData.Scan0.ToPointer();

			for (int i = 0; i < cols; i = i + 1)
			{
				for (int j = 0; j < rows; j = j + 1)
				{
					double totalR = 0, totalG = 0, totalB = 0;
					int count = 0;

					for (int y = 0; y < size; y = y + 1)
					{
						for (int x = 0; x < size; x = x + 1)
						{
							if ((i * size + x < width) && ( j * size + y < height))
							{
								// Four bytes per pixel in blue, green, red order, so +2 is red.
								byte* p = (byte*) ((long) src + (j * size + y) * srcData.Stride + (i * size + x) * 4);
								totalR = totalR + (*(p + 2));
								totalG = totalG + (*(p + 1));
								totalB = totalB + (*(p + 0));
								count = count + 1;
							}
						}
					}
					// Rounding up cols and rows puts every cell's top-left pixel inside the image,
					// so count is at least 1 here.
					if (count > 0)
					{
						RGB clr = new RGB(Utility.Byte(totalR/count), Utility.Byte(totalG/count), Utility.Byte(totalB/count));
						if (info.Bool1)
						{
							HSL hsl = ColorSpaceConverter.RGB2HSL(clr);
							// Saturation 1 is the maximum, giving the most vivid color at the same
							// hue and lightness.
							hsl.S = 1;
							ColorSpaceConverter.HSL2RGB(hsl, clr);
						}
						colors[i, j, 0] = clr.Red;
						colors[i, j, 1] = clr.Green;
						colors[i, j, 2] = clr.Blue;
					}
				}
			}
			
			Utility.UnlockBits(srcImg, srcData);

			Bitmap outImg = MyImage.NewImage(srcImg, info.Color1);
			Graphics g = Graphics.FromImage(outImg);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			SolidBrush brush = new SolidBrush(info.Color1);
			
			// Inset on each side, at least 1 pixel: size 20 gives a 2-pixel gap and a 16x16 dot.
			int sizeMinus = System.Math.Max(1, size/10);
		
			for (int i = 0; i < cols; i = i + 1)
			{
				for (int j = 0; j < rows; j = j + 1)
				{
					brush.Color = Color.FromArgb(colors[i, j, 0], colors[i, j, 1], colors[i, j, 2]);
					g.FillEllipse(brush, i * size + sizeMinus, j * size + sizeMinus, size - 2 * sizeMinus, size - 2*sizeMinus); 
				}
			}
			g.Dispose();
			g = null;
			
            return ApplyBrush(srcImg, outImg);
		}
	}
}
