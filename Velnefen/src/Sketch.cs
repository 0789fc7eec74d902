/*
 * Builds a line-drawing look on a Color1 canvas. A thresholded copy of the source and a Sobel edge
 * image passed through ReplaceColor are drawn onto the canvas, with white keyed out as transparent
 * in each. Int1 drives both the threshold level, at three quarters of its value, and
 * ReplaceColor's third argument. The source's alpha is copied onto the result before ApplyBrush.
 */
using RenleZa;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public class Sketch : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Sketch;
            info = new FilterInfo(effectType, false, false, true,
                new IntParameter(LanguageItem.BlurAmount, LanguageItem.BlurAmountToolTip),
                new ColorParameter(Color.White, LanguageItem.EdgeBackColor));
        }

        public override IFilter Clone()
        {
            Sketch sketch = new Sketch();
            return info.Clone(sketch);
        }

        public override int GetParamCount()
        {
            return 20;
        }

        /// <summary>
        /// The 20 presets give Int1 from 50 to 145 by 5.
        /// </summary>
        public override void SetParam(int index)
        {
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text(language, 1);
        }

        public Sketch()
            : base()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width, h = srcImg.Height;
            Bitmap dstImg = MyImage.NewImage(srcImg, w, h, info.Color1);
            Graphics g = Graphics.FromImage(dstImg);

            Threshold threshold = new Threshold(true);
            // Int1 60 gives a threshold value of 45.
            threshold.info.Int1 = 3 * info.Int1 / 4;
            Bitmap thrImg = threshold.Apply(srcImg);

            Sobel sobel = new Sobel();
            Bitmap edgeImg = sobel.Apply(srcImg);

            ReplaceColor replaceColor = new ReplaceColor(Color.White, Color.White, info.Int1, false);
            Bitmap backgroundImg = replaceColor.Apply(edgeImg);

            ImageAttributes ia = new ImageAttributes();

            // White in either layer becomes transparent, so Color1 shows wherever both layers are
            // white.
            ia.SetColorKey(Color.White, Color.White);
            g.DrawImage(thrImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height), 0, 0, edgeImg.Width - 1, edgeImg.Height, GraphicsUnit.Pixel, ia);
            // The edge layer is drawn from pixel 2 on each axis, so its two leftmost columns and
            // two top rows are left out and the lower layer shows there.
            g.DrawImage(backgroundImg, new Rectangle(2, 2, backgroundImg.Width - 2, backgroundImg.Height - 2), 2, 2, backgroundImg.Width - 2, backgroundImg.Height - 2, GraphicsUnit.Pixel, ia);

            // All intermediate bitmaps, the attributes and the graphics object are disposed before
            // the result leaves the method.
            Utility.DisposeImage(ref thrImg);
            Utility.DisposeImage(ref edgeImg);
            Utility.DisposeImage(ref backgroundImg);
            ia.Dispose();
            ia = null;
            g.Dispose();
            g = null;

            // Copies the source's alpha channel onto the finished drawing before it goes through
            // ApplyBrush.
            CopyAlpha(srcImg, dstImg);
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
