/*
 * Builds a star-streak glow from an image's brightest pixels. In one copy, pixels whose HSL
 * lightness is below a threshold become transparent white, leaving only highlights. That copy is
 * motion-blurred along one to four directions at four decreasing lengths, and the streaks are
 * stacked onto a new image. The stack is Gaussian-blurred and drawn over a second copy of the
 * source, which goes with the source to ApplyBrush. The two blur filters are fields reused across
 * calls, with their settings overwritten in Apply.
 */
using System.Drawing;
using System.Drawing.Imaging;

using ColorSpace;

using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Summary description for StarLens.
	/// </summary>
	public class StarLens:Filter
	{
		public override void Init()
		{
			effectType=EffectType.PopArtStarLens;
			info.Initialize(effectType,false,false,true,
				new IntParameter[]{
					new IntParameter(LanguageItem.StarLensAmount,
					80,0,100,LanguageItem.percentUnit),
					new IntParameter(LanguageItem.Scale,
					12,0,20,LanguageItem.ScaleUnit),
					new IntParameter(LanguageItem.StarLensAngle,
					45,0,90,LanguageItem.Degree)},
				null,
				null,
				new ListParameter[]{
					null,
					new ListParameter(LanguageItem.Point,1,
					LanguageItem.PointStar_describe,
					"",
					new string[]{"2","4","6","8"})}
				);

	
		}
		
		MotionBlur motionBlur=new MotionBlur();
		GaussianBlur gaussianBlur=new GaussianBlur(8);

		public override void RandomValues()
		{
			info.RandomValues(rand);
			info.Int1=Utility.Rand(rand,50,51);
			info.Int2=Utility.Rand(rand,10,9);
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new StarLens());
		}
		
		public override int GetParamCount()
		{
			return 8;
		}
		
		public override void SetParam(int index)
		{
			info.Int1=80;
			info.Int2=12;
			// Even index gives angle 0, odd gives 45, and index/2 picks the point entry; index 5
			// gives 45 degrees with "6".
			info.Int3=index%2==0?0:45;
			info.List2=index/2;
		}
		
		public override string GetParamName(int language,int index)
		{
			SetParam(index);
			return info.TextInt1(language,3)+", "+info.listPar[1].Text(language);
		}

		public StarLens()
		{
			Init();
		}
		

		public override unsafe Bitmap Apply(Bitmap srcImg)
		{
		
			int amount=info.Int1;
			// Int2 0..20 maps to a threshold of 0.90..1.00; the default 12 gives (900+60)/1000 =
			// 0.96.
			double max=900+(double)info.Int2*5;
			max/=1000.0;

			int startAngle=info.Int3;
			int ppp=info.List2;

			Bitmap bmp1=(Bitmap)srcImg.Clone();

			int width=bmp1.Width;
			int height=bmp1.Height;
			BitmapData bmp1Data=bmp1.LockBits(new Rectangle(0,0,width,height),
				ImageLockMode.ReadWrite,PixelFormat.Format32bppArgb);
			int scanline=bmp1Data.Stride-width*4;
			byte * bmp1Ptr=(byte*)bmp1Data.Scan0.ToPointer();

			int y,x;
			RenleZa.RGB rgb;
			ColorSpace.HSL hsl;
			for(y=0;y<height;y++)
			{
				for(x=0;x<width;x++)
				{
					rgb=new RenleZa.RGB(bmp1Ptr[2],bmp1Ptr[1],bmp1Ptr[0]);
					hsl=new ColorSpace.HSL();
					ColorSpace.ColorSpaceConverter.RGB2HSL(rgb,hsl);

					// change brightness
					if(hsl.L<max)
					{
						// Lightness 1 converts to white and alpha 0 hides the pixel, so only
						// pixels at or above the threshold feed the streaks.
						hsl.L=1;
						ColorSpace.ColorSpaceConverter.HSL2RGB(hsl,rgb); 

						bmp1Ptr[3]=(byte)0;
						bmp1Ptr[2]=rgb.Red;bmp1Ptr[1]=rgb.Green;bmp1Ptr[0]=rgb.Blue;
					}
		
					bmp1Ptr += 4;
				}				
				bmp1Ptr += scanline;
			}

			bmp1.UnlockBits(bmp1Data);
			// ======================================

			Bitmap bmp=(Bitmap)srcImg.Clone();
			Graphics g=Graphics.FromImage(bmp);

			int[] pointNumbers=new int[]{1,2,4,8};

			Bitmap dstBmp=MyImage.NewImage(srcImg);

			// init dstbmp
			Graphics dstG=Graphics.FromImage(dstBmp);

			for(int i=0;i<pointNumbers.Length;i++)
			{
				Bitmap blur1=null;
				Bitmap blur2=null;
				Bitmap blur3=null;
				Bitmap blur4=null;

				// Integer division by 1, 2, 4, 8: amount 80 gives streak lengths 80, 40, 20, 10.
				motionBlur.info.Int2=amount/pointNumbers[i];
				motionBlur.info.Int1=startAngle;
				// Each direction is blurred twice: once into a new bitmap, then again in place.
				blur1=motionBlur.Apply(bmp1); // create blur
				motionBlur.Apply(ref blur1);
				
		
				// List2 0..3 selects 1..4 directions spread evenly over 180 degrees, 90, 60 or 45
				// degrees apart.
				if(ppp!=0)
				{
					if(ppp==1)
					{
						motionBlur.info.Int1=startAngle+90; // 90
						blur2=motionBlur.Apply(bmp1); // create blur
						motionBlur.Apply(ref blur2);
					}
					else if(ppp==2)
					{
						motionBlur.info.Int1=startAngle+60; // 60
						blur2=motionBlur.Apply(bmp1); // create blur
						motionBlur.Apply(ref blur2);

						motionBlur.info.Int1=startAngle+120; // 120
						blur3=motionBlur.Apply(bmp1); // create blur
						motionBlur.Apply(ref blur3);

					}
					else if(ppp==3)
					{
						motionBlur.info.Int1=startAngle+45; // 45
						blur2=motionBlur.Apply(bmp1); // create blur
						motionBlur.Apply(ref blur2);

						motionBlur.info.Int1=startAngle+90; // 90
						blur3=motionBlur.Apply(bmp1); // create blur
						motionBlur.Apply(ref blur3);

						motionBlur.info.Int1=startAngle+135; // 135
						blur4=motionBlur.Apply(bmp1); // create blur
						motionBlur.Apply(ref blur4);
					}
				}
				
				// Pass i is drawn i+1 times, so the shortest streaks stack most, four times in the
				// last pass, strengthening the glow near each highlight.
				for(int j=0;j<=i;j++)
				{
					if(blur1!=null)
					{
						dstG.DrawImage(blur1,0,0);
					}	
					if(blur2!=null)
						dstG.DrawImage(blur2,0,0);
					if(blur3!=null)
						dstG.DrawImage(blur3,0,0);
					if(blur4!=null)
						dstG.DrawImage(blur4,0,0);
					
				}
				// Blur bitmaps are released after every pass; unused directions stay null.
				Utility.DisposeImage(ref blur1);	
				Utility.DisposeImage(ref blur2);	
				Utility.DisposeImage(ref blur3);	
				Utility.DisposeImage(ref blur4);	
			}
			
			Utility.DisposeImage(ref bmp1);	// temporary image

			
			dstG.Dispose();
			dstG=null;
			// blur
			gaussianBlur.Apply(ref dstBmp);


			// Composites the softened streak layer onto the source copy held in bmp.
			g.DrawImage(dstBmp,0,0);
			Utility.DisposeImage(ref dstBmp);
			g.Dispose();
			g=null;

			return ApplyBrush(srcImg,bmp);
		}
	}
}
