/*
 * Renders the image as an engraving set into a hundred-dollar-bill picture, and provides
 * ApplyDollar, which arranges many copies of that bill on a square canvas for the collage filters.
 * The bill artwork and its mask are loaded from resource files on first use and cached in fields.
 * The mask's alpha is written into the bill so the engraving drawn underneath shows through. Apply
 * crops the source to the mask's aspect ratio, engraves it and scales the bill to the engraving's
 * height. ApplyDollar shrinks that result, adds a shadow, and either draws copies or records them
 * as layers.
 */
namespace PopArtLibrary
{
    using RenleZa;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;

    public class DollarBill : Filter
    {
        /// <summary>
        /// Cached bill artwork: null until the first Apply loads it, and disposed when either file
        /// fails to load.
        /// </summary>
        private Bitmap db = null;
        private Bitmap dbmask = null;
        private Engraved engraved = new Engraved(EffectType.Engraved);

        public override void Init()
        {
            base.effectType = EffectType.DollarBill;
            info.Initialize(base.effectType, false, true, false, new IntParameter((LanguageItem)0x4cf, 40, 0, 100, (LanguageItem)0x274, ""));
        }

        public override IFilter Clone()
        {
            return base.Clone(new DollarBill());
        }

        public override int GetParamCount()
        {
            return 12;
        }

        public override void SetParam(int index)
        {
            info.Int1 = 30 + (2 * index);
        }

        public override string GetParamName(int language, int index)
        {
            SetParam(index);
            return info.TextInt1(language, 1);
        }

