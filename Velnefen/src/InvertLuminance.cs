/*
 * Inverts the lightness of every pixel while keeping its hue and saturation. Each pixel of a
 * 32-bit ARGB copy of the input is converted to HSL, its L value is mirrored, and the result is
 * written back in place. The input bitmap is left untouched and the copy is returned.
 */
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa {
    /// <summary>
    /// 輝度反転フィルタ。
    /// </summary>
    public class InvertLuminance : Filter {
        public override void Init() {
			effectType = EffectType.InvertLuminance;
			info = new FilterInfo(effectType, false, false);
		}

        public override IFilter Clone() {
            return info.Clone<InvertLuminance>(new InvertLuminance());
        }
        
        public InvertLuminance() {
            Init();
        }
        
        #region IFilter メンバ
        public override unsafe Bitmap Apply(Bitmap srcImg) {
		    Bitmap bmp = (Bitmap)srcImg.Clone();

            int width = bmp.Width;
            int height = bmp.Height;

            // Sets drawing surface
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // Bytes of row padding after the width*4 pixel bytes, skipped at the end of each row.
            int offset = bmpData.Stride - width * 4;

            var ptr = (byte*)bmpData.Scan0.ToPointer();

            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    // BGRAの順

                    var color = new RGB(ptr[3], ptr[2], ptr[1], ptr[0]); // Bitmap -> RGB
                    var hsl = new HSL();
                    ColorSpaceConverter.RGB2HSL(color, hsl);
                    // L runs from 0 to 1, so 0.2 becomes 0.8, black becomes white and a mid-grey
                    // at 0.5 stays where it is.
                    hsl.L = 1.0 - hsl.L;
                    ColorSpaceConverter.HSL2RGB(hsl, color);
                    // Only the colour bytes are written back; alpha at ptr[3] keeps its value.
                    ptr[2] = color.Red;
                    ptr[1] = color.Green;
                    ptr[0] = color.Blue;

                    ptr += 4;
                }

                ptr += offset;
            }

            // Unlock
            bmp.UnlockBits(bmpData);

            return bmp;
		}
        #endregion
    }
}
