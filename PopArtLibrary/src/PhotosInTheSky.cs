/*
 * Composes a square canvas whose side M is the longer side of the source, and scatters Int1
 * rotated, scaled copies of the source over it. Each copy is picked at random from the original
 * and four bent or distorted variants. The background is transparent if Bool1 is set, solid Color1
 * if Bool2 is set, and otherwise a Color2 fill covered with Clouds in Color1 to Color3. Bool3
 * first adds a Color4 frame to the source. Positions come from a shuffled grid index, sizes grow
 * with drawing order, and with layer export active the copies become layerInfo entries.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary {
    using RenleZa;
	public class PhotosInTheSky : Filter {
        /// <summary>
        /// The colour defaults read clouds.Color1 to Color3; this works because field initializers
        /// run before the constructor body calls Init.
        /// </summary>
        public override void Init() {
            effectType = EffectType.PhotosInTheSky;
            info.Initialize(effectType, false, true, false,
                new IntParameter(LanguageItem.layer_distance, 20, 1, 100, LanguageItem.countPixels_comment), null, null, null,
                new BoolParameter(LanguageItem.BackgroundBecomesTransparent, false, LanguageItem.TransparentBackground),
                new BoolParameter(LanguageItem.BackgroundColor, false, LanguageItem.SolidColor),
                new BoolParameter(LanguageItem.frame, true), null,
                new ColorParameter(LanguageItem.black_color, clouds.Color1, LanguageItem.black_color_color_comment),
                new ColorParameter(LanguageItem.mean_color, clouds.Color2, LanguageItem.mean_color_comment),
                new ColorParameter(LanguageItem.white_color, clouds.Color3, LanguageItem.white_color_comment),
                new ColorParameter(LanguageItem.frameColor, Color.White), null, null, null);
            info.ExportAsLayers = true;
        }

        public override IFilter Clone() {
            return base.Clone(new PhotosInTheSky());
        }

        public override int GetParamCount() {
            return 24;
        }
        public override int GetParamMainIndex() {
            return 10;
        }

        public override void SetParam(int index) {
            info.Int1 = 10 + index; // layer distance
            info.Bool1 = false; // transparent background
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextInt1(language, 1); // layer distance
        }

        Clouds clouds = new Clouds(EffectType.Clouds);
        BendImage bendImage = new BendImage(8, DirectionType.Horizontal);
        DistortFlag distortFlag = new DistortFlag();
        
        public PhotosInTheSky(EffectType effectType) {
            this.effectType = effectType;
            Init();
        }

        public PhotosInTheSky() {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg) {
            return Apply(srcImg, LanguageType.GB);
        }
        public override Bitmap Apply(Bitmap srcImg, LanguageType language) {
            layerInfo.Clear();

            int M = Math.Max(srcImg.Width, srcImg.Height);

            Bitmap dst = null;

            if (info.Bool1) {
                dst = MyImage.NewImage(srcImg, M, M);
            }
            else if (info.Bool2) {
                dst = MyImage.NewImage(srcImg, M, M, info.Color1);
            }
            else {
                dst = MyImage.NewImage(srcImg, M, M, info.Color2);

                // The cloud scale grows with the canvas: M = 1500 gives 100 + 300 = 400, and from
                // M = 9500 upward it stays at 2000.
                clouds.info.Int1 = Utility.Clamp(100 + M / 5, 100, 2000);
                clouds.info.Int2 = 40;
                clouds.info.Color1 = info.Color1;
                clouds.info.Color2 = info.Color2;
                clouds.info.Color3 = info.Color3;

                clouds.Apply(ref dst);
            }

            Bitmap b_frame = null;
            // Only the framed copy is owned here and disposed at the end; the caller's image is
            // never disposed.
            Bitmap b_src = srcImg;
            if (info.Bool3) {
                int s = Math.Max(2, (srcImg.Width + srcImg.Height) / 50);
                b_frame = new OutsideFrame(s, s, info.Color4).Apply(srcImg);
                b_src = b_frame;
            }

            bendImage.info.Int1 = 12;
            // The variants depend on orientation: landscape sources use bend modes 0 and 1 and
            // portrait sources 3 and 2, and the left and right distortions flip Bool3 the same
            // way.
            bendImage.info.List1 = (b_src.Width >= b_src.Height) ? 0 : 3; // Top
            Bitmap b_top = bendImage.Apply(b_src);
            bendImage.info.List1 = (b_src.Width >= b_src.Height) ? 1 : 2; // Bottom
            Bitmap b_bottom = bendImage.Apply(b_src);

            distortFlag.info.Int1 = 2;
            distortFlag.info.Bool1 = true;
            distortFlag.info.Int2 = 6; // left
            distortFlag.info.Bool3 = b_src.Width < b_src.Height;
            Bitmap b_left = distortFlag.Apply(b_src);
            distortFlag.info.Int2 = 2; // right
            distortFlag.info.Bool3 = b_src.Width >= b_src.Height;
            Bitmap b_right = distortFlag.Apply(b_src);

            Graphics G = Graphics.FromImage(dst);
            G.SmoothingMode = SmoothingMode.AntiAlias;
            G.InterpolationMode = InterpolationMode.HighQualityBicubic;

            int count = info.Int1;

            int[] rarr = MyMath.Shuffle(count, rand);

            float x = 0;
            float y = 0;
            float off = 0;
            float o_off = 0;
            // Copies land inside the inner 80% of the canvas: center is a 10% margin, and center_
            // is the span left, split into about sqrt(count) cells of size div.
            float center = M / 10f;
            float center_ = M - 2 * center;

            float n = (float)Math.Sqrt(info.Int1);
            float div = center_ / n;

            for (int i = 0; i < count; ++i) {
                Bitmap b = null;

                // Variant odds out of 100 are 10 for the original, 25 each for top, bottom and
                // left, and 15 for right.
                int sz = rand.Next(100);
                if (sz < 10) b = b_src;
                else if (sz < 35) b = b_top;
                else if (sz < 60) b = b_bottom;
                else if (sz < 85) b = b_left;
                else b = b_right;

                int r = rarr[i];

                // x wraps every center_ while y grows by div / n for each step of r, so successive
                // values fill a row and then move down. For example, with M = 1000 and count = 16,
                // div is 200, and r = 5 gives x about 278 and y about 328 before a jitter of 0 to
                // 49.
                x = center + ((int)(r * div) % center_) - div / 9 + rand.Next(Math.Max(1, (int)(div / 4)));
                y = center + ((r * div * div) / center_) - div / 9 + rand.Next(Math.Max(1, (int)(div / 4)));

                // When the draw exceeds 75, the copy gets an independent tilt from -45 to 44,
                // stored as 315 to 359 when negative. Otherwise the angle keeps accumulating by 0
                // to 89 degrees modulo 360.
                if (Utility.Rand(rand, 100) > 75) {
                    off = -45 + rand.Next(90);
                    if (off < 0) off += 360;
                }
                else {
                    o_off = (o_off + rand.Next(90)) % 360;
                    off = o_off;
                }

                // The scale percent grows with i, so copies drawn later, on top, are larger, and
                // the slope steepens past the half and three-quarter marks. With count = 16, i = 8
                // gives 31.3, i = 12 gives 58 and i = 15 gives 100; a single copy uses 50.
                double perc = 50;
                if (count > 1) {
                    if (i > count * 3 / 4) {
                        perc = 10 + (i * 90.0) / (count - 1);
                    }
                    else if (i > count / 2) {
                        perc = 10 + (i * 60.0) / (count - 1);
                    }
                    else {
                        perc = 10 + (i * 40.0) / (count - 1);
                    }
                }

                if (info.ExportAsLayers && exportLayers && !isPreview) {
                    // Pixel size is perc times the variant size over 220 + 4 * count, so more
                    // copies make each one smaller; count 16, perc 100 and a 1000-pixel-wide
                    // variant give 352. A layer is positioned with (x, y) at its centre.
                    int w = (int)((perc * b.Width) / (220 + (4 * count)));
                    int h = (int)((perc * b.Height) / (220 + (4 * count)));
                    Bitmap b2 = new Resize(w, h, InterpolationMode.Bicubic).Apply(b);
                    layerInfo.Add(new LayerInfo(b2, LP.Text((int)language, LanguageItem.piece) + (layerInfo.Count + 1), (int)(x - w / 2), (int)(y - h / 2), off, 100));
                }
                else {
                    // Painted copies rotate about (x, y), which is their top-left corner here.
                    G.TranslateTransform(x, y);
                    G.RotateTransform(off);
                    G.DrawImage(b, new Rectangle(0, 0, (int)((perc * b.Width) / (220 + (4 * count))), (int)((perc * b.Height) / (220 + (4 * count)))), 0, 0,
                    b.Width, b.Height, GraphicsUnit.Pixel);
                    G.ResetTransform();
                }
            }
            Utility.DisposeImage(ref b_frame);
            Utility.DisposeImage(ref b_top);
            Utility.DisposeImage(ref b_bottom);
            Utility.DisposeImage(ref b_left);
            Utility.DisposeImage(ref b_right);

            return dst;
        }
	}
}