        public DollarBill()
        {
            Init();
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int height;
            int width;
            Bitmap img;
            // Loading runs only while db is null. Once both images have loaded, later calls reuse
            // them together with the alpha already written into the bill.
            if (this.db == null)
            {
                this.db = MyImage.FromFile(FullPath(@"\Resources\Images\100-Dollar-Bill.jpg"));
                if (this.dbmask == null)
                {
                    this.dbmask = MyImage.FromFile(FullPath(@"\Resources\Images\100-Dollar-Bill-mask.png"));
                }
                if ((this.db != null) && (this.dbmask != null))
                {
                    width = this.dbmask.Width;
                    height = this.dbmask.Height;
                    BitmapData bitmapdata = Utility.LockBits(this.dbmask, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    BitmapData bitmapdata2 = Utility.LockBits(this.db, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                    // Padding bytes at the end of each mask row. They are skipped after every row
                    // so numPtr stays on the start of a pixel.
                    int offset = bitmapdata.Stride - (width * 4);
                    byte* numPtr = (byte*) bitmapdata.Scan0.ToPointer();
                    byte* numPtr2 = (byte*) bitmapdata2.Scan0.ToPointer();
                    for (int i = 0; i < height; i++)
                    {
                        for (int j = 0; j < width; j++, numPtr += 4)
                        {
                            // Each mask pixel's alpha goes to the bill pixel in the same row, 900
                            // columns to the right; byte 3 is alpha in 32-bit ARGB. The bill must
                            // therefore be at least 900 plus the mask width wide, and at least as
                            // tall as the mask.
                            byte* numPtr3 = numPtr2 + ((i * bitmapdata2.Stride) + ((900 + j) * 4));
                            numPtr3[3] = numPtr[3];
                        }
                        numPtr += offset;
                    }
                    Utility.UnlockBits(this.dbmask, bitmapdata);
                    Utility.UnlockBits(this.db, bitmapdata2);
                }
                else
                {
                    // If either load returns nothing, a copy of the source is returned unchanged,
                    // and the next call tries to load again.
                    Utility.DisposeImage(ref this.db);
                    return (Bitmap) srcImg.Clone();
                }
            }
            this.engraved.info.Int1 = info.Int1;
            this.engraved.info.Int2 = 2;
            this.engraved.info.Int3 = 3;
            this.engraved.info.Color1 = Color.FromArgb(0x3e, 0x3e, 0x40);
            this.engraved.info.Color2 = Color.FromArgb(0xd6, 0xd6, 0xc0);
            Bitmap bitmap = null;
            Bitmap bitmap2 = null;
            width = this.dbmask.Width;
            height = this.dbmask.Height;
            int newWidth = srcImg.Width;
            int newHeight = srcImg.Height;
            Rectangle destRect = new Rectangle(0, 0, newWidth, newHeight);
            // Ratios are height over width. The source is cropped around its centre to the mask's
            // ratio before engraving.
            double num5 = ((double) height) / ((double) width);
            double num6 = ((double) newHeight) / ((double) newWidth);
            if (num6 == num5)
            {
                // Engraving setting Int5 rises with width: 200 at 1000 px or wider, 140 at 500 px,
                // and 80 at zero.
                this.engraved.info.Int5 = 200 - ((120 * Math.Max(0, 0x3e8 - srcImg.Width)) / 0x3e8);
                bitmap2 = this.engraved.Apply(srcImg);
            }
            else
            {
                if (num6 > num5)
                {
                    // For a taller source, the crop keeps the full width and a centred band of
                    // height ratio * width. A 1000x800 source with a 0.5 mask ratio keeps rows
                    // 150..649.
                    destRect = new Rectangle(0, (int) ((newHeight - (num5 * newWidth)) / 2.0), newWidth, (int) (num5 * newWidth));
                }
                else
                {
                    // For a wider source, the crop keeps the full height and a centred strip of
                    // width height / ratio.
                    destRect = new Rectangle((int) ((newWidth - (newHeight / num5)) / 2.0), 0, (int) (newHeight / num5), newHeight);
                }
                bitmap = MyImage.Clone(srcImg, destRect);
                this.engraved.info.Int5 = 200 - ((120 * Math.Max(0, 0x3e8 - bitmap.Width)) / 0x3e8);
                bitmap2 = this.engraved.Apply(bitmap);
            }
            Utility.DisposeImage(ref bitmap);
            // The output keeps the bill's aspect ratio at the engraving's height and is created
            // with Color2.
            img = MyImage.NewImage(srcImg, (bitmap2.Height * this.db.Width) / this.db.Height, bitmap2.Height, info.Color2);
            Graphics graphics = Graphics.FromImage(img);
            // The engraving goes in first, at the bill's column 900 scaled to the output width.
            // The bill is then drawn over the whole canvas, so the engraving shows only where the
            // copied mask alpha leaves the bill transparent.
            graphics.DrawImage(bitmap2, new Rectangle((900 * img.Width) / this.db.Width, 0, bitmap2.Width, bitmap2.Height), 0, 0, bitmap2.Width, bitmap2.Height, GraphicsUnit.Pixel);
            graphics.InterpolationMode = InterpolationMode.Bicubic;
            graphics.DrawImage(this.db, new Rectangle(0, 0, img.Width, img.Height), 0, 0, this.db.Width, this.db.Height, GraphicsUnit.Pixel);
            graphics.Dispose();
            graphics = null;
            Utility.DisposeImage(ref bitmap2);
            return img;
        }

        /// <summary>
        /// Reads filter.info: Int2 is the bill count, Int3 the spread angle, Bool2 adds jitter, and
        /// Bool1 with Color1 sets the background. Int1 is passed on to the bill's own Int1. Results
        /// go to the filter's layer list when layers are exported.
        /// </summary>
        public static Bitmap ApplyDollar(Bitmap srcImg, EffectType type, Filter filter, Random rand, DollarBill dollarBill, LanguageType language)
        {
            FilterInfo info = filter.info;
            List<LayerInfo> layerInfo = filter.GetLayerInfo((int) language);
            // The layer list is cleared so each call starts a fresh set of layers.
            layerInfo.Clear();
            dollarBill.info.Int1 = info.Int1;
            Bitmap bill = dollarBill.Apply(srcImg);
            // The bill is shrunk to 5/12 of its size before the shadow is added.
            Bitmap image = new Resize((5 * bill.Width) / 12, (5 * bill.Height) / 12, InterpolationMode.Bicubic).Apply(bill);
            DropShadow shadow = new DropShadow();
            shadow.info.Int1 = 0;
            shadow.info.Int2 = 0;
            shadow.info.Int3 = Math.Max(40, (int) (image.Width / 12));
            shadow.info.Int4 = 40;
            shadow.Apply(ref image);
            // num pads each bill slot and is also the jitter range: at least 10 px, or a tenth of
            // the shrunk bill's width. The canvas is a square twice the bill width plus padding,
            // so its centre is at (width, width).
            int num = Math.Max(10, (int) (image.Width / 10));
            int width = image.Width + num;
            Bitmap img = info.Bool1 ? MyImage.NewImage(srcImg, 2 * width, 2 * width) : MyImage.NewImage(srcImg, 2 * width, 2 * width, info.Color1);
            Graphics graphics = Graphics.FromImage(img);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            float x = 0f;
            float y = 0f;
            float degree = 0f;
            if (type == EffectType.DollarBillsInACircle)
            {
                float num5 = 0f;
                if (info.Int2 > 1)
                {
                    // The angle step spreads Int3 degrees over Int2 bills, with the first and last
                    // at the ends. 20 bills over 315 degrees gives 315/19 ≈ 16.58 degrees; a
                    // single bill gets step 0.
                    num5 = ((float) info.Int3) / ((float) (info.Int2 - 1));
                }
                for (int i = 0; i < info.Int2; i++)
                {
                    // Layers are recorded instead of drawn only when the filter allows layers,
                    // export is on and this is not a preview. The returned canvas then holds only
                    // the background.
                    if ((info.ExportAsLayers && filter.exportLayers) && !filter.isPreview)
                    {
                        degree = 90f + (i * num5);
                        double num8 = (3.1415926535897931 * degree) / 180.0;
                        x = (width - (((float) image.Width) * ((float) Math.Cos(num8))) / 2f) - (image.Width / 2);
                        y = (width - (((float) image.Width) * ((float) Math.Sin(num8))) / 2f) - (image.Height / 2);
                        if (info.Bool2)
                        {
                            x = (x - (num / 2f)) + rand.Next(num);
                            y = (y - (num / 2f)) + rand.Next(num);
                        }
                        // Each layer gets its own clone of the bill, because the shared image is
                        // disposed at the end.
                        layerInfo.Add(new LayerInfo((Bitmap) image.Clone(), LP.Name((int) language, EffectType.DollarBill) + " " + (layerInfo.Count + 1), (int) x, (int) y, degree, 100));
                    }
                    else
                    {
                        degree = -90f + (i * num5);
                        // Rotates around the canvas centre and centres the bill vertically on the
                        // ray, so it reaches outward from the centre. With Bool2 it slides along
                        // the ray by up to num/2 either way. y stays 0 here, because the layer
                        // branch never runs in the same call.
                        graphics.TranslateTransform((float) width, (float) width);
                        graphics.RotateTransform(degree);
                        graphics.TranslateTransform(0f, (-image.Height / 2f));
                        if (info.Bool2)
                        {
                            graphics.TranslateTransform((-num / 2f) + rand.Next(num), y);
                        }
                        graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                        graphics.ResetTransform();
                    }
                }
            }
            else
            {
                for (int j = 0; j < info.Int2; j++)
                {
                    // Scatter: positions may start half a bill off the top or left edge and reach
                    // the far edges. Each rotation adds 0..89 degrees to the previous one,
                    // wrapping at 360.
                    x = (-image.Width / 2) + rand.Next((int) ((image.Width / 2) + img.Width));
                    y = (-image.Height / 2) + rand.Next((int) ((image.Height / 2) + img.Height));
                    degree = (degree + rand.Next(90)) % 360f;
                    if ((info.ExportAsLayers && filter.exportLayers) && !filter.isPreview)
                    {
                        // Layer positions are moved back by a quarter of the bill's width plus
                        // height on both axes.
                        layerInfo.Add(new LayerInfo((Bitmap) image.Clone(), LP.Name((int) language, EffectType.DollarBill) + " " + (layerInfo.Count + 1), (int) (x - ((image.Width + image.Height) / 4)), (int) (y - ((image.Width + image.Height) / 4)), degree, 100));
                    }
                    else
                    {
                        MyMath.RotateGraphics(graphics, new RectangleF(x, y, (float) image.Width, (float) image.Height), degree);
                        graphics.DrawImage(image, 0, 0);
                        graphics.ResetTransform();
                    }
                }
            }
            graphics.Dispose();
            graphics = null;
            // Both intermediate bitmaps are released here, since the layers hold their own clones.
            Utility.DisposeImage(ref bill);
            Utility.DisposeImage(ref image);
            return img;
        }
    }
}
