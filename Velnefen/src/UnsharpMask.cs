/*
 * Implements three effects chosen by effectType: unsharp-mask sharpening, glow and neon glow.
 * Apply blurs the source with a GaussianBlur of radius info.Int2, then combines source and blur
 * per channel into a copy of the input. Sharpening adds the scaled source-minus-blur difference,
 * while glow adds a share of the blur on top of a boosted source. Neon glow first replaces the
 * source with an image tinted by info.Color1 and then takes the glow path. An optional
 * luminance-only step keeps the source's hue and saturation, and the result goes through
 * ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ColorSpace;

namespace RenleZa {
    public class UnsharpMask : Filter {		
		public override void Init() {
			// effectType must be set before Init runs, so the constructor assigns it first and
			// Clone passes it on. Glow types get a larger default radius (140 against 60) and a
			// colour parameter.
			if (effectType == EffectType.Glow || effectType == EffectType.NeonGlow) {
				info = new FilterInfo(effectType, false, false, new IntParameter(LanguageItem.DESC_StrengthFilter, 20, 0, 100, LanguageItem.Amount, ""), new IntParameter(LanguageItem.DESC_USMRadius, 140, 5, 200, LanguageItem.Radius, "px", true), new IntParameter(LanguageItem.DESC_USMThreshold, 0, 0, 100, LanguageItem.Threshold, "", true), null, new BoolParameter(LanguageItem.DESC_LuminanceOnly, false, LanguageItem.LuminanceOnly, true), null, null, new ColorParameter(Color.BlueViolet, LanguageItem.Color, effectType == EffectType.NeonGlow ? false : true), null, null, null, null);
			} else {
				info = new FilterInfo(effectType, false, false, new IntParameter(LanguageItem.DESC_USMAmount, 20, 0, 100, LanguageItem.Amount, ""), new IntParameter(LanguageItem.DESC_USMRadius, 60, 5, 200, LanguageItem.Radius, "px"), new IntParameter(LanguageItem.DESC_USMThreshold, 0, 0, 100, LanguageItem.Threshold, ""), null, new BoolParameter(LanguageItem.DESC_LuminanceOnly, false, LanguageItem.LuminanceOnly), null, null, null, null, null, null, null);
			}
		}
		
		public override void RandomValues() {
			info.RandomValues(rand);
			info.Int1 = rand.Next(101);
			info.Int2 = 5 + rand.Next(196);
			// The threshold stays 0 three times out of four; otherwise it is drawn from 0 to 50.
			info.Int3 = rand.Next(100) < 25 ? rand.Next(51) : 0;
			// The luminance-only option is randomised only for plain sharpening and is switched
			// off for both glows.
			info.Bool1 = effectType == EffectType.UnsharpMask ? rand.Next(2) == 0 : false;
		}
		
		public override IFilter Clone() {
			return info.Clone<UnsharpMask>(new UnsharpMask(effectType));
		}
		
		public override int GetParamCount() {
			return 20;
		}
		
		public override void SetParam(int index) {
			// Preview steps set the amount: index 0 to 19 gives 5, 10, … 100.
			info.Int1 = 5 + 5 * index;
		}
		
		public override string GetParamName(int language, int index) {
			SetParam(index);
			return info.Text(language, 1);
		}
		
		GaussianBlur gaussianBlur = new GaussianBlur();
		
		public UnsharpMask(EffectType effectType) {
			this.effectType = effectType;
			Init();
		}

		/// <summary>
        /// Neon Glow 効果フィルタ。
        /// </summary>
        unsafe Bitmap FilterNeonGlow(Bitmap srcImg) {
            int width = srcImg.Width;
            int height = srcImg.Height;
            var bmpCopy = (Bitmap)srcImg.Clone();

            // Lock
            BitmapData bmpData = bmpCopy.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData bmSrc = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int whiteOffset = bmSrc.Stride - width * 4;
            var ptrWhite = (byte*)bmSrc.Scan0.ToPointer();
            var ptrNeon = (byte*)bmpData.Scan0.ToPointer();

            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    // Each tint channel is scaled by how dark the source channel is: a tint
                    // component of 200 over a source of 55 gives 200*200/255 = 156, and a source
                    // of 255 gives 0.
                    ptrNeon[2] = (byte)(info.Color1.R * (255 - ptrWhite[2]) / 255);
                    ptrNeon[1] = (byte)(info.Color1.G * (255 - ptrWhite[1]) / 255);
                    ptrNeon[0] = (byte)(info.Color1.B * (255 - ptrWhite[0]) / 255);

                    ptrWhite += 4;
                    ptrNeon += 4;
                }

                ptrWhite += whiteOffset;
                // Both bitmaps share width and 32-bit format, so the source's row padding also
                // fits the copy.
                ptrNeon += whiteOffset;
            }

            // Unlock
            bmpCopy.UnlockBits(bmpData);
            srcImg.UnlockBits(bmSrc);

            return ApplyBrush(srcImg, bmpCopy);
        }
		
        /// <summary>
        /// Unsharp Mask 効果フィルタ。
        /// </summary>
        public override unsafe Bitmap Apply(Bitmap srcImg) {
            int amount = info.Int1;
            int thresholdPercent = info.Int3;

            int width = srcImg.Width;
            int height = srcImg.Height;
            // The copy is taken from the input before any neon replacement, so its alpha comes
            // from there; only R, G and B are overwritten below.
            Bitmap bmpCopy = (Bitmap)srcImg.Clone();

            // Sets drawing surface
            BitmapData bmpData = bmpCopy.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // ベース画像
            if (effectType == EffectType.NeonGlow)
                // Neon Glow の場合は最初にネオン効果を作る
                srcImg = FilterNeonGlow(srcImg);
            // For neon glow this blurs the neon image, which from here on is also the base pixel
            // source and the source passed to ApplyBrush.
            Bitmap bmpBlurred = new GaussianBlur(info.Int2).Apply(srcImg);

            // Sets source images
            BitmapData bmDataBlurred = bmpBlurred.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // ネオンの場合はネオン画像のロックを行う
            BitmapData bmSrc = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // One offset serves all three bitmaps because they share size and pixel format.
            int offset = bmSrc.Stride - width * 4;
            byte* pSrc = (byte*)bmSrc.Scan0.ToPointer();
            byte* pBlurred = (byte*)bmDataBlurred.Scan0.ToPointer();
            byte* pDest = (byte*)bmpData.Scan0.ToPointer();

            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    int r, g, b;

                    if (effectType == EffectType.Glow || effectType == EffectType.NeonGlow) {
                        // グロー効果、ネオングロー効果
                        r = Math.Max(0, Math.Min(255, ((amount + 100) * pSrc[2] + amount * pBlurred[2]) / 100));
                        g = Math.Max(0, Math.Min(255, ((amount + 100) * pSrc[1] + amount * pBlurred[1]) / 100));
                        b = Math.Max(0, Math.Min(255, ((amount + 100) * pSrc[0] + amount * pBlurred[0]) / 100));
                    } else {
						// The threshold is compared with the raw byte difference, so a channel
						// closer to the blur than that keeps its value; a threshold of 0 sharpens
						// every channel.
						if(Math.Abs(pSrc[2] - pBlurred[2]) >= thresholdPercent) {
							// Equals src + amount*(src - blur)/10: amount 20, source 100 and blur
							// 80 give (3000 - 1600)/10 = 140.
							r = Math.Max(0, Math.Min(255, ((amount + 10) * pSrc[2] - amount * pBlurred[2]) / 10));
						} else {
							r = pSrc[2];
						}

						if(Math.Abs(pSrc[1] - pBlurred[1]) >= thresholdPercent) {
							g = Math.Max(0, Math.Min(255, ((amount + 10) * pSrc[1] - amount * pBlurred[1]) / 10));
						} else {
							g = pSrc[1];
						}

						if(Math.Abs(pSrc[0] - pBlurred[0]) >= thresholdPercent) {
							b = Math.Max(0, Math.Min(255, ((amount + 10) * pSrc[0] - amount * pBlurred[0]) / 10));
						} else {
							b = pSrc[0];
						}
                    }
                    if(info.Bool1) {
						// 輝度成分のみ鮮鋭化
						HSL hslBase = ColorSpaceConverter.RGB2HSL(pSrc[2], pSrc[1], pSrc[0]);
						HSL hslOut = ColorSpaceConverter.RGB2HSL((byte)r, (byte)g, (byte)b);
						hslBase.L = hslOut.L;
						RGB rgbDest = ColorSpaceConverter.HSL2RGB(hslBase);
						pDest[2] = rgbDest.Red;
						pDest[1] = rgbDest.Green;
						pDest[0] = rgbDest.Blue;
					} else {
						pDest[2] = (byte)r;
						pDest[1] = (byte)g;
						pDest[0] = (byte)b;
					}

                    pBlurred += 4;
                    pSrc += 4;
                    pDest += 4;
                }
                pBlurred += offset;
                pSrc += offset;
                pDest += offset;
            }

            // Unlock
            bmpBlurred.UnlockBits(bmDataBlurred);
            bmpCopy.UnlockBits(bmpData);
            srcImg.UnlockBits(bmSrc);

            // Unlocked above before disposal; the blurred image is needed only inside the loop.
            Util.DisposeImage(ref bmpBlurred);
            return ApplyBrush(srcImg, bmpCopy);
        }
    }
}
