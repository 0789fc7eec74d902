/*
 * Cuts a photo into a woven pattern of crossing strips. The image is split into an Int1 × Int2
 * grid of cells. In each cell only the Int3 percent strip width shows the photo, and the gaps
 * between strips are filled with Color1 or cleared. Blurred shadow bitmaps are built once. They
 * are drawn in two checkerboard passes: one draws vertical strips running through the gaps, and
 * the next draws the horizontal crossing tiles over the other cells. This pass order makes the
 * strips appear to go over and under each other. The result goes through base.ApplyBrush with the
 * source.
 */
using RenleZa;
using System;
using System.Drawing;

namespace PopArtLibrary
{
    public class WovenPhoto : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.WovenPhoto;
            this.info.Initialize(this.effectType, false, false, true, new IntParameter(LanguageItem.WovenPhotoDX, 5, 2, 100, LanguageItem.Complexity, ""), new IntParameter(LanguageItem.WovenPhotoDY, 5, 2, 100, LanguageItem.Height, ""), new IntParameter(LanguageItem.WovenPhotoP, 66, 5, 100, LanguageItem.Size, "%"), null, new BoolParameter(LanguageItem.WovenPhotoShadow, false, LanguageItem.Shadow), null, null, null, new ColorParameter(LanguageItem.ShadowColor, Color.Black, LanguageItem.Color), null, null, null, null);
        }

        public override void RandomValues()
        {
            base.RandomValues();
            // The strip-size share falls as the grid gets finer, matching the Droste randomiser:
            // Int3 = 78 - Int1.
            this.info.Int1 = Utility.Rand(this.rand, 5, 20 + 1);
            this.info.Int2 = this.info.Int1;
            this.info.Int3 = 78 - this.info.Int1;
        }

        public override IFilter Clone()
        {
            return base.Clone(new WovenPhoto());
        }

        public override int GetParamCount()
        {
            return 4 * 5;
        }

        public override int GetParamMainIndex()
        {
            return 4;
        }

        public override void SetParam(int index)
        {
            // Preset index n gives an (n+2) × (n+2) grid with 80 percent strips, no clearing of
            // the gaps, and black gaps. These values are written into the live settings.
            this.info.Int1 = 2 + index;
            this.info.Int2 = 2 + index;
            this.info.Int3 = 80;
            this.info.Bool1 = false;
            this.info.Color1 = Color.Black;
        }

        public override string GetParamName(int language, int index)
        {
            this.SetParam(index);
            return this.info.TextInt2(language, 1, 2);
        }

        private GaussianBlur gaussianBlur = new GaussianBlur(40);

        public WovenPhoto()
        {
            this.Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return this.Apply(srcImg, LanguageType.English);
        }

        private Bitmap GetShadowBitmap(Bitmap srcImg, int w, int h, int d, bool vertical)
        {
            // The canvas is margin d larger on each side, so the blur can spread past the strip.
            // It is drawn back at minus d so the strip lines up with its tile.
            Bitmap bitmap = MyImage.NewImage(srcImg, w + 2 * d, h + 2 * d);
            Graphics graphics = Graphics.FromImage(bitmap);
            // The black block is 3 pixels larger on each side than the strip, so the shadow edge
            // shows just beyond it.
            graphics.FillRectangle(Brushes.Black, d - 3, d - 3, w + 6, h + 6);
            graphics.Dispose();
            graphics = null;
            // The blur strength grows with strip size but is capped at 200. For example, a 160 ×
            // 128 strip gives 20 + 48 = 68.
            this.gaussianBlur.info.Int1 = Math.Min(200, 20 + (w + h) / 6);
            this.gaussianBlur.Apply(ref bitmap);
            // The margins along the strip's length are cleared, so a vertical strip casts shadow
            // only sideways and a horizontal one only up and down. This stops shadows from
            // collecting where strips meet.
            if (vertical)
            {
                MyImage.MakeTransparent(bitmap, new Rectangle(0, 0, bitmap.Width, d));
                MyImage.MakeTransparent(bitmap, new Rectangle(0, bitmap.Height - d, bitmap.Width, d));
            }
            else
            {
                MyImage.MakeTransparent(bitmap, new Rectangle(0, 0, d, bitmap.Height));
                MyImage.MakeTransparent(bitmap, new Rectangle(bitmap.Width - d, 0, d, bitmap.Height));
            }
            return bitmap;
        }

        public override Bitmap Apply(Bitmap srcImg, LanguageType language)
        {
            Bitmap thumbView = (Bitmap)srcImg.Clone();
            SolidBrush solidBrush = new SolidBrush(this.info.Color1);
            // Loop indices count half cells: even values fall on a strip start and odd values fall
            // on a gap.
            int num = 2 * this.info.Int1;
            int num2 = 2 * this.info.Int2;
            // The cell width rounds up by one so the grid covers the whole width. Traced with
            // width 1000, Int1 = 5 and Int3 = 80: the cell is 201, the strip is 160 and the gap is
            // 41.
            int num3 = thumbView.Width / this.info.Int1 + 1;
            // Max keeps strips at least 1 pixel wide, even with a small Int3 or a very fine grid.
            int num4 = Math.Max(1, num3 * this.info.Int3 / 100);
            int num5 = num3 - num4;
            int num6 = thumbView.Height / this.info.Int2 + 1;
            int num7 = Math.Max(1, num6 * this.info.Int3 / 100);
            int num8 = num6 - num7;
            int num9 = 50;
            Bitmap shadowBitmap = this.GetShadowBitmap(srcImg, num4, num7, num9, true);
            Bitmap shadowBitmap2 = this.GetShadowBitmap(srcImg, num4, num7, num9, false);
            Bitmap shadowBitmap3 = this.GetShadowBitmap(srcImg, num4, num8, num9, true);
            Graphics graphics = Graphics.FromImage(thumbView);
            for (int i = 0; i < num; i++)
            {
                for (int j = 0; j <= num2; j++)
                {
                    // Odd/odd indices are the gap rectangles. The last column and row stretch to
                    // the image edge so no uncovered band is left.
                    if (i % 2 == 1 && j % 2 == 1)
                    {
                        int num10 = (i - 1) * num3 / 2 + num4;
                        int num11 = (j - 1) * num6 / 2 + num7;
                        int width = (i == num - 1) ? (thumbView.Width - num10) : num5;
                        int height = (j == num2 - 1) ? (thumbView.Height - num11) : num8;
                        graphics.FillRectangle(solidBrush, num10, num11, width, height);
                        if (this.info.Bool1)
                        {
                            // With Bool1 set, the gaps are made transparent after being filled, so
                            // the colour fill does not show.
                            MyImage.MakeTransparent(thumbView, new Rectangle(num10, num11, width, height));
                        }
                    }
                }
            }
            for (int k = 0; k <= num; k++)
            {
                for (int l = 0; l <= num2; l++)
                {
                    // This picks cells whose column plus row is odd (a checkerboard). In those
                    // cells a vertical strip runs through: the gap segment above, the crossing
                    // tile, and the gap segment below.
                    if (k % 2 == 0 && l % 2 == 0 && ((k % 4 == 0 && l % 4 == 2) || (k % 4 == 2 && l % 4 == 0)))
                    {
                        int num12 = k * num3 / 2;
                        int num13 = l * num6 / 2;
                        // The top row has no gap above it, so its upper segment and shadow are
                        // skipped.
                        if (l > 0)
                        {
                            graphics.DrawImage(shadowBitmap3, (int)(num12 - num9), (int)(num13 - num8 - num9));
                        }
                        graphics.DrawImage(shadowBitmap, (int)(num12 - num9), (int)(num13 - num9));
                        graphics.DrawImage(shadowBitmap3, (int)(num12 - num9), (int)(num13 + num7 - num9));
                        if (l > 0)
                        {
                            graphics.DrawImage(srcImg, new Rectangle(num12, num13 - num8, num4, num8), num12, num13 - num8, num4, num8, GraphicsUnit.Pixel);
                        }
                        graphics.DrawImage(srcImg, new Rectangle(num12, num13, num4, num7), num12, num13, num4, num7, GraphicsUnit.Pixel);
                        int num14 = thumbView.Width - num12;
                        int num15 = thumbView.Height - num13 - num7;
                        // The lower segment is clipped to the image's right and bottom edges. It
                        // is skipped entirely when the tile already reaches the bottom.
                        if (num4 > 0 && num15 > 0)
                        {
                            num14 = Math.Min(num14, num4);
                            num15 = Math.Min(num15, num8);
                            graphics.DrawImage(srcImg, new Rectangle(num12, num13 + num7, num14, num15), num12, num13 + num7, num14, num15, GraphicsUnit.Pixel);
                        }
                    }
                }
            }
            for (int m = 0; m <= num; m++)
            {
                for (int n = 0; n <= num2; n++)
                {
                    // The other half of the checkerboard (column plus row even) gets a horizontal
                    // shadow and its crossing tile. Because this pass runs last, those tiles sit
                    // over the strips drawn in the previous pass.
                    if (m % 2 == 0 && ((m % 4 == 0 && n % 4 == 0) || (m % 4 == 2 && n % 4 == 2)))
                    {
                        int x = m * num3 / 2;
                        int y = n * num6 / 2;
                        graphics.DrawImage(shadowBitmap2, (int)(x - num9), (int)(y - num9));
                        graphics.DrawImage(srcImg, new Rectangle(x, y, num4, num7), x, y, num4, num7, GraphicsUnit.Pixel);
                    }
                }
            }
            solidBrush.Dispose();
            solidBrush = null;
            Utility.DisposeImage(ref shadowBitmap);
            Utility.DisposeImage(ref shadowBitmap2);
            Utility.DisposeImage(ref shadowBitmap3);
            graphics.Dispose();
            graphics = null;
            return base.ApplyBrush(srcImg, thumbView);
        }
    }
}
