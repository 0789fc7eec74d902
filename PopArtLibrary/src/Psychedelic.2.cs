/*
 * Remaps each colour channel through a 256-entry sine-shaped curve. UpdateLevels fills the lvs
 * table from the current Amount (Int1) and Frequency (Int2), and Apply rebuilds it before walking
 * the pixels, so parameter changes between calls take effect. With Bool1 set, only lightness comes
 * from the curve and hue and saturation are kept.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace PopArtLibrary
{
    public class Psychedelic : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Psychedelic;
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.Amount, 50, 0, 100, LanguageItem.EmptyString, ""),
                new IntParameter(LanguageItem.Frequency, 20, 0, 40, LanguageItem.PressCtrlAltCharacterToChangeColorFormat, ""),
                null, null,
                new BoolParameter(LanguageItem.LuminanceOnly, false, LanguageItem.OnlyLuminanceAffectedChrominanceUnchanged, false),
                null,
                null,
                null,
                null, null, null, null, null
                );
        }

        public override IFilter Clone()
        {
            return Clone(new Psychedelic());
        }

        public override int GetParamCount()
        {
            return 20; //5 * 4
        }

        public override void SetParam(int index)
        {
            // Presets cycle Amount through 25, 50 and 75 and raise Frequency by 5 every three
            // presets: index 0 gives 25/10 and index 19 gives 50/40.
            info.Int1 = ((index % 3) + 1) * 25;
            info.Int2 = 5 + ((index / 3 + 1) * 5);
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt12(language);
        }

        public Psychedelic()
        {
            Init();
        }

        public Psychedelic(int amount, int frequency)
        {
            Init();
            info.Int1 = amount;
            info.Int2 = frequency;
        }

        public Psychedelic(int amount, int frequency, bool luminanceOnly)
        {
            Init();
            info.Int1 = amount;
            info.Int2 = frequency;
            info.Bool1 = luminanceOnly;
        }

        /// <summary>
        /// Lookup table giving the output level for each input level 0..255, shared by all three
        /// channels.
        /// </summary>
        private byte[] lvs = new byte[256];

        private void UpdateLevels()
        {
            for (int x = 0; x < 256; x++)
            {
                double d = x;
                // Int2 / 10 full sine cycles span the input range, so Frequency 20 gives two
                // cycles.
                double sin = Math.Sin(d / 255 * 2 * Math.PI * info.Int2 / 10);
                // The push is scaled by the room left toward the bound it moves to, so with Amount
                // up to 100 the value stays within 0..255. With Frequency 20 and Amount 50, x = 32
                // has sin ≈ 1 and maps to about 32 + 223 * 0.5 = 143.5.
                lvs[x] = Utility.Byte(x + (sin < 0 ? d : 255 - d) * sin * info.Int1 / 100);
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            UpdateLevels();
            int w = srcImg.Width, h = srcImg.Height;
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstData = Utility.LockBits(dstImg, w, h), srcData = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly);
            // Row padding, assuming 4 bytes per pixel and the same stride in both bitmaps; both
            // pointers skip it after each row.
            int offset = srcData.Stride - w * 4;
            unsafe
            {
                byte* pSrc = (byte*)srcData.Scan0.ToPointer();
                byte* pDst = (byte*)dstData.Scan0.ToPointer();
                for (int i = 0; i < h; i++)
                {
                    for (int j = 0; j < w; j++)
                    {
                        // Bytes are in BGRA order, so index 2 is red and 0 is blue; the alpha byte
                        // keeps the value cloned from the source.
                        if (info.Bool1)
                        {
                            ColorSpace.HSL hsl1 = ColorSpace.ColorSpaceConverter.RGB2HSL(pSrc[2], pSrc[1], pSrc[0]);
                            ColorSpace.HSL hsl2 = ColorSpace.ColorSpaceConverter.RGB2HSL(lvs[pSrc[2]], lvs[pSrc[1]], lvs[pSrc[0]]);
                            // Lightness comes from the remapped colour, and hue and saturation
                            // from the original.
                            hsl2.H = hsl1.H;
                            hsl2.S = hsl1.S;
                            RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(hsl2);
                            pDst[2] = rgb.Red;
                            pDst[1] = rgb.Green;
                            pDst[0] = rgb.Blue;
                        }
                        else
                        {
                            pDst[2] = lvs[pSrc[2]];
                            pDst[1] = lvs[pSrc[1]];
                            pDst[0] = lvs[pSrc[0]];
                        }
                        pDst += 4;
                        pSrc += 4;
                    }
                    pDst += offset;
                    pSrc += offset;
                }
            }
            Utility.UnlockBits(dstImg, dstData);
            Utility.UnlockBits(srcImg, srcData);
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
