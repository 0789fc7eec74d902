/*
 * Turns the image into two flat colours and can overlay a halftone pattern. Apply paints every
 * pixel that is exactly pure red in the source with RedColor and every other pixel pure green.
 * Unless RedStyle is None, the private GetDots overload then renders a dot or stripe pattern in
 * RedColor over white, makes RedColor transparent in the two-colour image and draws that image on
 * top, so the pattern shows only where the red areas were. RedSize sets the pattern spacing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using RenleZa;

namespace PopArtLibrary
{
	public class Lichtenstein2 : Filter
	{
		private Color redColor;
        private int redSize;
		private LichStyle redStyle;
		private int red;
		
		public override void Init()
		{
			base.effectType = EffectType.ePopArt_Lichtenstein2;
			// Defaults: no pattern, spacing 10, pure red, and 130 for Red.
			RedStyle = LichStyle.None;
			RedSize = 10;
			RedColor = Color.FromArgb(255, 0, 0);
			Red = 130;
		}
		#region Clone
        public override IFilter Clone()
        {
            // The copy carries over all four properties.
            Lichtenstein2 filter = new Lichtenstein2();
            filter.RedStyle = RedStyle;
            filter.RedSize = RedSize;
            filter.RedColor = RedColor;
            filter.Red = Red;
            return filter;
        }
        #endregion
		
		public Lichtenstein2()
		{
		    Init();
		}

		#region Get/Set
        public int RedSize
        {
            get { return redSize; }
            set { redSize = value; }
        }
        public LichStyle RedStyle
        {
            get { return redStyle; }
            set { redStyle = value; }
        }
		public Color RedColor
        {
            get { return redColor; }
            set { redColor = value; }
        }
	    public int Red
		{
            get { return red; }
            set { red = value; }

		}
		#endregion

        public Bitmap GetStripes(Bitmap srcImg, LichStyle lichStyle, Color color, int size)
        {
            Shape shadow = new Shape();
            shadow.Type = ShapeType.Parallelogram;
            // Stripes2 slants the parallelogram stripes at 60 degrees; every other non-dot style
            // uses 120.
            shadow.Angle = lichStyle == LichStyle.Stripes2 ? 60 : 120;
            shadow.Background = true;
            shadow.Color1 = color;
            shadow.Color2 = Color.White;
            // Two stripes per RedSize pixels of width, so an 800-wide image with size 10 gives
            // 160; a size of 0 throws DivideByZeroException, which the caller's catch reports.
            shadow.Count = (2 * srcImg.Width / (size));

            Bitmap img = shadow.Apply(srcImg);
            shadow.Dispose();

            return img;
        }

        public Bitmap GetDots(Bitmap srcImg, Color color,  int size)
        {
            Shape shadow = new Shape();
            shadow.Type = ShapeType.Star;
            shadow.Angle = 0;
            shadow.Background = true;
            shadow.Border = false;
            shadow.Color1 = color;
            shadow.Color2 = color;
            shadow.Color3 = Color.White;

            // One star per RedSize pixels of width, for example 80 for an 800-wide image at size
            // 10.
            shadow.Count = srcImg.Width / size;
            shadow.Width = shadow.Height = 80;
            shadow.Shift = true;

            Bitmap img = shadow.Apply(srcImg);
            shadow.Dispose();

            return img;
        }

		public unsafe override Bitmap Apply(Bitmap srcImg)
		{
			int w = srcImg.Width;
			int h = srcImg.Height;
            
			Bitmap imgMask = (Bitmap)srcImg.Clone();
			Bitmap dstImg = (Bitmap)srcImg.Clone();
            
            BitmapData dstData = Utility.LockBits(dstImg, w, h);
			
			
			BitmapData maskData = Utility.LockBits(imgMask, w, h, ImageLockMode.ReadOnly, 
			                                       System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            
			int offset = maskData.Stride - w * 4;
			
			byte* maskP = (byte*)maskData.Scan0.ToPointer();
			byte* dstP = (byte*)dstData.Scan0.ToPointer();
			
			for(int j=0; j<h; ++j)
			{
				for(int i=0; i<w; ++i, maskP+=4, dstP+=4)
				{
					// Only an exact 255,0,0 match counts; near-red pixels become green.
					if((maskP[2] == 255) && (maskP[1] == 0) && (maskP[0] == 0))
					{
						dstP[2] = redColor.R;
						dstP[1] = redColor.G;
						dstP[0] = redColor.B;
					}
					else
					{
						dstP[2] = 0;
						dstP[1] = 255;
						dstP[0] = 0;
					}					
				}
				maskP += offset;
				dstP += offset;
			}
			
			Utility.UnlockBits(dstImg, dstData);
			Utility.UnlockBits(imgMask, maskData);
			Utility.DisposeImage(ref imgMask);

            GetDots(ref dstImg, redStyle, redColor, redSize);
			
			return dstImg;
         }
	
		private void GetDots(ref Bitmap dstImg, LichStyle lichStyle, Color color, int size)
		{
			try
			{
                // With no style the two-colour image is returned untouched.
                if (lichStyle == LichStyle.None) return;

                Bitmap imgDots = null;
                if (lichStyle == LichStyle.Dots)
                    imgDots = GetDots(dstImg, color, size);
			    else 
                    imgDots = GetStripes(dstImg, lichStyle, color, size);

			    if (imgDots != null)
			    {
				    Graphics gr = Graphics.FromImage(imgDots);
				    if (dstImg != null)
				    {
					    // Clearing RedColor before drawing lets the pattern show through exactly
					    // the areas painted in that colour, while the green areas cover it.
					    dstImg.MakeTransparent(color);
					    gr.DrawImage(dstImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height));
				    }
				    gr.Dispose();
				    // The ref parameter hands the composed pattern image back to Apply in place of
				    // the disposed two-colour bitmap.
				    Utility.DisposeImage(ref dstImg);
				    dstImg = imgDots;
			    }
			}
			catch (Exception ex)
			{
				// Any exception is reported through this box instead of leaving Apply.
				MyMsgBox.ErrorBoxDev(ex);
			}
		}
		
	}
}
