/*
 * A posterize filter with three palette variants chosen by effectType. Apply first gamma-corrects
 * a copy of the source. It then reads each corrected pixel and writes one of five palette colours
 * into a second copy, choosing by fixed channel thresholds. Next the result is redrawn onto its
 * own clone, optionally framed, and finally passed to ApplyBrush together with the untouched
 * source.
 */
using System;
using System.Drawing;
using RenleZa;
using FractalLibrary;

namespace Velnefen
{
	/// <summary>
	/// Summary description for Elvis.
	/// </summary>
	public class Elvis : Filter 
	{

		public override void Init()
		{
			// The three variants share the same parameters: a gamma in Int1 (default 80, range 10
			// to 500) and a fractal-frame flag in Bool1. They differ only in Color1 to Color5.
			if (effectType == EffectType.Elvis)		// 166
				info = new FilterInfo(effectType,
				true, false,  true, 
				new IntParameter(LanguageItem.Gamma, 80, 10, 500, LanguageItem.GammaInfo, ""),

				null,null, null, 
				new BoolParameter(LanguageItem.FractalFrame, false, LanguageItem.FractalFrameInfo),
				
				null, null,
				
				new ColorParameter(Color.FromArgb(2, 6, 5), LanguageItem.Color1),
				new ColorParameter(Color.FromArgb(90, 24, 0), LanguageItem.Color2),
				new ColorParameter(Color.FromArgb(250,128,52), LanguageItem.Color3),
				new ColorParameter(Color.FromArgb(255,120,90), LanguageItem.Color4),
				new ColorParameter(Color.FromArgb(241, 154, 83), LanguageItem.Color5)
			);

			if (effectType == EffectType.Graanbergen)		// 167
				info = new FilterInfo(effectType,
				true, false,  true, 
				new IntParameter(LanguageItem.Gamma, 80, 10, 500, LanguageItem.GammaInfo, ""),

				null,null, null, 
				new BoolParameter(LanguageItem.FractalFrame, false, LanguageItem.FractalFrameInfo),
				
				null, null,
				
				new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.Color1),
				new ColorParameter(Color.FromArgb(255, 68, 23), LanguageItem.Color2),
				new ColorParameter(Color.FromArgb(250,120,28), LanguageItem.Color3),
				new ColorParameter(Color.FromArgb(245, 195, 84), LanguageItem.Color4),
				new ColorParameter(Color.FromArgb(252, 223, 131), LanguageItem.Color5)
			);
			
			if (effectType == EffectType.Waterdruppels)		// 168
				info = new FilterInfo(effectType,
				true, false, true, 
				new IntParameter(LanguageItem.Gamma, 80, 10, 500, LanguageItem.GammaInfo, ""),

				null,null, null, 
				new BoolParameter(LanguageItem.FractalFrame, false, LanguageItem.FractalFrameInfo),
				
				null, null,
				
				new ColorParameter(Color.FromArgb(28, 32, 64), LanguageItem.Color1),
				new ColorParameter(Color.FromArgb(82, 122, 180), LanguageItem.Color2),
				new ColorParameter(Color.FromArgb(80,186,255), LanguageItem.Color3),
				new ColorParameter(Color.FromArgb(128,224,255), LanguageItem.Color4),
				new ColorParameter(Color.FromArgb(140, 240,255), LanguageItem.Color5)
			);

			
		}

		/// <summary>
		/// The new Elvis keeps effectType, so its Init builds the same variant's defaults before
		/// info.Clone is applied to it.
		/// </summary>
		public override IFilter Clone()
		{
			return info.Clone(new Elvis(effectType));
		}

		public Elvis(EffectType effectType)
		{
			this.effectType = effectType;
			Init();
		}

		/// <summary>
		/// There are 20 presets. SetParam maps each index to a gamma of 50+10*index, so index 0
		/// gives 50 and index 19 gives 240, and GetParamName reads that value back as text.
		/// </summary>
		public override int GetParamCount()
		{
			return 20;
		}
		public override void SetParam(int index)
		{	// header
			info.Int1 = 50+10*index;
		}

		public override string GetParamName(int language, int index)
		{	// header
			SetParam(index);
			return info.Text(language, 1);
		}


		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;

			Bitmap image2 = null;
			
