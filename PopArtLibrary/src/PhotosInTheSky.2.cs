/*
 * Scatters many rotated, scaled copies of one picture over a square sky canvas. Apply builds the
 * canvas (uncoloured with Bool1, a single Color1 fill with Bool2, otherwise Color2 overlaid by the
 * shared Clouds filter), optionally frames the source, and prepares four warped variants with
 * BendImage and DistortFlag. Each photo then gets one of the five images at random, a grid slot
 * from a shuffled index list, a jittered position, an angle and a size that grows with drawing
 * order. It is either painted onto the canvas or handed to layerInfo as a separate layer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    public class PhotosInTheSky : Filter
    {
        public override void Init()
        {
            effectType = EffectType.PhotosInSky;
            // Int1 is the photo count (1 to 100); Bool1 to Bool3 pick a bare canvas, a single
            // Color1 background and a frame; Color1 to Color3 feed the clouds and Color4 colours
            // the frame. The cloud defaults can be read here because field initializers create
            // clouds before a constructor body calls Init.
            info.Initialize(effectType, false, true, false,
                new IntParameter(LanguageItem.ApproximateSize, 20, 1, 100, LanguageItem.Number, ""),
                null, null, null,
                new BoolParameter(LanguageItem.TransparentBackground, false, LanguageItem.BackgroundBecomesTransparent),
                new BoolParameter(LanguageItem.SingleColorBackground, false, LanguageItem.UseSingleColorInsteadOfClouds),
                new BoolParameter(LanguageItem.AddFrame, true, LanguageItem.DrawFrameAroundPhotos),
                null,
                new ColorParameter(LanguageItem.FontColor, clouds.Color1, LanguageItem.FirstCloudColor),
                new ColorParameter(LanguageItem.SingleBackgroundColor, clouds.Color2, LanguageItem.SecondCloudColor),
                new ColorParameter(LanguageItem.FontOutlineColor, clouds.Color3, LanguageItem.ThirdCloudColor),
                new ColorParameter(LanguageItem.FrameColor, Color.White, LanguageItem.ColorOfFrame), null, null, null);
            info.ExportAsLayers = true;
        }

        public override IFilter Clone()
        {
            return Clone(new PhotosInTheSky());
        }

        public override int GetParamCount()
        {
            return 24;
        }

        public override int GetParamMainIndex()
        {
            return 10;
        }

        public override void SetParam(int index)
        {
            // Presets 0 to 23 give 10 to 33 photos, always over a filled background.
            info.Int1 = 10 + index;
            info.Bool1 = false;
        }

        public override string GetParamName(int language, int index)
        {
            // Sets the preset first so the label describes that preset's Int1.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public PhotosInTheSky(EffectType effectType)
        {
            this.effectType = effectType;
            Init();
        }

        public PhotosInTheSky()
        {
            Init();
        }

        /// <summary>
        /// Shared sky renderer; Apply overwrites its scale, Int2 and colours on every call.
        /// </summary>
        private Clouds clouds = new Clouds(EffectType.Clouds);

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, LanguageType.Inglés);
        }

        private BendImage bendImage = new BendImage(8);
        private DistortFlag distortFlag = new DistortFlag();

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            layerInfo.Clear();
            // The canvas is a square on the longer side, so 800x600 gives 800x800, and every later
            // position is computed from size.
            int size = Math.Max(srcImg.Width, srcImg.Height);
            Bitmap dstImg = null;
            if (info.Bool1)
            {
                dstImg = MyImage.NewImage(srcImg, size, size);
            }
            else
            {
                if (info.Bool2)
                {
                    dstImg = MyImage.NewImage(srcImg, size, size, info.Color1);
                }
                else
                {
                    dstImg = MyImage.NewImage(srcImg, size, size, info.Color2);
                    // Cloud scale grows with the canvas: size 1000 gives 100 + 200 = 300, clamped
                    // to 100..2000.
                    clouds.info.Int1 = Utility.Clamp(100 + (size / 5), 100, 2000);
                    clouds.info.Int2 = 40;
                    clouds.info.Color1 = info.Color1;
                    clouds.info.Color2 = info.Color2;
                    clouds.info.Color3 = info.Color3;
                    clouds.Apply(ref dstImg);
                }
            }

            Bitmap frameImg = null;
            Bitmap srcImg2 = srcImg;
            if (info.Bool3)
            {
                // Frame width is a fiftieth of width plus height, at least 2: 800x600 gives 28 px.
                int w = Math.Max(2, (srcImg.Width + srcImg.Height) / 50);
                frameImg = new OutsideFrame(w, w, info.Color4).Apply(srcImg);
                // From here on every variant is built from the framed copy when a frame is on;
                // srcImg belongs to the caller and is not disposed.
                srcImg2 = frameImg;
            }

            bendImage.info.Int1 = 12;
            // Bend modes follow orientation: landscape sources use List1 0 and 1, portrait ones 3
            // and 2.
            bendImage.info.List1 = srcImg2.Width >= srcImg2.Height ? 0 : 3;
            Bitmap treeEffect1_0 = bendImage.Apply(srcImg2);
            bendImage.info.List1 = srcImg2.Width >= srcImg2.Height ? 1 : 2;
            Bitmap treeEffect1_1 = bendImage.Apply(srcImg2);

            // Two DistortFlag variants with Int2 6 and 2, and Bool3 set from the orientation in
            // opposite ways for each.
            distortFlag.info.Int1 = 2;
            distortFlag.info.Bool1 = true;
            distortFlag.info.Int2 = 6;
            distortFlag.info.Bool3 = srcImg2.Width < srcImg2.Height;
            Bitmap treeEffect1_2 = distortFlag.Apply(srcImg2);

            distortFlag.info.Int2 = 2;
            distortFlag.info.Bool3 = srcImg2.Width >= srcImg2.Height;
            Bitmap treeEffect2 = distortFlag.Apply(srcImg2);

            Graphics g = Graphics.FromImage(dstImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            int num = info.Int1; //photos number
            // ns[i] is the grid slot of the i-th photo, so drawing order and placement are
            // independent.
            int[] ns = MyMath.Shuffle(num, rand);

            float x = 0, y = 0, angle = 0, lastAngle = 0;

            // Slots lie inside a margin of a tenth of size on each side, and ww is the slot pitch:
            // size 1000 with 25 photos gives diameter 100, band 800 and ww 160.
            float diameter = size / 10f;
            float band = size - diameter * 2;
            float sqrtNum = (float)Math.Sqrt(info.Int1);
            float ww = band / sqrtNum;

            for (int i = 0; i < num; i++)
            {
                Bitmap tempImg = null;
                // Picks the picture: 10% the (framed) source, 25% each for the bent and first flag
                // variants, 15% for treeEffect2.
                int n = rand.Next(100);
                if (n < 10)
                {
                    tempImg = srcImg2;
                }
                else if (n < 35)
                {
                    tempImg = treeEffect1_0;
                }
                else if (n < 60)
                {
                    tempImg = treeEffect1_1;
                }
                else if (n < 85)
                {
                    tempImg = treeEffect1_2;
                }
                else
                {
                    tempImg = treeEffect2;
                }

                int i2 = ns[i];
                // The column offset wraps within band, while the row offset grows with i2 * ww /
                // band. With ww 160, band 800 and i2 7: x = 100 + 320 - 17.8 and y = 100 + 1.4 *
                // 160 - 17.8, each plus a random 0..39 jitter.
                x = diameter + ((int)(i2 * ww) % band) - ww / 9 + rand.Next((int)Math.Max(1, ww / 4));
                y = diameter + ((i2 * ww / band) * ww) - ww / 9 + rand.Next((int)Math.Max(1, ww / 4));
                // Either a fresh tilt of -45..44 degrees, stored as 315..359 when negative, or a
                // step of 0..89 degrees added to the running lastAngle.
                if (Utility.Rand(rand, 100) > 75)
                {
                    angle = -45 + rand.Next(90);
                    if (angle < 0)
                    {
                        angle += 360;
                    }
                }
                else
                {
                    lastAngle = (lastAngle + rand.Next(90)) % 360;
                    angle = lastAngle;
                }

                // The size percent rises with drawing order, so later photos, which are drawn on
                // top, come out larger, with slopes of 40, 60 or 90. With 20 photos, i 5 gives 10
                // + 200/19 ≈ 20.5, i 12 ≈ 47.9 and i 19 gives 100. A single photo stays at 50,
                // which also avoids dividing by num - 1 = 0.
                double percent = 50;
                if (num > 1)
                {
                    if (i > num * 3 / 4)
                    {
                        percent = ((double)10) + (i * 90d) / (num - 1);
                    }
                    else if (i > num / 2)
                    {
                        percent = ((double)10) + (i * 60d) / (num - 1);
                    }
                    else
                    {
                        percent = ((double)10) + (i * 40d) / (num - 1);
                    }
                }

                // An exported layer is centred on (x, y) with its angle, while the painted path
                // below anchors the top-left corner at (x, y) and rotates about it.
                if (info.ExportAsLayers && exportLayers && !isPreview)
                {
                    // The divisor shrinks photos as the count grows: 20 photos give 300, so
                    // percent 100 on a 600 px wide image yields 200 px.
                    int w = (int)((percent * tempImg.Width) / (num * 4 + 220));
                    int h = (int)((percent * tempImg.Height) / (num * 4 + 220));
                    Bitmap clonImg = new Resize(w, h, InterpolationMode.Bicubic).Apply(tempImg);
                    layerInfo.Add(new LayerInfo(clonImg, LP.Text((int)language, LanguageItem.CloudsImage) + (layerInfo.Count + 1).ToString(), (int)(x - w / 2), (int)(y - h / 2), angle, (int)(100)));
                }
                else
                {
                    // Translate, then rotate, so the image turns about its own corner;
                    // ResetTransform keeps the next photo from inheriting this transform.
                    g.TranslateTransform(x, y);
                    g.RotateTransform(angle);
                    g.DrawImage(tempImg, new Rectangle(0, 0, (int)((percent * tempImg.Width) / (num * 4 + 220)), (int)((percent * tempImg.Height) / (num * 4 + 220))), 0, 0, tempImg.Width, tempImg.Height, GraphicsUnit.Pixel);
                    g.ResetTransform();
                }
            }

            // Only the intermediate images are freed here; frameImg is null when no frame was
            // drawn, and dstImg goes to the caller.
            Utility.DisposeImage(ref frameImg);
            Utility.DisposeImage(ref treeEffect1_0);
            Utility.DisposeImage(ref treeEffect1_1);
            Utility.DisposeImage(ref treeEffect1_2);
            Utility.DisposeImage(ref treeEffect2);

            return dstImg;
        }
    }
}
