/*
 * Darkens an image toward its corners. A grayscale mask is built first, white inside a circle
 * around the centre and falling linearly to black beyond it. The mask is softened with RadialBlur,
 * and each source pixel is then scaled by the mask's brightness.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using RenleZa;
using MyColor=RenleZa.MyColor;

namespace Velnefen {
    public class Vignette : Filter {
        public override void Init() {		
            info = new FilterInfo(effectType = EffectType.Vignette, false, true, true,
                new IntParameter(LanguageItem.strength, 30, 0, 100, LanguageItem.statDensity, "%"));
        }        

        public override IFilter Clone() { return info.Clone(new Vignette()); }

        public Vignette() { Init(); }		

        public override int GetParamCount() { return 15; }

        public override int GetParamMainIndex() { return 6; }

        public override void SetParam(int index) {         
            // Fifteen presets step the strength by 5, from 10 to 80.
            info.Int1 = 10 + 5 * index;
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.Text(language, 1);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg) {         

            Bitmap result = MyImage.NewImage(srcImg, Color.White);

            int width = result.Width;
            int height = result.Height;

            // This is half the image diagonal, the distance from the centre to a corner.
            float rPixelCorner = MyMath.Pythagoras(width, height) / 2f;                
                
            // Strength is the share of that radius given to darkening: for a 200×100 image the
            // corner radius is about 111.8, and strength 30 starts the fade at about 78.3.
            float rPixelStart = rPixelCorner * (100 - info.Int1)/100f;
            
            // The fade spans 80 % of the remaining distance, about 26.8 px in this example, so
            // pixels beyond about 105 are fully black and the corners stay dark.
            float rBlur = (rPixelCorner - rPixelStart) * 8/10;                                

            float centreX = width / 2;
            float centreY = height / 2;            

            BitmapData dstData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int offset = dstData.Stride - width * 4;
            byte* p = (byte*)dstData.Scan0.ToPointer();
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {					
					float rPixel = MyMath.Pythagoras(x - centreX, y - centreY);
					if (rPixel > rPixelStart) {
						float rBlur2= rPixel- rPixelStart;
						byte value=0;
						// Values fall linearly from 255 to 0 across the fade band; a pixel at
						// radius 91.7 in the example gets about 127.
						if (rBlur2 < rBlur) { value = (byte)(255f * (1f - rBlur2 / rBlur)); }						
						*(p + 2) =value;
						*(p + 1) = value;
						*p = value;
					}
					p+= 4;
                }
                p += offset;              
            }
            result.UnlockBits(dstData);

            Bitmap fuzz = new RadialBlur(50).Apply(result);
            Utility.DisposeImage(ref result);
            result = fuzz;
           
            //빛 편향 보간
            Bitmap b= (Bitmap)srcImg.Clone();
            dstData = b.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData srcData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            offset = dstData.Stride - width * 4;
            byte* p2 = (byte*)dstData.Scan0.ToPointer();
            byte* p3 = (byte*)srcData.Scan0.ToPointer();
            for (int y = 0; y < height; y++){
                for (int x = 0; x < width; x++){                    
                    // The mask is gray, so its red byte stands for all channels; fully white
                    // pixels are skipped and keep their color, and alpha is never changed.
                    if (*(p3 + 2) < 255) {
                        float ratio = ((float)(*(p3 + 2)))/255;
                        *(p2 + 2) = (byte)(ratio * (*(p2 + 2)));
                        *(p2 + 1) = (byte)(ratio * (*(p2 + 1)));
                        *(p2 + 0) = (byte)(ratio * (*(p2 + 0)));                        
                    }
                    p2 += 4; p3 += 4;
                }
                p2 += offset; p3 += offset;                
            }
            b.UnlockBits(dstData);
            result.UnlockBits(srcData);
            Utility.DisposeImage(ref result);
            return b;                        
        }               
    }
}
