/*
 * Posterizes a photo into five colours. An optional gamma correction comes first; then each pixel
 * is sorted into Color1 to Color5 by fixed brightness and channel thresholds. An optional frame in
 * Color1 follows, and the result is passed with the source to ApplyBrush. Init picks the five
 * default colours from the effect type, and any other type leaves info as it was. The constructor
 * stores the type before calling Init because Init reads it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>Elvis pop art.</summary>
    /// <category>Pop Art</category>
    public class Elvis : Filter
    {
        /// <summary>
        /// The three kinds share one int parameter, with default 80 and range 10 to 500, and one
        /// bool with default false; only their palettes differ.
        /// </summary>
        public override void Init()
        {
            if (this.effectType == EffectType.Elvis1)
            {
                info.Initialize(effectType, true, false, true, new IntParameter[] { new IntParameter((LanguageItem)754, 80, 10, 500, (LanguageItem)1694) },
                    new BoolParameter[] { new BoolParameter((LanguageItem)720, false, (LanguageItem)159) },
                    new ColorParameter[] { new ColorParameter(Color.FromArgb(2, 6, 5), (LanguageItem)206), new ColorParameter(Color.FromArgb(90, 24, 0), (LanguageItem)207),
                        new ColorParameter(Color.FromArgb(250, 128, 52), (LanguageItem)208), new ColorParameter(Color.FromArgb(255, 120, 90), (LanguageItem)209),
                        new ColorParameter(Color.FromArgb(241, 154, 83), (LanguageItem)210) }, null);

            }
            else if (this.effectType == EffectType.Elvis3)
            {
                info.Initialize(effectType, true, false, true, new IntParameter[] { new IntParameter((LanguageItem)754, 80, 10, 500, (LanguageItem)1694) },
                    new BoolParameter[] { new BoolParameter((LanguageItem)720, false, (LanguageItem)159) },
                    new ColorParameter[] { new ColorParameter(Color.FromArgb(0, 0, 0), (LanguageItem)206), new ColorParameter(Color.FromArgb(255, 68, 23), (LanguageItem)207),
                        new ColorParameter(Color.FromArgb(250, 120, 28), (LanguageItem)208), new ColorParameter(Color.FromArgb(245, 195, 84), (LanguageItem)209),
                        new ColorParameter(Color.FromArgb(252, 223, 131), (LanguageItem)210) }, null);

            }
            else if (this.effectType == EffectType.Elvis5)
            {
                info.Initialize(effectType, true, false, true, new IntParameter[] { new IntParameter((LanguageItem)754, 80, 10, 500, (LanguageItem)1694) },
                    new BoolParameter[] { new BoolParameter((LanguageItem)720, false, (LanguageItem)159) },
                    new ColorParameter[] { new ColorParameter(Color.FromArgb(28, 32, 64), (LanguageItem)206), new ColorParameter(Color.FromArgb(82, 122, 180), (LanguageItem)207),
                        new ColorParameter(Color.FromArgb(80, 186, 255), (LanguageItem)208), new ColorParameter(Color.FromArgb(128, 224, 255), (LanguageItem)209),
                        new ColorParameter(Color.FromArgb(140, 240, 255), (LanguageItem)210) }, null);

            }
        }
        public override IFilter Clone()
        {
            return base.Clone(new Elvis(this.effectType));
        }

        /// <summary>
        /// effectType must be set before Init, which chooses the palette from it; Clone passes the
        /// type through here so the copy gets the same kind.
        /// </summary>
        public Elvis(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }
        public override int GetParamCount()
        {
            return 20;
        }
        /// <summary>
        /// Indexes 0 to 19 give Int1 values from 50 to 240 in steps of 10. Index 5 gives 100, which
        /// Apply treats as no gamma change.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 10 * index;
        }
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>Converts image to Pop Art style.</summary>
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            // change contrast
            Bitmap img = null;
            // At exactly 100 the image is only cloned, so img is always a separate bitmap that can
            // be disposed after the pixel pass.
            if (info.Int1 != 100)
            {
                GammaCorrection g = new GammaCorrection(info.Int1);
                img = g.Apply(srcImg);
                g.Dispose();
                g = null;
            }
            else
            {
                img = (Bitmap)srcImg.Clone();
            }

            // new image
            Bitmap dstImg = (Bitmap)srcImg.Clone();
            BitmapData dstData = Utility.LockBits(dstImg, width, height);
            BitmapData srcData = Utility.LockBits(img, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // These are the bytes left at the end of a row after width four-byte pixels; both
            // pointers skip them after each row.
            int dstInc = srcData.Stride - width * 4;

            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();

            // for each row
            for (int y = 0; y < height; y++)
            {
                // for each pixel
                for (int x = 0; x < width; ++x, src += 4, dst += 4)
                {
                    // The tests run in order and the first match wins. (100,100,100) fails this
                    // test and passes the next, so it gets Color2. (200,130,50) gets Color3,
                    // (200,130,100) gets Color4, and (50,200,50) falls through to Color5. Red
                    // matters only in the first two tests.
                    if (src[R] < 64 && src[G] < 64 && src[B] < 64)
                    {
                        // Only R, G and B are written; the fourth byte of each pixel keeps the
                        // value the clone held.
                        dst[R] = info.Color1.R;
                        dst[G] = info.Color1.G;
                        dst[B] = info.Color1.B;
                        continue;
                    }

                    if (src[R] < 128 && src[G] < 128 && src[B] < 128)
                    {
                        dst[R] = info.Color2.R;
                        dst[G] = info.Color2.G;
                        dst[B] = info.Color2.B;
                        continue;
                    }

                    if (src[G] < 140 && src[B] < 64)
                    {
                        dst[R] = info.Color3.R;
                        dst[G] = info.Color3.G;
                        dst[B] = info.Color3.B;
                        continue;
                    }

                    if (src[G] < 140 && src[B] < 128)
                    {
                        dst[R] = info.Color4.R;
                        dst[G] = info.Color4.G;
                        dst[B] = info.Color4.B;
                        continue;
                    }

                    dst[R] = info.Color5.R;
                    dst[G] = info.Color5.G;
                    dst[B] = info.Color5.B;
                }
                src += dstInc;
                dst += dstInc;
            }
            // Both bitmaps are unlocked before img is disposed.
            Utility.UnlockBits(dstImg, dstData);
            Utility.UnlockBits(img, srcData);
            Utility.DisposeImage(ref img);

            // apply outside frame
            int thickness = Math.Min(dstImg.Width, dstImg.Height) / 30;
            Bitmap resImg = (Bitmap)dstImg.Clone();
            Graphics g2 = Graphics.FromImage(resImg);
            g2.DrawImage(dstImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height), // Destination Rectangle 
                0, 0, dstImg.Width - 1, dstImg.Height, GraphicsUnit.Pixel);
            g2.Dispose();
            g2 = null;
            Utility.DisposeImage(ref dstImg);

            // The frame is added only when Bool1 is set. It uses Color1, the darkest entry in the
            // default palettes.
            if (info.Bool1)
            {
                OutsideFrame f = new OutsideFrame(thickness, thickness, info.Color1);
                dstImg = f.Apply(resImg);
                f.Dispose();
                f = null;
                Utility.DisposeImage(ref resImg);
                // combine images
                return ApplyBrush(srcImg, dstImg);
            }

            // combine images
            return ApplyBrush(srcImg, resImg);
        }
    }
}
