/*
 * Stamps a watermark on a bitmap, either text drawn with a TextTool or a stored picture. Apply
 * clones the source and offsets each pixel's RGB by a signed amount read from the mark. In relief
 * mode the mark is first run through an Emboss filter whose angle is the Angle property. For
 * pictures, the Image, Angle and Relief setters keep three things in step: the original bitmap,
 * its embossed copy and the cached Color grid in texture, which is what Apply reads. Anchor values
 * 0–8 form a 3×3 grid: column is anchor % 3, row is anchor / 3.
 */
using RenleZa;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PopArtLibrary
{
    public class Watermark : Filter
    {
        /// <summary>
        /// Strength of the mark, kept within 0–255 by the Amount setter; 0 leaves picture
        /// watermarks unapplied.
        /// </summary>
        private int amount;
        public bool relief;
        private bool tile = false;
        private int anchor = 0;
        private bool useImage = false;

        /// <summary>
        /// The caller's picture, stored as a clone; image holds its embossed copy and texture
        /// caches the pixels of one of the two.
        /// </summary>
        private Bitmap orgImage = null;
        private Bitmap image = null;
        private Color[,] texture = null;
        private Emboss emboss = null;
        public TextTool textTool = null;

        public override void Init()
        {
            effectType = EffectType.Watermark_185_ID;
            // Init
            emboss = new Emboss(0);
            textTool = new TextTool(Color.Black, Color.White, 0, null);
            textTool.FamilyName = Fonts.ArialFontFamilyName;
            textTool.TextSize = 48;
            textTool.Bold = true;
            textTool.Text = "Watermark";

            amount = 30;
            relief = true;
            // Must follow creation of emboss, since the setter writes into it; orgImage is still
            // null here, so no re-embossing happens.
            Angle = 45;
            Tile = false;
            Anchor = 4;
            UseImage = false;
        }

        public override IFilter Clone()
        {
            return new Watermark(this);
        }

        public Watermark()
        {
            Init();
        }

        /// <summary>
        /// Copies the fields directly rather than through the Relief setter, then builds the
        /// texture once at the end. The emboss copy carries the angle.
        /// </summary>
        public Watermark(Watermark watermark)
        {
            effectType = EffectType.Watermark_185_ID;
            // Copy
            if (watermark.orgImage != null) orgImage = (Bitmap)watermark.orgImage.Clone();
            if (watermark.image != null) image = (Bitmap)watermark.image.Clone();
            if (watermark.emboss != null) emboss = new Emboss(watermark.emboss);
            if (watermark.textTool != null) textTool = new TextTool(watermark.textTool);
            amount = watermark.Amount;
            relief = watermark.Relief;
            Tile = watermark.Tile;
            Anchor = watermark.Anchor;
            UseImage = watermark.UseImage;

            UpdateTexture();
        }

        public override void Dispose()
        {
            Utility.DisposeImage(ref orgImage);
            Utility.DisposeImage(ref image);
        }

        public int Amount
        {
            get { return amount; }
            // Values outside 0–255 are silently ignored, so the previous strength stays.
            set { if (amount != value && value >= 0 && value <= 255) amount = value; }
        }

        public int Angle
        {
            get { return emboss.info.Int1; }
            // Stores the angle in the emboss filter and regenerates the embossed copy and texture
            // when a picture is loaded; without a picture, image is just released.
            set
            {
                emboss.info.Int1 = value;
                Utility.DisposeImage(ref image);
                if (orgImage != null)
                {
                    image = emboss.Apply(orgImage);
                    UpdateTexture();
                }
            }
        }

        public bool Relief
        {
            get { return relief; }
            // Only a real change rebuilds the texture, because relief decides which bitmap it is
            // copied from.
            set { if (relief != value) { relief = value; UpdateTexture(); } }
        }

        public bool Tile
        {
            get { return tile; }
            set { tile = value; }
        }

        public int Anchor
        {
            get { return anchor; }
            set { anchor = value; }
        }

        public bool UseImage
        {
            get { return useImage; }
            set { useImage = value; }
        }

        public Bitmap Image
        {
            get { return orgImage; }
            // Replaces both bitmaps, embosses the new one at the current angle and refreshes the
            // texture. Failures are reported through ErrorBoxDev instead of being thrown.
            set
            {
                try
                {
                    Utility.DisposeImage(ref orgImage);
                    Utility.DisposeImage(ref image);
                    orgImage = MyImage.Clone(value);

                    image = emboss.Apply(orgImage);
                    UpdateTexture();
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(ex);
                }
            }
        }

        /// <summary>
        /// Snapshots the embossed bitmap (relief) or the original into a Color array so Apply can
        /// index pixels without locking them. If the chosen bitmap is null, the old texture is left
        /// as is.
        /// </summary>
        private void UpdateTexture()
        {
            if (relief)
            {
                if (image == null) return;
                texture = null;
                texture = new Color[image.Width, image.Height];
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                        texture[x, y] = Utility.GetPixel(image, x, y);
            }
            else
            {
                if (orgImage == null) return;
                texture = null;
                texture = new Color[orgImage.Width, orgImage.Height];
                for (int y = 0; y < orgImage.Height; y++)
                    for (int x = 0; x < orgImage.Width; x++)
                        texture[x, y] = Utility.GetPixel(orgImage, x, y);
            }
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // Output starts as a copy of the source; every path below returns it, even after an
            // error is caught.
            Bitmap img = (Bitmap)srcImg.Clone();
            int w = srcImg.Width, h = srcImg.Height;
            try
            {
                // Text path: used whenever UseImage is off and a TextTool exists, and it always
                // returns before the picture path.
                if (!useImage && textTool != null)
                {
                    // Anchor column (anchor % 3) picks horizontal alignment and the row (anchor /
                    // 3) picks vertical; values outside 0–8 keep the tool's previous alignment.
                    if (anchor == 0 || anchor == 3 || anchor == 6) textTool.Alignment = StringAlignment.Near;
                    else if (anchor == 1 || anchor == 4 || anchor == 7) textTool.Alignment = StringAlignment.Center;
                    else if (anchor == 2 || anchor == 5 || anchor == 8) textTool.Alignment = StringAlignment.Far;

                    if (anchor == 0 || anchor == 1 || anchor == 2) textTool.LineAlignment = StringAlignment.Near;
                    else if (anchor == 3 || anchor == 4 || anchor == 5) textTool.LineAlignment = StringAlignment.Center;
                    else if (anchor == 6 || anchor == 7 || anchor == 8) textTool.LineAlignment = StringAlignment.Far;

                    if (relief)
                    {
                        // The text is drawn on a white canvas without shadow or background, so
                        // only the glyphs show up once embossed.
                        textTool.DropShadow = textTool.Background = false;
                        Bitmap di = MyImage.NewImage(srcImg, Color.White);
                        Graphics dg = Graphics.FromImage(di);
                        textTool.Draw(dg, new RectangleF(0, 0, di.Width, di.Height), null, 0);
                        dg.Dispose(); dg = null;

                        Bitmap temp = di;
                        di = emboss.Apply(temp); Utility.DisposeImage(ref temp);
                        BitmapData dstBmp = Utility.LockBits(img, w, h, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        BitmapData dstBmp2 = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                        // Bytes of row padding past the last pixel, skipped at the end of each row
                        // for both pointers.
                        int offset = dstBmp2.Stride - w * 4;
                        byte* ptr2 = (byte*)dstBmp2.Scan0.ToPointer();
                        byte* ptr = (byte*)dstBmp.Scan0.ToPointer();

                        for (int y = 0; y < h; ++y)
                        {
                            for (int x = 0; x < w; ++x, ptr2 += 4, ptr += 4)
                            {
                                Color color = Utility.GetPixel(di, x % di.Width, y % di.Height);
                                // Grey 128 leaves a pixel unchanged. With amount 30, R 200 adds
                                // 72*30/100 = 21 and R 0 adds −38 (integer division truncates);
                                // the sum goes through Utility.Byte.
                                ptr[2] = Utility.Byte((((color.R - 128) * amount) / 100) + ptr2[2]);
                                ptr[1] = Utility.Byte((((color.G - 128) * amount) / 100) + ptr2[1]);
                                ptr[0] = Utility.Byte((((color.B - 128) * amount) / 100) + ptr2[0]);
                            }
                            ptr2 += offset;
                            ptr += offset;
                        }
                        Utility.UnlockBits(img, dstBmp);
                        Utility.UnlockBits(srcImg, dstBmp2);
                        Utility.DisposeImage(ref di);
                    }
                    else
                    {
                        // At full strength the text is painted straight onto the copy.
                        if (amount == 255)
                        {
                            Graphics g = Graphics.FromImage(img);
                            textTool.Draw(g, new RectangleF(0, 0, img.Width, img.Height), null, 0);
                            g.Dispose(); g = null;
                        }
                        else
                        {
                            Bitmap b = MyImage.NewImage(srcImg);
                            Graphics gr = Graphics.FromImage(b);
                            textTool.Draw(gr, new RectangleF(0, 0, b.Width, b.Height), null, 0);
                            gr.Dispose(); gr = null;

                            // Amount is rescaled from 0–255 to 0–100 for the attributes, e.g. 30 /
                            // 2.55 = 11.76 → 11.
                            ImageAttributes iAttrs = MyGraphics.GetImageAttributes((int)(amount / 2.55f));
                            Graphics gr2 = Graphics.FromImage(img);
                            gr2.DrawImage(b, new Rectangle(0, 0, img.Width, img.Height),
                                0, 0, b.Width, b.Height, GraphicsUnit.Pixel, iAttrs);
                            gr2.Dispose(); gr2 = null;
                            Utility.DisposeImage(ref b);
                            iAttrs.Dispose(); iAttrs = null;
                        }
                    }
                    return img;
                }

                // Picture path: nothing to blend when strength is zero or no picture has been
                // loaded.
                if (amount == 0 || image == null || texture == null) return img;

                BitmapData dstInfo = Utility.LockBits(img, w, h, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                BitmapData srcInfo = Utility.LockBits(srcImg, w, h, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int pixelOffset = srcInfo.Stride - w * 4;
                byte* src = (byte*)srcInfo.Scan0.ToPointer();
                byte* dst = (byte*)dstInfo.Scan0.ToPointer();

                // Tiling repeats the texture across the whole output by taking coordinates modulo
                // the embossed image's size.
                if (tile)
                {
                    for (int y = 0; y < h; y++)
                    {
                        for (int x = 0; x < w; x++, src += 4, dst += 4)
                        {
                            Color color = texture[x % image.Width, y % image.Height];

                            dst[2] = Utility.Byte(((color.R - 128) * amount / 100) + src[2]);
                            dst[1] = Utility.Byte(((color.G - 128) * amount / 100) + src[1]);
                            dst[0] = Utility.Byte(((color.B - 128) * amount / 100) + src[0]);
                        }
                        src += pixelOffset;
                        dst += pixelOffset;
                    }
                }
                else
                {
                    // Without tiling, a texture smaller than the output is placed once at an
                    // anchored offset, e.g. w = 500 and texture width 200 give xx = 0, 150 or 300
                    // for the left, middle or right column. Along an axis where the texture is not
                    // smaller, it starts at 0 and spans the full output.
                    int xx = 0, yy = 0;
                    int tWidth = w, tHeight = h;
                    if (w > texture.GetLength(0))
                    {
                        tWidth = texture.GetLength(0);
                        int tempX = (w - tWidth) / 2;
                        int tempX2 = w - tWidth;

                        // Anchors outside 0–8 fall back to centring here.
                        if (anchor == 0 || anchor == 3 || anchor == 6) xx = 0;
                        else if (anchor == 1 || anchor == 4 || anchor == 7) xx = tempX;
                        else if (anchor == 2 || anchor == 5 || anchor == 8) xx = tempX2;
                        else xx = tempX;
                    }
                    if (h > texture.GetLength(1))
                    {
                        tHeight = texture.GetLength(1);
                        int tempY = (h - tHeight) / 2;
                        int tempY2 = h - tHeight;

                        if (anchor == 0 || anchor == 1 || anchor == 2) yy = 0;
                        else if (anchor == 3 || anchor == 4 || anchor == 5) yy = tempY;
                        else if (anchor == 6 || anchor == 7 || anchor == 8) yy = tempY2;
                        else yy = tempY;
                    }

                    // c and d count rows and columns inside the placed region, so the texture is
                    // read from its own origin and not from the output's.
                    int c = 0;
                    for (int y = 0; y < h; y++)
                    {
                        // Whether this row lies inside the placed region; rows outside it are
                        // copied unchanged.
                        bool flag2 = (y >= yy) && (y < (yy + tHeight));
                        int d = 0;
                        for (int x = 0; x < w; x++, src += 4, dst += 4)
                        {
                            if ((x >= xx && x < xx + tWidth) && flag2)
                            {
                                Color color = texture[d % image.Width, c % image.Height];
                                dst[2] = Utility.Byte(((color.R - 128) * amount / 100) + src[2]);
                                dst[1] = Utility.Byte(((color.G - 128) * amount / 100) + src[1]);
                                dst[0] = Utility.Byte(((color.B - 128) * amount / 100) + src[0]);
                                d++;
                            }
                        }
                        // The texture row advances only after a row that actually drew texture
                        // pixels.
                        if (flag2) c++;
                        src += pixelOffset;
                        dst += pixelOffset;
                    }
                }

                // Both bitmaps must be unlocked before img is returned or disposed.
                Utility.UnlockBits(img, dstInfo);
                Utility.UnlockBits(srcImg, srcInfo);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }

            return img;
        }
    }
}
