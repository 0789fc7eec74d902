/*
 * Builds a two-panel poster. BrooklynBridge1.CropRect gives a crop, and the canvas is as wide as
 * the crop and twice as tall. A tilted band in Color4 is painted over a Color2 fill, the cropped
 * threshold image goes in the top half, and a mirrored, translucent second threshold rendering in
 * Color3 goes in the lower half. InitParams sets the palette and is called from both Init and the
 * constructor, so either setup path gets the same defaults. When layers are exported outside
 * preview, the pieces go to bgImg and layerInfo and null is returned.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class BrooklynBridge2 : VectorThreshold
    {
        public override void Init()
        {
            base.Init();
            InitParams();
        }

        /// <summary>
        /// Slot 0 is set through the Color1 property, and slots 1 to 3 are replaced with new
        /// ColorParameter objects.
        /// </summary>
        private void InitParams()
        {
            info.Color1 = Color.Black;
            info.colorPar[1] = new ColorParameter(Color.FromArgb(192, 32, 32), LanguageItem.color2);
            info.colorPar[2] = new ColorParameter(Color.FromArgb(255, 200, 0), LanguageItem.color3);
            info.colorPar[3] = new ColorParameter(Color.FromArgb(16, 32, 128), LanguageItem.color4);
        }

        public override RenleZa.IFilter Clone()
        {
            return Clone(new BrooklynBridge2());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Presets step Int1 by 5, so index 0 gives 50 and index 19 gives 145.
            info.Int1 = 50+5*index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public BrooklynBridge2()
            : base(EffectType.BrooklynBridge2)
        {
            this.effectType = EffectType.BrooklynBridge2;
            this.hasColorPalette = true;
            InitParams();
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            layerInfo.Clear();
            Rectangle r = BrooklynBridge1.CropRect(srcImg);
            int width = r.Width;
            int height = r.Height;
            // height is doubled on the next line, so from here on it means the full canvas height
            // and not the crop height.
            Bitmap bitmap = MyImage.NewImage(srcImg, width, 2 * height);
            height = 2 * height;
            using (Graphics g=Graphics.FromImage(bitmap))
            {
                g.Clear(info.Color2);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (SolidBrush brush = new SolidBrush(info.Color4))
                {
                    // The origin is moved left by a fifth of the width and up by a quarter of the
                    // canvas height, then rotated 6 degrees, so the filled rectangle lands as a
                    // slanted band. For example, a width of 500 and a canvas height of 800 shift
                    // the origin by (-100, -200).
                    g.TranslateTransform(-width / 5, -height / 4);
                    g.RotateTransform(6);
                    g.FillRectangle(brush, 0, 0, width, height);
                    g.ResetTransform();
                }
                Bitmap bitmap2 = thresholdImg.Clone(r, thresholdImg.PixelFormat);
                // This is a second threshold rendering in Color3. Only its cropped copy is kept,
                // so the full-size result is disposed right away.
                Bitmap bitmap3 = ApplyThreshold(srcImg, info.Color3, true, true, true, false);
                Bitmap bgImg2 = bitmap3.Clone(r, bitmap3.PixelFormat);
                Utility.DisposeImage(ref bitmap3);
                // The lower panel is mirrored horizontally so it faces the other way from the top
                // panel.
                bgImg2.RotateFlip(RotateFlipType.RotateNoneFlipX);
                // The border is a fifteenth of the crop width, for example 40 for 600 px. It sets
                // the left inset and makes the lower strip 3 times that amount narrower.
                int borderWidth = bgImg2.Width / 15;
                int backgroundTrans = 80;
                // In layer mode the painted background is cloned into bgImg, and the two panels
                // are handed over as layers. The second panel sits at (borderWidth, crop height),
                // which is the top of the lower half, with backgroundTrans as its value.
                if (exportLayers && !isPreview)
                {
                    bgImg = (Bitmap)bitmap.Clone();
                    layerInfo.Add(new LayerInfo(bitmap2, LP.Text(language, LanguageItem.background) + "1", 0, 0, 0, 100));
                    layerInfo.Add(new LayerInfo(bgImg2, LP.Text(language, LanguageItem.background) + "2", borderWidth, bgImg2.Height, 0, backgroundTrans));
                    return null;
                }
                g.DrawImage(bitmap2, new Rectangle(0, 0, bitmap2.Width, bitmap2.Height), 0, 0, bitmap2.Width,
                    bitmap2.Height, GraphicsUnit.Pixel);
                // The lower panel is drawn with attributes built from backgroundTrans.
                using (ImageAttributes attributes = MyGraphics.GetImageAttributes(backgroundTrans))
                {
                    // The source strip starts borderWidth pixels in, is 3*borderWidth narrower,
                    // and is drawn 1:1 into the lower half. With a width of 600 and a border of
                    // 40, the strip is 480 px wide.
                    g.DrawImage(bgImg2, new Rectangle(borderWidth, bgImg2.Height, bgImg2.Width - 3 * borderWidth, bgImg2.Height), borderWidth, 0,
                        bgImg2.Width - 3 * borderWidth, bgImg2.Height, GraphicsUnit.Pixel, attributes);
                }

                Utility.DisposeImage(ref bitmap2);
                Utility.DisposeImage(ref bgImg2);
                return bitmap;
            }
        }
    }
} 
