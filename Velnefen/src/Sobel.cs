/*
 * Produces a Sobel edge image. SobelX and SobelY each run over the source, and their red, green
 * and blue bytes are combined pixel by pixel with MyMath.Pythagoras into a clone of the source.
 * When Bool1 is set, each combined value is subtracted from 255. Init must run first because it
 * creates the info that holds that flag, and the result then goes through ApplyBrush together with
 * the source.
 */
namespace RenleZa
{
    using System.Drawing;
    using System.Drawing.Imaging;

    public class Sobel : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Sobel;
            // The single bool parameter defaults to true, becomes info.Bool1 and selects inverted
            // output in Apply.
            info = new FilterInfo(
                effectType, false, false,
                null,
                new BoolParameter(LanguageItem.DESC_Invert1, true, LanguageItem.Invert)
                );
        }
		
		public override IFilter Clone()
		{
			return info.Clone(new Sobel());
		}
		
		#region Constructors
		public Sobel()
		{
			Init();
		}
		
		public Sobel(bool invert)
		{
			Init();
			// This overrides the default that Init sets, so Init has to run before it.
			info.Bool1 = invert;
		}
		#endregion
		
        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
		    int srcWidth = srcImg.Width;
		    int srcHeight = srcImg.Height;
		    
		    // The clone supplies the alpha byte, which the loop never writes.
		    Bitmap dest = (Bitmap)srcImg.Clone();
		    BitmapData dstData = dest.LockBits
		    	(new Rectangle(0, 0, srcWidth, srcHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		    // This is the padding at each row end, so a stride of 400 for width 100 gives 0.
		    int dstOffset = dstData.Stride - srcWidth * 4;
		
		    SobelX sobel_x = new SobelX();
		    Bitmap sobelX = sobel_x.Apply(srcImg);
		    sobel_x = null;
		    
		    SobelY sobel_y = new SobelY();
		    Bitmap sobelY = sobel_y.Apply(srcImg);
		    sobel_y = null;
		    
		    BitmapData sobelXData = sobelX.LockBits
		    	(new Rectangle(0, 0, srcWidth, srcHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		    BitmapData sobelYData = sobelY.LockBits
		    	(new Rectangle(0, 0, srcWidth, srcHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

		    // The X image's padding also steps the Y pointer, since both images share the source
		    // size and format.
		    int sobelOffset = sobelXData.Stride - srcWidth * 4;
		    
		    byte* sobelXScan = (byte*)sobelXData.Scan0.ToPointer();
		    byte* sobelYScan = (byte*)sobelYData.Scan0.ToPointer();
		    byte* dstScan = (byte*)dstData.Scan0.ToPointer();
		    
		    for (int y = 0; y < srcHeight; y++)
		    {
		    	for (int x = 0; x < srcWidth; x++, sobelXScan += 4, sobelYScan += 4, dstScan += 4)
		        {
		            // With Bool1 set, a magnitude of 200 is written as 55.
		            if (info.Bool1)
		            {
			        	*(dstScan + 2) = (byte)(255 - Utility.ClampToByte((int)MyMath.Pythagoras(*(sobelXScan + 2), *(sobelYScan + 2))));
			            *(dstScan + 1) = (byte)(255 - Utility.ClampToByte((int)MyMath.Pythagoras(*(sobelXScan + 1), *(sobelYScan + 1))));
			            *dstScan = (byte)(255 - Utility.ClampToByte((int)MyMath.Pythagoras(*sobelXScan, *sobelYScan)));
		            }
		            else
		            {
			        	*(dstScan + 2) = Utility.ClampToByte((int)MyMath.Pythagoras(*(sobelXScan + 2), *(sobelYScan + 2)));
			            *(dstScan + 1) = Utility.ClampToByte((int)MyMath.Pythagoras(*(sobelXScan + 1), *(sobelYScan + 1)));
			            *dstScan = Utility.ClampToByte((int)MyMath.Pythagoras(*sobelXScan, *sobelYScan));
		            }
		        }
		        
		        // This skips the row padding so each pointer starts the next row at its first
		        // pixel.
		        sobelXScan += sobelOffset;
		        sobelYScan += sobelOffset;
		        dstScan += dstOffset;
		    }
		    
			dest.UnlockBits(dstData);
			Util.DisposeImage(ref sobelX);
			Util.DisposeImage(ref sobelY);
            return ApplyBrush(srcImg, dest);
        }
    }
}
