/*
 * Produces a sand-grain texture. ApplySand fills a copy of the image with random colour variations
 * around Color1. When roughness Int1 is above 1, this is done at reduced size, enlarged with
 * nearest-neighbour scaling into blocks, passed through ApplyNoise several times, then blurred and
 * sharpened. The CE_518 variant then blends that texture with the source: a blurred threshold of
 * the source chooses per channel between the original pixel and the sand, and a blurred emboss of
 * the source shades the sand's lightness with weight Int3. The GaussianBlur and Sharpen fields are
 * reused across calls, so their settings are reassigned before each use.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen {
    public class Sand : Filter {
        GaussianBlur gaussianBlur = new GaussianBlur();
        Sharpen sharpen = new Sharpen();

        // Constructor
        public Sand(EffectType effectType) {
            this.effectType = effectType;

            Init();
        }
        /// <summary>
        /// Unlike the other constructor, this one does not assign effectType before Init;
        /// afterwards it replaces the default colour.
        /// </summary>
        public Sand(Color color) {
            Init();

            info.Color1 = color;
        }
        public override void Init() {
            if (effectType == EffectType.CE_518_FHOLD) {// Sand 2
                info = new FilterInfo(effectType, false, false, true,
                    /* int1 to 20 */
                    new IntParameter(LanguageItem.CI_1264__FHOLD, 1, 1, 10, LanguageItem.CI_514__FHOLD, ""),
                    new IntParameter(LanguageItem.CI_1266__FHOLD, 160, 0, 255, LanguageItem.CI_590__FHOLD, ""),
                    new IntParameter(LanguageItem.CI_1265__FHOLD, 60, 0, 100, LanguageItem.CI_493__FHOLD, ""),
                    null,
                    new BoolParameter(LanguageItem.CI_1267__FHOLD, false, LanguageItem.CI_358__FHOLD),
                    null,
                    null,
                    new ColorParameter(LanguageItem.CI_1263__FHOLD, Color.FromArgb(204, 180, 140), LanguageItem.CI_1262__FHOLD),
                    null,
                    null,
                    null,
                    null);
            } else {
                info = new FilterInfo(effectType, false, false, true,
                    new IntParameter(LanguageItem.CI_1264__FHOLD, 1, 1, 10, LanguageItem.CI_514__FHOLD, ""),
                    null,
                    new ColorParameter(LanguageItem.CI_1263__FHOLD, Color.FromArgb(204, 180, 140), LanguageItem.CI_1262__FHOLD));
            }
        }
        public override void RandomValues() {
            info.RandomValues(rand);

            // Roughness is limited to 1..3 here. CE_518 also jitters the fixed default sand colour
            // by -4..+4 in hue and in saturation points, ignoring the current Color1.
            info.Int1 = 1 + rand.Next(3); // Roughness
            if (effectType == EffectType.CE_518_FHOLD) {
                ColorSpace.HSL hsl = ColorSpace.ColorSpaceConverter.RGB2HSL(Color.FromArgb(204, 180, 140));
                hsl.H = hsl.H - 4 + rand.Next(9);
                hsl.S = (hsl.S * 100.0 - 4 + rand.Next(9)) / 100.0;
                info.Color1 = ColorSpace.ColorSpaceConverter.HSL2Color(hsl);
            }
        }
        public override IFilter Clone() {
            return info.Clone(new Sand(effectType));
        }
        public override int GetParamCount() {
            return 10;
        }
        public override int GetParamMainIndex() {
            if (effectType == EffectType.CE_518_FHOLD) {
                return 4;
            }
            return 0;
        }
        /// <summary>
        /// CE_518 presets keep roughness 1 and step the threshold level Int2 from 60 to 240 by 20.
        /// The other type steps roughness from 1 to 10.
        /// </summary>
        public override void SetParam(int index) {
            if (effectType == EffectType.CE_518_FHOLD) {
                info.Int1 = 1; // br
                info.Int2 = 60 + 20 * index; // size
            } else {
                info.Int1 = 1 + index; // br
            }
        }
        public override string GetParamName(int language, int index) {
            SetParam(index);
            if (effectType == EffectType.CE_518_FHOLD) {
                return info.Text(language, 2);
            }
            return info.Text(language, 1);
        }
        public override Bitmap Apply(Bitmap srcImg) {
            Bitmap dstImg;

            // Roughness 1 colours the image at full size, giving single-pixel grains.
            if (info.Int1 == 1) {
                dstImg = ApplySand(srcImg);
            } else {
                // At roughness n the texture is built at 1/n size, at least 1×1, and enlarged back
                // with nearest-neighbour, so each grain becomes an n×n block; e.g. 400×300 at n =
                // 4 starts from 100×75.
                Bitmap tmpImg = MyImage.NewImage(srcImg, Math.Max(1, srcImg.Width / info.Int1), Math.Max(1, srcImg.Height / info.Int1), Color.White);

                Bitmap tmpImg1 = ApplySand(tmpImg);

                new Resize(srcImg.Width, srcImg.Height, InterpolationMode.NearestNeighbor).Apply(ref tmpImg1);

                // Noise runs once, plus Int1/2 extra passes. Each extra pass works on the previous
                // result, and the old bitmap is disposed; e.g. Int1 = 5 gives three passes in all.
                dstImg = ApplyNoise(tmpImg1);

                for (int i = 0; i < info.Int1 / 2; i++) {
                    Bitmap tmpImg2 = ApplyNoise(dstImg);
                    Utility.DisposeImage(ref dstImg);
                    dstImg = tmpImg2;
                }

                // Soft the image
                gaussianBlur.info.Int1 = 8;
                gaussianBlur.Apply(ref dstImg);

                // Sharpen the image
                sharpen.Apply(ref dstImg);

                // Free memory
                Utility.DisposeImage(ref tmpImg);
                Utility.DisposeImage(ref tmpImg1);
            }

            if (effectType == EffectType.CE_518_FHOLD) {
                // Both helper images are built from the untouched source and then blurred, the
                // emboss more strongly (15 against 10).
                Bitmap thresholedImage = new Threshold(info.Int2).Apply(srcImg);
                gaussianBlur.info.Int1 = 10;
                gaussianBlur.Apply(ref thresholedImage);

                Bitmap embossedImage = new Emboss().Apply(srcImg);
                gaussianBlur.info.Int1 = 15;
                gaussianBlur.Apply(ref embossedImage);

                int width = dstImg.Width;
                int height = dstImg.Height;

                BitmapData srcImageData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData thresholdImageData = thresholedImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData embossImageData = embossedImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData dstImageData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                // All four bitmaps are locked as 32-bit ARGB at the texture's size, which equals
                // the source size, so one row-padding value serves every pointer.
                int offset = srcImageData.Stride - width * 4;

                unsafe {
                    byte* src = (byte*)srcImageData.Scan0.ToPointer();
                    byte* thres = (byte*)thresholdImageData.Scan0.ToPointer();
                    byte* embos = (byte*)embossImageData.Scan0.ToPointer();
                    byte* dst = (byte*)dstImageData.Scan0.ToPointer();

                    for (int y = 0; y < height; y++) {
                        for (int x = 0; x < width; x++, src += 4, thres += 4, embos += 4, dst += 4) {
                            ColorSpace.HSL dstHSL = ColorSpace.ColorSpaceConverter.RGB2HSL(dst[2], dst[1], dst[0]);
                            // The new lightness mixes the current value with the same value scaled
                            // by the emboss red channel, at weight Int3 percent. It then divides
                            // by 75 rather than 100, which brightens it; e.g. L 0.6, Int3 60,
                            // emboss 128 gives (24 + 18.07) / 75 ≈ 0.56, and emboss 255 gives 0.8.
                            dstHSL.L = (dstHSL.L * (100 - info.Int3) + dstHSL.L * info.Int3 * embos[2] / 255.0) / 75;
                            RenleZa.RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(dstHSL);

                            // === Final pixel value
                            if (!info.Bool1) {
                                dst[2] = (byte)((thres[2] * src[2] + (255 - thres[2]) * rgb.Red) / 255);
                                dst[1] = (byte)((thres[1] * src[1] + (255 - thres[1]) * rgb.Green) / 255);
                                dst[0] = (byte)((thres[0] * src[0] + (255 - thres[0]) * rgb.Blue) / 255);
                            } else {
                                dst[2] = (byte)(((255 - thres[2]) * src[2] + thres[2] * rgb.Red) / 255);
                                dst[1] = (byte)(((255 - thres[1]) * src[1] + thres[1] * rgb.Green) / 255);
                                dst[0] = (byte)(((255 - thres[0]) * src[0] + thres[0] * rgb.Blue) / 255);
                            }
                        }
                        src += offset;
                        thres += offset;
                        embos += offset;
                        dst += offset;
                    }
                }

                srcImg.UnlockBits(srcImageData);
                thresholedImage.UnlockBits(thresholdImageData);
                embossedImage.UnlockBits(embossImageData);
                dstImg.UnlockBits(dstImageData);

                Utility.DisposeImage(ref thresholedImage);
                Utility.DisposeImage(ref embossedImage);
            }

            return ApplyBrush(srcImg, dstImg);
        }
        /// <summary>
        /// Writes a random colour into every pixel of a clone, leaving alpha as cloned. Hue varies
        /// -5..+5 and saturation -6..+6 points around Color1.
        /// </summary>
        private Bitmap ApplySand(Bitmap srcImg) {
            // Create backup image
            Bitmap tempSrcImg = (Bitmap)srcImg.Clone();

            int width = tempSrcImg.Width;
            int height = tempSrcImg.Height;
            BitmapData image2Data = tempSrcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            int offset2 = image2Data.Stride - width * 4;

            ColorSpace.HSL hslC = ColorSpace.ColorSpaceConverter.RGB2HSL(info.Color1);
            ColorSpace.HSL hsl = new ColorSpace.HSL();
            RenleZa.RGB rgb = new RenleZa.RGB();

            unsafe {
                byte* image2 = (byte*)image2Data.Scan0.ToPointer();

                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++, image2 += 4) {
                        hsl.H = hslC.H - 5 + rand.Next(11);
                        hsl.S = (hslC.S * 100 - 6 + rand.Next(13)) / 100;

                        // Lightness has four cases out of 200 draws. 1% are up to half the base
                        // lightness brighter and 1% up to half darker; 48% shift by -5..+3 points
                        // and 50% by -11..+7 points. When the base lightness is under 2%, the cast
                        // gives 0 and Random.Next(0) returns 0, leaving L at the base value in the
                        // first two cases.
                        int ri = rand.Next(200);
                        if (ri < 2)
                            hsl.L = (hslC.L * 100 + rand.Next((int)(hslC.L * 50))) / 100.0;
                        else if (ri < 4)
                            hsl.L = (hslC.L * 100 - rand.Next((int)(hslC.L * 50))) / 100.0;
                        else if (ri < 100)
                            hsl.L = (hslC.L * 100 - 5 + rand.Next(9)) / 100;
                        else
                            hsl.L = (hslC.L * 100 - 11 + rand.Next(19)) / 100;

                        ColorSpace.ColorSpaceConverter.HSL2RGB(hsl, rgb);

                        // === Final pixel value
                        image2[2] = rgb.Red;
                        image2[1] = rgb.Green;
                        image2[0] = rgb.Blue;
                    }
                    image2 += offset2;
                }
            }

            tempSrcImg.UnlockBits(image2Data);

            return tempSrcImg;
        }
        /// <summary>
        /// Scrambles grains on a clone in reading order. The pixel above has already been rewritten
        /// in this pass, so copying upward lets a colour run down several rows, while copies from
        /// below and from the right read pixels not yet changed.
        /// </summary>
        private Bitmap ApplyNoise(Bitmap srcImg) {
            int noise = info.Int1;

            // Create backup image
            Bitmap tempSrcImg = (Bitmap)srcImg.Clone();

            int width = tempSrcImg.Width;
            int height = tempSrcImg.Height;

            BitmapData image1Data = tempSrcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            int offset1 = image1Data.Stride - width * 4;

            unsafe {
                byte* image1 = (byte*)image1Data.Scan0.ToPointer();

                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++, image1 += 4) {
                        // Each coin is rand.Next(100) > 50, a 49% chance. The down copy is tried
                        // only when the up copy was not taken, and the row and column checks keep
                        // the neighbour pointers inside the locked buffer.
                        if (rand.Next(100) > 50 && (y > 0)) { // Up
                            byte* imgLUp = image1 - image1Data.Stride;
                            image1[2] = imgLUp[2];
                            image1[1] = imgLUp[1];
                            image1[0] = imgLUp[0];
                        } else if (rand.Next(100) > 50 && (y < height - 1)) { // Down
                            byte* imgLDn = image1 + image1Data.Stride;
                            image1[2] = imgLDn[2];
                            image1[1] = imgLDn[1];
                            image1[0] = imgLDn[0];
                        }

                        if (rand.Next(100) > 50 && (x < width - 1)) { // Right
                            byte* imgRight = image1 + 4;
                            image1[2] = imgRight[2];
                            image1[1] = imgRight[1];
                            image1[0] = imgRight[0];
                        }

                        // 69% of pixels get an HSL jitter. Hue moves -4..+4 and saturation -6..+6
                        // points, and lightness depends on Int1: above 90% it only drops by
                        // 0..2·Int1-1 points, otherwise it moves by -8-Int1..+8+Int1; e.g. Int1 3
                        // gives -11..+11.
                        if (rand.Next(100) > 30) {
                            ColorSpace.HSL dstHSL = ColorSpace.ColorSpaceConverter.RGB2HSL(image1[2], image1[1], image1[0]);
                            dstHSL.H = dstHSL.H - 4 + rand.Next(9);
                            dstHSL.S = (dstHSL.S * 100.0 - 6 + rand.Next(13)) / 100.0;
                            if (dstHSL.L * 100 > 90) {
                                dstHSL.L = (dstHSL.L * 100 - rand.Next(2 * noise)) / 100.0;
                            } else {
                                dstHSL.L = (dstHSL.L * 100 - 8 - noise + rand.Next(2 * noise + 17)) / 100.0;
                            }
                            RenleZa.RGB rgb = ColorSpace.ColorSpaceConverter.HSL2RGB(dstHSL);

                            // === Final pixel value
                            image1[2] = rgb.Red;
                            image1[1] = rgb.Green;
                            image1[0] = rgb.Blue;
                        }
                    }
                    image1 += offset1;
                }
            }

            tempSrcImg.UnlockBits(image1Data);

            return tempSrcImg;
        }
    }
}
