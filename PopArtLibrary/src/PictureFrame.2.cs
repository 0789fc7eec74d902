/*
 * Puts the source inside one of FRAME_COUNT decorative frames built from eight embedded image
 * pieces. On first use of a frame index, GetFrame loads its pieces, assembles a landscape and a
 * portrait frame, and caches both. Apply scales the one that matches the source's shape so its
 * opening fits the source, then draws the source into it. If no frame can be built, the source is
 * copied unchanged before ApplyBrush.
 */
using System;
using System.Drawing;
using RenleZa;
using System.Reflection;
using System.Drawing.Drawing2D;

namespace PopArtLibrary
{
    public class PictureFrame : Filter
    {
        /// <summary>
        /// Sets the Int1 range, the preset count and the cache size; Int1 must stay below it, since
        /// it indexes the arrays.
        /// </summary>
        public static int FRAME_COUNT = 33;

        /// <summary>
        /// Eight pieces per frame, by where GetFrame places them: 0 top-left, 1 top, 2 top-right, 3
        /// left, 4 right, 5 bottom-left, 6 bottom, 7 bottom-right.
        /// </summary>
        private Bitmap[,] pic = new Bitmap[FRAME_COUNT, 8];
        /// <summary>
        /// Assembled frames per index: [i, 0] landscape and [i, 1] portrait, null until built.
        /// </summary>
        private Bitmap[,] frames = new Bitmap[FRAME_COUNT, 2];

        public override void Init()
        {
            effectType = EffectType.PictureFrame;
            info.Initialize(effectType, 
                false, true, true,
                new IntParameter(LanguageItem.Design, 0, 0, FRAME_COUNT - 1, LanguageItem.BorderFrame, "")
                );
        }
        #region Constructors

        public PictureFrame()
        {
            for (int i = 0; i < pic.GetLength(0); i++)
            {
                frames[i, 0] = null;
                frames[i, 1] = null;
            }
            Init();
        }
        #endregion

        #region Properties

        public int Index
        {
            get
            {
                return info.Int1;
            }
            set
            {
                info.Int1 = value;
            }
        }

        #endregion
        #region Methods

        public override IFilter Clone()
        {
            return base.Clone(new PictureFrame());
        }


        public override int GetParamCount()
        {
            return FRAME_COUNT;
        }

        public override void SetParam(int index)
        {
            info.Int1 = index;
        }

        #endregion 
        #region Programming Interface

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap newImg = null;
            Bitmap frame = GetFrame(srcImg.Width, srcImg.Height);
            if (frame != null)
            {
                int i = info.Int1;

                int width, height;
                // The opening is the top edge length (piece 1 width) by the left edge length
                // (piece 3 height), oriented to match the source.
                if (srcImg.Width >= srcImg.Height)
                {
                    width = Math.Max(pic[i, 1].Width, pic[i, 3].Height);
                    height = Math.Min(pic[i, 1].Width, pic[i, 3].Height);
                }
                else
                {
                    width = Math.Min(pic[i, 1].Width, pic[i, 3].Height);
                    height = Math.Max(pic[i, 1].Width, pic[i, 3].Height);
                }
                // Scales each frame measure by source/opening. With 50×50 corners, a 400×300
                // opening and an 800×600 source, left = 50*800/400 = 100, top = 100, and a 500×400
                // frame becomes 1000×800.
                int left = pic[i, 0].Width * srcImg.Width / width;
                int top = pic[i, 0].Height * srcImg.Height / height;
                int tmpW = frame.Width * srcImg.Width / width;
                int tmpH = frame.Height * srcImg.Height / height;
                // The frame is made 2 px smaller and the source drawn at its own size one pixel up
                // and left of the scaled corner.
                newImg = (new Resize(tmpW - 2, tmpH - 2, InterpolationMode.HighQualityBicubic)).Apply(frame);
                // Copies the source's resolution, so the result keeps its DPI.
                newImg.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
                Graphics g = Graphics.FromImage(newImg);
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(srcImg, left - 1, top - 1, srcImg.Width, srcImg.Height);
                g.Dispose();
            }
            else
            {
                newImg = (Bitmap)srcImg.Clone();
            }
            return ApplyBrush(srcImg, newImg);
        }

        private Bitmap GetFrame(int width, int height)
        {
            int i = info.Int1;
            // Each index is built once and reused on later calls.
            if (frames[i, 0] == null)
            {
                for (int j = 0; j < pic.GetLength(1); j++)
                {
                    try
                    {
                        // Names use .jpg for frames 12 and 32 and .gif otherwise; piece numbers
                        // run 1 to 8.
                        string filename =
                            "PopArtLibrary.Resources.Frames.WRM" + i + ".pic" + (j + 1) +
                            (i == 12 || i == 32 ? ".jpg" : ".gif"
                            );
                        pic[i, j] = MyImage.FromResource(Assembly.GetExecutingAssembly(), filename);
                    }
                    catch (Exception er)
                    {
                        // A failed load is reported and leaves the piece null.
                        MyMsgBox.ErrorBoxDev(er);
                    }
                }
                // Outer size: the widths of pieces 0, 1 and 2 and the heights of 0, 3 and 5. A
                // null piece throws in this sum, frames[i, 0] stays null, Apply falls back to a
                // copy, and the next call tries to load again.
                int frameWidth = 0;
                int frameHeight = 0;
                try
                {
                    for (int j = 0; j < pic.GetLength(1); j++)
                    {
                        if (j == 0 || j == 1 || j == 2)
                        {
                            frameWidth += pic[i, j].Width;
                        }
                        if (j == 0 || j == 3 || j == 5)
                        {
                            frameHeight += pic[i, j].Height;
                        }
                    }

                    frames[i, 0] = MyImage.NewImage(frameWidth, frameHeight, 180, 180);

                    Bitmap image;
                    Graphics g = Graphics.FromImage(frames[i, 0]);
                    int left, top;
                    for (int j = 0; j < pic.GetLength(1); j++)
                    {
                        image = pic[i, j];
                        // Columns are left, inner (starting at the corner width) and
                        // right-aligned; rows are top, below the corner and bottom-aligned.
                        if (j == 0 || j == 3 || j == 5)
                        {
                            left = 0;
                        }
                        else if (j == 1 || j == 6)
                        {
                            left = pic[i, 0].Width;
                        }
                        else if (j == 2 || j == 4 || j == 7)
                        {
                            left = frameWidth - pic[i, j].Width;
                        }
                        else
                        {
                            continue;
                        }
                        if (j == 0 || j == 1 || j == 2)
                        {
                            top = 0;
                        }
                        else if (j == 3 || j == 4)
                        {
                            top = pic[i, 0].Height;
                        }
                        else if (j == 5 || j == 6 || j == 7)
                        {
                            top = frameHeight - pic[i, j].Height;
                        }
                        else
                        {
                            continue;
                        }
                        g.DrawImage(image,
                            new Rectangle(left, top, image.Width, image.Height),
                            0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    }
                    g.Dispose();

                    // Whatever the shape of the assembled pieces, [i, 0] ends landscape and [i, 1]
                    // portrait.
                    frames[i, 1] = (Bitmap)frames[i, 0].Clone();
                    if (frames[i, 0].Width >= frames[i, 0].Height)
                    {
                        frames[i, 1].RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                    else
                    {
                        frames[i, 0].RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                }
                catch (Exception er)
                {
                    MyMsgBox.ErrorBoxDev(er);
                }
            }
            // Square sizes get the landscape frame.
            if (width >= height)
            {
                return frames[i, 0];
            }
            return frames[i, 1];
        }
        #endregion
    }
}
