/*
 * Wraps a picture in one of FRAME_COUNT decorative frames, chosen by Int1. Each frame is built
 * from eight embedded image pieces. GetFrame loads the pieces for a frame on first use and
 * assembles them into one frame image. It then caches a wide version and a tall version of that
 * frame. Apply picks the version that matches the picture's orientation and scales it so the edge
 * pieces span the picture. It then draws the picture into the opening.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace PopArtLibrary
{
    public class PictureFrame : Filter
    {
        #region Constructors
        /// <summary>
        /// Pieces per frame, from their placement in GetFrame: 0 is the top-left corner, 1 the top
        /// edge, 2 top-right, 3 left edge, 4 right edge, 5 bottom-left, 6 bottom edge and 7
        /// bottom-right.
        /// </summary>
        Bitmap[,] pic = new Bitmap[FRAME_COUNT, 8];
        /// <summary>
        /// Per frame index, [i,0] holds the assembled frame in its wide form (width at least
        /// height) and [i,1] the same frame turned 90 degrees. Both stay null until GetFrame first
        /// builds that index.
        /// </summary>
        Bitmap[,] frames = new Bitmap[FRAME_COUNT, 2];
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

        public int Index
        {
            get { return info.Int1; }
            set { info.Int1 = value; }
        }
        /// <summary>
        /// Both cache arrays are sized from this value when each instance is created.
        /// </summary>
        public static int FRAME_COUNT = 33;
        public override void Init()
        {
            effectType = EffectType.PictureFrame;
            info.Initialize(effectType, false,true,true,
                new IntParameter(LanguageItem.Type, 0, 0, FRAME_COUNT - 1, LanguageItem.Number, ""));
        }
        public override IFilter Clone()
        {
            return base.Clone(new PictureFrame());
        }

        #region GetParam
        public override int GetParamCount()
        {
            return FRAME_COUNT;
        }
        public override void SetParam(int index)
        {
            info.Int1 = index;
        }
        #endregion

        #region Apply
        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap desImg = null;

            // A null result means the frame could not be assembled, and the picture is then copied
            // unchanged.
            Bitmap frame = GetFrame(srcImg.Width, srcImg.Height);
            if (frame != null)
            {
                int i = info.Int1;
                int maxBorderWidth;
                int minBorderHeight;
                // The wide version may be the rotated one, so the longer of the top-edge piece and
                // the left-edge piece always matches a landscape picture's width. The shorter one
                // matches its height; for portrait pictures the roles swap.
                if (srcImg.Width >= srcImg.Height)
                {
                    maxBorderWidth = Math.Max(pic[i, 1].Width, pic[i, 3].Height);
                    minBorderHeight = Math.Min(pic[i, 1].Width, pic[i, 3].Height);
                }
                else
                {
                    maxBorderWidth = Math.Min(pic[i, 1].Width, pic[i, 3].Height);
                    minBorderHeight = Math.Max(pic[i, 1].Width, pic[i, 3].Height);
                }
                // Everything is scaled so that the edge pieces span the picture. For example, a
                // 200 px top edge, 150 px left edge and 50x40 corner on an 800x600 picture scale
                // by 4. The picture is then placed at (199,159), and the 300x230 frame grows to
                // 1198x918.
                int srcXScaled = pic[i, 0].Width * srcImg.Width / maxBorderWidth;//scaled version of this * ratio
                int srcYScaled = pic[i, 0].Height * srcImg.Height / minBorderHeight;
                int desMoreWidth = frame.Width * srcImg.Width / maxBorderWidth;
                int desMoreHeight = frame.Height * srcImg.Height / minBorderHeight;

                Resize resize = new Resize(
                    desMoreWidth - 2,
                    desMoreHeight - 2,
                    System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
                desImg = resize.Apply(frame);
                desImg.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
                       

                Graphics g = Graphics.FromImage(desImg);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                g.DrawImage(srcImg, srcXScaled - 1, srcYScaled - 1, srcImg.Width, srcImg.Height);
                g.Dispose();
            }
            else
            {
                desImg = (Bitmap)srcImg.Clone();
            }

            return ApplyBrush(srcImg, desImg);
        }
        #endregion


        #region Get
        private Bitmap GetFrame(int width, int height)
        {
            int i = info.Int1;
            // Pieces are loaded and assembled only on the first call for each index. If assembly
            // threw before frames[i,0] was set, the next call tries again.
            if (frames[i, 0] == null)
            {
                for (int j = 0; j < pic.GetLength(1); j++)
                {
                    try
                    {
                        // The resource name is built from the frame index and the piece number, 1
                        // to 8. Frames 12 and 32 are JPEG and all others GIF. A piece that fails
                        // to load is reported and stays null.
                        string name = "PopArtLibrary.Resources.Frames.WRM" + i.ToString() + ".pic" + (j + 1).ToString() + ((i == 12 || i == 32) ? ".jpg" : ".gif");
                        pic[i, j] = MyImage.FromResource(Assembly.GetExecutingAssembly(), name);
                    }
                    catch (Exception ex)
                    {
                        MyMsgBox.ErrorBoxDev(ex);
                    }
                }

                //compute dimensions
                int desWidth = 0;
                int desHeight = 0;

                try
                {
                    for (int j = 0; j < pic.GetLength(1); j++)
                    {
                        // The width adds up the top row (pieces 0, 1 and 2) and the height the
                        // left column (pieces 0, 3 and 5).
                        if (j == 0 || j == 1 || j == 2) desWidth += pic[i, j].Width;
                        if (j == 0 || j == 3 || j == 5) desHeight += pic[i, j].Height;
                    }

                    frames[i, 0] = MyImage.NewImage(desWidth, desHeight, 180f, 180f);
                    Graphics g = Graphics.FromImage(frames[i, 0]);

                    int x = 0, y = 0;

                    for (int j = 0; j < pic.GetLength(1); j++)
                    {
                        Bitmap _pic = pic[i, j];
                        // Left-column pieces start at x 0, and top and bottom edges start just
                        // right of the top-left corner. Right-column pieces are flush with the
                        // right edge. Rows follow the same rule for y.
                        if (j == 0 || j == 3 || j == 5) x = 0;    
                        else if (j == 1 || j == 6) x = pic[i, 0].Width;
                        else if (j == 2 || j == 4 || j == 7) x = desWidth - pic[i, j].Width;

                        if (j == 0 || j == 1 || j == 2) y = 0;
                        else if (j == 3 || j == 4) y = pic[i, 0].Height;
                        else if (j == 5 || j == 6 || j == 7) y = desHeight - pic[i, j].Height;

                        g.DrawImage(_pic, new Rectangle(x, y, _pic.Width, _pic.Height), 0, 0, _pic.Width, _pic.Height, GraphicsUnit.Pixel);
                    }

                    g.Dispose();

                    frames[i, 1] = (Bitmap)frames[i, 0].Clone();
                    // After this step frames[i,0] is always the wide form and frames[i,1] the tall
                    // one, whichever shape the pieces assembled into.
                    if (frames[i, 0].Width >= frames[i, 0].Height) frames[i, 1].RotateFlip(RotateFlipType.Rotate90FlipNone);//Mirror, here mirror=rotation
                    else frames[i, 0].RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(ex);
                }
            }

            if (width >= height) return frames[i, 0];
            return frames[i, 1];
        }
        #endregion
    }
}
