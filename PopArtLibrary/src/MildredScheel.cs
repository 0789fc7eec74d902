/*
 * Paints a flat poster layout over a solid background and finishes it with a semi-transparent
 * threshold overlay. The constructor and Init both call InitParams, so a new instance and a reset
 * one start from the same palette. ApplyEffect fills the canvas with Color2, then draws a square
 * and three polygons in Color3 to Color5, placing the polygons through AddPolygon. It then blends
 * the threshold image at transparency 70 and returns the result. When layers are exported outside
 * preview, it stores that image as a layer instead and returns null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class MildredScheel : VectorThreshold
    {
        public override IFilter Clone()
        {
            return base.Clone(new MildredScheel());
        }

        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// Maps the 20 entries to Int1 = 50 + 5 * index, from 50 at index 0 up to 145 at index 19.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index)
        {
            // Writes the entry into info before reading its label, so calling this changes the
            // filter's current Int1.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        /// <summary>
        /// Sets hasColorPalette and fills the colour defaults right away, so the instance is usable
        /// without a separate Init call.
        /// </summary>
        public MildredScheel() : base(EffectType.Mildred_Scheel)
        {
            effectType = EffectType.Mildred_Scheel;
            hasColorPalette = true;
            InitParams();
        }

        public override void Init()
        {
            base.Init();
            InitParams();
        }

        /// <summary>
        /// Runs after base.Init() in Init, so these defaults replace whatever that reset left in
        /// Color1 and colorPar entries 1 to 4.
        /// </summary>
        private void InitParams()
        {
            info.Color1 = Color.FromArgb(32, 0, 0);
            info.colorPar[1] = new ColorParameter(Color.FromArgb(226, 160, 134), LanguageItem.LP_COLOR_1);
            info.colorPar[2] = new ColorParameter(Color.FromArgb(40, 164, 220), LanguageItem.LP_COLOR_2);
            info.colorPar[3] = new ColorParameter(Color.FromArgb(148, 76, 140), LanguageItem.LP_COLOR_3);
            info.colorPar[4] = new ColorParameter(Color.FromArgb(229, 210, 96), LanguageItem.LP_COLOR_4);
        }

        public override Bitmap ApplyEffect(Bitmap srcImg, Bitmap thresholdImg, int language)
        {
            // The layer list is cleared first so layers from an earlier call do not pile up.
            layerInfo.Clear();
            Color c1 = info.Color2, c2 = info.Color3, c3 = info.Color4, c4 = info.Color5;
            Bitmap dstImg = MyImage.NewImage(srcImg, c1);
            if (exportLayers && !isPreview)
            {
                // The clone is taken before any shape is drawn, so the exported background holds
                // only the plain c1 fill.
                bgImg = (Bitmap)dstImg.Clone();
            }
            int width = srcImg.Width;
            int height = srcImg.Height;

            using (Graphics g = Graphics.FromImage(dstImg))
            {
                using (SolidBrush sb = new SolidBrush(c4))
                {
                    g.SmoothingMode = SmoothingMode.None;
                    // Top-right square whose side is half the shorter dimension; on 800 x 600 that
                    // is a 300-pixel square starting at x = 500.
                    int count = Math.Min(width, height) / 2;
                    g.FillRectangle(sb, width - count, 0, count, count);

                    int maxX = 310;
                    int maxY = 426;
                    count = Math.Min(width, height);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    // Coordinates come from a 310 x 426 reference layout. The first polygon's x
                    // values scale with the shorter side, while its y values and the later
                    // polygons scale with height and width.
                    int x1 = count * 68 / maxX, x2 = count * 80 / maxX;
                    int y1 = height * 46 / maxY, y2 = 0, y3 = height * 146 / maxY;
                    // Up to integer rounding, d = y1 * (y3 - y1) + ((x2 - x1) / 2)^2, which is
                    // never negative because y3 is at least y1, so the square root is defined. On
                    // a 310 x 426 image, x1 = 68, x2 = 80, y1 = 46 and y3 = 146, giving d = 4600 -
                    // 5440 + 5476 = 4636 and x3 = (int)(74 - 68.09) = 5.
                    double d = y1 * (y3 - y1) - x1 * x2 + (x1 + x2) * (x1 + x2) / 4;
                    int x3 = (int)(-Math.Sqrt(d) + (x1 + x2) / 2);
                    PointF[] pts = new PointF[]
                    {
                        new Point(x1, y2),
                        new Point(x3, y1),
                        new Point(x2, y3),
                        new Point(0, height * 374 / maxY),
                        new Point(0, 0)
                    };
                    sb.Color = c2;
                    AddPolygon(g, sb, pts, language, 1);

                    pts = new PointF[]
                    {
                        new Point(0, height * 216 / maxY),
                        new Point(width * 270 / maxX, height),
                        new Point(0, height)
                    };
                    sb.Color = c3;
                    AddPolygon(g, sb, pts, language, 2);

                    pts = new PointF[]
                    {
                        new Point(width * 68 / maxX, height),
                        new Point(width * 76 / maxX, height * 362 / maxY),
                        new Point(width * 258 / maxX, height * 382 / maxY),
                        new Point(width * 252 / maxX, height)
                    };
                    sb.Color = c4;
                    AddPolygon(g, sb, pts, language, 3);
                }

                // The same value 70 goes to the exported layer and to GetImageAttributes, keeping
                // both routes consistent.
                int trans = 70;
                if (exportLayers && !isPreview)
                {
                    // Here the threshold image becomes a separate layer instead of being drawn,
                    // and the method ends by returning null.
                    layerInfo.Add(new LayerInfo((Bitmap)thresholdImg.Clone(), LP.Text(language, LanguageItem.LP_THRESHOLD_PROBABILITY), 0, 0, 0, trans));
                }
                else
                {
                    using (ImageAttributes attributes = MyGraphics.GetImageAttributes(trans))
                    {
                        // The whole threshold image is stretched to the destination size, so a
                        // threshold image of a different size still covers the full canvas.
                        g.DrawImage(
                            thresholdImg,
                            new Rectangle(0, 0, dstImg.Width, dstImg.Height),
                            0, 0, thresholdImg.Width, thresholdImg.Height,
                            GraphicsUnit.Pixel,
                            attributes);
                    }
                    return dstImg;
                }
            }
            return null;
        }
    }
}
