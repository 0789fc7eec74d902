using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Gallery Wrap Filter class
    /// </summary>
    public class GalleryWrap : Filter
    {
        /// <summary>
        /// Initializes the Filter
        /// </summary>
        public override void Init()
        {
            this.effectType = EffectType.GalleryWrap;
            // Int1 and Int2 are border widths in pixels, Int3 is the wrap type and Color1 is the
            // border fill.
            this.info.Initialize(effectType,
                true,
                true,
                false,
                new IntParameter(LanguageItem.textuerType, 360, 0, 1000, LanguageItem.horizontalPixelsTooltip),
                new IntParameter(LanguageItem.textuerType, 360, 0, 1000, LanguageItem.verticalPixelsTooltip),
                new IntParameter(LanguageItem.textuerType, 0, 0, 10, LanguageItem.galleryWrapTypeTooltip),
                null,
                null,
                null,
                null,
                null,
                new ColorParameter(LanguageItem.textuerType, Color.White, LanguageItem.fillColorTooltip),
                null,
                null,
                null,
                null);
        }

        /// <summary>
        /// Makes a clone of the Filter
        /// </summary>
        /// <returns>The IFilter of the cloned object</returns>
        public override IFilter Clone()
        {
            return Clone(new GalleryWrap());
        }

        /// <summary>
        /// Opens a CSV file at the given filepath and applies the settings
        /// </summary>
        /// <param name="file">The filepath</param>
        public override void OpenCSV(String file)
        {
            try
            {
                if (!Utility.ValidString(file)) return;
                // Fields are read in the order horizontal, vertical, type, colour. A parse error
                // stops reading, but values already read stay applied.
                String[] whole = filterIO.Split(file);

                Int32 wholeCounter = 0;
                HorizontalPixels = Int32.Parse(whole[wholeCounter++]);
                VerticalPixels = Int32.Parse(whole[wholeCounter++]);
                GalleryWrapType = (GalleryWrapType)Int32.Parse(whole[wholeCounter++]);
                FillColor = FilterIO.StringToColor(whole[wholeCounter++]);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Gets the total number of parameter options available
        /// </summary>
        /// <returns>An Integer value</returns>
        public override Int32 GetParamCount()
        {
            return 12;
        }

        /// <summary>
        /// Sets the given paramter mode
        /// </summary>
        /// <param name="index">The index value to set</param>
        public override void SetParam(Int32 index)
        {
            // The presets give equal borders from 5 px (index 0) to 60 px (index 11), all using
            // Duplicate.
            HorizontalPixels = VerticalPixels = 5 + 5 * index;
            GalleryWrapType = GalleryWrapType.Duplicate;
        }

        /// <summary>
        /// Gets the Text for the given language and selected paramter
        /// </summary>
        /// <param name="language">The index value of the Language</param>
        /// <param name="index">The selected value</param>
        /// <returns>A String</returns>
        public override String GetParamName(Int32 language, Int32 index)
        {
            // SetParam changes this filter's settings as a side effect.
            this.SetParam(index);
            return (LP.Text(language, LanguageItem.horizontalPixels) + " = " + LP.Text(language, LanguageItem.GalleryWrapType_Duplicate));
        }

        /// <summary>
        /// New Instance of the Filter
        /// </summary>
        public GalleryWrap()
        {
            Init();
        }

        /// <summary>
        /// The Horizontal Pixel value
        /// </summary>
        public Int32 HorizontalPixels
        {
            get { return info.Int1; }
            set { info.Int1 = value; }
        }
        /// <summary>
        /// The vertical Pixel value
        /// </summary>
        public Int32 VerticalPixels
        {
            get { return info.Int2; }
            set { info.Int2 = value; }
        }
        /// <summary>
        /// The GalleryWrap Type to paint
        /// </summary>
        public GalleryWrapType GalleryWrapType
        {
            get { return (GalleryWrapType)info.Int3; }
            set { info.Int3 = (Int32)value; }
        }
        /// <summary>
        /// The color to use on the border of the wrap
        /// </summary>
        public Color FillColor
        {
            get { return info.Color1; }
            set { info.Color1 = value; }
        }

        /// <summary>
        /// Applies the Filter
        /// </summary>
        /// <param name="srcImg">The source bitmap</param>
        /// <returns>The altered bitmap</returns>
        public override Bitmap Apply(Bitmap srcImg)
        {
            if (srcImg == null)
            {
                return null;
            }
            // If either width is negative or both are zero, an unchanged copy is returned. One
            // zero width is allowed.
            if (info.Int1 < 0 || info.Int2 < 0 || (info.Int1 == 0 && info.Int2 == 0))
            {
                return ((Bitmap)srcImg.Clone());
            }

            Int32 width = srcImg.Width;
            Int32 height = srcImg.Height;

            // Border widths are clamped to the image size so the edge strips copied below lie
            // inside the source. For example, Int1 360 on a 300-wide image gives 300.
            Int32 x1 = Math.Min(width, info.Int1);
            Int32 y1 = Math.Min(height, info.Int2);
            
            Bitmap dstImg = null;
            Rectangle r = new Rectangle(x1, y1, width, height);

            if (GalleryWrapType == GalleryWrapType.Duplicate || GalleryWrapType == GalleryWrapType.MirrorDuplicate)
            {
                // The canvas is filled with Color1. For MirrorDuplicate only the centre is drawn,
                // so the whole border keeps that colour.
                dstImg = MyImage.NewImage(srcImg, width + 2 * x1, height + 2 * y1, info.Color1);
                MyImage.Clear(dstImg, r);

                Graphics g = Graphics.FromImage(dstImg);
                g.DrawImage(srcImg, r, 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel);
                if (GalleryWrapType == GalleryWrapType.Duplicate)
                {
                    // Each edge strip, x1 or y1 wide, is mirrored outward so the border reflects
                    // the picture edge. Rotate180FlipX is a vertical flip. The corners keep the
                    // fill colour.
                    Bitmap bm = MyImage.Clone(srcImg, new Rectangle(0, 0, x1, height));
                    MyImage.RotateFlip(ref bm, RotateFlipType.RotateNoneFlipX);
                    g.DrawImage(bm, 0, y1);
                    Utility.DisposeImage(ref bm);

                    bm = MyImage.Clone(srcImg, new Rectangle(width - x1, 0, x1, height));
                    MyImage.RotateFlip(ref bm, RotateFlipType.RotateNoneFlipX);
                    g.DrawImage(bm, width + x1, y1);
                    Utility.DisposeImage(ref bm);

                    bm = MyImage.Clone(srcImg, new Rectangle(0, 0, width, y1));
                    MyImage.RotateFlip(ref bm, RotateFlipType.Rotate180FlipX);
                    g.DrawImage(bm, x1, 0);
                    Utility.DisposeImage(ref bm);

                    bm = MyImage.Clone(srcImg, new Rectangle(0, height - y1, width, y1));
                    MyImage.RotateFlip(ref bm, RotateFlipType.Rotate180FlipX);
                    g.DrawImage(bm, x1, height + y1);
                    Utility.DisposeImage(ref bm);

                }
                g.Dispose();
                g = null;
            }
            else if (GalleryWrapType == GalleryWrapType.Stretch)
            {
                // The whole picture is scaled up instead of adding a border, using the unclamped
                // widths. For example, 800x600 with 360 on each side gives 1520x1320.
                dstImg = new Resize(width + 2 * info.Int1, height + 2 * info.Int2, InterpolationMode.Bicubic).Apply(srcImg);
            }
            else
            {
                // Any other wrap type returns an unchanged copy.
                dstImg = (Bitmap)srcImg.Clone();
            }            
            return dstImg;
        }
    }
}
