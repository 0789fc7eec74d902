/*
 * Resizes a bitmap to a set width and height with GDI+. It works as a Filter whose size and
 * vector-layer flag are stored in the shared FilterInfo parameters. Apply chooses a path from the
 * interpolation mode. For bilinear or bicubic modes it draws the image twice: the first draw sets
 * the alpha channel, and CopyRGBValues then writes the colour bytes of a high-quality second draw
 * over that result. Every other mode uses a single nearest-neighbour draw, and every constructor
 * runs Init before applying its own arguments.
 */
namespace RenleZa
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    #region Resize
    public class Resize:Filter 
    {
        /// <summary>
        /// Apply reads this to choose its path; only the Bilinear, HighQualityBilinear, Bicubic and
        /// HighQualityBicubic values get the two-pass treatment.
        /// </summary>
        private InterpolationMode interpolationMode;
        /// <summary>
        /// In the two-pass paths this picks how the first draw, whose alpha is kept, samples:
        /// nearest neighbour when true, plain Bilinear or Bicubic when false.
        /// </summary>
        private bool useNearestNeighborTransparency;
        /// <summary>
        /// Every constructor calls this first, so its explicit arguments override these defaults.
        /// The new width and height and whether vector layers scale are the parameters the effect
        /// dialog shows.
        /// </summary>
        public override void Init()
        {
            effectType = EffectType.Resize;
            // The properties below read the first IntParameter as Int1 (width), the second as Int2
            // (height) and the BoolParameter as Bool1; sizes default to 800 by 600 within 1 to
            // 10000 px.
            info = new FilterInfo(effectType, true, false,
                new IntParameter(LanguageItem.Width, 800, 1, 10000, LanguageItem.Width, "px"),
                new IntParameter(LanguageItem.Height, 600, 1, 10000, LanguageItem.Height, "px"),
                new BoolParameter(LanguageItem.ResizeVectorLayers, false),
                null);
            UseNearestNeighborTransparency = true;
            interpolationMode = InterpolationMode.HighQualityBilinear;
        }
        public override IFilter Clone()
        {
            // This constructor runs Init, so the copy's UseNearestNeighborTransparency is Init's
            // true whatever this instance holds; only ResizeVectorLayers is carried over
            // afterwards.
            Resize copy = new Resize(NewWidth, NewHeight, interpolationMode);
            copy.ResizeVectorLayers = ResizeVectorLayers;
            return copy;
        }
        public override void Open(string file)
        {
            // this action are useless but must present
        }
        public override string Save()
        {
            return "";
        }
        public int NewWidth
        {
            get { return info.Int1; }
            set { info.Int1 = value; }
        }
        public int NewHeight
        {
            get { return info.Int2; }
            set { info.Int2 = value; }
        }
        public InterpolationMode InterpolationMode
        {
            get { return interpolationMode; }
            set{interpolationMode = value;}
        }
        /// <summary>
        /// Whether the document scales its vector layers with the image.
        /// </summary>
        public bool ResizeVectorLayers
        {
            get { return info.Bool1; }
            set { info.Bool1 = value; }
        }
        public bool UseNearestNeighborTransparency
        {
            get { return useNearestNeighborTransparency; }
            set { useNearestNeighborTransparency = value; }
        }
        public Resize()
        {
            Init();
        }
        public Resize(int newWidth, int newHeight)
        {
            Init();
            NewWidth = newWidth;
            NewHeight = newHeight;
        }
        public Resize(int newWidth, int newHeight, bool useNearestNeighborTransparency)
        {
            Init();
            NewWidth = newWidth;
            NewHeight = newHeight;
            UseNearestNeighborTransparency = useNearestNeighborTransparency;
        }
        public Resize(Size newSize, InterpolationMode interpolationMode)
        {
            Init();
            NewWidth = newSize.Width;
            NewHeight = newSize.Height;
            InterpolationMode = interpolationMode;
        }
        public Resize(int newWidth, int newHeight, InterpolationMode interpolationMode)
        {
            Init();
            NewWidth = newWidth;
            NewHeight = newHeight;
            InterpolationMode = interpolationMode;
        }
        /// <summary>
        /// Both bitmaps are locked as 32bpp ARGB over the source's size, so dstImg must be at least
        /// that large. In memory the bytes are ordered blue, green, red, alpha, so offsets 0 to 2
        /// are copied and byte 3, the destination's alpha, stays as it was.
        /// </summary>
        private unsafe void CopyRGBValues(Bitmap srcImg, Bitmap dstImg)
        {
            // Any exception in here goes to MyMessageBox.ErrorBoxDev and is not rethrown, so Apply
            // carries on with dstImg as it stood.
            try
            {
                int width = srcImg.Width;
                int height = srcImg.Height;

                BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // Row padding beyond 4 bytes per pixel, added to both pointers, so both images
                // need the same stride; for example, width 100 gives stride 400 and padding 0.
                int extraStart = srcData.Stride - 4 * width;

                byte* srcPix0 = (byte*)srcData.Scan0.ToPointer();
                byte* dstPix0 = (byte*)dstData.Scan0.ToPointer();

                int row, col;
                for (row = 0; row < height; row++)
                {
                    col = 0;
                    while (col < width)
                    {
                        *(dstPix0 + 2) = *(srcPix0 + 2);
                        *(dstPix0 + 1) = *(srcPix0 + 1);
                        *(dstPix0 + 0) = *(srcPix0 + 0);
                        col++;
                        srcPix0 += 4;
                        dstPix0 += 4;
                    }
                    srcPix0 += extraStart;
                    dstPix0 += extraStart;
                }
                dstImg.UnlockBits(dstData);
                srcImg.UnlockBits(srcData);
            }
            catch (Exception ex)
            { MyMessageBox.ErrorBoxDev(ex); }
        }
        public override Bitmap Apply(Bitmap srcImg)
        {
            int curWidth = srcImg.Width, curHeight = srcImg.Height;
            int newWidth = NewWidth, newHeight = NewHeight;
            // When the size is unchanged, no drawing happens and the result comes from
            // MyImage.Clone.
            if ((newWidth == curWidth) && (newHeight == curHeight)) return MyImage.Clone(srcImg);
            Bitmap dstImg = MyImage.NewImage(srcImg, newWidth, newHeight);
            Graphics g = Graphics.FromImage(dstImg);
            // Half-pixel offset puts pixel centres at half coordinates, so the scaled image lines
            // up with the edges of the destination rectangle.
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.SmoothingMode = SmoothingMode.None;
            // The field and the property hold the same value, so either spelling picks this branch
            // for both bilinear modes.
            if ((interpolationMode == InterpolationMode.Bilinear) || (InterpolationMode == InterpolationMode.HighQualityBilinear))
            {
                // Nearest-neighbour sampling copies source alpha values unblended, so an image
                // whose alpha is only 0 or 255 keeps hard edges instead of gaining partly
                // transparent fringes.
                g.InterpolationMode = useNearestNeighborTransparency ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
                g.DrawImage(srcImg, new Rectangle(0, 0, newWidth, newHeight), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);

                Bitmap newImage = MyImage.NewImage(srcImg, newWidth, newHeight);
                Graphics gNew = Graphics.FromImage(newImage);
                gNew.InterpolationMode = InterpolationMode.HighQualityBilinear;
                gNew.PixelOffsetMode = PixelOffsetMode.Half;
                gNew.SmoothingMode = SmoothingMode.None;
                // Second pass over the same source and rectangle, always with high-quality
                // interpolation, supplying the colour channels.
                gNew.DrawImage(srcImg, new Rectangle(0, 0, newWidth, newHeight), 0, 0, curWidth, curHeight, GraphicsUnit.Pixel);
                gNew.Dispose();
                gNew = null;
                // dstImg now holds the smooth colours from newImage and the alpha from the first
                // pass; newImage is only a scratch bitmap and is released here.
                CopyRGBValues(newImage, dstImg);
                Util.DisposeImage(ref newImage);
            }
            else if ((interpolationMode == InterpolationMode.Bicubic) || (InterpolationMode == InterpolationMode.HighQualityBicubic))
            {
                // Mirrors the bilinear branch, with Bicubic for the alpha pass and
                // HighQualityBicubic for the colour pass.
                g.InterpolationMode = useNearestNeighborTransparency ? InterpolationMode.NearestNeighbor : InterpolationMode.Bicubic;
                g.DrawImage(srcImg, new Rectangle(0, 0, newWidth, newHeight), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
                
                Bitmap newImage = MyImage.NewImage(srcImg, newWidth, newHeight);
                Graphics gNew = Graphics.FromImage(newImage);
                gNew.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gNew.PixelOffsetMode = PixelOffsetMode.Half;
                gNew.SmoothingMode = SmoothingMode.None;
                gNew.DrawImage(srcImg, new Rectangle(0, 0, newWidth, newHeight), 0, 0, curWidth, curHeight, GraphicsUnit.Pixel);
                gNew.Dispose();
                gNew = null;
                CopyRGBValues(newImage, dstImg);
                Util.DisposeImage(ref newImage);
            }
            else
            {
                // NearestNeighbor, Default and any other mode take one pass here, and
                // UseNearestNeighborTransparency has no effect.
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(srcImg, new Rectangle(0, 0, newWidth, newHeight), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel);
            }
            // Only the Graphics is disposed; dstImg is returned to the caller.
            g.Dispose();
            g = null;
            return dstImg;
        }
    }
    #endregion
}
