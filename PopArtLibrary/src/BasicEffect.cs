/*
 * Builds a pop-art grid in which the source image is tiled cols by rows times. Each tile is the
 * posterized source, recolored to the hue of that tile's color from info. Apply first builds a
 * lookup table that snaps each channel value to a step size set by the brightness parameter. It
 * shrinks the source when the grid would exceed about 100 million pixels, then walks every tile
 * and pixel through locked bitmaps. When layer export is on outside preview, each tile is cut into
 * its own layer and the combined image is cleared to transparent.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using RenleZa;
using ColorSpace;

namespace PopArtLibrary
{
    public class BasicEffect : Filter
	{
		const int MAX_SIZE = 20;
		
		public override void Init()
		{
			effectType = EffectType.BasicEffect;

            // Columns and rows range from 1 to 5 when isOnline is set and up to MAX_SIZE
            // otherwise. Brightness, from 1 to 255, sets the posterize step in Apply.
            info.Initialize(effectType,
			                false, 	        /* hasOnlineExtraParameters 		*/
			                false, 	        /* hasOnlineLongExtraParameters 	*/
			                true,	        /* hasFit 							*/
			                new IntParameter[] {
                                new IntParameter(LanguageItem.Columns, 2, 1, isOnline ? 5 : MAX_SIZE, LanguageItem.Columns_Description, ""),
                                new IntParameter(LanguageItem.Rows, 2, 1, isOnline ? 5 : MAX_SIZE, LanguageItem.Rows_Description, ""),                            
			                    new IntParameter(LanguageItem.Brightness, 180, 1, 255, LanguageItem.BasicEffect_Brightness_Description, "%")
			                }
			               );
			
			// Passes MAX_SIZE, the largest column and row count the parameters allow, to SetColors
			// for colors1.
			info.SetColors(ref info.colors1, MAX_SIZE);
			info.ExportAsLayers = true;
		}

		public override IFilter Clone()
		{
			return Clone(new BasicEffect());
		}

        public BasicEffect()
        {
            Init();

            // Each construction seeds a fresh Random for the tile colors.
            info.RandomColors(new Random(), false);
        }

		public override Bitmap Apply(Bitmap srcImg)
		{
            return Apply(srcImg, LanguageType.English);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
            // Drops layers from an earlier run so layer numbering restarts at 1.
            layerInfo.Clear();

			// Step size for posterizing: the default brightness of 180 gives 256 - 180 = 76.
			int halfSample = 256 - info.Int3;
			
			byte[] tableR = new byte[256];
			
			for (int i = 0; i < 256; i++)
			{
				// Values past the middle of a step round up to the next multiple, and the rest
				// round down. With step 76, 100 (remainder 24) maps to 76, and 120 (remainder 44 >
				// 38) maps to 152, capped at 255. At brightness 255 the step is 1 and every value
				// maps to itself.
				if ((i % halfSample) > (halfSample/2)) 
				{
					tableR[i] = (byte) Math.Min(255, halfSample + (i/halfSample) * halfSample);
				}
				else
				{
					tableR[i] = (byte) ((i/halfSample) * halfSample);
				}
			}
			
			Bitmap inImg;
			bool scaled = false;

			int cols = info.Int1;
			int rows = info.Int2;
			
			int maxTotal = 100000000;
			
			// Casting to long keeps the pixel product from overflowing int. Scaling each side by
			// sqrt(limit/product) brings the output near the limit: a 1000x1000 source in a 20x20
			// grid is 4e8 pixels, so f = 0.5, tiles are 500x500 and the output is 10000x10000.
			if ((long) cols * srcImg.Width * rows * srcImg.Height > maxTotal)
			{
				float f = (float) Math.Sqrt(maxTotal / (double) ((long) cols * srcImg.Width * rows * srcImg.Height));
				
				inImg = (new Resize((int) (f * srcImg.Width), (int)(f * srcImg.Height), System.Drawing.Drawing2D.InterpolationMode.Bilinear)).Apply(srcImg);
				scaled = true;
			}
			else
			{
				inImg = srcImg;
			}
						
			int widthIn = inImg.Width;
			int heightIn = inImg.Height;
			
			Bitmap outImg = MyImage.NewImage(inImg, widthIn * cols, heightIn * rows);
			BitmapData outData = outImg.LockBits(new Rectangle(0, 0, widthIn * cols, heightIn * rows), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData inData = inImg.LockBits(new Rectangle(0, 0, widthIn, heightIn), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			
			// Stride can exceed width*4, and these extra bytes are skipped at the end of each row.
			int paddingIn = (inData.Stride - widthIn * 4);
			
			int widthPadOut = 0;
			int heightPadOut = 0;
			int paddingOut = outData.Stride - (cols * widthIn * 4);
			
			for (int row = 0; row < rows; row++)
			{
				for (int col = 0; col < cols; col++)
				{
					Color selectedColor = info.GetColor1(col, row);
					// Only the hue of the tile color is kept, truncated to whole degrees.
					// Lightness and saturation come from the source pixel.
					int hue = (int) selectedColor.GetHue();
					
					HSL selectedHsl = new HSL();
					ColorSpaceConverter.RGB2HSL(new RGB((byte) 255, selectedColor.R, selectedColor.G, selectedColor.B), selectedHsl);
					
					byte* inPtr = (byte*) inData.Scan0.ToPointer();
					byte* outPtr = (byte*) outData.Scan0.ToPointer();
					
					// Output stride is cols*widthIn*4 + paddingOut, so this lands on the top-left
					// pixel of tile (col, row) in the shared output bitmap.
					outPtr = outPtr + (row * heightIn + heightPadOut) * (cols * widthIn * 4 + paddingOut) + widthPadOut*4 + col * widthIn * 4;
					
					for (int h = 0; h < heightIn; h++)
					{
						for (int w = 0; w < widthIn; w++)
						{
							// Bytes run in blue, green, red, alpha order. Each channel is
							// posterized through the table before the hue swap, and alpha is
							// copied unchanged below.
							RGB orgInRGB = new RGB(tableR[*(inPtr + 2)], tableR[*(inPtr + 1)], tableR[*(inPtr)]);
							HSL orgInHSL = ColorSpaceConverter.RGB2HSL(orgInRGB);

							orgInHSL.H = hue;
							
							ColorSpaceConverter.HSL2RGB(orgInHSL, orgInRGB);
							
							*(outPtr + 2) = orgInRGB.Red;
							*(outPtr + 1) = orgInRGB.Green;
							*(outPtr) = orgInRGB.Blue;

							*(outPtr + 3) = *(inPtr + 3);
							
							inPtr = inPtr + 4;							
							outPtr = outPtr + 4;
						}
						inPtr = inPtr + paddingIn;
						
						// Skips the other tiles on this output row, plus padding, to reach the
						// same tile column one row down.
						outPtr = outPtr + paddingOut + (cols - 1) * widthIn * 4;
					}
				}
			}
			
			Utility.UnlockBits(outImg, outData);
			Utility.UnlockBits(inImg, inData);

			if (scaled)
			{
				// Only the resized copy is disposed, since srcImg belongs to the caller.
				Utility.DisposeImage(ref inImg);
			}

            if (exportLayers && !isPreview)
            {
                // Columns form the outer loop, so layers are numbered down each column. In a 2x2
                // grid, layer 2 is column 0, row 1.
                for (int i = 0; i < cols; i++)
                {
                    for (int j = 0; j < rows; j++)
                    {
                        Rectangle rectangle = new Rectangle(widthIn * i, heightIn * j, widthIn, heightIn);

                        Bitmap cloneImg = MyImage.Clone(outImg, rectangle);

                        layerInfo.Add(new LayerInfo(cloneImg, LP.Text((int)language, LanguageItem.MainMenu_Layer) + " " + (layerInfo.Count + 1).ToString(), rectangle, 0));
                    }
                }
                // Clearing the composite leaves the tile pixels only in the exported layers.
                Graphics g = Graphics.FromImage(outImg);
                try
                {
                    g.Clear(MyImage.TransparentColor);
                }
                finally
                {
                    if (g != null)
                    {
                        g.Dispose();
                    }
                }
            }
			
			return outImg;
		}
	}
}
