/*
 * Builds a pencil-sketch look on a background of Color1. It thresholds the source into dark areas,
 * turns the Sobel edges into dark lines by replacing colors around white, and draws both layers
 * over the background with white keyed out as transparent. The level Int1 drives both steps, and
 * the source alpha is copied back before ApplyBrush.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary {
    public class Sketch : Filter {

        public override void Init() {
            effectType = EffectType.Sketch;
            info.Initialize(effectType, false, false, true,
                new IntParameter[] { new IntParameter(LanguageItem.LEVEL, LanguageItem.RANGE_ABSOLUTE, false) },
                new ColorParameter[] { new ColorParameter(Color.White, LanguageItem.BACKGROUND_COLOR_1) });
        }

        public override IFilter Clone() {
            return Clone(new Sketch());
        }

        public override int GetParamCount() {
            return 20;
        }

        public override void SetParam(int index) {
            // Twenty presets map to levels 50 through 145 in steps of 5.
            info.Int1 = 50 + 5 * index;
        }

        public override string GetParamName(int language, int index) {
            // Works by writing the preset level into info.Int1, so asking for a name changes the
            // current setting.
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public Sketch() {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg) {
            int width = srcImg.Width;
            int height = srcImg.Height;
			
            Bitmap imgDst = MyImage.NewImage(srcImg, width, height, info.Color1);
            Graphics g = Graphics.FromImage(imgDst);

            Threshold threshold = new Threshold(true);
            // The threshold uses three quarters of the level. For example, level 100 gives 75, so
            // fewer pixels count as dark than the edge step keeps.
            threshold.info.Int1 = 3 * info.Int1 / 4;
            Bitmap imgDark = threshold.Apply(srcImg);

            Sobel sobel = new Sobel();
            Bitmap imgEdges = sobel.Apply(srcImg);
            ReplaceColor replaceColor = new ReplaceColor(Color.White, Color.White, info.Int1, false);
            Bitmap imgDarkEdges = replaceColor.Apply(imgEdges);

            ImageAttributes attr = new ImageAttributes();
            // Keying out pure white lets only the dark pixels of each layer cover the background.
            attr.SetColorKey(Color.White, Color.White);
            g.DrawImage(imgDark,
                new Rectangle(0, 0, imgDst.Width, imgDst.Height),
                0, 0, imgEdges.Width - 1, imgEdges.Height, //original size -1 px
                GraphicsUnit.Pixel, attr
                );
            // Copies the edge image pixel for pixel from an offset of (2,2), leaving a 2-pixel
            // strip at the top and left edges uncovered by edges.
            g.DrawImage(imgDarkEdges,
                new Rectangle(2, 2, imgDarkEdges.Width - 2, imgDarkEdges.Height - 2),
                2, 2, imgDarkEdges.Width - 2, imgDarkEdges.Height - 2,
                GraphicsUnit.Pixel, attr
                );

            Utility.DisposeImage(ref imgDark);
            Utility.DisposeImage(ref imgEdges);
            Utility.DisposeImage(ref imgDarkEdges);
            attr.Dispose(); attr = null;
            g.Dispose(); g = null;

            // Puts back the source's transparency, which drawing onto the new image would
            // otherwise replace.
            MyImage.CopyAlpha(srcImg, imgDst);

            return ApplyBrush(srcImg, imgDst);
        }

    }
}
