/*
 * Smears each pixel along one direction into a streak whose length depends on how strong an edge
 * lies under it. Apply first builds an edge map by running an edge-preserving blur, Sobel and
 * grayscale on the source. It then walks the source and the edge map in step and blends the source
 * colour into pixels further along a copy of the image. Init fills the intensity and direction
 * parameters that Apply reads as Int1 and List1.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary {
    public class Wind : Filter {
        private EdgePreservingBlur edgePreservingBlur = new EdgePreservingBlur();
        private Sobel sobel = new Sobel();
        private Grayscale grayscale = new Grayscale();

        public override void Init() {
            effectType = EffectType.Fit | EffectType.Texture | EffectType.Picture;

            // Intensity is a pixel amount in 0 to 200 with a default of 20. Direction indexes Up,
            // Down, Left, Right, and its default of 2 selects Left.
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.Intensity, 20, 0, 200, LanguageItem.Pixel, "px"),
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                new ListParameter(LanguageItem.Direction, 2, LanguageItem.DirectionTip, "", false,
                    new LanguageItem[] {LanguageItem.Up, LanguageItem.Down, LanguageItem.Left, LanguageItem.Right}),
                null,
                null);
        }

        public Wind() {
            Init();
        }

        public override IFilter Clone() {
            return Clone(new Wind());
        }

        public override int GetParamCount() {
            // There are 36 presets: 4 directions times 9 intensities.
            return 4*9;
        }

        public override void SetParam(int index) {
            // Index 20 gives Int1 = 10 + 10 × 2 = 30 and List1 = 2. Within a direction, intensity
            // runs from 10 to 90.
            info.Int1 = 10 + 10*(index%9);
            info.List1 = index/9;
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.listPar[0].GetName(language) + " = " + Utility.GetDirection(language, info.List1) + ", " +
                   info.TextInt1(language, 1);
        }

        public override unsafe Bitmap Apply(Bitmap srcImg) {
            Bitmap tempImg = edgePreservingBlur.Apply(srcImg);
            sobel.Apply(ref tempImg);
            grayscale.Apply(ref tempImg);

            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap destImg = (Bitmap) srcImg.Clone();
            var destData = Utility.LockBits(destImg, width, height);
            var srcData = Utility.LockBits(srcImg, width, height, ImageLockMode.ReadOnly);
            // The edge map is locked as 32bpp ARGB so that its pixels advance 4 bytes at a time,
            // the same as src.
            var tempData = Utility.LockBits(tempImg, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int scanlineAdjust = srcData.Stride - width*4;

            var src = (byte*) srcData.Scan0.ToPointer();
            var temp = (byte*) tempData.Scan0.ToPointer();
            var dest = (byte*) destData.Scan0.ToPointer();
            var dest2 = (byte*) destData.Scan0.ToPointer();

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    // Only pixels whose edge-map red value is below 224 start a streak. A darker
                    // edge value gives a longer streak.
                    if (temp[2] < 224) {
                        // With Int1 = 20 and an edge value of 124, level = 20 × 100 / 100 = 20.
                        int level = info.Int1*(224 - temp[2])/100;
                        // A random extra length is added to level, usually bounded by level / 4
                        // and otherwise by level, so streaks vary in length.
                        int range = level + Utility.Rand(rand, (Utility.Rand(rand, 10) != 0) ? level/4 : level);

                        for (int i = 1; i < range; i++) {
                            int newx = x;
                            int newy = y;
                            if (info.List1 == 2) newx = x - i;
                            else if (info.List1 == 3) newx = x + i;
                            else if (info.List1 == 0) newy = y - i;
                            else if (info.List1 == 1) newy = y + i;

                            // Streak pixels that would fall outside the image are skipped, but the
                            // rest of the streak is still drawn.
                            if (newx < 0 || newx >= width || newy < 0 || newy >= height) continue;
                            byte* dest3 = dest2 + destData.Stride*newy + newx*4;

                            // The source colour's weight fades with distance. For range = 20, step
                            // 5 gets t2 = 15/20 = 0.75 of the source pixel.
                            float t2 = (float) (range - i)/range;
                            float t1 = 1 - t2;

                            // The blend is written into destImg, so later streaks mix over earlier
                            // ones rather than over the untouched source.
                            dest3[3] = (byte) (t1*dest3[3] + t2*src[3]);
                            dest3[2] = (byte) (t1*dest3[2] + t2*src[2]);
                            dest3[1] = (byte) (t1*dest3[1] + t2*src[1]);
                            dest3[0] = (byte) (t1*dest3[0] + t2*src[0]);
                        }
                    }
                    src += 4;
                    temp += 4;
                    dest += 4;
                }
                src += scanlineAdjust;
                temp += scanlineAdjust;
                dest += scanlineAdjust;
            }

            Utility.UnlockBits(destImg, destData);
            Utility.UnlockBits(srcImg, srcData);
            Utility.UnlockBits(tempImg, tempData);
            Utility.DisposeImage(ref tempImg);
            // The smeared result is passed to ApplyBrush together with the unchanged source to
            // produce the returned bitmap.
            return ApplyBrush(srcImg, destImg);
        }
    }
}
