/*
 * Turns an image's alpha into all-or-nothing transparency, then reduces its colours with an octree
 * quantizer, as GIF output needs. Apply compares each pixel's alpha with Int1 and writes 0 or 255
 * into a clone. It records the first cleared pixel in TransparentPoint, then quantizes the clone
 * with Int2 as dither level.
 */
using System.Drawing.Imaging;
using System.Drawing;

namespace RenleZa
{
	public class GIFQuality : Filter
	{
		public override void Init()
		{
			effectType = EffectType.GIFQuality;

            // The first parameter becomes Int1, the alpha threshold Apply compares against; the
            // second becomes Int2, the dither level handed to the quantizer.
            info = new FilterInfo(
                effectType, 
                false, false, 
                new IntParameter(
                    LanguageItem.DESC_TransparencyThreshold, 128, 0, 255, 
                    LanguageItem.Threshold, ""), 
                new IntParameter(
                    LanguageItem.DESC_DitheringLevel, 7, 0, 8, 
                    LanguageItem.Dithering, ""));
		}
		
		public override IFilter Clone()
		{
			return info.Clone(new GIFQuality());
		}

        /// <summary>
        /// (-1,-1) means no pixel has been made transparent yet; Apply stores the first such pixel
        /// in row-major order and never resets it.
        /// </summary>
        private Point point = new Point(-1, -1);
	
		public GIFQuality()
		{
			Init();
		}
		
		public GIFQuality(int t, int d)
		{
			Init();
			info.Int1 = t;
            info.Int2 = d;
		}

        public Point TransparentPoint
        {
            get 
            {
                return this.point;
            }
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width  = srcImg.Width;  
            int height = srcImg.Height; 

            Bitmap tmpImg= (Bitmap)srcImg.Clone();
            BitmapData tmpImgData=tmpImg.LockBits(new Rectangle(0, 0,  width,  height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb); 
            BitmapData srcImgData=srcImg.LockBits(new Rectangle(0, 0,  width,  height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb); 
	
            // Padding bytes at the end of each row, skipped after the inner loop so the pointers
            // land on the next row's first pixel.
            int deltaImage = srcImgData.Stride - width*4;
                     
            byte* scanSrc = (byte*)srcImgData.Scan0.ToPointer();
			byte* scanTmp = (byte*)tmpImgData.Scan0.ToPointer();            

			for (int y=0; y<height; ++y)
			{
				for (int x=0; x<width; ++x )
				{
      				// Byte 3 of a 32bpp ARGB pixel is alpha; with threshold 128, alpha 127 becomes
      				// 0 and alpha 128 becomes 255.
      				if(*(scanSrc+3) < info.Int1)
					{
						*(scanTmp+3)=0;

                        if(this.point.X==-1 || this.point.Y ==-1)
                        {
                            this.point = new Point(x,y);
                        }
					}
					else
					{
						*(scanTmp+3)=255;
					}

					++scanSrc;
					++scanSrc;
					++scanSrc;
					++scanSrc;
					++scanTmp;
					++scanTmp;
					++scanTmp;
					++scanTmp;
				}         
				
				scanSrc += deltaImage;
				scanTmp += deltaImage;
			}
            
            tmpImg.UnlockBits(tmpImgData);
            srcImg.UnlockBits(srcImgData);

            // The clone now carries only alpha 0 or 255; it is quantized and then disposed, and
            // the caller owns the returned bitmap.
            Quantize.OctreeQuantizer quantizer = new Quantize.OctreeQuantizer(255, 8);
            quantizer.DitherLevel = info.Int2;

            Bitmap img=quantizer.Quantize(tmpImg);
            Util.DisposeImage(ref tmpImg);

            return img;
        }        
	}
}
