/*
 * Maps an image between rectangular and polar layouts, sampling the source at computed positions
 * with ClampBicubic into a new 32-bit ARGB buffer. With Bool1 off, each output pixel inside the
 * centred circle takes its angle, turned by Int1 degrees, as the source column and its distance
 * from the centre as the source row. With Bool1 on, output columns become angles and rows become
 * radii, read back out of the source circle. Afterwards Bool2 and Bool3 decide whether the result
 * is cropped to a square and which background it is recomposed on, before ApplyBrush combines it
 * with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen {
    // EffectID = 471
    public class PolarCoordinates : Filter {

        // Constructor
        public PolarCoordinates() {
            Init();
        }
        public override void Init() {
            effectType = EffectType.CE_471_FHOLD;
            info = new FilterInfo(effectType, false, false, true,
                /* int1 to 20 */
                new IntParameter(LanguageItem.CI_829__FHOLD, 0, 0, 360, LanguageItem.CI_551__FHOLD, ""),
                null,
                null,
                null,
                new BoolParameter(LanguageItem.CI_1204__FHOLD, false, LanguageItem.CI_1203__FHOLD),
                new BoolParameter(LanguageItem.CI_1169__FHOLD, true, LanguageItem.CI_544__FHOLD),
                new BoolParameter(LanguageItem.CI_958__FHOLD, true, LanguageItem.CI_604__FHOLD),
                new ColorParameter(LanguageItem.CI_673__FHOLD, Color.White, LanguageItem.CI_144__FHOLD),
                null,
                null,
                null,
                null);
        }
        public override IFilter Clone() {
            return info.Clone(new PolarCoordinates());
        }
        public override int GetParamCount() {
            return 4;
        }
        /// <summary>
        /// Four presets combine flip (Bool1, on for indexes 1 and 3) and seamless (Bool3, on for
        /// indexes 0 and 1), always with angle 0, square crop and a white background.
        /// </summary>
        public override void SetParam(int index) {
            info.Int1 = 0; // a

            info.Bool1 = (index == 1 || index == 3); // flip
            info.Bool2 = true; // crop square
            info.Bool3 = (index == 0 || index == 1); // seamless
            info.Color1 = Color.White; // color for backgroun
        }
        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextIntBool(language, 1, 1);
        }

        public override Bitmap Apply(Bitmap srcImg) {
            int width = srcImg.Width;
            int height = srcImg.Height;

            double srcX, srcY;
            double centerX = width / 2.0;
            double centerY = height / 2.0;
            // This is the largest circle that fits the image; e.g. 300×200 gives centre (150,100)
            // and radius 100.
            double radius = Math.Min(centerX, centerY);
            double angleRAD = info.Int1 * Math.PI / 180.0;

            // Create output image
            Bitmap dstImg = MyImage.NewImage(srcImg);

            // Lock image 2
            BitmapData dstImgData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData srcImgData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int dstOffset = srcImgData.Stride - width * 4;

            unsafe {
                byte* src = (byte*)srcImgData.Scan0.ToPointer();
                byte* p = src;
                byte* dst = (byte*)dstImgData.Scan0.ToPointer();

                if (info.Bool1) { // Invert
                    for (int y = 0; y < height; y++) {
                        for (int x = 0; x < width; x++) {
                            // Output column x spans one full turn across the width, and row y
                            // spans radius 0 up to just under the circle radius. For example,
                            // 200×100 with radius 50 at x = 50, y = 99 gives angle π/2, r = 49.5
                            // and source point (149.5, 50). The Int1 angle takes no part in this
                            // branch.
                            double angle = x * 2.0 * Math.PI / width;
                            double r = y * radius / height;

                            srcX = centerX + r * Math.Sin(angle); // x
                            srcY = centerY + r * Math.Cos(angle); // y

                            ClampBicubic(width, height, srcX, srcY, dst, src, srcImgData.Stride);

                            p += dstOffset;
                            dst += dstOffset;

                            p += 4;
                            dst += 4;
                        }
                    }
                } else {
                    for (int y = 0; y < height; y++) {
                        double yPointFromCenter = y - centerY;
                        for (int x = 0; x < width; x++) {
                            double xPointFromCenter = x - centerX;
                            double radi = MyMath.Pythagoras(xPointFromCenter, yPointFromCenter); // Hypotenus
                            // Pixels outside the circle are skipped, so they keep whatever the new
                            // image was created with.
                            if (radi <= radius) {
                                // Atan2 ranges from -pi to pi; the corrections keep the offset
                                // angle within 0 to 2 pi.
                                double angleToXAxisWithOffSet = angleRAD + Math.Atan2(yPointFromCenter, xPointFromCenter);
                                if (angleToXAxisWithOffSet < 0) {
                                    angleToXAxisWithOffSet += 2 * Math.PI;
                                } else if (angleToXAxisWithOffSet > 2 * Math.PI) {
                                    angleToXAxisWithOffSet -= 2 * Math.PI;
                                }

                                // A full turn is spread over columns 0..width-1 and the radius
                                // over rows 0..height-1, so points on the circle's edge read from
                                // the bottom source row.
                                srcX = angleToXAxisWithOffSet * (width - 1) / (2 * Math.PI);
                                srcY = radi * (height - 1) / radius;

                                ClampBicubic(width, height, srcX, srcY, dst, src, srcImgData.Stride);

                                // Pixels within one unit of the edge have their alpha scaled by
                                // the remaining distance, which softens the rim; e.g. radius 50
                                // and distance 49.6 turn alpha 255 into 102.
                                if (radi >= radius - 1) {
                                    double difference = radius - radi;
                                    dst[3] = (byte)(difference * dst[3]);
                                }
                            }

                            p += dstOffset;
                            dst += dstOffset;

                            p += 4;
                            dst += 4;
                        }
                    }
                }
            }
            srcImg.UnlockBits(srcImgData);
            dstImg.UnlockBits(dstImgData);

            // Check parameters and make image square
            if (info.Bool2 || !info.Bool3) {// crop square
                int outputW = width;
                int outputH = height;

                if (info.Bool2) { // Square shape
                    outputW = Math.Min(width, height);
                    outputH = outputW;
                }

                Bitmap newBitmap;
                if (info.Bool3) {// seamless
                    newBitmap = MyImage.NewImage(dstImg, outputW, outputH);
                } else {
                    newBitmap = MyImage.NewImage(dstImg, outputW, outputH, info.Color1);
                }

                // Get the Graphics connected to the Bitmap 
                Graphics g = Graphics.FromImage(newBitmap);
                g.SmoothingMode = SmoothingMode.None;
                // Drawing at half the size difference centres the image and cuts equal amounts off
                // the longer sides; e.g. 300×200 into 200×200 is drawn at (-50, 0).
                g.DrawImage(dstImg, (outputW - width) / 2, (outputH - height) / 2);
                g.Dispose();
                g = null;

                // Free memory
                Utility.DisposeImage(ref dstImg);

                // Pass new converted image to output
                dstImg = newBitmap;
            }

            return ApplyBrush(srcImg, dstImg);
        }
    }
}
