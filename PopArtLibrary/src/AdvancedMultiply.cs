/*
 * Tiles a source bitmap into a grid of W columns by H rows. Each cell can be drawn rotated,
 * mirrored or both, as set by the per-cell fliph, flipv, rotate and rotateFlipType arrays indexed
 * [column, row]. Apply first shrinks the source when needed so the whole grid stays within
 * MaxImageSize pixels. It then walks every cell, picks a transform from that cell's flags, and
 * draws it at (column × cell width, row × cell height), either directly or through the private
 * DrawImage helper. Reset restores the flags, and Init sets a 2×2 grid with no size limit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// AdvancedMultiply Filter class
    /// </summary>
    public class AdvancedMultiply : Filter
    {        
        /// <summary>
        /// Array used to flip Images horizontally
        /// </summary>
        public bool[,] fliph = new bool[MAX, MAX];
        /// <summary>
        /// Array used to flip Images vertically
        /// </summary>
        public bool[,] flipv = new bool[MAX, MAX];
        /// <summary>
        /// Array used to Rotate Flip Images before Multiplication
        /// </summary>
        public bool[,] rotate = new bool[MAX, MAX];
        /// <summary>
        /// Array of Rotate Flips
        /// </summary>
        public RotateFlipType[,] rotateFlipType = new RotateFlipType[MAX, MAX];
        /// <summary>
        /// Multiplication size limit
        /// </summary>
        public static int MAX = 20;
        
        /// <summary>
        /// Pixel budget for the whole output grid; 0 switches the limit off in Apply.
        /// </summary>
        private Int32 maxImageSize;
        /// <summary>
        /// Grid columns; with h it must stay at or below MAX because each cell reads the per-cell
        /// arrays at [column, row].
        /// </summary>
        private Int32 w;
        private Int32 h;

        /// <summary>
        /// Initializes the Filter
        /// </summary>
        public override void Init()
        {
            this.effectType = EffectType.AdvancedMultiply;
            w = 2;
            h = 2;
            // Clears every cell flag, so a new instance draws plain copies in all cells until
            // flags are set.
            Reset();
            // Zero means Apply never downsizes the source.
            MaxImageSize = 0;
        }

        /// <summary>
        /// Makes a clone of the Filter
        /// </summary>
        /// <returns>The IFilter of the cloned object</returns>
        public override IFilter Clone()
        {
            // Returns a fresh default instance; grid size, cell flags and size limit of this one
            // are not carried over.
            return new AdvancedMultiply();
        }

        /// <summary>
        /// New Instance of the Filter
        /// </summary>
        public AdvancedMultiply()
        {
            Init();
        }

        /// <summary>
        /// The MaximumImageSize value
        /// </summary>
        public Int32 MaxImageSize
        {
            get { return maxImageSize; }
            set { maxImageSize = value; }
        }
        /// <summary>
        /// The Horizontal Pixel count value
        /// </summary>
        public Int32 W
        {
            get { return w; }
            set { w = value; }
        }
        /// <summary>
        /// The Vertical Pixel count value
        /// </summary>
        public Int32 H
        {
            get { return h; }
            set { h = value; }
        }

        /// <summary>
        /// Reset the Fliph, Flipv, Rotate and RotateFlipType arrays
        /// </summary>
        public void Reset()
        {
            // Clears the whole MAX × MAX range, including cells outside the current W × H grid.
            for (int x = 0; x < MAX; x++)
            {
                for (int y = 0; y < MAX; y++)
                {
                    fliph[x, y] = false;
                    flipv[x, y] = false;
                    rotate[x, y] = false;
                    // Rotate90FlipNone is the default angle, so setting only rotate[x, y] gives a
                    // quarter turn.
                    rotateFlipType[x, y] = RotateFlipType.Rotate90FlipNone;
                }
            }
        }

        /// <summary>
        /// Draws one transformed copy into cell (i, j). When bm is null, it clones the original,
        /// applies rfType, draws the clone and disposes it within this call. Otherwise bm is drawn
        /// as given and stays owned by the caller.
        /// </summary>
        private void DrawImage(Graphics g, Bitmap orgImg, Int32 i, Int32 j, Bitmap bm, RotateFlipType rfType)
        {
            if (bm == null)
            {
                bm = (Bitmap)orgImg.Clone();
                bm.RotateFlip(rfType);
                /*               
                 * Still stretching is not working in mono.
                */
                if (rfType == RotateFlipType.Rotate90FlipNone || rfType == RotateFlipType.Rotate270FlipNone)
                {
                    // A 90° or 270° turn swaps width and height, so the result is scaled into a
                    // cell-sized rectangle; e.g. a 300×200 source rotated to 200×300 is squeezed
                    // back into 300×200.
                    g.DrawImage(bm, new Rectangle(i * orgImg.Width, j * orgImg.Height, orgImg.Width, orgImg.Height), 0, 0, bm.Width, bm.Height, System.Drawing.GraphicsUnit.Pixel);
                }
                else
                {
                    // Other transforms keep the source size and are drawn unscaled at the cell
                    // origin.
                    g.DrawImage(bm, i * orgImg.Width, j * orgImg.Height);
                }
                bm.Dispose();
            }
            else
            {
                if (rfType == RotateFlipType.Rotate90FlipNone || rfType == RotateFlipType.Rotate270FlipNone)
                {
                    g.DrawImage(bm, new Rectangle(i * orgImg.Width, j * orgImg.Height, orgImg.Width, orgImg.Height), 0, 0, bm.Width, bm.Height, System.Drawing.GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(bm, i * orgImg.Width, j * orgImg.Height);
                }
            }
        }

        /// <summary>
        /// Applies the Filter
        /// </summary>
        /// <param name="srcImg">The source bitmap</param>
        /// <returns>The altered bitmap</returns>
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap image;
            // The cast to long keeps the w·width·h·height product from overflowing Int32 on large
            // grids.
            if (maxImageSize != 0 && (long)w * srcImg.Width * h * srcImg.Height > maxImageSize)
            {
                /*
                 * If the output image (width * w) * (height * h) is greater than the MaximumImageSize.
                 * Then we calculate a factor such that given srcImg is resized to (factor * width, factor * height)
                 * Such that the multiplied result be of MaximumImageSize.
                 */
                double factor = (float)Math.Sqrt((double)maxImageSize / ((double)w * srcImg.Width * h * srcImg.Height));
                // Example: a 2×2 grid of a 1000×800 source is 3,200,000 pixels. With a limit of
                // 800,000 the factor is √0.25 = 0.5, so the source becomes 500×400 and the output
                // 1000×800. Truncation to int can leave the result slightly under the limit.
                image = new Resize((Int32)((double)factor * srcImg.Width), (Int32)((double)factor * srcImg.Height), InterpolationMode.Bilinear).Apply(srcImg);
            }
            else
            {
                // Works on a copy so the working image can be disposed at the end without touching
                // srcImg.
                image = (Bitmap)srcImg.Clone();
            }

            // Output canvas requested at w cells across and h cells down, each the size of the
            // possibly resized working image.
            Bitmap img = MyImage.NewImage(image, w * image.Width, h * image.Height);
            Graphics g = Graphics.FromImage(img);
            Bitmap rotated90 = null,
                rotated180 = null,
                rotated270 = null,
                flippedv = null,
                flippedh = null,
                fliphv = null;
            // i is the column and j the row; cell (i, j) lands at (i × width, j × height).
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    // Cells that both rotate and flip are composed here; pure rotations and pure
                    // flips go through the chain below.
                    if (rotate[i, j] && (fliph[i, j] || flipv[i, j]))
                    {
                        // With a half turn the flips combine: both flips cancel the 180°, a
                        // vertical flip plus 180° equals a horizontal flip, and a horizontal flip
                        // plus 180° equals Rotate180FlipX, a vertical mirror.
                        if (rotateFlipType[i, j] == RotateFlipType.Rotate180FlipNone)
                        {
                            if (fliph[i, j] && flipv[i, j]) // RotateNoneFlipNone
                                g.DrawImage(image, i * image.Width, j * image.Height);
                            else if (!fliph[i, j] && flipv[i, j])
                                DrawImage(g, image, i, j, flippedh, RotateFlipType.RotateNoneFlipX);
                            else if (fliph[i, j] && !flipv[i, j])
                                DrawImage(g, image, i, j, fliphv, RotateFlipType.Rotate180FlipX);
                            else // RotateNoneFlipNone
                                g.DrawImage(image, i * image.Width, j * image.Height);
                        }
                        else
                        {
                            try
                            {
                                // For quarter turns the flips are applied first on a private
                                // clone, then the rotation. Both flips together are a 180° turn,
                                // and Rotate180FlipX mirrors vertically.
                                Bitmap themap = (Bitmap)image.Clone();

                                if (fliph[i, j] && flipv[i, j]) themap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                else if (fliph[i, j]) themap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                else if (flipv[i, j]) themap.RotateFlip(RotateFlipType.Rotate180FlipX);

                                if (rotateFlipType[i, j] == RotateFlipType.Rotate90FlipNone)
                                    themap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                else if (rotateFlipType[i, j] == RotateFlipType.Rotate270FlipNone)
                                    themap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                /*               
                                 * Still stretching is not working in mono.
                                */
                                if (rotateFlipType[i, j] == RotateFlipType.Rotate90FlipNone || rotateFlipType[i, j] == RotateFlipType.Rotate270FlipNone)
                                {
                                    g.DrawImage(themap, new Rectangle(i * image.Width, j * image.Height, image.Width, image.Height), 0, 0, themap.Width, themap.Height, System.Drawing.GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    g.DrawImage(themap, i * image.Width, j * image.Height);
                                }
                                Utility.DisposeImage(ref themap);
                            }
                            catch
                            {
                                // Any failure while transforming or drawing falls back to an
                                // untransformed copy in this cell.
                                g.DrawImage(image, i * image.Width, j * image.Height);
                            }
                        }
                    }
                    else if (rotate[i, j] && rotateFlipType[i, j] == RotateFlipType.Rotate90FlipNone)
                        DrawImage(g, image, i, j, rotated90, RotateFlipType.Rotate90FlipNone);
                    else if (rotate[i, j] && rotateFlipType[i, j] == RotateFlipType.Rotate180FlipNone)
                        DrawImage(g, image, i, j, rotated180, RotateFlipType.Rotate180FlipNone);
                    else if (rotate[i, j] && rotateFlipType[i, j] == RotateFlipType.Rotate270FlipNone)
                        DrawImage(g, image, i, j, rotated270, RotateFlipType.Rotate270FlipNone);
                    else if (fliph[i, j] && flipv[i, j])
                        DrawImage(g, image, i, j, rotated180, RotateFlipType.Rotate180FlipNone);
                    else if (fliph[i, j])
                        DrawImage(g, image, i, j, flippedh, RotateFlipType.RotateNoneFlipX);
                    else if (flipv[i, j])
                        DrawImage(g, image, i, j, flippedv, RotateFlipType.Rotate180FlipX);
                    else
                        g.DrawImage(image, i * image.Width, j * image.Height);
                }
            }
            // Releases the drawing surface, the transform temporaries and the working copy; only
            // img is returned, and the caller owns it.
            g.Dispose();
            g = null;
            Utility.DisposeImage(ref rotated90);
            Utility.DisposeImage(ref rotated180);
            Utility.DisposeImage(ref rotated270);
            Utility.DisposeImage(ref flippedv);
            Utility.DisposeImage(ref flippedh);
            Utility.DisposeImage(ref fliphv);
            Utility.DisposeImage(ref image);
            return (img);
        }
    }
}
