/*
 * Paints a single drop onto a copy of the image. ApplyDrop cuts out a square region and runs it
 * through a MapImage filter in water-drop mode. It then optionally adds a small near-white spot,
 * always adds noise and a drop shadow, and optionally twists the drop inside its region. Finally
 * it blurs the drop and draws it back centred on the region, rotated by Int2 degrees when that is
 * non-zero. The helper filters and the brush are fields reused across drops, with their settings
 * written before each use.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
using RenleZa;

namespace Velnefen {
    // EffectID = 678
    public class WaterDrop : Filter {
        private MapImage mapImage = new MapImage(EffectType.CE_381_FHOLD);
        private GammaCorrection gammaCorrection = new GammaCorrection(110);

        private GaussianBlur gaussianBlur = new GaussianBlur();
        private AddNoise addNoise = new AddNoise();
        private DropShadow dropShadow = new DropShadow();
        private Twist twist = new Twist();

        private SolidBrush solidBrush = new SolidBrush(Color.FromArgb(255, 240, 240, 255));

        // Constructor
        public WaterDrop() {
            Init();
        }
        public override void Init() {
            effectType = EffectType.CE_678_FHOLD;
            info = new FilterInfo(effectType, false, true, true,
                /* int1 to 20 */
                new IntParameter(LanguageItem.CI_1183__FHOLD, 100, 10, 1000, LanguageItem.CI_532__FHOLD, "px"),
                new IntParameter(LanguageItem.CI_670__FHOLD, 0, -180, 180, LanguageItem.CI_131__FHOLD, ""),
                new IntParameter(LanguageItem.CI_1182__FHOLD, 10, 0, 100, LanguageItem.CI_556__FHOLD, "%"),
                null,
                new BoolParameter(LanguageItem.CI_1185__FHOLD, true, LanguageItem.CI_1184__FHOLD),
                new BoolParameter(LanguageItem.CI_1187__FHOLD, false, LanguageItem.CI_1186__FHOLD),
                null,
                null,
                null,
                null,
                null,
                null);

            // MapImage is switched to its water-drop mode once here, so every drop uses it.
            mapImage.WaterDrop = true;
        }
        public override void RandomValues() {
            info.RandomValues(rand);

            // Random drops are 50..400 px with no rotation and shadow offset 5.
            info.Int1 = 50 + rand.Next(351); // Size
            info.Int2 = 0;
            info.Int3 = 5;
        }
        public override IFilter Clone() {
            return info.Clone(new WaterDrop());
        }
        public override int GetParamCount() {
            return 20;
        }
        public override void SetParam(int index) {
            // Twenty presets set sizes from 10 to 200 px in steps of 10.
            info.Int1 = (1 + index) * 10; // Size
        }
        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.Text(language, 1);
        }
        public override Bitmap Apply(Bitmap srcImg) {
            Bitmap dstImg = (Bitmap)srcImg.Clone();

            // The drop is centred, with coordinates held at 0 when it is larger than the image;
            // e.g. 300×200 with size 100 gives (100, 50).
            ApplyDrop(srcImg, dstImg, Math.Max(0, (srcImg.Width - info.Int1) / 2), Math.Max(0, (srcImg.Height - info.Int1) / 2), info.Int1);

            return ApplyBrush(srcImg, dstImg);
        }
        public void ApplyDrop(Bitmap srcImg, Bitmap dstImg, int x, int y, int size) {
            int width = size;
            int height = size;
            // The region is clipped to the image, so a 100 px drop at x 0 on an 80 px wide image
            // is 80 px wide. A start at or past the edge gives a non-positive size, and nothing is
            // drawn.
            if (x + size > srcImg.Width) {
                width = srcImg.Width - x;
            }
            if (y + size > srcImg.Height) {
                height = srcImg.Height - y;
            }
            if (width <= 0 || height <= 0) {
                return;
            }

            Bitmap dropImage = (Bitmap)srcImg.Clone(new Rectangle(x, y, width, height), PixelFormat.Format32bppArgb);

            mapImage.Apply(ref dropImage);

            if (info.Bool1) {// Border                
                // Integer division sets the base size, which then varies by about a quarter either
                // way; width 100 gives 16, then 12..19. Three overlapping ellipses one pixel apart
                // are drawn at 1.75 times that size from the corner, in a near-white colour with
                // alpha 160..255.
                float borderWidth = dropImage.Width / 6;
                borderWidth = Math.Max(1, borderWidth - borderWidth / 4 + rand.Next((int)(borderWidth / 2)));
                solidBrush.Color = Color.FromArgb(160 + rand.Next(96), 224 + rand.Next(32), 224 + rand.Next(32), 255);

                Graphics g;

                g = Graphics.FromImage(dropImage);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillEllipse(solidBrush, borderWidth + borderWidth / 4 * 3, borderWidth + borderWidth / 4 * 3, borderWidth, borderWidth);
                g.FillEllipse(solidBrush, borderWidth + borderWidth / 4 * 3 + 1, borderWidth + borderWidth / 4 * 3, borderWidth, borderWidth);
                g.FillEllipse(solidBrush, borderWidth + borderWidth / 4 * 3, borderWidth + borderWidth / 4 * 3 + 1, borderWidth, borderWidth);

                g.Dispose();

                g = null;
            }

            addNoise.info.Int1 = 20;
            addNoise.info.Bool1 = true;
            addNoise.Apply(ref dropImage);

            // Shadow settings follow the drop: Int2 is one tenth of the width (at least 1), the
            // distance is 5 + size/6, and Int3 is the Y offset.
            dropShadow.info.Int2 = (int)Math.Max(1, dropImage.Width / 10f);
            dropShadow.info.Int3 = 5 + info.Int1 / 6; // Distance
            dropShadow.info.Int4 = info.Int3; // OffsetY
            dropShadow.Apply(ref dropImage);

            if (!info.Bool2) {// Roll Effect
                // Unless Bool2 is set, the drop is placed at a random corner of a canvas the size
                // of the region and twisted by 8..14 degrees in a random direction. It is then cut
                // back to its placed rectangle when that rectangle is smaller than the canvas in
                // both directions. A failing crop is reported through ErrorBoxDev, and the
                // uncropped image is kept.
                Rectangle dr = new Rectangle(rand.Next(2) == 0 ? 0 : width - dropImage.Width, rand.Next(2) == 0 ? 0 : height - dropImage.Height, dropImage.Width, dropImage.Height);

                Bitmap nbm = MyImage.NewImage(srcImg, width, height);

                Graphics g = Graphics.FromImage(nbm);
                g.DrawImage(dropImage, dr.X, dr.Y);
                g.Dispose();
                g = null;

                Utility.DisposeImage(ref dropImage);

                dropImage = nbm;

                int degree = 8 + rand.Next(7);
                if (rand.Next(100) > 50) {
                    degree = -degree;
                }
                twist.info.Int1 = degree;
                twist.Apply(ref dropImage);

                // Crop image to founded rectangle
                try {
                    if (dr.Width < dropImage.Width && dr.Height < dropImage.Height) {
                        nbm = dropImage.Clone(dr, dropImage.PixelFormat);
                        Utility.DisposeImage(ref dropImage);
                        dropImage = nbm;
                    }
                } catch (Exception ex) {
                    MyMsgBox.ErrorBoxDev(ex);
                }
            }

            gaussianBlur.info.Int1 = 6;
            gaussianBlur.Apply(ref dropImage);

            Graphics gg = Graphics.FromImage(dstImg);

            // The drop is centred over the region using integer division. A non-zero Int2 rotates
            // the drawing about the drop's centre, with antialiasing.
            PointF fp = new PointF(x + (width - dropImage.Width) / 2, y + (height - dropImage.Height) / 2);

            if (info.Int2 != 0) {
                gg.SmoothingMode = SmoothingMode.AntiAlias;
                Matrix m1 = new Matrix();
                m1.RotateAt(info.Int2, new PointF(fp.X + dropImage.Width / 2, fp.Y + dropImage.Height / 2));
                gg.Transform = m1;
            } else {
                gg.SmoothingMode = SmoothingMode.None;
            }

            gg.DrawImage(dropImage, fp.X, fp.Y);
            gg.Dispose();
            gg = null;

            Utility.DisposeImage(ref dropImage);
        }
    }
}
