/*
 * Binary threshold filter working on a 32-bit ARGB copy of the input. For each pixel it takes
 * either a weighted luminance or one chosen channel, paints pixels whose value lies between Min
 * and Max (both inclusive) with Color2, and gives the rest Color1. Grayscale mode keeps
 * out-of-range pixels as a posterised grey instead, and transparent mode clears the alpha of
 * in-range pixels. Min is stored in info.Int1, which the preview steps also write, while Max and
 * the mode flags are plain fields. Unless useBrush is false, the result goes through ApplyBrush
 * together with the original.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa {
    public class Threshold : Filter {
        /// <summary>
        /// Upper bound of the test; at 255 a single-argument threshold amounts to val &gt;= Min.
        /// </summary>
        int max = 255;
        
        bool grayscale = false;
        bool transparent = false;//pixels in the range are made transparent instead of Color2

        public override void Init() {
			effectType = EffectType.Threshold;
			info = new FilterInfo(effectType, false, false, new IntParameter(LanguageItem.DESC_Threshold, LanguageItem.Threshold), null, null, null, null, null, null, null, null, null, null, new ColorParameter(LanguageItem.DESC_ForeColor, Color.Black, LanguageItem.ForeColor), new ColorParameter(LanguageItem.DESC_BackColor, Color.White, LanguageItem.BackColor), null, null, null, null, new ListParameter(LanguageItem.DESC_Channel, 0, LanguageItem.Channel, "", LanguageItem.Grayscale, LanguageItem.Red, LanguageItem.Green, LanguageItem.Blue), null, null);
		}

        public override IFilter Clone() {
            return info.Clone<Threshold>(new Threshold());
        }
        
        public override int GetParamCount() {
			return 20;
		}
		
		public override void SetParam(int index) {
			// Preview steps: index 0 to 19 gives thresholds 50, 55, … 145.
			info.Int1 = 50 + 5 * index;
		}

		public override string GetParamName(int language, int index) {
			// This leaves info.Int1 set to the step's value, so asking for a name changes the
			// filter's current threshold.
			SetParam(index);
			return info.Text(language, 1);
		}
		
        public Threshold() {
            Init();
        }

        public Threshold(bool grayscale) {
			Init();
            this.Grayscale = grayscale;
        }
        
        public Threshold(int min) {
			Init();
			info.Int1 = min;
        }

        public Threshold(int min, int max) {
			Init();
            // Arguments may come in either order: Threshold(200, 100) stores Min 100 and Max 200.
            info.Int1 = Math.Min(min, max);
            this.Max = Math.Max(min, max);
        }

        public Threshold(int min, int max, Color color1, Color color2) {
			Init();
            info.Int1 = Math.Min(min, max);
            this.Max = Math.Max(min, max);
            info.Color1 = color1;
            info.Color2 = color2;
        }
        
        public Threshold(int min, Color color1, Color color2) {
			Init();
			info.Int1 = min;
			info.Color1 = color1;
			info.Color2 = color2;
        }

        /// <summary>
        /// luminance makes the test use the luminance even when a channel is chosen in the list.
        /// </summary>
        public Threshold(int min, Color color1, Color color2, bool transparent, bool luminance)
            : this(min, color1, color2) {
			this.transparent = transparent;
			if (luminance) info.List1 = 0;
        }

        /// <summary>
        /// Without useBrush the brush mask and frame are not applied; invert swaps the colours.
        /// </summary>
        public Threshold(int min, Color color1, Color color2, bool transparent, bool luminance, bool useBrush, bool invert)
            : this(min, invert ? color2 : color1, invert ? color1 : color2, transparent, luminance) {
			this.useBrush = useBrush;
        }

        /// <summary>
        /// Field initialisers run before any constructor body, so this stays true unless the
        /// seven-argument constructor sets it.
        /// </summary>
        bool useBrush = true;

        public int Min {
            get { return info.Int1; }
            set { info.Int1 = value; }
        }

        public int Max {
            get { return max; }
            set { max = Utility.ClampToByte(value); }
        }
        
        public bool Grayscale {
			get { return grayscale; }
			set { grayscale = value; }
		}

        #region IFilter メンバ

        public override unsafe Bitmap Apply(Bitmap srcImg) {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bmpCopy = (Bitmap)srcImg.Clone();

            // Sets drawing surface
            BitmapData bmpData = bmpCopy.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            int offset = bmpData.Stride - width * 4;
            byte* ptr = (byte*)bmpData.Scan0.ToPointer();
            int val = 0;

            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    // List1 picks the tested value: 0 is the weighted luminance, 1 red, 2 green
                    // and 3 blue, with bytes stored as B, G, R, A. Grayscale mode always uses
                    // luminance.
                    if (info.List1 == 0 || grayscale) {
						// The weights sum to 1, so val stays within 0..255; pure green gives
						// 0.7154*255 = 182.
						val = (int)(0.2125f * ptr[2] + 0.7154f * ptr[1] + 0.0721f * ptr[0]);
					} else if (info.List1 == 1) {
						val = ptr[2];
					} else if (info.List1 == 2) {
						val = ptr[1];
					} else if (info.List1 == 3) {
						val = ptr[0];
					}
					if(grayscale) {
						// Rounds down to a multiple of 16, so 100 becomes 96, giving 16 grey
						// levels for out-of-range pixels.
						int c = (val / 16) * 16;
						ptr[2] = (byte)((val >= info.Int1 && val <= max) ? info.Color2.R : c);
						ptr[1] = (byte)((val >= info.Int1 && val <= max) ? info.Color2.G : c);
						ptr[0] = (byte)((val >= info.Int1 && val <= max) ? info.Color2.B : c);
					} else {
						ptr[2] = val >= info.Int1 && val <= max ? info.Color2.R : info.Color1.R;
						ptr[1] = val >= info.Int1 && val <= max ? info.Color2.G : info.Color1.G;
						ptr[0] = val >= info.Int1 && val <= max ? info.Color2.B : info.Color1.B;
						// Transparency applies only outside grayscale mode; out-of-range pixels
						// keep their alpha.
						if (transparent && val >= info.Int1 && val <= max) ptr[3] = 0;
					}

                    ptr += 4;
                }

                ptr += offset;
            }

            // Unlock
            bmpCopy.UnlockBits(bmpData);
            // When the brush step is turned off, the thresholded copy is returned directly.
            return useBrush ? ApplyBrush(srcImg, bmpCopy) : bmpCopy;
        }

        #endregion
    }
}
