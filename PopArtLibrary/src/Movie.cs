/*
 * Gives a photo a film-still look through a fixed chain of filters. It applies an HSLCorrection
 * pass, then a darker and higher-contrast tone set by Int2, then a brushed GaussianBlur. It adds
 * noise of strength Int1 when that is above zero, applies an optional channel and contrast shift
 * when Bool2 is set, and, when Bool1 is set, crops into a letterbox band on black. The result goes
 * through ApplyBrush with the source.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary {
    using RenleZa;
	public class Movie : Filter {
        public override void Init() {
            effectType = EffectType.Movie;
			info.Initialize(effectType, false, false, true,
			    new IntParameter(LanguageItem.noise, 20, 0, 100, LanguageItem.percentOfPixelToModify_comment, "%"),
			    new IntParameter(LanguageItem.positioning, 40, 0, 100, LanguageItem.positionControl_comment, "%"),
                null, null, new BoolParameter(LanguageItem.letterbox, true, LanguageItem.letterbox_comment),
			    new BoolParameter(LanguageItem.brightness, true, LanguageItem.modifyBrightness_comment),
                null, null, null, null, null, null, null);
		}
        public override void RandomValues() {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 10, 31);
            info.Int2 = Utility.Rand(rand, 20, 61);
        }

        public override IFilter Clone() {
            return base.Clone(new Movie());
        }

        public override int GetParamCount() {
            return 24;
        }
        public override int GetParamMainIndex() {
            return 2;
        }

        /// <summary>
        /// The 24 presets form four groups of six. The group (index / 6) picks the letterbox Bool1
        /// and brightness Bool2 combination: both, letterbox only, brightness only or neither. The
        /// position in the group (index % 6) sets Int2 from 30 to 55 in steps of 5.
        /// </summary>
        public override void SetParam(int index) {
            if (index < 6) {
                info.Int2 = 30 + 5 * index;
                info.Bool1 = true;
                info.Bool2 = true;
            } else if (index < 12) {
                info.Int2 = 30 + 5 * (index - 6);
                info.Bool1 = true;
                info.Bool2 = false;
            } else if (index < 18) {
                info.Int2 = 30 + 5 * (index - 12);
                info.Bool1 = false;
                info.Bool2 = true;
            } else {
                info.Int2 = 30 + 5 * (index - 18);
                info.Bool1 = false;
                info.Bool2 = false;
            }
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextInt1Bool2(language, 2, 1, 2); // positioning, letterbox, brightness
        }

		public Movie() {
            Init();
		}

		public override Bitmap Apply(Bitmap srcImg) {
            Bitmap dst = new HSLCorrection(0, -55, 0).Apply(srcImg);

        // For example, Int2 = 40 gives BrightnessContrast(-8, 190), so raising Int2 darkens and
        // adds contrast together.
        new BrightnessContrast(-info.Int2 / 5, 150 + info.Int2).Apply(ref dst);

            GaussianBlur blur = new GaussianBlur(15);
            blur.SetBrushIndex(34);
            blur.Apply(ref dst);

            if (info.Int1 > 0) new AddNoise(info.Int1, true).Apply(ref dst);

            if (info.Bool2) {
                // Shifts the channels by 25, 25 and -5 and then adds a mild contrast boost.
                new RedGreenBlue(25, 25, -5).Apply(ref dst);

                new BrightnessContrast(-5, 120).Apply(ref dst);
            }

            if (info.Bool1) {
                int W = dst.Width;
                int H = dst.Height;

                // The band is half the width, capped at the image height, with black bars a fifth
                // of the band above and below. For a 1000 x 800 image the band is 500 and the bars
                // 100, so the canvas is 1000 x 700 and rows 150 to 649 are copied. For 1000 x 300
                // the band is 300 and the canvas 1000 x 420, and the whole image is copied.
                int val = W / 2;
                if (H < val) val = H;
                int diff = val / 5;

                Bitmap b = dst;
                dst = MyImage.NewImage(srcImg, W, val + diff + diff, Color.Black);

                Graphics G = Graphics.FromImage(dst);
                G.SmoothingMode = SmoothingMode.None;

                if (val == H) {
                    G.DrawImage(b, new Rectangle(0, diff, W, H), new Rectangle(0, 0, W, H), GraphicsUnit.Pixel);
                }
                else {
                    G.DrawImage(b, new Rectangle(0, diff, W, val), new Rectangle(0, (H - val) / 2, W, val), GraphicsUnit.Pixel);
                }
                // The unbarred image is released, because dst now refers to the new canvas.
                Utility.DisposeImage(ref b);

                G.Dispose();
                G = null;
            }

            return ApplyBrush(srcImg, dst);
		}
	}
}
