/*
 * Builds a poster-style image: the source is thresholded into two colours, centred on a larger
 * white square, decorated by InsideCircles and framed by OutsideFrame, with an optional embedded
 * logo in the lower part. The threshold and logo flag come from Int1 and Bool1. SetParam gives
 * twenty preset thresholds with the logo off, and GetParamName calls it before reading the label,
 * so it changes the filter's state.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System;

namespace Velnefen
{
	public class Martini : Filter
	{
		public override void Init()
		{
            effectType = EffectType.Martini;
             
			info = new FilterInfo(effectType, false, false, 
                new IntParameter(LanguageItem.DESC_Threshold, LanguageItem.Threshold), 
                new BoolParameter(LanguageItem.DESC_MartiniLogo, true, LanguageItem.Logo), null,
                new ColorParameter(LanguageItem.DESC_ForeColor, Color.Black, LanguageItem.ForeColor), 
                new ColorParameter(LanguageItem.DESC_BackColor, Color.White, LanguageItem.BackColor));
		}
		
		public override IFilter Clone()
		{
			return info.Clone(new Martini());
		}

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Index 0 to 19 gives thresholds 50 to 145 in steps of 5; index 4 yields 70.
            info.Int1 = 50+5*index;
            info.Bool1 = false;
        } 

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 1);
        }

        public Martini()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // BACKGROUND
            Threshold th = new Threshold((byte)info.Int1, 255, info.Color1, info.Color2);
            Bitmap bkgImg=th.Apply(srcImg);
            th.Dispose();
            th=null;

            int bkgWidth=bkgImg.Width;
            int bkgHeight=bkgImg.Height;

			// The square's side is 1.5 times the thresholded image's shorter side; for 400x300 it
			// is 450, and the image is drawn at offset (25, 75).
			int padVert = System.Math.Min(bkgWidth, bkgHeight)*6/4;
			
			Bitmap bkgImgBmp = MyImage.NewImage(srcImg, padVert, padVert);             

			Graphics gImg=Graphics.FromImage(bkgImgBmp);
			gImg.Clear(Color.White);
			gImg.DrawImage(bkgImg, new Rectangle((padVert-bkgWidth)/2, (padVert-bkgHeight)/2, bkgWidth, bkgHeight), 0, 0, bkgWidth-1, bkgHeight, GraphicsUnit.Pixel);
			gImg.Dispose();
			gImg=null;		

			int glassWidth = padVert*2/3;

			// For padVert 450, glassWidth is 300 and the diagonal is about 636.4, so (636.4 - 300)
			// / 32 is about 10.5, floored to 10, plus one gives deX = 11.
			int deX=(int)System.Math.Floor(((System.Math.Sqrt(2*padVert*padVert) - glassWidth) /32))+1;

			InsideCircles insideCircles = new InsideCircles(EffectType.InsideCircles, 16, deX, info.Color1, info.Color2);
            
            Bitmap insideCirclesImg = insideCircles.Apply(bkgImgBmp);
			
			insideCircles.Dispose();
            insideCircles=null;	

            if (info.Bool1)
            {
                // ADD LOGO~!!!
                try
                {
                    Bitmap logoImg = MyImage.FromResource(GetType().Namespace+".Resources.martini.bmp");

                    if (logoImg!=null)
                    {
                        Graphics gInside=Graphics.FromImage(insideCirclesImg);               
                        // The logo is scaled to height 2*deX keeping its aspect ratio, centred
                        // horizontally, with its top at five sixths of the square plus 2*deX.
                        int deY=2*deX;
                        int deWidth = (int)((logoImg.Width*deY)/(logoImg.Height));

                        int deOfs=(int)((double)(padVert*5)/6.0+deX*2.0);                
                        gInside.DrawImage(logoImg, new Rectangle((insideCirclesImg.Width - deWidth)/2, deOfs, deWidth, deY), 0, 0, logoImg.Width, logoImg.Height, GraphicsUnit.Pixel);              
                        logoImg.Dispose();
                        logoImg=null;

                        gInside.Dispose();
                        gInside=null;
                    }
                }
                catch(Exception err)
                {
                    // A missing or unreadable logo only reports the error; the image is still
                    // framed and returned.
                    MyMessageBox.ErrorBoxDev(err);
                }
            }
			OutsideFrame outsideFrame = new OutsideFrame(deX, deX, info.Color1);

			Bitmap ret=outsideFrame.Apply(insideCirclesImg);
			
			outsideFrame.Dispose();
            outsideFrame=null;	
		
			// The intermediate bitmaps are released only after the frame has produced ret.
			Util.DisposeImage(ref bkgImg);
			Util.DisposeImage(ref bkgImgBmp);
			Util.DisposeImage(ref insideCirclesImg);

            return this.ApplyBrush(srcImg, ret);
        }       
	}
}
