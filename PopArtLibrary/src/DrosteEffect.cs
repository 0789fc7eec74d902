/*
 * Draws a Droste-style picture by painting ever smaller resized copies of the source onto a clone
 * of it. Each copy is stepped further right and down, and it can also be framed and turned by a
 * growing angle. Apply reads Int1 and Int2 as the horizontal and vertical step percentages, Int3
 * as the shrink percentage per step, Int4 as the angle added per step, and Bool1 with Color1 for
 * the frame. When layer export is active, copies become layerInfo entries instead of being
 * painted, and the result goes through ApplyBrush with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PopArtLibrary {
    using RenleZa;
    public class DrosteEffect : Filter {
        public override void Init() {
            effectType = (EffectType)(512 + 14); // droste_effect
            info.Initialize(effectType, false, false, true,
                new IntParameter(LanguageItem.largest_circle, 18, 0, 100, LanguageItem.radiusDefinition_comment, "%"),
                new IntParameter(LanguageItem.smallest_circle, 18, 0, 100, LanguageItem.smallestCircle_comment, "%"),
                new IntParameter(LanguageItem.shrink_percent, 60, 0, 99, LanguageItem.percentToShrink_comment, "%"),
                new IntParameter(LanguageItem.rotation_degrees, 12, 0, 180), 
                new BoolParameter(LanguageItem.frame, true),
                null, null, null,
                new ColorParameter(LanguageItem.frameColor, Color.White), null, null, null, null);
            info.ExportAsLayers = true;
        }

        public override void RandomValues() {
            base.RandomValues();
            // Int2 copies Int1 so both axes step by the same share, and Int3 = 78 - Int1 pairs a
            // larger step with a smaller shrink percentage, so the copies shrink faster. Int4
            // becomes either 0, meaning no rotation, or a small angle, depending on a random draw
            // against 33.
            info.Int1 = Utility.Rand(rand, 5, 21);
            info.Int2 = info.Int1; // circular
            info.Int3 = 78 - info.Int1;
            info.Int4 = Utility.Rand(rand, 100) > 33 ? 5 + Utility.Rand(rand, 16) : 0;
        }

        public override IFilter Clone() {
            return base.Clone(new DrosteEffect());
        }

        public override int GetParamCount() {
            return 12;
        }
        public override int GetParamMainIndex() {
            return 4;
        }

        /// <summary>
        /// Presets vary only the rotation, and the other values return to their defaults; with
        /// GetParamCount at 12, indices 0 to 11 give 0 to 44 degrees per step.
        /// </summary>
        public override void SetParam(int index) {
            info.Int1 = 18; // c1
            info.Int2 = 18; // c2
            info.Int3 = 60; // shrink
            info.Int4 = (index * 4); // rotation
            info.Bool1 = true; // frame
        }

        public override string GetParamName(int language, int index) {
            SetParam(index);
            return info.TextInt1(language, 4); // rotation
        }

        public DrosteEffect() {
            Init();
        }

        Resize resize = new Resize(1, 1, InterpolationMode.Bicubic);
        public override Bitmap Apply(Bitmap srcImg) {
            return Apply(srcImg, LanguageType.GB);
        }
        public override Bitmap Apply(Bitmap srcImg, LanguageType language) {
            layerInfo.Clear();

            Bitmap dst = (Bitmap)srcImg.Clone();

            float indX = dst.Width;
            float indY = dst.Height;

            Graphics G = Graphics.FromImage(dst);

            float off = info.Int4;
            float x = info.Int1 * indX / 100f;
            float y = info.Int2 * indY / 100f;

            // Sizes are scaled by Int3 before the loop, so the first copy is already shrunk; with
            // Int3 = 0 the loop never runs and only the plain clone reaches ApplyBrush.
            indX = info.Int3 * indX / 100f;
            indY = info.Int3 * indY / 100f;

            Bitmap b2 = null;

            // The loop stops once a copy would be narrower or shorter than 32 pixels. For example,
            // with a 1000-pixel-wide image, Int1 = 18 and Int3 = 60, the copies drawn are 600,
            // 360, 216, 129.6, 77.76 and 46.7 wide, at x = 180, 288, 352.8 and so on; the next
            // width, 28, ends the loop.
            while (indX >= 32f && indY >= 32f) {
                Bitmap b = null;

                if (info.Bool1) {
                    // Frame thickness is about 1/25 of the mean side and at least 2; the copy is
                    // shrunk by s in each dimension before OutsideFrame is applied with that same
                    // s in Color1.
                    int s = (int)Math.Max(2, (indX + indY) / 50);
                    resize.NewWidth = (int)indX - s;
                    resize.NewHeight = (int)indY - s;
                    b = resize.Apply(srcImg);
                    new OutsideFrame(s, s, info.Color1).Apply(ref b);
                }
                else {
                    resize.NewWidth = (int)indX;
                    resize.NewHeight = (int)indY;
                    b = resize.Apply(srcImg);
                }

                if (info.ExportAsLayers && exportLayers && !isPreview) {
                    // Each layer stores its own clone of b, because b is disposed at the end of
                    // every iteration.
                    layerInfo.Add(new LayerInfo((Bitmap)b.Clone(), LP.Text((int)language, LanguageItem.piece) + (layerInfo.Count + 1), (int)x, (int)y, off, 100));
                }
                else {
                    if (info.Int4 != 0) {
                        // The image is drawn at the origin and placed by the transform that
                        // MyMath.RotateGraphics sets up for the rectangle at (x, y);
                        // ResetTransform clears it before the next copy.
                        MyMath.RotateGraphics(G, new RectangleF(x, y, b.Width, b.Height), off);
                        G.SmoothingMode = SmoothingMode.AntiAlias;
                        G.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        MyImage.CloneWithEdge2(ref b);
                        G.DrawImage(b, 0, 0);
                        G.ResetTransform();
                    }
                    else {
                        G.SmoothingMode = SmoothingMode.None;
                        G.DrawImage(b, x, y);
                    }
                }

                off += info.Int4;

                // The step uses the current copy's size, taken before that size shrinks, so the
                // steps shrink along with the copies.
                x += info.Int1 * indX / 100f;
                y += info.Int2 * indY / 100f;
                indX = info.Int3 * indX / 100f;
                indY = info.Int3 * indY / 100f;

                Utility.DisposeImage(ref b);
                Utility.DisposeImage(ref b2);
            }

            G.Dispose();
            G = null;
            return ApplyBrush(srcImg, dst);
        }
    }
}
