/*
 * Simulates a night-vision view. The source is brightened and made noisy, each pixel is turned to
 * grey and tinted with Color2, and the result is blurred. Optionally it is then brushed onto a
 * Color1 canvas as a vignette and given a line of caption text. The helper filters are kept as
 * fields and reconfigured on each Apply. When the vignette runs, its result has already been
 * through ApplyBrush and is returned directly; otherwise ApplyBrush is applied at the end.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using System.Drawing.Imaging;

namespace Velnefen
{
    public class NightVision : Filter
    {
        public override void Init()
        {
            effectType = EffectType.NightVision;
            info = new FilterInfo(effectType, false, false, true,
                new IntParameter(LanguageItem.VignetteSize, 30, 0, 100, LanguageItem.VignetteSizeToolTip),
                new IntParameter(LanguageItem.NoiseAmount, 40, 0, 200, LanguageItem.AbsoluteToolTip),
                null, null, null,
                new BoolParameter(LanguageItem.CameraButtons, true, LanguageItem.BorderToolTip),
                null,
                new BoolParameter(LanguageItem.ShowText, true, LanguageItem.TextToolTip),
                null, null,
                new ColorParameter(LanguageItem.VignetteColor, Color.FromArgb(4, 32, 4), LanguageItem.VignetteColorToolTip),
                new ColorParameter(LanguageItem.TintColor, Color.FromArgb(114, 230, 100), LanguageItem.TintColorToolTip),
                new ColorParameter(LanguageItem.TextColor, Color.FromArgb(224, 224, 96), LanguageItem.TextColorToolTip),
                null, null, null, null, null,
                new StringParameter(LanguageItem.Text, ">>> 2010 WWW.PHOTOSTUDIO.EXAMPLE NIGHT VISION", LanguageItem.TextToolTip),
                "Tahoma", 10, FontStyle.Bold);
        }

        /// <summary>
        /// Int1 ends up in 25..75 and Int2 in 20..80, and the three colours are reset to Init's
        /// defaults. info.RandomValues is not called, so other parameters keep their values.
        /// </summary>
        public override void RandomValues()
        {
            info.Int1 = 25 + rand.Next(51);
            info.Int2 = 20 + rand.Next(61);
            info.Color1 = Color.FromArgb(4, 32, 4);
            info.Color2 = Color.FromArgb(114, 230, 100);
            info.Color3 = Color.FromArgb(224, 224, 96);
        }

        public override IFilter Clone()
        {
            NightVision nightVision = new NightVision();
            return info.Clone(nightVision);
        }

        /// <summary>
        /// Because these filters are fields, their info values persist between calls, and Apply
        /// reassigns the ones it needs each time.
        /// </summary>
        private BrightnessContrast brightnessContrast = new BrightnessContrast();
        private AddNoise addNoise = new AddNoise();
        private GaussianBlur gaussianBlur = new GaussianBlur(7);

        public NightVision()
            : base()
        {
            Init();
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override int GetParamMainIndex()
        {
            return 4;
        }

        /// <summary>
        /// The 20 presets give Int1 from 25 to 70 by 5, with Bool1 on for the first ten.
        /// </summary>
        public override void SetParam(int index)
        {
            if (index < 10)
            {
                info.Int1 = 25 + 5 * index;
                info.Bool1 = true;
            }
            else
            {
                info.Int1 = 25 + 5 * (index - 10);
                info.Bool1 = false;
            }
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextIntBool(language, 1, 1);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width, h = srcImg.Height;
            // Int1 is passed as the brightness filter's Int1, with its Int2 fixed at 110, and Int2
            // sets the noise amount.
            brightnessContrast.info.Int1 = info.Int1;
            brightnessContrast.info.Int2 = 110;
            Bitmap nvImg = brightnessContrast.Apply(srcImg);
            addNoise.info.Int1 = info.Int2;
            addNoise.Apply(ref nvImg);

            // Convert to grey scale / map to colours
            BitmapData srcData = nvImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // offset skips the padding at the end of each row when the stride is wider than w * 4
            // bytes.
            int offset = srcData.Stride - w * 4;
            byte* srcPixel = (byte*)srcData.Scan0.ToPointer();
            byte grey;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // These are the Rec. 709 luma weights. Bytes are in BGRA order, so index 2 is
                    // red, and alpha at index 3 is left untouched.
                    grey = (byte)(0.2125f * srcPixel[2] + 0.7154f * srcPixel[1] + 0.0721f * srcPixel[0]);
                    // The tint is scaled by grey, so grey 128 with a green tint value of 230 gives
                    // 115.
                    srcPixel[2] = (byte)(info.Color2.R * grey / 255);
                    srcPixel[1] = (byte)(info.Color2.G * grey / 255);
                    srcPixel[0] = (byte)(info.Color2.B * grey / 255);
                    srcPixel += 4;
                }
                srcPixel += offset;
            }
            nvImg.UnlockBits(srcData);
            gaussianBlur.Apply(ref nvImg);

            // The image is brushed onto a Color1 canvas with brush index 1 inverted. The filter's
            // own brushIndex and brushInvert are saved first and restored afterwards, so the
            // user's brush settings survive.
            if (info.Bool1)
            {
                Bitmap canvasImg = MyImage.NewImage(srcImg, info.Color1);
                int brushIndex0 = brushIndex;
                bool brushInvert0 = brushInvert;
                brushIndex = 1;
                brushInvert = true;
                nvImg = ApplyBrush(canvasImg, nvImg);
                Utility.DisposeImage(ref canvasImg);
                brushIndex = brushIndex0;
                brushInvert = brushInvert0;
            }

            // Text is drawn only when Bool3 is set and String1 is non-empty.
            if (info.Bool3 && info.String1.Length > 0)
            {
                try
                {
                    // The size is at least 15, and a 1200-pixel-tall image gives 30, after integer
                    // division.
                    float fontSize = Math.Max(15, nvImg.Height / 40);
                    // The text used for font fitting is padded with an X on each side, but only
                    // String1 itself is drawn.
                    String text = "X" + info.String1 + "X";
                    Font font = Fonts.GetFont(info.familyName, info.fontStyle, nvImg.Width, 0, fontSize, text);
                    if (font != null)
                    {
                        Size size = Fonts.MeasureString(font, text);
                        // The measured height gets a 20/19 margin. If that is at most half the
                        // wanted size, a fixed pixel-unit font of a third of the size is used
                        // instead. Otherwise the margined height becomes the line height.
                        float measureSize = size.Height * 20f / 19f;
                        if (measureSize <= fontSize / 2)
                        {
                            font = Fonts.GetFont(info.familyName, fontSize / 3, info.fontStyle, GraphicsUnit.Pixel);
                        }
                        else
                        {
                            fontSize = measureSize;
                        }
                    }
                    if (font != null)
                    {
                        Graphics g = Graphics.FromImage(nvImg);
                        // The text band starts fontSize/4 from the left, and its top sits a full
                        // line plus fontSize/4 above the bottom, so fontSize 30 on a 1200-tall
                        // image gives a top of 1162.5. The position and width are kept at least 1.
                        RectangleF rect = new RectangleF(fontSize / 4, Math.Max(1, nvImg.Height - fontSize - fontSize/4), Math.Max(1, nvImg.Width - fontSize / 4), fontSize);
                        SolidBrush brush = new SolidBrush(info.Color3);
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        StringFormat sf = Fonts.GetStringFormat(StringAlignment.Near, StringAlignment.Center);
                        g.DrawString(info.String1, font, brush, rect, sf);
                        brush.Dispose();
                        brush = null;
                        font.Dispose();
                        font = null;
                        g.Dispose();
                        g = null;
                    }
                }
                catch (Exception e)
                {
                    // Any exception while fitting or drawing the text is reported through
                    // MyMsgBox.ErrorBoxDev, and the image carries on without text.
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
            // The vignetted image has already been through ApplyBrush, so it is returned as is.
            if (info.Bool1)
            {
                return nvImg;
            }
            return ApplyBrush(srcImg, nvImg);
        }
    }
}
