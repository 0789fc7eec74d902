/*
 * Renders a checkerboard of squares in two colors. Squares of the opposite color, sized by the
 * brightness sampled at each cell, are placed on the cells that match that brightness. One class
 * serves two effect types: for TechnoSquares2 the brightness comes from a gradient of the source
 * pixelated to the square size, and for the other type it comes from the luma of the source pixel.
 * Apply hands ApplySquares to RotateEffect, and the gradient and pixelate filters held in fields
 * are reused on every call, with their settings rewritten before each use.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using RenleZa;
using ColorSpace;

namespace PopArtLibrary {
    public class TechnoSquares : Filter {

        public TechnoSquares(EffectType effectType) {
            // effectType has to be set before Init, because Init chooses the parameter layout from
            // it. The field initializers below have already run, so Init can configure pixelate.
            this.effectType = effectType;
            Init();
        }

        Gradient gradient = new Gradient(EffectType.Gradient);
        Pixelate pixelate = new Pixelate();

        public override void Init() {
            if (effectType == EffectType.TechnoSquares2) {
                // TechnoSquares2 maps Int1 to square size, Int2 to blur, Int3 to angle, Int4 to
                // roundness, Bool1 to inversion and List1 to gradient profile; the other type has
                // only size (Int1), roundness (Int2), inversion and two colors.
                info.Initialize(effectType, false, true, true,
                    new IntParameter(LanguageItem.SQUARE_SIZE, 10, 2, 100, LanguageItem.SQUARE_SIZE_2, "px"),
                    new IntParameter(LanguageItem.BLUR, 220, 0, 255, LanguageItem.BLUR_CIRCLES, ""),
                    new IntParameter(LanguageItem.ANGLE, 45, 0, 360, LanguageItem.ANGLE_2, ""),
                    new IntParameter(LanguageItem.ROUNDNESS, 0, 0, 360, LanguageItem.ROUNDNESS_2, ""),
                    null, null,
                    new BoolParameter(LanguageItem.INVERT, false, LanguageItem.COLOR_INVERSION),
                    null, null, null, null, null,
                    new ColorParameter(LanguageItem.COLOR_1, Color.FromArgb(204, 20, 81), LanguageItem.FILLING_COLOR),
                    new ColorParameter(LanguageItem.COLOR_2, Color.FromArgb(247, 226, 20), LanguageItem.BACKGROUND_COLOR),
                    null, null, null, null,
                    new ListParameter(LanguageItem.PROFILE, 0, LanguageItem.TYPE_OF_PROFILE, "", false, 
                        LanguageItem.SHARP, LanguageItem.BLUR_, LanguageItem.BEZIER, LanguageItem.ECLIPSE),
                    null, null);

            } else {
                info.Initialize(effectType, false, true, true,
                    new IntParameter(LanguageItem.SQUARE_SIZE, 10, 2, 100, LanguageItem.SQUARE_SIZE_2, "px"),
                    new IntParameter(LanguageItem.ROUNDNESS, 0, 0, 360, LanguageItem.ROUNDNESS_2, ""),
                    new BoolParameter(LanguageItem.INVERSION, false, LanguageItem.INVERT_COLORS),
                    null,
                    new ColorParameter(LanguageItem.COLOR_1, Color.Black, LanguageItem.FILLING_COLOR),
                    new ColorParameter(LanguageItem.COLOR_2, Color.White, LanguageItem.BACKGROUND_COLOR));
            }
            pixelate.info.Bool1 = false;
            pixelate.info.Bool2 = false;
        }

        public override void RandomValues() {
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 5, 16);
            if (effectType == EffectType.TechnoSquares2) {
                info.Int2 = 100 + Utility.Rand(rand, 100);
            }
            // There is a 50% chance of angle 0. Then List1 becomes 0 with a one-in-three chance, 2
            // with a one-in-three chance, and otherwise keeps the value chosen by
            // info.RandomValues.
            if (Utility.Rand(rand, 2) == 0) {
                info.Int3 = 0;
            }
            info.Bool1 = Utility.Rand(rand, 100) > 66;
            if (Utility.Rand(rand, 3) == 0) {
                info.List1 = 0;
            } else if (Utility.Rand(rand, 2) == 0) {
                info.List1 = 2;
            }
            if (effectType == EffectType.Technotronic) {
                info.Color1 = ColorSpace.PMS.GetDarkColor(rand);
            }
        }

        public override IFilter Clone() {
            return Clone(new TechnoSquares(effectType));
        }

        public override int GetParamCount() {
            // The other type has 15 square sizes; TechnoSquares2 has 15 sizes for each of 4
            // profiles.
            if (effectType != EffectType.TechnoSquares2) return 15;
            return 60;
        }

        public override void SetParam(int index) {
            // Starts from random colors, then fixes the rest. For example, index 37 gives square
            // size 4 + 37 % 15 = 11 and profile 37 / 15 = 2.
            RandomValues();
            info.Bool1 = false;
            info.Int1 = 4 + index % 15;
            // For the other type, Int2 is the roundness value, so presets set it to 0;
            // TechnoSquares2 gets blur 220.
            info.Int2 = effectType == EffectType.TechnoSquares2 ? 220 : 0;
            info.Int3 = 0;
            info.List1 = index / 15;
        }

        public override string GetParamName(int language, int index) {
            return info.intPar[0].GetName(language) + " = " + (4 + index % 15).ToString() + " " + info.intPar[0].Unit
                + (effectType == EffectType.TechnoSquares2 ? ", " + info.listPar[0].Text(language, index / 15) : "");
        }

        public override Bitmap Apply(Bitmap srcImg) {
            // Passes the roundness parameter (Int4 or Int2, depending on the type) to RotateEffect
            // along with ApplySquares.
            return RotateEffect(ApplySquares, srcImg, effectType == EffectType.TechnoSquares2 ? info.Int4 : info.Int2);
        }

        public Bitmap ApplySquares(Bitmap srcImg) {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap imgSrc = null;
            int squareSize = info.Int1;
            int gray;

            if (effectType == EffectType.TechnoSquares2) {

                // A higher blur gives a darker gradient end. For example, blur 220 gives gray 35,
                // and Bool1 chooses which end is white.
                gray = 255 - info.Int2;
                gradient.info.Int1 = info.Int3;
                gradient.info.List1 = info.List1;
                if (info.Bool1) {
                    gradient.info.Color1 = Color.White;
                    gradient.info.Color2 = Color.FromArgb(gray, gray, gray);
                } else {
                    gradient.info.Color1 = Color.FromArgb(gray, gray, gray);
                    gradient.info.Color2 = Color.White;
                }

                imgSrc = gradient.Apply(srcImg);

                pixelate.info.Int1 = squareSize;
                // Pixelating to the square size makes each cell uniform, so the single sample
                // taken per cell below stands for the whole cell.
                pixelate.Apply(ref imgSrc);

            }

            Bitmap imgDst = (Bitmap)srcImg.Clone();
            Graphics g = Graphics.FromImage(imgDst);
            g.SmoothingMode = SmoothingMode.None;

            SolidBrush brush1 = new SolidBrush(info.Color1);
            SolidBrush brush2 = new SolidBrush(info.Color2);
            // For the other type, inversion swaps the two colors; TechnoSquares2 inverts through
            // the gradient direction instead.
            if (effectType == EffectType.Technotronic && info.Bool1) {
                brush1.Color = info.Color2;
                brush2.Color = info.Color1;
            }

            // rowCount counts squares across the width and colCount counts them down the height.
            // The +1 in the loops covers a partial square at the right and bottom edges, and the
            // bounds checks skip cells that start outside the image.
            int rowCount = width / squareSize;
            int colCount = height / squareSize;

            float color = 0;

            g.Clear(brush2.Color);

            // Even cells get the fill color and odd cells keep the background from Clear, which
            // makes the base checkerboard.
            for (int col = 0; col < rowCount + 1; col++) {
                for (int row = 0; row < colCount + 1; row++) {
                    // draw inverted squares
                    if ((col + row) % 2 == 0
                        && col * squareSize < width && row * squareSize < height) {
                        g.FillRectangle(brush1, col * squareSize, row * squareSize, squareSize, squareSize);
                    }
                }
            }

            for (int col = 0; col < rowCount + 1; col++) {
                for (int row = 0; row < colCount + 1; row++) {
                    // draw dots
                    if (col * squareSize < width && row * squareSize < height) {
                        if (effectType == EffectType.TechnoSquares2) {
                            color = imgSrc.GetPixel(col * squareSize, row * squareSize).R;
                        } else {
                            Color srcPixel = srcImg.GetPixel(col * squareSize, row * squareSize);
                            // Rec. 709 luma weights turn the sampled pixel into a brightness from
                            // 0 to 255.
                            color = 0.2125f * srcPixel.R + 0.7154f * srcPixel.G + 0.0721f * srcPixel.B;
                        }
                        // A dark sample on an odd (background) cell fills the cell and leaves a
                        // background-colored square of side squareSize * color / 128, so darker
                        // samples leave a smaller square. For example, size 10 and color 64 give s
                        // = 5, inset 2.5; the other type skips samples from 100 to 127.
                        if (color < 128 && (col + row) % 2 == 1) {
                            if (effectType == EffectType.TechnoSquares2 || color < 100) {
                                float s = Math.Max(1, squareSize * color / 128);
                                float d = (squareSize - s) / 2;
                                // Smoothing stays off so that the squares keep hard edges that
                                // line up with the pixel grid.
                                g.SmoothingMode = SmoothingMode.None;
                                g.FillRectangle(brush1, col * squareSize, row * squareSize, squareSize, squareSize);
                                g.FillRectangle(brush2, col * squareSize + d, row * squareSize + d, s, s);
                            }
                        } else if (color > 128 && (col + row) % 2 == 0) {
                            if (effectType == EffectType.TechnoSquares2 || color > 155) {
                                float s = Math.Max(1, squareSize * (255 - color) / 128);
                                float d = (squareSize - s) / 2;
                                g.SmoothingMode = SmoothingMode.None;
                                g.FillRectangle(brush2, col * squareSize, row * squareSize, squareSize, squareSize);
                                g.FillRectangle(brush1, col * squareSize + d, row * squareSize + d, s, s);
                            }
                        }
                    }
                }
            }

            brush1.Dispose(); brush1 = null;
            brush2.Dispose(); brush2 = null;
            g.Dispose(); g = null;
            // imgSrc is the pixelated gradient for TechnoSquares2 and stays null for the other
            // type.
            Utility.DisposeImage(ref imgSrc);

            return ApplyBrush(srcImg, imgDst);
        }

    }
}
