/*
 * Produces one frame of a transition between two bitmaps, with progress given as the fraction
 * par1/par2. The stretch effects draw the second image scaled into a centered band over a copy of
 * the first. Every other effect walks the shared width×height area pixel by pixel in 32-bit ARGB
 * and takes each pixel from the first image, the second, or a shifted position in either. Effects
 * without their own case fall back to a linear blend. The effect is held in a field that the
 * constructor and the TransitionEffect property set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// 画像の切り替え
	/// </summary>
	public class Transition : Filter
	{
		/// <summary>
		/// Effect used by Apply; it holds the enum's zero value until the constructor or the
		/// property sets it.
		/// </summary>
		private TransitionEffect effect = 0;

		public override void Init()
		{
			// Only the filter type is set here and the chosen effect is left alone, which is why
			// the public constructor assigns it after calling Init.
			effectType       = EffectType.Transition;
		}

		/// <summary>
		/// コピーを作成
		/// （パラメータも含む）
		/// </summary>
		public override RenleZa.IFilter Clone()
		{
			// The copy carries only the effect, the single parameter this class stores.
			return new Transition( effect );
		}

		/// <summary>
		/// The Transition constructor
		/// </summary>
		protected Transition():base()
		{
			Init();
		}

		/// <summary>
		/// The Transition constructor
		/// </summary>
		public Transition( TransitionEffect transitionEffect ):base()
		{
			Init();
			TransitionEffect = transitionEffect;
		}

		public TransitionEffect TransitionEffect
		{
			get {return effect;}
			set {effect = value;}
		}

		// stretch the second image over the first.
		private Bitmap Stretch( Bitmap srcImg1, Bitmap srcImg2, int par1, int par2 )
		{
			// Works on a copy of the first image, so the inputs are not altered. An effect other
			// than HStretch or VStretch gets that copy unchanged, and after an exception the error
			// is reported and the copy is still returned.
			Bitmap dstImg = MyImage.Clone( srcImg1 );

			try
			{
				Graphics g = Graphics.FromImage( dstImg );
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				g.PixelOffsetMode   = PixelOffsetMode.Half;
				g.SmoothingMode     = SmoothingMode.AntiAlias;

				int photoHeight;
				int photoWidth;

				if(effect == TransitionEffect.HStretch)
				{
					// The band grows with progress and is centered vertically: for a
					// 600-pixel-high image and par1/par2 = 1/4, the band is 150 rows high and
					// starts at row 225.
					photoHeight = par1*dstImg.Height/par2;

					g.DrawImage( srcImg2,
						new Rectangle( 0, (dstImg.Height-photoHeight)/2, dstImg.Width, photoHeight ),
						new Rectangle( 0, 0, srcImg2.Width, srcImg2.Height ),
						GraphicsUnit.Pixel );
				}
				else if(effect == TransitionEffect.VStretch)
				{
					photoWidth = par1*dstImg.Width/par2;

					g.DrawImage( srcImg2,
						new Rectangle( (dstImg.Width-photoWidth)/2, 0, photoWidth, dstImg.Height ),
						new Rectangle( 0, 0, srcImg2.Width, srcImg2.Height ),
						GraphicsUnit.Pixel );
				}

				g.Dispose();
				g = null;
			}
			catch(Exception e){MyMsgBox.ErrorBoxDev( e );}

			return dstImg;
		}

		/// <summary>
		/// 画像の切り替え
		/// </summary>
		public override unsafe Bitmap Apply( Bitmap srcImg1, Bitmap srcImg2, int par1, int par2 )
		{
			// When one image is missing, the result is a copy of the other, so a transition from
			// or to nothing still yields a bitmap.
			if((srcImg1 == null) && (srcImg2 == null)) return null;
			if(srcImg1 == null) return MyImage.Clone( srcImg2 );
			if(srcImg2 == null) return MyImage.Clone( srcImg1 );

			if(effect == TransitionEffect.HStretch || effect == TransitionEffect.VStretch)
			{
				return Stretch( srcImg1, srcImg2, par1, par2 );
			}

			// 同一とする
			int width  = Math.Min( srcImg1.Width, srcImg2.Width );
			int height = Math.Min( srcImg1.Height, srcImg2.Height );

			// Progress is expressed as a pixel count: width 800 with par1 = 3 and par2 = 10 gives
			// photoWidth 240. A par2 of zero throws DivideByZeroException. The shifted reads below
			// stay inside the locked area while par1 lies between 0 and par2.
			int photoWidth  = par1*width/par2;
			int photoHeight = par1*height/par2;
			// Diagonal threshold for LeftUp: pixels with x + y at most this value take the second
			// image.
			int matte       = photoWidth+photoHeight;

			// All three bitmaps are locked at the shared size in 32bpp ARGB, so each pixel is four
			// bytes and source pixels can be addressed directly by stride and column.
			Bitmap dstImg = MyImage.NewImage( srcImg1, width, height );
			BitmapData dstData  = Utility.LockBits( dstImg, width, height, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb );
			BitmapData srcData1 = Utility.LockBits( srcImg1, width, height, ImageLockMode.ReadOnly,  PixelFormat.Format32bppArgb );
			BitmapData srcData2 = Utility.LockBits( srcImg2, width, height, ImageLockMode.ReadOnly,  PixelFormat.Format32bppArgb );

			// dstPtr advances sequentially, so the padding at the end of each destination row has
			// to be skipped after the row is done. The source pointers are instead recomputed from
			// Stride for every pixel.
			int dstOffset  = dstData.Stride  - width * 4;

			byte *srcPtr1, srcPtr2, dstPtr, pixPtr, pixPtr2;
			srcPtr1 = (byte *)srcData1.Scan0.ToPointer();
			srcPtr2 = (byte *)srcData2.Scan0.ToPointer();
			dstPtr  = (byte *)dstData.Scan0.ToPointer();

			int x, y;
			for(y=0; y<height; y++)
			{
				for(x=0; x<width; x++, dstPtr+=4)
				{
					// A 32bpp ARGB pixel lies in memory as blue, green, red, alpha, so index 3 is
					// alpha.
					pixPtr = srcPtr1 + srcData1.Stride * y + 4 * x;   // B
					pixPtr2 = srcPtr2 + srcData2.Stride * y + 4 * x;  // B

					switch(effect)
					{
						case TransitionEffect.Left:
							// The second image covers columns 0 to photoWidth inclusive, so even
							// at zero progress column 0 comes from it.
							if(x > photoWidth)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.Right:
							// Mirror of Left: the last photoWidth columns come from the second
							// image.
							if(x < width-photoWidth)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.Up:
							// Up and Down apply the same rule to rows, counted from the top and
							// from the bottom respectively.
							if(y > photoHeight)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.Down:
							if(y < height-photoHeight)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.LeftUp:
							// Diagonal wipe from the top-left corner: for a 100×100 area at
							// progress 1/2, matte is 100, and pixel (30, 60) takes the second
							// image because 60 is not greater than 70.
							if((y > matte-x))
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.RightUp:
							// The second image fills a horizontal band photoHeight rows high,
							// centered vertically; rows outside it keep the first image.
							if(2*y<height-photoHeight || 2*y>height+photoHeight)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.RightDown:
							// Like the case above, but with a vertical band photoWidth columns
							// wide, centered horizontally.
							if(2*x<width-photoWidth || 2*x>width+photoWidth)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.Center:
							// The second image fills a centered rectangle of photoWidth by
							// photoHeight; everything outside it keeps the first.
							if(2*x<width-photoWidth || 2*x>width+photoWidth || 2*y<height-photoHeight || 2*y>height+photoHeight)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.Others:
							// Union of the two centered bands: a pixel keeps the first image only
							// when it lies outside both, so the second image grows as a cross.
							if(2*x<width-photoWidth || 2*x>width+photoWidth)
							{
								if(2*y<height-photoHeight || 2*y>height+photoHeight)
								{
									dstPtr[3] = pixPtr[3];
									dstPtr[2] = pixPtr[2];
									dstPtr[1] = pixPtr[1];
									dstPtr[0] = pixPtr[0];
								}
							   	else
							    {
							    	dstPtr[3] = pixPtr2[3];
							    	dstPtr[2] = pixPtr2[2];
							    	dstPtr[1] = pixPtr2[1];
							    	dstPtr[0] = pixPtr2[0];
							    }
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.LeftUpEdge:
							// The first image survives only below and to the right of the
							// photoWidth/photoHeight corner, which gives an L-shaped reveal from
							// the top and left edges.
							if(x > photoWidth && y > photoHeight)
							{
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.SlideRight:
							// The first image slides right by photoWidth, while the uncovered left
							// strip shows the second image in place. For x ≥ photoWidth, the
							// source column x − photoWidth lies within the row.
							if(x >= photoWidth)
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y) + 4 * (x-photoWidth);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.SlideLeft:
							// Slides the first image left by reading photoWidth columns ahead; the
							// freed right strip shows the second image.
							if(x < width-photoWidth)
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y) + 4 * (x+photoWidth);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.SlideDown:
							// SlideDown and SlideUp repeat the slide on rows, shifting the first
							// image by photoHeight.
							if(y >= photoHeight)
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y-photoHeight) + 4 * (x);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.SlideUp:
							if(y < height-photoHeight)
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y+photoHeight) + 4 * (x);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.N2L:
							// Both images move right together, and the left strip shows the last
							// photoWidth columns of the second image. With width 100 and
							// photoWidth 30, x = 0 reads column 70 of the second image, and x = 30
							// reads column 0 of the first.
							if(x < photoWidth)
							{
								pixPtr2 = (byte *)srcPtr2 + srcData2.Stride * (y) + 4 * (width-(photoWidth-x));   // B
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							else
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y) + 4 * (x-photoWidth);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							break;
						case TransitionEffect.R2N:
							// Both images move left: the first is read photoWidth columns ahead,
							// and the right strip starts at column 0 of the second, so x = width −
							// photoWidth reads that column.
							if(x < width-photoWidth)
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y) + 4 * (x+photoWidth);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								pixPtr2 = (byte *)srcPtr2 + srcData2.Stride * (y) + 4 * (x-(width-photoWidth));   // B
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;
						case TransitionEffect.U2D:
							// U2D and D2U push both images vertically in the same way, using rows
							// instead of columns.
							if(y < photoHeight)
							{
								pixPtr2 = (byte *)srcPtr2 + srcData2.Stride * (height-(photoHeight-y)) + 4 * (x);   // B
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							else
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y-photoHeight) + 4 * (x);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							break;
						case TransitionEffect.D2U:
							if(y < height-photoHeight)
							{
								pixPtr = (byte *)srcPtr1 + srcData1.Stride * (y+photoHeight) + 4 * (x);   // B
								dstPtr[3] = pixPtr[3];
								dstPtr[2] = pixPtr[2];
								dstPtr[1] = pixPtr[1];
								dstPtr[0] = pixPtr[0];
							}
							else
							{
								pixPtr2 = (byte *)srcPtr2 + srcData2.Stride * (y-(height-photoHeight)) + 4 * (x);   // B
								dstPtr[3] = pixPtr2[3];
								dstPtr[2] = pixPtr2[2];
								dstPtr[1] = pixPtr2[1];
								dstPtr[0] = pixPtr2[0];
							}
							break;

						// Linear blend per channel, alpha included: with par1 = 1 and par2 = 4, a
						// first-image value of 200 and a second of 40 give (40 + 600) / 4 = 160,
						// truncated by integer division.
						default:
							// blend the two images.
							dstPtr[3]   = (byte)((par1*pixPtr2[3] + (par2-par1)*pixPtr[3]) /par2);
							dstPtr[2]   = (byte)((par1*pixPtr2[2] + (par2-par1)*pixPtr[2]) /par2);
							dstPtr[1]   = (byte)((par1*pixPtr2[1] + (par2-par1)*pixPtr[1]) /par2);
							dstPtr[0]   = (byte)((par1*pixPtr2[0] + (par2-par1)*pixPtr[0]) /par2);
							break;
					}
				}
				dstPtr +=dstOffset;
			}

			// Every locked bitmap is unlocked before the result is returned; the pointers above
			// must not be used after this point.
			Utility.UnlockBits( dstImg,  dstData );
			Utility.UnlockBits( srcImg1, srcData1 );
			srcImg2.UnlockBits( srcData2 );

			return dstImg;
		}
	}
}
