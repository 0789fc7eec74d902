/*
 * Replaces each block of Int1 by Int1 pixels with its mean colour. GetMap scans the locked source
 * and averages every block, including partial blocks at the right and bottom edges. Apply then
 * paints each mean as a filled square, or as an inset circle when Bool2 is set. When Bool1 is set
 * and circles are off, it adds outlines. The source alpha is copied back before ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using FractalLibrary;

namespace RenleZa
{
	/// <summary>
	/// Summary description for Pixelate.
	/// </summary>
	public class Pixelate : Filter
	{
		public override void Init()
		{
			effectType = EffectType.Pixelate;	// 469
			info = new FilterInfo(effectType,
				true, false, true, 
				new IntParameter(LanguageItem.BlockSize, 8, 1, 200, LanguageItem.px, "px"), 	
				new BoolParameter(LanguageItem.ShowOutline, false, LanguageItem.ShowOutlineInfo),
				new BoolParameter(LanguageItem.Circles, false, LanguageItem.CirclesInfo),
				new ColorParameter(LanguageItem.OutlineColor, Color.Black, LanguageItem.OutlineColorInfo),
				null
			);
		}

		/// <summary>
		/// After the shared random values, the block size is forced into 4 to 100.
		/// </summary>
		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1 = 4+rand.Next(97);
		}

		public override IFilter Clone()
		{
			return info.Clone(new Pixelate());
		}

		/// <summary>
		/// There are 30 presets, each with block sizes 8 to 26 in steps of 2. Indexes 0 to 9 give
		/// plain blocks, 10 to 19 outlined blocks, and 20 to 29 circles.
		/// </summary>
		public override int GetParamCount()
		{
			return 30;
		}
		public override void SetParam(int index)
		{	// header
			if (index < 10)
			{
				info.Int1 = 8+2*index;
				info.Bool1 = false;
				info.Bool2 = false;
			}
			else if (index < 20)
			{
				info.Int1 = 8+2*(index-10);
				info.Bool1 = true;
				info.Bool2 = false;
			}
			else if (index < 30)
			{
				info.Int1 = 8+2*(index-20);
				info.Bool1 = false;
				info.Bool2 = true;
			}
		}

		public override string GetParamName(int language, int index)
		{	// header
			SetParam(index);
			return info.TextIntBool(language, 1, 1);
		}

		public Pixelate()
		{
			Init();
		}

		/// <summary>
		/// The mean colour of every block of Int1 by Int1 pixels, indexed [column, row, channel]
		/// with red, green, blue and alpha as channels 0 to 3.
		/// </summary>
		public byte[,,] GetMap(Bitmap srcImg)
		{
			int blockSize = info.Int1;
			int WIDTH = srcImg.Width;
			int HEIGHT = srcImg.Height;

			BitmapData bmData = srcImg.LockBits(new Rectangle(0, 0, WIDTH, HEIGHT), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int scanline = bmData.Stride;
			IntPtr scan0 = bmData.Scan0;
			
			// Block counts round up. A width of 100 with 8 px blocks gives 12 full blocks plus one
			// 4 px wide, 13 in all.
			int blockWidth = WIDTH/blockSize;
			int blockHeight = HEIGHT/blockSize;
			if ((WIDTH % blockSize) > 0)
				blockWidth++;
			if ((HEIGHT % blockSize) > 0)
				blockHeight++;
		
			// Holds one averaged colour per block, as red, green, blue and alpha at indexes 0 to 3.
			byte[,,] color = new byte[blockWidth, blockHeight, 4];

			unsafe
			{
				byte* p = (byte*)(void*)scan0;
				for(int ibw = 0; ibw < blockWidth; ibw++)
				{
					for(int ibh = 0; ibh < blockHeight; ibh++)
					{
						double red = 0, green = 0, blue = 0, alpha = 0;
						int gemiddelde = 0;
						for (int j = 0; j < blockSize; j++)
							for (int k = 0; k < blockSize; k++)
							{
								// Pixels of an edge block that fall outside the image are skipped,
								// so the mean covers only real pixels and gemiddelde counts them.
								if ((ibw*blockSize+k < WIDTH) && (ibh*blockSize+j < HEIGHT))
								{
									byte* pp = (p+(ibh*blockSize+j)*scanline+(ibw*blockSize+k)*4);
									red += *(pp+2); 
									green += *(pp+1);
									blue += *pp;
									alpha += *(pp+3);
									gemiddelde++;
								}
							}
						
						if (gemiddelde != 0)
						{
							RGB rgb = new RGB(Utility.Byte(red/gemiddelde), Utility.Byte(green/gemiddelde), Utility.Byte(blue/gemiddelde));
							color[ibw, ibh, 0] = rgb.Red;
							color[ibw, ibh, 1] = rgb.Green;
							color[ibw, ibh, 2] = rgb.Blue;
							color[ibw, ibh, 3] = Utility.Byte(alpha/gemiddelde);
						}
					}
				}
			}
			
			srcImg.UnlockBits(bmData);
			return color;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int blockSize = info.Int1;
			// A block size of 1 would reproduce the image, so a copy is returned directly.
			if (blockSize == 1)
				return (Bitmap)srcImg.Clone();

			byte[,,] color = GetMap(srcImg);
			int blockWidth = color.GetLength(0);
			int blockHeight = color.GetLength(1);
			
			Bitmap tImage = MyImage.NewImage(srcImg, info.Color1);
			Graphics g = Graphics.FromImage(tImage);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			
			int correction = 0; // om bolletje wat kleiner te maken
			if (info.Bool2)
			{	// dan dikke cirkels
				// Circles are inset by a twentieth of the block on each side, at least 1 px. A 40
				// px block gives an inset of 2 and a diameter of 36.
				correction = Math.Max(1, blockSize/20);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			}
			
			// de blokjes
			SolidBrush sb = new SolidBrush(info.Color1);
			Pen pen = new Pen(Color.Black);
			
			for (int ibw = 0; ibw < blockWidth; ibw++)
			{
				for (int ibh = 0; ibh < blockHeight; ibh++)
				{
				    // The fill is opaque and the averaged alpha in channel 3 is not used here.
				    // CopyAlpha later takes alpha from srcImg instead.
				    sb.Color = Color.FromArgb(color[ibw, ibh, 0], color[ibw, ibh, 1], color[ibw, ibh, 2]);
				    if (info.Bool2)
				    {	// rond
						// With circles, Bool1 has no effect because outlines are drawn only in the
						// square branch.
						g.FillEllipse(sb, ibw*blockSize+correction, ibh*blockSize+correction, blockSize-2*correction, blockSize-2*correction);
					}
					else // kleine blokjes
					{
						g.FillRectangle(sb, ibw*blockSize, ibh*blockSize, blockSize, blockSize);		
						if (info.Bool1)
						{
							// Outlines are drawn in the chosen outline colour.
							pen.Color = info.Color1;
							// Only the top and left edge of each block is drawn, so neighbouring
							// blocks share these lines. The image's right and bottom edges get no
							// outline.
							g.DrawLine(pen, ibw*blockSize, ibh*blockSize, (ibw+1)*blockSize, ibh*blockSize);
							g.DrawLine(pen, ibw*blockSize, ibh*blockSize, ibw*blockSize, (ibh+1)*blockSize);
						}
					}
				}
			}

			g.Dispose();
			g = null;	
			
			CopyAlpha(srcImg, tImage);
			
			return ApplyBrush(srcImg, tImage);

		}
	} // end class Pixelate


} // end namespace
