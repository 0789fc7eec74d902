/*
 * Turns pure-red pixels into a pop-art pattern area. One pass marks each pixel: an exact 255,0,0
 * becomes RedColor and every other pixel becomes pure green. Unless RedStyle is Solid, a
 * Shape-generated pattern of dots or hatch stripes in RedColor on white is then built at the image
 * size. The marked image, with RedColor made transparent, is drawn over that pattern, so only the
 * red regions show the pattern. Settings live only in the properties, because Open and Save keep
 * nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
	// ******************************************************************
	public class Lichtenstein2: Filter
	{
		private Color			redColor;
		private int				redSize;
		private LichStyle		redStyle;
		private int				red;

		public override void Init()
		{
			effectType	= EffectType.Lichtenstein2;
			// These defaults are used for every instance. Clone builds a fresh object, so property
			// changes are not copied.
			RedStyle	= LichStyle.Solid;
			RedSize		= 10;
			RedColor	= Color.FromArgb(255, 0, 0);
			Red			= 130;
		}

		// ------------------------------------------------------------------
		public override IFilter Clone()
		{
			return new Lichtenstein2();
		}
		public override void Open(string file)
		{
		}
		public override string Save()
		{
			return "";
		}

		// ------------------------------------------------------------------
		public Lichtenstein2()
		{
			Init();
		}

		// ------------------------------------------------------------------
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

		// ------------------------------------------------------------------
		public Bitmap GetStripes(Bitmap srcImg, LichStyle lichStyle, Color color, int size)
		{
			Shape s = new Shape();
			s.Type	= ShapeType.HatchBrush;
			// The hatch angle is 60 for Vertical and 120 for any other non-dot style.
			s.Angle	= (lichStyle == LichStyle.Vertical) ? 60 : 120;
			s.Background = true;
			s.Color1 = color;
			s.Color2 = Color.White;
			// Size is the approximate pattern period in pixels. Width 400 and size 10 give Count
			// 80, and a size of 0 would make this division fail.
			s.Count	= 2 * srcImg.Width / size;
			Bitmap thresholdImg = s.Apply(srcImg);
			s.Dispose();
			return thresholdImg;
		}
		public Bitmap GetDots(Bitmap srcImg, Color color, int size)
		{
			Shape s = new Shape();
			s.Type	= ShapeType.Roses;
			s.Angle	= 0;
			s.Background = true;
			s.Border = false;
			s.Color1 = color;
			s.Color2 = color;
			s.Color3 = Color.White;
			// Here Count is the number of dot cells across the width, half the stripe count for
			// the same size.
			s.Count	= srcImg.Width / size;
			s.Width = s.Height = 80;
			s.Shift	= true;
			Bitmap thresholdImg = s.Apply(srcImg);
			s.Dispose();
			return thresholdImg;
		}

		// ************************************************************************
		public override Bitmap Apply(Bitmap srcImg)
		{
			int width	= srcImg.Width;
			int height	= srcImg.Height;

			// transform to binary
			Bitmap dstImg = (Bitmap)srcImg.Clone();
			// binaryImg receives the marks, and dstImg is only read from and then disposed after
			// the loop.
			Bitmap binaryImg = (Bitmap)srcImg.Clone();

			// select dots area to red
			BitmapData binaryData = binaryImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData srcData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int offset = srcData.Stride - width * 4;

			unsafe
			{
				byte * p_src	= (byte *)srcData.Scan0.ToPointer();
				byte * p_bin	= (byte *)binaryData.Scan0.ToPointer();

				for (int y = 0; y < height; y ++)
				{
					for (int x = 0; x < width; x ++)
					{
						// Only an exact 255,0,0 counts as red. Near-reds fall into the green
						// branch, and alpha bytes are left as they were in the clone.
						if (p_src[2] == 255 && p_src[1] == 0 && p_src[0] == 0)
						{
							p_bin[2]	= redColor.R;
							p_bin[1]	= redColor.G;
							p_bin[0]	= redColor.B;
						}
						else
						{
							p_bin[2]	= 0;
							p_bin[1]	= 255;
							p_bin[0]	= 0;
						}
						p_src	+= 4;
						p_bin	+= 4;
					} // end for
					p_src	+= offset;
					p_bin	+= offset;
				} // end for
			}

			binaryImg.UnlockBits(binaryData);
			dstImg.UnlockBits(srcData);

			Utility.DisposeImage(ref dstImg);

			// The ref call resolves to the private overload below, which may replace binaryImg
			// with a new bitmap.
			GetDots(ref binaryImg, redStyle, redColor, redSize);

			// *********************************************************
			return binaryImg;
		}
		private void GetDots(ref Bitmap dstImg, LichStyle lichStyle, Color color, int size)
		{
			try
			{
				// *************************************************************
				if (lichStyle == LichStyle.Solid) return;

				Bitmap backImg = null;
				if (lichStyle == LichStyle.Dots)
					backImg = GetDots(dstImg, color, size);
				else
					backImg = GetStripes(dstImg, lichStyle, color, size);

				if (backImg != null)
				{
					Graphics g = Graphics.FromImage(backImg);
					if (dstImg != null)
					{
						// Making the pattern colour transparent lets the pattern show through the
						// marked red regions. The green pixels stay opaque and cover it.
						dstImg.MakeTransparent(color);
						g.DrawImage(dstImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height));
					}
					g.Dispose();

					// The marked image is disposed and the ref parameter is pointed at the
					// composited pattern. Any exception is reported through ErrorBoxDev, leaving
					// dstImg as it was.
					Utility.DisposeImage(ref dstImg);
					dstImg = backImg;
				}
			}
			catch (Exception e)
			{
				MyMsgBox.ErrorBoxDev(e);
			}
		}
	}
}
