/*
 * Builds a seamless tile in two steps. First it runs one of two kaleidoscope filters in
 * seamless-tile mode, then it lays five copies of that result onto a canvas one and a half times
 * as wide. Bool2 picks which kaleidoscope runs. Int1 and Bool1 are copied into that helper before
 * every run, so the two helper fields act as reusable workers whose settings are overwritten on
 * each Apply.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa;
using ColorSpace;

namespace Velnefen {
    public class KaleidoscopeSeamlessTile : Filter {

        private Kaleidoscope60 kaleidoscope60 = new Kaleidoscope60();
        private KaleidoscopeDouble kaleidoscopeDouble = new KaleidoscopeDouble();

        // Constructor
        public KaleidoscopeSeamlessTile() {
            Init();
        }

        public override void Init() {
            effectType = EffectType.CE_307_FHOLD;
            info = new FilterInfo(effectType, false, false, true,
                /* int1 to 20 */
                new IntParameter(LanguageItem.CI_1196__FHOLD, 50, 0, 100, LanguageItem.CI_526__FHOLD, "%"),
                null,
                null,
                null,
                new BoolParameter(LanguageItem.CI_1197__FHOLD, false, LanguageItem.CI_287__FHOLD),
                new BoolParameter(LanguageItem.CI_1200__FHOLD, false, LanguageItem.CI_1199__FHOLD), // Type: 1 or 2 Kaleidoscope
                null,
                null,
                null,
                null,
                null,
                null);
        }

        public override IFilter Clone() {
            return info.Clone(new KaleidoscopeSeamlessTile());
        }
        public override int GetParamCount() {
            return 40;
        }
        /// <summary>
        /// Forty presets. Indexes 0–19 set Int1 to 0..95 in steps of 5 with Bool1 off, and indexes
        /// 20–39 repeat the same values with Bool1 on; e.g. index 27 gives Int1 35 and Bool1 true.
        /// </summary>
        public override void SetParam(int index) {
            if (index < 20) {
                info.Int1 = 5 * index;
                info.Bool1 = false;
            } else {
                info.Int1 = 5 * (index - 20);
                info.Bool1 = true;
            }
        }
        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextIntBool(language, 1, 1);
        }
        public override Bitmap Apply(Bitmap srcImg) {
            Bitmap tmpMbm;

            if (info.Bool2) { // Kaleidoscope 2
                // The double kaleidoscope gets the same value for both its Int1 and Int2. Its
                // Bool2 is forced off and its Bool3 on for every run, as with the single
                // kaleidoscope below.
                kaleidoscopeDouble.info.Int1 = info.Int1;
                kaleidoscopeDouble.info.Int2 = info.Int1;
                kaleidoscopeDouble.info.Bool1 = info.Bool1;
                kaleidoscopeDouble.info.Bool2 = false;
                kaleidoscopeDouble.info.Bool3 = true;

                tmpMbm = kaleidoscopeDouble.ApplySeamlessTile(srcImg);
            } else { // Kaleidoscope normal
                kaleidoscope60.info.Int1 = info.Int1;
                kaleidoscope60.info.Bool1 = info.Bool1;
                kaleidoscope60.info.Bool2 = false;
                kaleidoscope60.info.Bool3 = true;

                tmpMbm = kaleidoscope60.ApplySeamlessTile(srcImg);
            }

            // w and h are two pixels less than the helper's output, with a floor of 1, so copies
            // laid w or h apart overlap by two pixels. The colour at (w/4, h/4) of that output is
            // passed to NewImage.
            int w = Math.Max(1, tmpMbm.Width - 2);
            int h = Math.Max(1, tmpMbm.Height - 2);

            // Create new image 1.5 times greater
            Bitmap bmpImg = MyImage.NewImage(srcImg, w + w / 2, h, tmpMbm.GetPixel(w / 4, h / 4));

            Graphics g = Graphics.FromImage(bmpImg);
            g.SmoothingMode = SmoothingMode.None;
            // Copies sit at half-tile offsets. For a 102×102 result, w = h = 100, and the 150×100
            // canvas gets copies at (-50,-50), (100,-50), (-50,50), (100,50) and finally (25,0);
            // that last copy is drawn on top of the others where they meet.
            g.DrawImage(tmpMbm, -w / 2, -h / 2);
            g.DrawImage(tmpMbm, w, -h / 2);
            g.DrawImage(tmpMbm, -w / 2, h / 2);
            g.DrawImage(tmpMbm, w, h / 2);
            g.DrawImage(tmpMbm, w / 4, 0);
            g.Dispose();
            g = null;

            // Free memory
            Utility.DisposeImage(ref tmpMbm);

            return ApplyBrush(srcImg, bmpImg);
        }
    }
}
