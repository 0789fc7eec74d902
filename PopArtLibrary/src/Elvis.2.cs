/*
 * Posterizes an image into a fixed palette, and the effect type set in the constructor picks that
 * palette. Apply first makes a gamma-adjusted copy using Int1. It then sorts each pixel of that
 * copy into one of five brightness tiers and writes the tier's colour into a clone of the source.
 * The result is redrawn slightly stretched across its width and, when Bool1 is set, framed in
 * Color1. The final bitmap is handed to ApplyBrush together with the untouched source.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    /// <summary>
    /// Posterizes into five colours chosen by thresholds on a gamma-adjusted copy. Each effect type
    /// keeps its own palette.
    /// </summary>
    public class Elvis : Filter
    {
        /// <summary>
        /// Init branches on effectType, so effectType must already be set when it runs. Only
        /// Elvis1, Elvis3 and Elvis5 initialize parameters here.
        /// </summary>
        public override void Init()
        {
            if (this.effectType == EffectType.Elvis1)
            {
                // Each palette lists Color1 to Color5 in tier order, from the darkest pixels to
                // the brightest remainder. Gamma defaults to 80 within 10 to 500, and Bool1, which
                // turns the frame on, defaults to false.
                this.info.Initialize(this.effectType, true, false, true, new IntParameter[] { new IntParameter(LanguageItem.Gamma, 80, 10, 500, LanguageItem.NotUsed, "") }, new BoolParameter[] { new BoolParameter(LanguageItem.BlackWhite, false, LanguageItem.ColorHint) }, new ColorParameter[] { new ColorParameter(Color.FromArgb(2, 6, 5), LanguageItem.ColorRed), new ColorParameter(Color.FromArgb(90, 24, 0), LanguageItem.ColorYellow), new ColorParameter(Color.FromArgb(250, 128, 52), LanguageItem.ColorGreen), new ColorParameter(Color.FromArgb(255, 120, 90), LanguageItem.ColorBlue), new ColorParameter(Color.FromArgb(241, 154, 83), LanguageItem.ColorOrange) }, (ListParameter[])null);
                return;
            }
            if (this.effectType == EffectType.Elvis3)
            {
                this.info.Initialize(this.effectType, true, false, true, new IntParameter[] { new IntParameter(LanguageItem.Gamma, 80, 10, 500, LanguageItem.NotUsed, "") }, new BoolParameter[] { new BoolParameter(LanguageItem.BlackWhite, false, LanguageItem.ColorHint) }, new ColorParameter[] { new ColorParameter(Color.FromArgb(0, 0, 0), LanguageItem.ColorRed), new ColorParameter(Color.FromArgb(255, 68, 23), LanguageItem.ColorYellow), new ColorParameter(Color.FromArgb(250, 120, 28), LanguageItem.ColorGreen), new ColorParameter(Color.FromArgb(245, 195, 84), LanguageItem.ColorBlue), new ColorParameter(Color.FromArgb(252, 223, 131), LanguageItem.ColorOrange) }, (ListParameter[])null);
                return;
            }
            if (this.effectType == EffectType.Elvis5)
            {
                this.info.Initialize(this.effectType, true, false, true, new IntParameter[] { new IntParameter(LanguageItem.Gamma, 80, 10, 500, LanguageItem.NotUsed, "") }, new BoolParameter[] { new BoolParameter(LanguageItem.BlackWhite, false, LanguageItem.ColorHint) }, new ColorParameter[] { new ColorParameter(Color.FromArgb(28, 32, 64), LanguageItem.ColorRed), new ColorParameter(Color.FromArgb(82, 122, 180), LanguageItem.ColorYellow), new ColorParameter(Color.FromArgb(80, 186, 255), LanguageItem.ColorGreen), new ColorParameter(Color.FromArgb(128, 224, 255), LanguageItem.ColorBlue), new ColorParameter(Color.FromArgb(140, 240, 255), LanguageItem.ColorOrange) }, (ListParameter[])null);
            }
        }

        public override IFilter Clone()
        {
            // Passing effectType along means the clone's Init chooses the same palette again.
            return base.Clone(new Elvis(this.effectType));
        }

        public Elvis(EffectType effectType)
        {
            this.effectType = effectType;
            // Called after effectType is assigned because Init relies on it.
            this.Init();
        }

        public override int GetParamCount()
        {
            // Twenty presets, with Int1 = 50 + 10 * index, giving 50..240.
            return 2 * 10;
        }

        public override void SetParam(int index)
        {
            // For example, index 5 gives 100, the one preset that skips gamma correction. The last
            // index, 19, gives 240.
            this.info.Int1 = 5 * 10 + 10 * index;
        }

        public override string GetParamName(int language, int index)
        {
            // SetParam writes the preset into info, so TextInt1 then formats that preset's value.
            // The filter's current Int1 is overwritten as a side effect.
            this.SetParam(index);
            return this.info.TextInt1(language, 1);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = null;
            // An Int1 of 100 skips correction and just copies.
            if (this.info.Int1 != 100)
            {
                // Correction produces a new bitmap, and the corrector is disposed as soon as that
                // bitmap exists.
                GammaCorrection gammaCorrection = new GammaCorrection(this.info.Int1);
                bitmap = gammaCorrection.Apply(srcImg);
                gammaCorrection.Dispose();
                gammaCorrection = null;
            }
            else
            {
                bitmap = (Bitmap)srcImg.Clone();
            }
            // Thresholds are read from the adjusted copy. Colours are written into a copy of the
            // source, whose alpha bytes are never written.
            Bitmap bitmap2 = (Bitmap)srcImg.Clone();
            BitmapData bitmapData = Utility.LockBits(bitmap2, width, height);
            BitmapData bitmapData2 = Utility.LockBits(bitmap, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // This offset is applied to both pointers, so both locks must give the same stride at
            // 4 bytes per pixel.
            int offset = bitmapData2.Stride - width * 4;
            // ptr reads the adjusted copy for thresholds, and ptr2 writes into the output clone at
            // the same pixel.
            byte* ptr = (byte*)bitmapData2.Scan0.ToPointer();
            byte* ptr2 = (byte*)bitmapData.Scan0.ToPointer();
            for (int i = 0; i < height; i++)
            {
                int j = 0;
                while (j < width)
                {
                    // Bytes are B, G, R, and the first matching tier wins. A pixel with all
                    // channels under 64 gets Color1, and all under 128 gets Color2. Below that,
                    // red is ignored. For example, R200 G100 B50 gets Color3, and G100 B100 gets
                    // Color4.
                    if (ptr[2] < 64 && ptr[1] < 64 && *ptr < 64)
                    {
                        // Only the three colour bytes are set, so each pixel keeps the source's
                        // alpha.
                        ptr2[2] = this.info.Color1.R;
                        ptr2[1] = this.info.Color1.G;
                        *ptr2 = this.info.Color1.B;
                    }
                    else if (ptr[2] < 128 && ptr[1] < 128 && *ptr < 128)
                    {
                        ptr2[2] = this.info.Color2.R;
                        ptr2[1] = this.info.Color2.G;
                        *ptr2 = this.info.Color2.B;
                    }
                    else if (ptr[1] < 140 && *ptr < 64)
                    {
                        // Reached only by pixels with some channel at 128 or more. For example,
                        // R200 G100 B50 lands here because green is under 140 and blue under 64.
                        ptr2[2] = this.info.Color3.R;
                        ptr2[1] = this.info.Color3.G;
                        *ptr2 = this.info.Color3.B;
                    }
                    else if (ptr[1] < 140 && *ptr < 128)
                    {
                        ptr2[2] = this.info.Color4.R;
                        ptr2[1] = this.info.Color4.G;
                        *ptr2 = this.info.Color4.B;
                    }
                    else
                    {
                        // Every pixel that fails the earlier tests ends here, including any pixel
                        // with green of 140 or more.
                        ptr2[2] = this.info.Color5.R;
                        ptr2[1] = this.info.Color5.G;
                        *ptr2 = this.info.Color5.B;
                    }
                    j++;
                    ptr += 4;
                    ptr2 += 4;
                }
                ptr += offset;
                ptr2 += offset;
            }
            Utility.UnlockBits(bitmap2, bitmapData);
            Utility.UnlockBits(bitmap, bitmapData2);
            // The adjusted copy is needed only for the thresholds, so it is released once every
            // pixel is classified.
            Utility.DisposeImage(ref bitmap);
            // Frame width is 1/30 of the shorter side; it is 0 below 30 px.
            int num = Math.Min(bitmap2.Width, bitmap2.Height) / 30;
            Bitmap bitmap3 = (Bitmap)bitmap2.Clone();
            Graphics graphics = Graphics.FromImage(bitmap3);
            // The source rectangle is one column narrower than the destination, so width - 1
            // columns are stretched across the full width. The output's last column of content is
            // not carried over.
            graphics.DrawImage(bitmap2, new Rectangle(0, 0, bitmap2.Width, bitmap2.Height), 0, 0, bitmap2.Width - 1, bitmap2.Height, GraphicsUnit.Pixel);
            graphics.Dispose();
            graphics = null;
            // The variable is reused below to hold the framed result.
            Utility.DisposeImage(ref bitmap2);
            // The frame uses Color1, the darkest tier's colour.
            if (this.info.Bool1)
            {
                // For example, a 600x400 result gets a 13 px frame on each side.
                OutsideFrame outsideFrame = new OutsideFrame(num, num, this.info.Color1);
                bitmap2 = outsideFrame.Apply(bitmap3);
                outsideFrame.Dispose();
                outsideFrame = null;
                // The framed bitmap is a new image, so the unframed one can be disposed.
                Utility.DisposeImage(ref bitmap3);
                return base.ApplyBrush(srcImg, bitmap2);
            }
            // Without a frame, the stretched image itself is what gets brushed.
            return base.ApplyBrush(srcImg, bitmap3);
        }
    }
}
