/*
 * Overlays synthetic rain streaks on an image. Random noise on a black canvas is stretched by
 * motion blur and cut by a threshold to form a streak mask, and the mask's brightness decides how
 * much of the rain color is blended into the picture. Apply runs this once at the density scale.
 * For density above 1 it runs again on its own output at one step smaller, adding a second layer
 * of streaks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen {
    public class Rain : Filter {
        public override void Init() {		
            info = new FilterInfo(effectType = EffectType.Rain, false, true, true,
                new IntParameter(LanguageItem.density, 2, 1, 10, LanguageItem.statDensity, ""),
                new IntParameter(LanguageItem.drops, 12, 1, 20, LanguageItem.chance, ""),
                new IntParameter(LanguageItem.angle, 110, 0, 180, LanguageItem.degree, ""),
                new IntParameter(LanguageItem.rainStrength, 25, 0, 100, LanguageItem.percent, "%"),
                null, null, null,
                new ColorParameter(LanguageItem.rainColor, Color.FromArgb(208, 208, 208), LanguageItem.color2),
                null, null, null, null);
        }

        public override void RandomValues() {
            // Random settings are density 1–3, drops 8–16, angle 60–120 degrees, strength 0–50,
            // and a light gray rain color with each channel 192–223.
            info.Int1 = 1 + rand.Next(3);
            info.Int2 = 8 + rand.Next(9);
            info.Int3 = 60 + rand.Next(61);
            info.Int4 = rand.Next(51);
            int v = 192 + rand.Next(32);
            info.Color1 = Color.FromArgb(v, v, v);
        }

        public override IFilter Clone() { return info.Clone(new Rain()); }		

        public override int GetParamCount() { return 24; }
        public override int GetParamMainIndex() { return 4; }

        public override void SetParam(int index) {
            // The 24 presets form four density groups of six: density is index / 6 + 1 and drops
            // is 8 + index % 6, so index 14 gives density 3 and drops 10.
            if (index < 6) {
                info.Int1 = 1;
                info.Int2 = 8 +index;
            } else if (index < 12) {
                info.Int1 = 2;
                info.Int2 = 8 + (index - 6);
            } else if (index < 18) {
                info.Int1 = 3;
                info.Int2 = 8 + (index - 12);
            }else {
                info.Int1 = 4;
                info.Int2 = 8 + (index - 18);
            }
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.Text12(language);
        }
      
        public Rain() { Init(); }

        public override Bitmap Apply(Bitmap srcImg) {
            Bitmap b = ApplyRain(srcImg, info.Int1, info.Int4);
            if (info.Int1 == 1) return ApplyBrush(srcImg, b);
            // The second pass uses a smaller canvas scale and no grayscale, so the strength
            // setting desaturates only once.
            Bitmap b2= ApplyRain(b, info.Int1-1, 0);
            Utility.DisposeImage(ref b);            
            return ApplyBrush(srcImg, b2);            
        }    

        public unsafe Bitmap ApplyRain(Bitmap srcImg, int size, int grayScale) {
            int width = srcImg.Width;
            int height = srcImg.Height;                       
            // size shrinks the noise canvas; after resizing back up, each noise dot covers about
            // size×size pixels, which gives thicker drops.
            Bitmap resultImg = (size == 1)? MyImage.NewImage(srcImg, Color.Black) : MyImage.NewImage(srcImg, width / size, height / size, Color.Black);
            AddNoise noise = new AddNoise();
            noise.info.Int1= 300;
            noise.Apply(ref resultImg);
            if (resultImg.Width != width || resultImg.Height != height) {
                Resize reSize = new Resize(width, height, InterpolationMode.Bilinear);
                reSize.Apply(ref resultImg);
            }            
            // Streak length comes from info.Int1 times 10, not from size, so both passes blur
            // equally far, at the angle in info.Int3.
            MotionBlur motionblur = new MotionBlur( info.Int1 * 10, info.Int3);
            motionblur.Apply(ref resultImg);
            // More drops lower the threshold and let more blurred noise survive: drops 12 gives a
            // threshold of 56.
            Threshold threshold = new Threshold(68 - info.Int2);
            threshold.Apply(ref resultImg);
            motionblur.info.Int2 = 8;
            motionblur.Apply(ref resultImg);
           
            Bitmap result;
            if (grayScale == 0) {
                result = (Bitmap)srcImg.Clone(); 
            } else {
                Grayscale gray = new Grayscale(grayScale);
                result = gray.Apply(srcImg);
            }
            BitmapData dstData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData srcData = resultImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int offset = srcData.Stride - width * 4;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            int r = info.Color1.R;
            int g = info.Color1.G;
            int b = info.Color1.B;
            for (int y = 0; y < height; y++){
                for (int x = 0; x < width; x++){
                    // The blend weight comes from the mask's red channel and runs from 16 to 101
                    // out of 255, so even black mask pixels tint the image slightly; a white
                    // streak with rain color 208 turns a channel value of 0 into 82.
                    int ratio = Math.Min(255, 16 + (*(src + 2)) / 3);
                    int iRatio = (255 - ratio);
                    *(dst + 2) = Utility.ClampToByte(( iRatio * (*(dst + 2)) + ratio * r) / 255);
                    *(dst + 1) = Utility.ClampToByte((iRatio * (*(dst+1)) + ratio * g) / 255);
                    *(dst) = Utility.ClampToByte(( iRatio * (*(dst)) + ratio * b) / 255); 
                    src += 4; dst += 4;
                }
                src += offset; dst += offset;
            }
            result.UnlockBits(dstData);
            resultImg.UnlockBits(srcData);
            Utility.DisposeImage(ref resultImg);
            return result;
        }                  
    }
}
