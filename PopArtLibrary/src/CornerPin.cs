/*
 * Warps a bitmap so that its four corners land on four chosen points, for a single result or for
 * one frame of an animation. Init stores four default corners in info.points, and both animated
 * and direct calls end in Apply(Bitmap, PointF[,]). That method carries every source pixel forward
 * to a blended position between the corners. It spreads the pixel over the four destination pixels
 * around that position and then divides by the summed weights. The result is drawn onto a fresh
 * image that is either plain or filled with info.Color1, and pixels that stay fully transparent
 * are set to transparent white.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// A four-point distort filter whose corner set lives in info.points, in the order laid out by
    /// InitPoints.
    /// </summary>
    public class CornerPin : BasicDistort
    {
        public override void Init()
        {
            effectType = EffectType.CornerPin;
            // A four-by-one array holds the corners, so each corner is addressed as [i, 0]; it is
            // filled with defaults before info.Initialize takes it as the point set.
            PointF[,] srcPts = new PointF[4, 1];
            InitPoints(srcPts);
            info.Initialize(effectType, false, false, true, null, null, new BoolParameter(LanguageItem.ShowDest, true, LanguageItem.CanMoveDest), new BoolParameter(LanguageItem.ShowEdge, false, LanguageItem.CanMoveEdge), null, null, null, null, new ColorParameter(LanguageItem.Color, Color.White, LanguageItem.EdgeColor), null, srcPts);
            info.filterPar[0] = new FilterParameter(LanguageItem.TopX, LanguageItem.AdjustTopX);
            info.filterPar[1] = new FilterParameter(LanguageItem.TopY, LanguageItem.AdjustTopY);
            info.filterPar[2] = new FilterParameter(LanguageItem.BottomX, LanguageItem.AdjustBottomX);
            info.filterPar[3] = new FilterParameter(LanguageItem.BottomY, LanguageItem.AdjustBottomY);
        }

        /// <summary>
        /// Puts the corners already stored in info.points back to their defaults, without
        /// allocating a new array.
        /// </summary>
        public override void InitPoints()
        {
            InitPoints(info.points);
        }

        /// <summary>
        /// Writes the corners as (0,0), (Max,0), (0,Max), (Max,Max). Apply treats 0–1 as one edge
        /// and 2–3 as the opposite edge, so this order has to be kept.
        /// </summary>
        private void InitPoints(PointF[,] points)
        {
            points[0, 0] = new PointF(0, 0);
            points[1, 0] = new PointF(Max, 0);
            points[2, 0] = new PointF(0, Max);
            points[3, 0] = new PointF(Max, Max);
        }

        public override IFilter Clone()
        {
            return Clone(new CornerPin());
        }

        public CornerPin()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            return Apply(srcImg, info.points);
        }

        /// <summary>
        /// Moves each corner linearly from its default to info.points by index/(frameCount−1).
        /// Index 0 gives the defaults and index frameCount−1 gives the stored points; with
        /// frameCount 5 and index 2, a corner going from 0 to 80 sits at 40.
        /// </summary>
        public Bitmap Apply(Bitmap srcImg, int frameCount, int index)
        {
            PointF[,] srcPts = new PointF[4, 1];
            PointF[,] pts = new PointF[4, 1];
            InitPoints(srcPts);
            for (int i = 0; i < 4; i++)
            {
                float x = srcPts[i, 0].X + (info.points[i, 0].X - srcPts[i, 0].X) * index / (frameCount - 1);
                float y = srcPts[i, 0].Y + (info.points[i, 0].Y - srcPts[i, 0].Y) * index / (frameCount - 1);
                pts[i, 0] = new PointF(x, y);
            }
            return Apply(srcImg, pts);
        }

        /// <summary>
        /// Forward mapping: each source pixel is pushed to its warped position rather than sampled
        /// back, so overlaps blend and gaps stay empty.
        /// </summary>
        public Bitmap Apply(Bitmap srcImg, PointF[,] points)
        {
            Bitmap img = MyImage.CloneWithEdge1(srcImg);
            int width = img.Width;
            int height = img.Height;
            PointF[] pts = new PointF[4];
            for (int i = 0; i < 4; i++)
            {
                pts[i] = CalculatePoint(points, i, width, height);
            }
            // Per-pixel sums of alpha, red, green and blue, each weighted, plus f, the total
            // weight that later divides them.
            double[,] r = new double[width, height];
            double[,] g = new double[width, height];
            double[,] b = new double[width, height];
            double[,] a = new double[width, height];
            double[,] f = new double[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    r[x, y] = 0.0;
                    g[x, y] = 0.0;
                    b[x, y] = 0.0;
                    a[x, y] = 0.0;
                    f[x, y] = 0.0;
                }
            }
            BitmapData img_data = Utility.LockBits(img, width, height, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // Bytes of row padding past the last pixel, skipped at the end of each row so p stays
            // on a pixel start.
            int offset = img_data.Stride - width * 4;
            // Vectors along the 0→1 edge and the 2→3 edge; each pixel's horizontal fraction is
            // taken along both edges.
            double dx01 = pts[1].X - pts[0].X;
            double dy01 = pts[1].Y - pts[0].Y;
            double dx23 = pts[3].X - pts[2].X;
            double dy23 = pts[3].Y - pts[2].Y;
            double[] xWeight = new double[2];
            double[] yWeight = new double[2];
            int ga = 0;
            unsafe
            {
                byte* p = (byte*)img_data.Scan0.ToPointer();
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, p += 4)
                    {
                        // Pixels on the outermost row or column add colour but zero alpha, so the
                        // warped border fades out.
                        if (x == 0 || y == 0 || x == width - 1 || y == height - 1)
                        {
                            ga = 0;
                        }
                        else
                            ga = p[3];
                        // Bilinear blend of the corners. With corners at (0,0), (100,0), (0,100),
                        // (100,100) and width 100, x01 = x and yy = y, so the image is unchanged.
                        double xfrac = (double)(x) / (double)(width);
                        double yfrac = (double)(y) / (double)(height);
                        double x01 = pts[0].X + xfrac * dx01;
                        double y01 = pts[0].Y + xfrac * dy01;
                        double x23 = pts[2].X + xfrac * dx23;
                        double y23 = pts[2].Y + xfrac * dy23;
                        double xx = x01 + yfrac * (x23 - x01);
                        double yy = y01 + yfrac * (y23 - y01);
                        // Splits the fractional part into weights for the two nearest pixels on
                        // each axis. For xx = 10.25 and yy = 4.5 the weights are 0.75/0.25 and
                        // 0.5/0.5, giving 0.375, 0.375, 0.125 and 0.125.
                        int xxx = (int)xx;
                        int yyy = (int)yy;
                        xWeight[1] = xx - xxx;
                        xWeight[0] = 1.0 - xWeight[1];
                        yWeight[1] = yy - yyy;
                        yWeight[0] = 1.0 - yWeight[1];
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                int nx = xxx + i;
                                int ny = yyy + j;
                                if (nx >= 0 && nx < width && ny >= 0 && ny < height)
                                {
                                    double weight = xWeight[i] * yWeight[j];
                                    // Shares of 0.004 or less are dropped, so a pixel whose share
                                    // is that small does not tint its neighbour.
                                    if (weight > 0.004)
                                    {
                                        a[nx, ny] += ga * weight;
                                        r[nx, ny] += p[2] * weight;
                                        g[nx, ny] += p[1] * weight;
                                        b[nx, ny] += p[0] * weight;
                                        f[nx, ny] += weight;
                                    }
                                }
                            }
                        }
                    }
                    p += offset;
                }
            }
            Utility.UnlockBits(img, img_data);
            Utility.DisposeImage(ref img);
            // Second pass: each accumulated channel is divided by its total weight, which turns
            // the sums back into averaged byte values.
            Bitmap img1 = MyImage.NewImage(srcImg, width, height);
            BitmapData img1_data = Utility.LockBits(img1, width, height);
            offset = img1_data.Stride - width * 4;
            unsafe
            {
                byte* p1 = (byte*)img1_data.Scan0.ToPointer();
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, p1 += 4)
                    {
                        p1[3] = (byte)(a[x, y] / f[x, y]);
                        p1[2] = (byte)(r[x, y] / f[x, y]);
                        p1[1] = (byte)(g[x, y] / f[x, y]);
                        p1[0] = (byte)(b[x, y] / f[x, y]);
                    }
                    p1 += offset;
                }
            }
            Utility.UnlockBits(img1, img1_data);

            // fill
            if (info.Bool1)
                img = MyImage.NewImage(srcImg);
            else
                img = MyImage.NewImage(srcImg, info.Color1);
            // Dimensions are read again because the fill image is sized from srcImg and not from
            // the working copy.
            width = img.Width;
            height = img.Height;
            Graphics g1 = Graphics.FromImage(img);
            // Source rectangle starts at (1,1), so the first row and column of the warped image
            // are not drawn.
            g1.DrawImage(img1, new Rectangle(0, 0, width, height), 1, 1, width, height, GraphicsUnit.Pixel);
            g1.Dispose();
            g1 = null;
            Utility.DisposeImage(ref img1);

            img1 = img;
            img1_data = Utility.LockBits(img1, width, height, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            offset = img1_data.Stride - width * 4;
            unsafe
            {
                byte* p1 = (byte*)img1_data.Scan0.ToPointer();
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++, p1 += 4)
                    {
                        // Pixels with alpha 0 become transparent white, so hidden colour does not
                        // show when the image is blended later.
                        if (p1[3] < 1)
                        {
                            p1[3] = 0;
                            p1[2] = 255;
                            p1[1] = 255;
                            p1[0] = 255;
                        }
                    }
                    p1 += offset;
                }
            }
            Utility.UnlockBits(img1, img1_data);

            return img1;
        }
    }
}
