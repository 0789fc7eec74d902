/*
 * Darkens the edges of a picture. It builds a black layer whose alpha rises with distance from the
 * centre, blurs that layer and draws it over a copy of the source. Size (Int1) sets how far out
 * the darkening starts, and Intensity (Int2) caps how dark the corners get.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class Vignette : Filter
    {
        #region New
        public override void Init()
        {
            effectType = EffectType.Vignette;
            info.Initialize(effectType, false, true, true,
                new IntParameter(LanguageItem.VignetteSize, 50, 1, 100, LanguageItem.Percent, "%"),
                new IntParameter(LanguageItem.Blur, 100, 0, 100, LanguageItem.Intensity, "%"));
        }
        public override IFilter Clone()
        {
            return base.Clone(new Vignette());
        }
        #endregion

        #region Constructors
        public Vignette()
        {
            Init();
        }
        #endregion

        #region GetParam
        public override int GetParamCount()
        {
            return 15;
        }
        public override int GetParamMainIndex()
        {
            return 6;
        }
        public override void SetParam(int index)
        {
            // Preset index to size: 10 + 5 * index, so index 6 (the main one) gives 40 percent and
            // index 14 gives 80.
            info.Int1 = 10 + 5 * index;//size
        }
        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }
        #endregion

        #region Apply
        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap blackImg = MyImage.NewImage(srcImg, Color.Black);
            int width = blackImg.Width;
            int height = blackImg.Height;
            // max is the distance from the centre to a corner. add is where darkening starts, and
            // power is the length of the ramp from there to the corner. For 800x600 with size 50:
            // max 500, add 250 and power 250. The minimum size of 1 keeps power above zero.
            float max = MyMath.Pythagoras(width, height) / 2;
            float add = max * (100 - info.Int1) / 100;
            float power = max - add;

            int intensity = info.Int2;

            float middleX = width / 2;
            float middleY = height / 2;

            var bd = Utility.LockBits(blackImg, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int diff;
            unsafe
            {
                var start = (byte*)bd.Scan0.ToPointer();
                // diff skips any row padding past the width * 4 bytes of pixel data in each row.
                diff = bd.Stride - width * 4;

                for (int j = 0; j < height; ++j)
                {
                    for (int i = 0; i < width; ++i, start += 4)
                    {
                        byte b = 0;
                        float val = MyMath.Pythagoras(i - middleX, j - middleY);

                        if (val > add)
                        {
                            // The alpha grows linearly over the ramp. A pixel 375 px from the
                            // centre in the example above gets 127 at intensity 100, or 76 at
                            // intensity 60. Only byte 3, the alpha, is written, so the colour
                            // channels stay black.
                            if (intensity < 100) b = (byte)(255 * intensity * (val - add) / power / 100);
                            else b = (byte)(255 * (val - add) / power);
                        }

                        start[3] = b;
                    }//for x
                    start += diff;
                }//for
            }
            blackImg.UnlockBits(bd);

            GaussianBlur blur = new GaussianBlur(100);
            Bitmap desImg = blur.Apply(blackImg);
            Utility.DisposeImage(ref blackImg);

            // The blurred black layer is alpha-blended over a copy, so srcImg itself is left
            // unchanged.
            Bitmap plusImg = MyImage.Clone(srcImg);
            Graphics g = Graphics.FromImage(plusImg);
            g.DrawImage(desImg, 0, 0);
            Utility.DisposeImage(ref desImg);

            return plusImg;
        }
        #endregion
    }
}
