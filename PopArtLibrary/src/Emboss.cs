/*
 * Turns an image into a grey relief. UpdateKernel rebuilds a 3×3 kernel from the angle parameter
 * on each Apply, and Apply convolves that kernel with the luma of every pixel. The result is
 * offset by 128, so flat areas come out mid-grey, then clamped and written over the colour bytes
 * of a copy of the source. That copy and the source are handed to ApplyBrush. The 24 presets step
 * the angle in 15-degree increments.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using ColorSpace;

using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Summary description for Emboss.
	/// </summary>
	public class Emboss:Filter
	{
		public double[,] kernel;
		
		public override void Init()
		{
			effectType=EffectType.TurTextEmboss;
			info.Initialize(effectType,false,false,true,
				new IntParameter(LanguageItem.Angle,
				45,0,360,LanguageItem.Degree));
			
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new Emboss());
		}
		
		public override int GetParamCount()
		{
			return 24;
		}
		
		public override void SetParam(int index)
		{
			// Preset index 0..23 maps to 0, 15, ..., 345 degrees; index 3 gives 45.
			info.Int1=index*15;
		}
		
		public override string GetParamName(int language,int index)
		{
			SetParam(index);
			return info.TextInt1(language,1);
		}

		/// <summary>
		/// Emboss
		/// </summary>
		public Emboss()
		{
			Init();
		}
		/// <summary>
		/// Emboss
		/// </summary>
		/// <param name="emboss"></param>
		public Emboss(Emboss emboss)
		{
			Init();
			info.Int1=emboss.info.Int1;
		}

		public Emboss(int angle)
		{
			Init();
			info.Int1=angle;
		}
		
		/// <summary>
		/// update kernel
		/// </summary>
		private void UpdateKernel()
		{
			if(kernel!=null)
				kernel=null;
			kernel=new double[3,3];
			// The eight outer weights are cosines of the angle plus k*45 degrees around the ring,
			// so they sum to zero and a uniform area convolves to 0. At angle 0 the left column is
			// 0.707, 1, 0.707, the right column holds their negatives, and the middle column is 0.
			double angle=((double)info.Int1*2*Math.PI)/360;
			double val=Math.PI/4;
			
			kernel[0,0]=Math.Cos(angle+val);
			kernel[0,1]=Math.Cos(angle+2*val);
			kernel[0,2]=Math.Cos(angle+3*val);
			kernel[1,0]=Math.Cos(angle+0);

			kernel[1,1]=0;

			kernel[1,2]=Math.Cos(angle+4*val);
			kernel[2,0]=Math.Cos(angle-val);
			kernel[2,1]=Math.Cos(angle-2*val);
			kernel[2,2]=Math.Cos(angle-3*val);
		}

		/// <summary>
		/// apply emboss
		/// </summary>
		/// <param name="srcImg"></param>
		/// <returns></returns>
		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
			UpdateKernel();
			int width=srcImg.Width;
			int height=srcImg.Height;

			Bitmap dstBitmap=(Bitmap)srcImg.Clone();
			BitmapData srcData=Utility.LockBits(srcImg,width,height,ImageLockMode.ReadOnly);
			BitmapData dstData=Utility.LockBits(dstBitmap,width,height);

			int scanline=srcData.Stride;
			Int32 offset=scanline-width*4;

			int x,y,k,l,pixel,kindex;
			double value;

			int kernelSize=3;
			int kernelCenter=kernelSize>>1;

			byte * src=(byte*)srcData.Scan0.ToPointer();
			byte * dst=(byte*)dstData.Scan0.ToPointer();

			for(y=0;y<height;y++)
			{
				for(x=0;x<width;x++)
				{
					value=0;
					
					for(k=0;k<kernelSize;k++)
					{
						kindex=k-kernelCenter;
						l=y+kindex;
						// At the first or last row the missing neighbour row is replaced by the
						// current row, so l ends as a -1..1 row offset from the pixel src points
						// at.
						if(l<0) kindex++;
						if(l>height-1) kindex--;
						l=kindex;	// because of kernelCenter==1
						
						for(int i=0;i<kernelSize;i++)
						{
							kindex=i-kernelCenter;
							pixel=x+kindex;
							if(pixel<0) kindex++;
							if(pixel>width-1) kindex--;

							// this is another implementation of srcData.GetPixel(i, j)
							byte* p=&src[l*scanline+kindex*4];

							// In BGRA byte order p[2], p[1], p[0] are red, green and blue;
							// intensity 0..1 times 255 puts each term on the byte scale.
							value+=kernel[k,i]*255*GetIntensity(p[2],p[1],p[0]);
						}
					}
					// A sum of -40.6 truncates to -40 and becomes 88; a sum of 200 clamps to 255.
					// Alpha keeps the cloned source value.
					kindex=(int)value;
					kindex=kindex+128;
					if(kindex>255) kindex=255;if(kindex<0) kindex=0;
					dst[2]=(byte)kindex;
					dst[1]=(byte)kindex;
					dst[0]=(byte)kindex;
					src += 4;
					dst += 4;
				}
				
				src += offset;
				dst += offset;
			}
			
			Utility.UnlockBits(dstBitmap,dstData);
			Utility.UnlockBits(srcImg,srcData);
			return ApplyBrush(srcImg,dstBitmap);
			
		}

		/// <summary>
		/// get intensity
		/// </summary>
		/// <param name="R"></param>
		/// <param name="G"></param>
		/// <param name="B"></param>
		/// <returns></returns>
		private double GetIntensity(byte R,byte G,byte B)
		{
			// BT.601 luma weights, scaled to 0..1.
			return (0.114d * B + 0.587d * G + 0.299d * R)/255d;
		}
	}
}