			// A gamma of 100 counts as no change, so GammaCorrection is skipped and a plain copy
			// is used.
			if (info.Int1 != 100)
			{
				GammaCorrection gc = new GammaCorrection(info.Int1);
				image2 = gc.Apply(srcImg);
				gc.Dispose();
				gc = null;
			}
			else
				image2 = (Bitmap)srcImg.Clone();
			
			// image1 receives the palette colours. Only bytes 0 to 2 of each pixel are written, so
			// it keeps the source alpha.
			Bitmap image1 = (Bitmap)srcImg.Clone();
		
			 System.Drawing.Imaging.BitmapData bmData = image1.LockBits(new System.Drawing.Rectangle(0, 0, width,height),
							System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			 System.Drawing.Imaging.BitmapData bmSrc = image2.LockBits(new System.Drawing.Rectangle(0, 0, width,height),
							System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			// This is the padding at the end of each row. Both bitmaps have the same size and are
			// locked as 32bpp, so one value advances both pointers.
			int deltaO = bmSrc.Stride-width*4;

			unsafe 
			{
				System.IntPtr Scan0 = bmSrc.Scan0;
				byte* p = (byte*)Scan0.ToPointer();
				byte* q = (byte*)bmData.Scan0.ToPointer();
		
				int i, j;
				for(i = 0; i < height; i++)
				{
					j = 0;
					while(j < width)
					{
						// In Format32bppArgb the bytes run blue, green, red, alpha, so p is blue,
						// p+1 green and p+2 red. The first test that matches wins. For example,
						// red 200, green 100, blue 50 fails the first two tests because red is too
						// high, then passes green<140 and blue<64, giving Color3.
						if ((*(p+2) < 64) && (*(p+1) < 64) && (*p < 64))
						{
							*(q+2) = info.Color1.R; 
							*(q+1) = info.Color1.G;  
							*q = info.Color1.B;
					}
						else if ((*(p+2) < 128) && (*(p+1) < 128) && (*p < 128))
						{
							*(q+2) = info.Color2.R; 
							*(q+1) = info.Color2.G;  
							*q = info.Color2.B;
						}
						else if (( *(p+1) < 140) && (*p < 64))
						{
							*(q+2) = info.Color3.R; 
							*(q+1) = info.Color3.G;  
							*q = info.Color3.B;
				
						}
						else if (( *(p+1) < 140) && (*p < 128))
						{
							*(q+2) = info.Color4.R; 
							*(q+1) = info.Color4.G;  
							*q = info.Color4.B;
						}
						else 
						{
							*(q+2) = info.Color5.R; 
							*(q+1) = info.Color5.G;  
							*q = info.Color5.B;
						}
						j++;
						p+=4;
						q+=4;
					}
					p+=deltaO;
					q+=deltaO;
				}
			}	// einde unsafe
			image1.UnlockBits(bmData);
			image2.UnlockBits(bmSrc);

			// Only the gamma-corrected copy is released here; image1 still carries the result.
			Utility.DisposeImage(ref image2);

			// The frame is one thirtieth of the shorter side; a 600 by 900 image gets 20 px.
			int frameWidth = Math.Min(image1.Width, image1.Height)/30;
	
			Bitmap image3 = (Bitmap)image1.Clone();

			Graphics g = Graphics.FromImage(image3);
			// The source rectangle is one pixel narrower than the destination, so image1 is drawn
			// over its copy stretched horizontally by that pixel.
			g.DrawImage(image1, new System.Drawing.Rectangle(0, 0, image1.Width, image1.Height) , 0,0, image1.Width-1, image1.Height, GraphicsUnit.Pixel);
			g.Dispose();
			g = null;
			Utility.DisposeImage(ref image1);
			
			// With Bool1 set, OutsideFrame adds a border in Color1 before ApplyBrush combines the
			// result with srcImg.
			if (info.Bool1)
			{		
				OutsideFrame frame = new OutsideFrame(frameWidth, frameWidth, info.Color1);
				image2 = frame.Apply(image3);
				frame.Dispose();
				frame = null;
				Utility.DisposeImage(ref image3);
				return ApplyBrush(srcImg, image2);
			}
			return ApplyBrush(srcImg, image3);
		}
	} // end class Elvis

} // end namespace
