/*
 * Enlarges an image by a border on each side for a gallery-wrapped canvas. The border holds
 * flipped edge strips or the fill colour, or the whole image is stretched to the larger size. The
 * two sizes and the mode are kept in fields, while the fill colour is kept in the base filter's
 * info. Save writes all four values as text, and Open reads them back in the same order; Clone
 * relies on this pair. SetParam and GetParamName drive twelve presets, and Apply reads the current
 * settings each time it runs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using RenleZa;

namespace Velnefen
{
    public class GalleryWrap : Filter
    {
        /// <summary>
        /// The defaults are 360-pixel borders in Duplicate mode on white. Apply clamps each border
        /// to its image side, so on small images the default border equals the image size.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.GALLERYWRAP;
            HorizontalPixels = 360;
            VerticalPixels = 360;
            GalleryWrapType = GalleryWrapType.Duplicate;
            FillColor = Color.FromArgb(255, 255, 255);
        }

        public override IFilter Clone()
        {
            // Copying goes through the saved text, so the clone carries exactly the four values
            // Save writes.
            GalleryWrap c = new GalleryWrap();
            string settings = Save();
            c.Open(settings);
            return c;

        }

        public override void Open(string file)
        {
            // Field order must match Save: horizontal, vertical, type, then colour.
            string[] v = filterIO.Split(file);
            // A settings string with too few fields or a non-numeric number field throws rather
            // than leaving the defaults.
            int i = 0;
            HorizontalPixels = Int32.Parse(v[i++]);
            VerticalPixels = Int32.Parse(v[i++]);
            GalleryWrapType = (GalleryWrapType)Int32.Parse(v[i++]);
            FillColor = filterIO.StringToColor(v[i++]);
        }

        public override string Save()
        {
            return filterIO.SaveInt3(HorizontalPixels, VerticalPixels, (int)GalleryWrapType) + filterIO.SEPERATOR + filterIO.SaveColor1(FillColor);
        }

        /// <summary>
        /// There are twelve presets, indexed 0 to 11 by SetParam.
        /// </summary>
        public override int GetParamCount() { return 12; }

        public override void SetParam(int index)
        {
            // Sets both border sizes to the same value, 5..60 for the 12 presets.
            HorizontalPixels = verticalPixels = 5 + 5 * index;
            // Every preset also resets the mode to Duplicate, whatever mode was set before; index
            // 3, for example, gives 20-pixel Duplicate borders.
            GalleryWrapType = GalleryWrapType.Duplicate;
        }

        public override String GetParamName(int language, int index)
        {
            // Naming a preset applies it, so after the names are listed the filter holds the last
            // preset asked for.
            SetParam(index);
            return LP.Text(language, LanguageItem.GALLERYWRAPPIXELS) + " = " + LP.Text(language, LanguageItem.REPEAT);
        }
        public GalleryWrap() { Init(); }


        int horizontalPixels;

        public int HorizontalPixels
        {
            get { return horizontalPixels; }
            set { horizontalPixels = value; }
        }

        int verticalPixels;

        public int VerticalPixels
        {
            get { return verticalPixels; }
            set { verticalPixels = value; }
        }

        GalleryWrapType galleryWrapType;

        public GalleryWrapType GalleryWrapType
        {
            get { return galleryWrapType; }
            set { galleryWrapType = value; }
        }

        /// <summary>
        /// The fill colour is read and written through info.Color1, which is the value Save stores
        /// and Apply paints with.
        /// </summary>
        public Color FillColor
        {
            get { return info.Color1; }
            set { info.Color1 = value; }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Negative sizes, or both zero, give an unchanged copy.
            if (horizontalPixels < 0 || verticalPixels < 0 || (horizontalPixels == 0 && verticalPixels == 0))
                return (Bitmap)srcImg.Clone();

            int width = srcImg.Width;
            int height = srcImg.Height;

            // A border never exceeds the image side it mirrors, because the cloned strips below
            // must fit inside the source.
            int deltaX = Math.Min(width, horizontalPixels);
            // With a 100x80 image and 360-pixel borders, deltaX is 100 and deltaY is 80, giving a
            // 300x240 canvas.
            int deltaY = Math.Min(height, verticalPixels);

            Bitmap dstImg = null;
            // Where the original image lands inside the enlarged canvas.
            Rectangle r = new Rectangle(deltaX, deltaY, width, height);
            // Stretch resizes the whole image by the unclamped border sizes instead of adding
            // strips. Any other mode, such as Color, returns a plain copy.
            if (galleryWrapType == GalleryWrapType.Duplicate || galleryWrapType == GalleryWrapType.MirrorDuplicate)
            {
                // The canvas is made at the enlarged size with the fill colour. In MirrorDuplicate
                // mode nothing is drawn after the source, so its border stays in that colour.
                dstImg = MyImage.NewImage(srcImg, width + 2 * deltaX, height + 2 * deltaY, info.Color1);
                MyImage.Clear(dstImg, r);
                Graphics g = Graphics.FromImage(dstImg);
                g.DrawImage(srcImg, r, 0, 0, width, height, GraphicsUnit.Pixel);

                // The four corner squares get no strip and keep the canvas fill.
                if (galleryWrapType == GalleryWrapType.Duplicate)
                {
                    // Each side strip is flipped so pixels at the seam match their mirror, making
                    // the fold look continuous.
                    Bitmap b = srcImg.Clone(new Rectangle(0, 0, deltaX, height), srcImg.PixelFormat);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImage(b, 0, deltaY);
                    Utility.DisposeImage(ref b);
                    // The right strip comes from the last deltaX columns of the source and lands
                    // just past the image, at x = width + deltaX.
                    b = srcImg.Clone(new Rectangle(width - deltaX, 0, deltaX, height), srcImg.PixelFormat);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImage(b, width + deltaX, deltaY);
                    Utility.DisposeImage(ref b);
                    b = srcImg.Clone(new Rectangle(0, 0, width, deltaY), srcImg.PixelFormat);
                    // Rotate180FlipX equals a vertical flip, mirroring the top and bottom strips.
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImage(b, deltaX, 0);
                    Utility.DisposeImage(ref b);
                    b = srcImg.Clone(new Rectangle(0, height - deltaY, width, deltaY), srcImg.PixelFormat);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImage(b, deltaX, height + deltaY);
                    Utility.DisposeImage(ref b);
                }
                g.Dispose();
                g = null;
            }
            else if (galleryWrapType == GalleryWrapType.Stretch)
                dstImg = new Resize(width + 2 * horizontalPixels, height + 2 * verticalPixels, InterpolationMode.Bicubic).Apply(srcImg);
            else
                dstImg = (Bitmap)srcImg.Clone();
            return dstImg;
        }

    }
}//end of namespace
