/*
 * Holds a small fixed-size colour set and a poster-style filter built on VectorThreshold.
 * WarholColors keeps four slots, of which only the first Count are meaningful; the rest are padded
 * with white, and ToArray returns just the meaningful ones. KarenKain restores its own default
 * palette whenever it is constructed or re-initialised. It paints a background of upright and
 * rotated colour blocks laid out on a 320 × 400 reference grid. It then either overlays the
 * threshold image on that background or, when exporting layers outside preview, stores background
 * and threshold as separate layers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class WarholColors
    {
        public int Count { get; set; }

        /// <summary>
        /// Always holds four entries; slots beyond Count are white rather than empty.
        /// </summary>
        public Color[] Colors = new Color[4];

        public WarholColors(byte R1, byte G1, byte B1)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.White;
            Colors[2] = Color.White;
            Colors[3] = Color.White;
            Count = 1;
        }

        public WarholColors(byte R1, byte G1, byte B1, byte R2, byte G2, byte B2)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.FromArgb(R2, G2, B2);
            Colors[2] = Color.White;
            Colors[3] = Color.White;
            Count = 2;
        }

        public WarholColors(byte R1, byte G1, byte B1, byte R2, byte G2, byte B2, byte R3, byte G3, byte B3)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.FromArgb(R2, G2, B2);
            Colors[2] = Color.FromArgb(R3, G3, B3);
            Colors[3] = Color.White;
            Count = 3;
        }

        public WarholColors(byte R1, byte G1, byte B1, byte R2, byte G2, byte B2, byte R3, byte G3, byte B3, byte R4, byte G4, byte B4)
        {
            Colors[0] = Color.FromArgb(R1, G1, B1);
            Colors[1] = Color.FromArgb(R2, G2, B2);
            Colors[2] = Color.FromArgb(R3, G3, B3);
            Colors[3] = Color.FromArgb(R4, G4, B4);
            Count = 4;
        }

        /// <summary>
        /// Copies all four slots and Count into this instance's own array. Color is a value type,
        /// so the two instances share no colour data.
        /// </summary>
        public WarholColors(WarholColors myColors)
        {
            Colors[0] = myColors.Colors[0];
            Colors[1] = myColors.Colors[1];
            Colors[2] = myColors.Colors[2];
            Colors[3] = myColors.Colors[3];
            Count = myColors.Count;
        }

        public Color[] ToArray()
        {
            // The length equals Count, so the white padding never reaches the caller.
            Color[] arr = new Color[Count];
            for (int i = 0; i < Count; i++) arr[i] = Colors[i];
            return arr;
        }
    }

    public class KarenKain : VectorThreshold
    {
        public override void RandomValues()
        {
            // The base randomisation runs first, then Color7 is overwritten with a dark colour.
            info.RandomValues(rand);
            info.Color7 = ColorSpace.PMS.GetDarkColor(rand);
        }

        public override IFilter Clone()
        {
            return base.Clone(new KarenKain());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // The twenty presets step Int1 by 5, from 50 at index 0 to 145 at index 19.
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index)
        {
            // SetParam changes info, so the text describes the preset being named.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public KarenKain()
            : base(EffectType.JPBH01_KarenKain)
        {
            effectType = EffectType.JPBH01_KarenKain;
            hasColorPalette = true;
            InitParams();
        }

        public override void Init()
        {
            // Calling InitParams after base.Init puts this filter's palette back over any defaults
            // the base set.
            base.Init();
            InitParams();
        }

        private void InitParams()
        {
            info.Color1 = Color.FromArgb(0x00, 0x00, 0x00);
            // Slots 1 to 6 of colorPar are replaced with new parameter objects that hold this
            // filter's defaults.
            info.colorPar[1] = new ColorParameter(Color.FromArgb(0xcc, 0x48, 0x78), LanguageItem.ParamColor1);
            info.colorPar[2] = new ColorParameter(Color.FromArgb(0xf4, 0x92, 0x76), LanguageItem.ParamColor2);
            info.colorPar[3] = new ColorParameter(Color.FromArgb(0xf2, 0x76, 0x12), LanguageItem.ParamColor3);
            info.colorPar[4] = new ColorParameter(Color.FromArgb(0xe4, 0xe2, 0xa4, 0x0a), LanguageItem.ParamColor4);
            info.colorPar[5] = new ColorParameter(Color.FromArgb(0xb0, 0xb6, 0x7a), LanguageItem.ParamColor5);
            info.colorPar[6] = new ColorParameter(Color.FromArgb(0x9a, 0xb4, 0xd4), LanguageItem.ParamColor6);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Colour roles: Color2 is the background. Color3 fills both the first rotated block
            // and the top-right square. Color4 fills the top-left block, and Color5 fills the
            // lower and the upper-right rotated blocks. Color6 and Color7 fill one block each.
            Color backColor = info.Color2;
            Color color2 = info.Color3;
            Color color3 = info.Color4;
            Color color4 = info.Color5;
            Color color5 = info.Color3;
            Color color6 = info.Color6;
            Color color7 = info.Color7;

            Bitmap image = MyImage.NewImage(srcImg, backColor);
            SolidBrush brush = new SolidBrush(color3);
            // All positions and sizes are given on a 320 × 400 grid and scaled with integer
            // arithmetic. Example: a 640 × 800 source makes the first block 360 × 320.
            const int mw = 320, mh = 400;
            using (Graphics g = Graphics.FromImage(image))
            {
                // The two upright blocks are filled without antialiasing; smoothing is turned on
                // before the rotated ones.
                g.SmoothingMode = SmoothingMode.None;
                g.FillRectangle(brush, 0, 0, width * 180 / mw, height * 160 / mh);
                brush.Color = color5;
                // The square uses the smaller of the two scaled sides, so it stays square whatever
                // the aspect ratio.
                int size = Math.Min(width * 120 / mw, height * 120 / mh);
                g.FillRectangle(brush, width - size, 0, size, size);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Each rotated block translates to its corner, rotates about that corner and
                // resets the transform afterwards, so the next block starts from the untransformed
                // origin. Later blocks paint over earlier ones.
                g.TranslateTransform(width * 8 / mw, height * 124 / mh);
                g.RotateTransform(330f);
                brush.Color = color2;
                g.FillRectangle(brush, 0, 0, width * 146 / mw, height * 240 / mh);
                g.ResetTransform();
                g.TranslateTransform(width * 18 / mw, height * 220 / mh);
                g.RotateTransform(344f);
                brush.Color = color7;
                g.FillRectangle(brush, 0, 0, width * 62 / mw, height * 186 / mh);
                g.ResetTransform();
                g.TranslateTransform(width * 178 / mw, height * 40 / mh);
                g.RotateTransform(344f);
                brush.Color = color6;
                g.FillRectangle(brush, 0, 0, width * 124 / mw, height * 186 / mh);
                g.ResetTransform();
                g.TranslateTransform(width * 52 / mw, height * 290 / mh);
                g.RotateTransform(30f);
                brush.Color = color4;
                g.FillRectangle(brush, 0, 0, width * 92 / mw, height * 80 / mh);
                g.ResetTransform();
                g.TranslateTransform(width * 270 / mw, height * 8 / mh);
                g.RotateTransform(37f);
                brush.Color = color4;
                g.FillRectangle(brush, 0, 0, width * 122 / mw, height * 94 / mh);
                g.ResetTransform();
            }
            brush.Dispose();
            // The same threshold of 80 is used for the exported outline layer and for the image
            // attributes of the overlay.
            int threshold = 80;

            // Layer export skips compositing. The painted background is cloned into bgImg, a clone
            // of the threshold image is added as a Normal-blend outline layer, and null is
            // returned instead of a bitmap.
            if (exportLayers && !isPreview)
            {
                bgImg = (Bitmap)image.Clone();

                layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.Outline), BlendingMode.Normal, 0, 0f, threshold));
                return null;
            }
            else
            {
                // apply threshold to the final image
                using (ImageAttributes attr = MyGraphics.GetImageAttributes(threshold))
                using (Graphics g = Graphics.FromImage(image))
                    g.DrawImage(thresholdImg, new Rectangle(0, 0, image.Width, image.Height), 0, 0, thresholdImg.Width, thresholdImg.Height, GraphicsUnit.Pixel, attr);

                // The threshold image has been drawn stretched over the whole result, whatever its
                // own size.
                return image;
            }
        }
    }
}
