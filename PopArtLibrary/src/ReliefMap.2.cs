/*
 * Turns an image into a coloured relief map. Apply blurs and posterizes the source, then runs a
 * 3x3 directional gradient kernel over the result to get shading around 128. It then tints each
 * pixel with one of five colours chosen by the blurred pixel's luminance. UpdateAngle builds the
 * kernel from Int3 and caches it until Int3 changes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
	public class ReliefMap : Filter
	{		
		public double[,] kernel;
		private int angle;
		
		public override void Init()
		{
			effectType=EffectType.ReliefMap;
			info.Initialize(effectType, false, false, true,
			                new IntParameter(LanguageItem.Angle, 180, 0, 255, LanguageItem.TextAngle),
			                new IntParameter(LanguageItem.Intensity, 5, 5, 200, LanguageItem.TextReliefIntensity),
			                new IntParameter(LanguageItem.Depth, 45, 0, 360, LanguageItem.TextDegree), null, null, null, null,
			                null,
			                new ColorParameter(Color.FromArgb(58, 207, 224),LanguageItem.White),
			                new ColorParameter(Color.FromArgb(117, 215, 106),LanguageItem.Green),
			                new ColorParameter(Color.FromArgb(55, 160, 44),LanguageItem.DarkGreen),
			                new ColorParameter(Color.FromArgb(179, 120, 32),LanguageItem.Brown),
			                new ColorParameter(Color.FromArgb(247, 247, 247),LanguageItem.Black));
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new ReliefMap());
		}
		
		public override int GetParamCount()
		{
			return 20;
		}
		
		public override void SetParam(int index)
		{
			info.Int1=12+index*12;
		}
		
		public override string GetParamName(int language, int index)
		{
			SetParam(index);
			return info.TextInt1(language, 1);
		}
		
		int size=3;
		
		public ReliefMap()
		{
			Init();
		}
		
		/// <summary>
		/// Each outer kernel entry is the cosine of the lighting angle plus 45 degrees per step
		/// around the ring, and the centre is 0. Example: at angle 0 the middle-row left entry is 1
		/// and the middle-row right entry is cos 180° = -1, so the result is a horizontal
		/// difference.
		/// </summary>
		public void UpdateAngle()
		{
			angle=info.Int3;
			if(kernel!=null)
			{
				kernel=null;
			}
			kernel=new double[3, 3];
			double angleRad=angle*2*Math.PI/360;
			double unit=Math.PI/4;
			
			kernel[0, 0]=Math.Cos(angleRad+unit);
			kernel[0, 1]=Math.Cos(angleRad+2*unit);
			kernel[0, 2]=Math.Cos(angleRad+3.1*unit);
			
			kernel[1, 0]=Math.Cos(angleRad);
			kernel[1, 1]=0;
			kernel[1, 2]=Math.Cos(angleRad+4*unit);
			
			kernel[2, 0]=Math.Cos(angleRad-unit);
			kernel[2, 1]=Math.Cos(angleRad-2*unit);
			kernel[2, 2]=Math.Cos(angleRad-3.1*unit);
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			// The kernel is rebuilt only when it is missing or Int3 differs from the angle it was
			// built for.
			if(kernel==null || angle!=info.Int3)
			{
				UpdateAngle();
			}
			angle=info.Int3;
			// Int2 sets the blur and Int1 the posterize levels. The gradient and the colour choice
			// below both read this blurred, posterized copy, not the source.
			Bitmap blurButton=new GaussianBlur(info.Int2).Apply(srcImg);
			new Posterize(info.Int1).Apply(ref blurButton);
			
			int w = srcImg.Width;
			int h =srcImg.Height;
			Bitmap dst= (Bitmap)srcImg.Clone();
			BitmapData dstData = Utility.LockBits(dst,w,h);
			BitmapData blurData=blurButton.LockBits(new Rectangle(0,0,w,h),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
			int offset=blurData.Stride-w*4;
			int strideBlur=blurData.Stride;
			int strideDiv2=size/2;
			
			unsafe{
				byte* butPtr=(byte*)blurData.Scan0.ToPointer();
				byte* dPointer=(byte*)dstData.Scan0.ToPointer();
				
				for(int y=0;y<h;y++){
					for(int x=0;x<w;x++){
						double gradiente=0.0;
						// Neighbours that fall outside the image are moved one step back toward
						// the centre. Because the kernel is 3x3, a border pixel reuses its own row
						// or column instead of reading outside the bitmap.
						for(int i=0;i<size;i++){
							int iy=i-strideDiv2;
							int aux=y+iy;
							if(aux<0){
								iy++;
							}
							if(aux>h-1){
								iy--;
							}
							for(int j=0;j<size;j++){
								int jx=j-strideDiv2;
								aux=x+jx;
								if(aux<0){
									jx++;
								}
								if(aux>w-1){
									jx--;
								}
								byte* buttonPtr=butPtr+(iy*strideBlur)+(jx*4);
								gradiente+=kernel[i, j]*255*GetIntensity(*(buttonPtr+2),*(buttonPtr+1), *buttonPtr);
							}
						}
						// The gradient is shifted so that flat regions sit at 128 and slopes go
						// lighter or darker, then clamped to 0–255.
						int I=(int)gradiente;
						I+=128;
						if(I>255){
							I=255;
						}
						if(I<0){
							I=0;
						}
						if(I!=128 || *(butPtr+2)>=50){
							*(dPointer+2)=(byte)I;
						}
						// The luminance weights sum to 10000, so lum runs from 0 to 2,550,000.
						// Pure black gets Color1, and higher bands get Color2 through Color5. Each
						// channel is scaled by I/128 and capped at 255: a flat pixel keeps its
						// band colour exactly, while I=192 on G=215 gives 322, capped to 255.
						int lum=2125**(butPtr+2)+7154**(butPtr+1)+721**butPtr;
						if(lum<1)
						{
							*(dPointer+2)=(byte)Math.Min(255, I*info.Color1.R/128);
							*(dPointer+1)=(byte)Math.Min(255, I*info.Color1.G/128);
							*(dPointer+0)=(byte)Math.Min(255, I*info.Color1.B/128);
						}
						else if(lum<500000)
						{
							*(dPointer+2)=(byte)Math.Min(255, I*info.Color2.R/128);
							*(dPointer+1)=(byte)Math.Min(255, I*info.Color2.G/128);
							*(dPointer+0)=(byte)Math.Min(255, I*info.Color2.B/128);
						}
						else if(lum<1200000)
						{
							*(dPointer+2)=(byte)Math.Min(255, I*info.Color3.R/128);
							*(dPointer+1)=(byte)Math.Min(255, I*info.Color3.G/128);
							*(dPointer+0)=(byte)Math.Min(255, I*info.Color3.B/128);
						}
						else if(lum<1850000)
						{
							*(dPointer+2)=(byte)Math.Min(255, I*info.Color4.R/128);
							*(dPointer+1)=(byte)Math.Min(255, I*info.Color4.G/128);
							*(dPointer+0)=(byte)Math.Min(255, I*info.Color4.B/128);
						}
						else if(lum<2560000)
						{
							*(dPointer+2)=(byte)Math.Min(255, I*info.Color5.R/128);
							*(dPointer+1)=(byte)Math.Min(255, I*info.Color5.G/128);
							*(dPointer+0)=(byte)Math.Min(255, I*info.Color5.B/128);
						}
						else
						{
							*(dPointer+2)=(byte)I;
							*(dPointer+1)=(byte)I;
							*(dPointer+0)=(byte)I;
						}
						butPtr+=4;
						dPointer+=4;
					}
					butPtr+=offset;
					dPointer+=offset;
				}
			}
			Utility.UnlockBits(dst, dstData);
			blurButton.UnlockBits(blurData);
			Utility.DisposeImage(ref blurButton);
			
			return ApplyBrush(srcImg, dst);
		}
		
		/// <summary>
		/// Returns luma from 0 to 1 using the usual 0.299/0.587/0.114 weights. The caller passes
		/// the pixel's bytes as R=+2, G=+1 and B=+0, which is the byte order of 32bpp ARGB data in
		/// memory.
		/// </summary>
		private double GetIntensity(byte R, byte G, byte B)
		{
			return (0.114*B + 0.587*G + 0.299*R)/255;
		}
	}
}
