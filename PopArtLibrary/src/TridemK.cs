/*
 * Builds a picture of ten rotated, checkerboard-patterned tiles arranged in three rows of three
 * plus one more at the bottom. The output size comes from the source width alone. Apply works out
 * the unit d and the layout offsets and stores d and offset in fields. It then calls DrawCube once
 * per tile. DrawCube either reuses the cached tile or makes a new one with ApplyCheckerboard and
 * passes it through the Illustration map. Random flags decide whether tiles are rebuilt for each
 * cube or repeated.
 */
using System;

using RenleZa;
using ColorSpace;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    #region TridemK

    public class TridemK : Filter
    {
        public override void Init()
        {
            effectType = EffectType.TreeD;
        }

        public override IFilter Clone()
        {
            return new TridemK();
        }

        public override int GetParamCount()
        {
            return 8 * 3;
        }

        public override void SetParam(int index)
        {
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            // SetParam does nothing, so each of the 24 presets differs only in its displayed
            // number, for example index 0 shows as "… 1".
            return LP.Name(language, EffectType.TreeD) + " " + (index + 1).ToString();
        }

        MapImage mapImage = new MapImage(EffectType.Illustration);

        /// <summary>
        /// These fields carry state from Apply into DrawCube. d is the checker cell size and offset
        /// is the tile shift. tmpImg1 is the template image, tmpImg2 the raw checkerboard and
        /// tmpImg3 its mapped version.
        /// </summary>
        float offset = 0;
        int d = 0;
        Bitmap tmpImg1 = null;
        Bitmap tmpImg2 = null;
        Bitmap tmpImg3 = null;

        public TridemK()
        {
            Init();
        }

        /// <summary>
        /// A new tile is built only when dispose is true or nothing is cached. Otherwise the last
        /// tile is drawn again, which is how neighbouring cubes come to share a pattern.
        /// </summary>
        void DrawCube(Graphics g, float offsetX, float offsetY, bool dispose)
        {
            if (dispose || tmpImg2 == null || tmpImg3 == null)
            {
                Utility.DisposeImage(ref tmpImg2);
                Utility.DisposeImage(ref tmpImg3);

                tmpImg2 = ApplyCheckerboard(tmpImg1, 4, 4, d);
                tmpImg3 = mapImage.Apply(tmpImg2);
            }

            // Matrix.Rotate prepends by default, so each point is first rotated 45° about the
            // tile's top-left corner and then moved. The extra offset pushes every tile right and
            // up by the same amount.
            Matrix m = new Matrix();
            m.Translate(offsetX + offset, offsetY - offset);
            m.Rotate(45);

            g.Transform = m;
            g.DrawImage(tmpImg3, 0, 0);
            g.ResetTransform();

            m.Dispose(); m = null;
        }

        /// <summary>
        /// Builds a cx-by-cy grid of s-pixel cells on a random background colour. Only cells where
        /// i + j is odd get a new colour, and the rest keep the background.
        /// </summary>
        private Bitmap ApplyCheckerboard(Bitmap srcImg, int cx, int cy, int s)
        {
            Bitmap dstImg = MyImage.NewImage(srcImg, cx * s, cy * s, Color.FromArgb(
                Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192),
                Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192),
                Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192)
                ));
            Graphics g = Graphics.FromImage(dstImg);
            // Anti-aliasing is turned off so the cell edges stay hard.
            g.SmoothingMode = SmoothingMode.None;

            SolidBrush br = new SolidBrush(PMS.RandomColor(rand, false));

            for (int i = 0; i < cx; i++)
            {
                for (int j = 0; j < cy; j++)
                {
                    if ((i + j) % 2 == 1)
                    {
                        if (((i + j) % 2) == (Utility.Rand(rand, 100) % 2))
                        {
                            if (Utility.Rand(rand, 3) == 0)
                            {
                                // A fixed colour is darkened at random. Its brightness is 128/255
                                // ≈ 0.50, so v = 50, which is lowered by Rand(rand, 25) before
                                // converting back to RGB.
                                HSB hsb = ColorSpaceConverter.RGB2HSB(Color.FromArgb(128, 102, 51));
                                int v = (int)(hsb.B * 100);
                                v -= Utility.Rand(rand, v / 2);
                                hsb.B = v / 100.0;
                                br.Color = ColorSpaceConverter.HSB2RGB(hsb);
                            }
                            else
                            {
                                br.Color = Color.FromArgb(
                                    Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192),
                                    Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192),
                                    Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192)
                                    );
                            }
                        }
                        else
                        {
                            // This branch chooses warm colours: red near 192–255, green at least
                            // 128 and blue usually 192. In the other sub-branch, red is usually
                            // 255. Each channel occasionally takes a random value instead.
                            if (Utility.Rand(rand, 2) == 0)
                            {
                                br.Color = Color.FromArgb(
                                    Utility.Rand(rand, 10) == 0 ? 0 : 192 + Utility.Rand(rand, 64),
                                    Utility.Rand(rand, 10) == 0 ? 0 : 128 + Utility.Rand(rand, 128),
                                    Utility.Rand(rand, 10) == 0 ? Utility.Rand(rand, 255) : 192
                                    );
                            }
                            else
                            {
                                br.Color = Color.FromArgb(
                                    Utility.Rand(rand, 10) == 0 ? Utility.Rand(rand, 255) : 255,
                                    Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192),
                                    Utility.Rand(rand, 10) == 0 ? 0 : Utility.Rand(rand, 192)
                                    );
                            }
                        }

                        g.FillRectangle(br, i * s, j * s, s, s);
                    }
                }
            }

            br.Dispose(); br = null;
            g.Dispose(); g = null;

            return dstImg;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int w = srcImg.Width;
            int h = srcImg.Height;

            float sqrt2 = (float)Math.Sqrt(2);

            // The +1 keeps d at least 1. For example, w = 600 gives 600 / 6 = 100, then 100 / √2 ≈
            // 70.7, truncated to 70 and raised to d = 71.
            d = (int)(w / 6 / sqrt2) + 1;

            float length = 8.0f * d / 3.0f;

            float posX = 2.0f * d / sqrt2;
            float range = 2.0f * d * sqrt2 / 3.0f;
            float outerLength = length * sqrt2;

            offset = 2.0f * d / 3.0f / sqrt2;

            // The output size comes only from d. For d = 71, the width is 6·71·√2 − 3 ≈ 599 and
            // the height is 8·71·√2 − 3 ≈ 800, so the source height plays no part.
            w = (int)(18.0f * d * sqrt2 / 3.0f - 3);
            h = (int)(8.0f * d * sqrt2 - 3);

            Bitmap dstImg = MyImage.NewImage(srcImg, w, h);
            Graphics g = Graphics.FromImage(dstImg);
            g.Clear(Color.Black);

            // The 4d square template matches ApplyCheckerboard's output, which is 4 cells of size
            // d on each side.
            tmpImg1 = MyImage.NewImage(srcImg, 4 * d, 4 * d);

            float posY = -1;
            bool dispose = true;
            bool dispose2 = false;
            bool dispose3 = false;

            // In the first branch only the left column rebuilds, so each row repeats its own new
            // tile. In the second, every cube gets a new tile. In the third, the cached tile is
            // reused wherever one exists.
            if (Utility.Rand(rand, 5) == 0)
            {
            }
            else if (Utility.Rand(rand, 2) == 0)
            {
                dispose = true;
                dispose2 = true;
                dispose3 = true;
            }
            else
            {
                dispose = false;
                dispose2 = false;
                dispose3 = false;
            }

            // The three columns keep fixed x positions, and the right column is not shifted down
            // by posX. Each later row moves down by 2d√2, with one more pixel taken off each time.
            DrawCube(g, posX, posY + posX, dispose);
            DrawCube(g, outerLength + posX + range - 4, posY + posX, dispose2);
            DrawCube(g, outerLength - 2, posY, dispose3);

            posY = 2 * d * sqrt2 - 2;
            DrawCube(g, posX, posY + posX, dispose);
            DrawCube(g, outerLength + posX + range - 4, posY + posX, dispose2);
            DrawCube(g, outerLength - 2, posY, dispose3);

            posY = 4 * d * sqrt2 - 3;
            DrawCube(g, posX, posY + posX, dispose);
            DrawCube(g, outerLength + posX + range - 4, posY + posX, dispose2);
            DrawCube(g, outerLength - 2, posY, dispose3);


            posY = 6 * d * sqrt2 - 4;
            DrawCube(g, outerLength - 2, posY, dispose);

            g.Dispose(); g = null;

            // The shared tiles are released so they do not last beyond this call.
            Utility.DisposeImage(ref tmpImg1);
            Utility.DisposeImage(ref tmpImg2);
            Utility.DisposeImage(ref tmpImg3);

            return dstImg;
        }
    }

    #endregion 
}
